using System;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    //
    // Formats symbol values as binary or hex strings.
    //
    public static class SymbolFormatter
    {

        //Convert an int to a string type binary.
        public static string ConvertToBinary(short val, int digitsPerSymbol)
        {
            // Writes exactly digitsPerSymbol characters, most significant bit first. For example,
            // val=5 with 4 digits gives "0101". A negative val gives all zeros.
            short number = 0;
            string thistr = "";
            for (int i = digitsPerSymbol - 1; i >= 0; i--)
            {
                number = (short)(1 << i);
                if (val >= number)
                {
                    val -= number;
                    thistr += '1';
                }
                else
                {
                    thistr += '0';
                }
            }
            return thistr;
        }

        //Convert a binary string to an short.
        public static short ConvertFromBinary(string binaryString)
        {
            // Any character other than '1' counts as 0. "101" gives 5, and an empty string gives
            // 0.
            short returnVal = 0;
            char binaryDigit;
            for (int i = 0; i < binaryString.Length; i++)
            {
                binaryDigit = binaryString.ToCharArray()[i];

                returnVal = (short)(returnVal * 2);

                if (binaryDigit == '1')
                {
                    returnVal++;
                }
            }
            return returnVal;
        }

        //Convert an hex to a string type hex.
        public static string ConvertToHex(short val, int digitsPerSymbol, int bitsPerSymbol)
        {
            // Keeps only the low bitsPerSymbol bits, so val=-1 with 4 bits becomes 15.
            uint mask = 0;
            for (int i = bitsPerSymbol - 1; i >= 0; i--)
            {
                mask |= (uint)((uint)1 << i);
            }
            // The format "x" followed by digitsPerSymbol gives lowercase hex padded with zeros.
            // For example, 15 with 2 digits gives "0f".
            string hexString = "x" + digitsPerSymbol.ToString();
            return (val & mask).ToString(hexString);
        }

        //Convert hex string to an short.
        public static short ConvertFromHex(string hexString)
        {
            short returnVal = 0;

            // Throws FormatException on a non-hex string. Four hex digits wrap into the sign bit,
            // so "ffff" gives -1.
            returnVal = short.Parse(hexString, System.Globalization.NumberStyles.HexNumber);

            return returnVal;
        }
    }
}
