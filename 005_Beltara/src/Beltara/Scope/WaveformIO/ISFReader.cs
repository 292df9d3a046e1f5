using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Static reader for binary waveform files: an ASCII header of "KEY value" pairs separated by
    /// ';', ended by '#', then a length block and raw samples.
    /// </summary>
    internal class ISFReader
    {
        /// <summary>
        /// Default constructor--prevent creation of static reader class
        /// </summary>
        private ISFReader()
        {
        }

        public static bool IsValidFile(string filename)
        {
            try
            {
                // file header 58
                FileStream posFP = File.OpenRead(filename);
                int by = posFP.ReadByte(); // ':' - ISF file signature
                posFP.Close();
                return by==58;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Combines bytes big-endian into a short: for two bytes the first is the high byte, so
        /// {0x01, 0x02} gives 0x0102 = 258. Bytes past the second shift by a negative amount and
        /// are not meaningful.
        /// </summary>
        private static short ArrayToInt(byte[] bytes)
        {
            short val = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                // The cast to short keeps the sign, so {0xFF, 0xFE} gives -2 rather than 65534,
                // matching the signed-integer ("RI") sample format.
                val += (short)(bytes[i] << ((1 - i) * 8));
            }
            return val;
        }

        /// <summary>
        /// Fills the vector's scaling, units and count from the header and attaches a reader for
        /// the samples. The opened stream is left open and handed to that reader, which closes it
        /// on Dispose.
        /// </summary>
        public static bool Read(INormalizedVector vector, string filename)
        {
		    Dictionary<string, string> parameters = new Dictionary<string, string>();
            int BIT_NR = 0; // Binary number
            int NR_PT = 0; // Number of records
            double XZERO; // Seconds 
            double YMULT; // Volts
            double YOFF; // Volts
            double YZERO; // Volts
            double ptoff = 0; // Record value associated with the trigger
            if (ISFReader.IsValidFile(filename))
            {
                // get this -- we start by pulling the header out of the file
                string mdataStr = "";
                FileStream posFP = File.OpenRead(filename);
                // Set before parsing so the spacing is never left at zero if a header key is
                // missing and parsing throws.
                vector.Horizontal.Spacing = 1;

                int ch = posFP.ReadByte();
                // Collects header characters up to the '#' that starts the length block; the ">=
                // 0" test stops at end of file when no '#' is present.
                while (ch != 0x23 && ch >= 0)
                {
                    mdataStr += (char) ch;
                    ch = posFP.ReadByte();
                }

                // The digit after '#' is the count of ASCII digits that follow and spell the data
                // length, so "#42000" reads four digits, "2000". The subtraction of 0x30 turns the
                // ASCII digit into its value.
                int mdataOctet = posFP.ReadByte() - 0x30; // The octet length of the metadata
                string mdatalength = "";
                for (int i = 0; i < mdataOctet; i++)
                {
                    mdatalength += (char)posFP.ReadByte();
                }
                // Parsing still throws on a malformed length field, even though the value is
                // discarded, and the loop above leaves the stream positioned at the first sample.
                Int64.Parse(mdatalength, CultureInfo.InvariantCulture); // dat length is read,
                // but not used for this implementation because the files are Record/Position=False

                string[] metaDataPairs = mdataStr.Split(';');
                foreach (string metaDataPair in metaDataPairs)
                {
                    // Only pairs that split into exactly two tokens are kept; a value containing a
                    // space is dropped, and a repeated key makes Add throw.
                    string[] keyValuePair = metaDataPair.Split(' ');
                    if (keyValuePair.Length == 2)
                        parameters.Add(keyValuePair[0], keyValuePair[1]);
                }

                // Any required key that is absent throws KeyNotFoundException, which this method
                // does not catch.
                BIT_NR = Int32.Parse(parameters["BIT_NR"], CultureInfo.InvariantCulture);

                // verify data is in the correct form (only looking for integers right now)
                if ((parameters["ENCDG"] != "BIN" && parameters["ENCDG"] != "BINARY") || parameters["BN_FMT"] != "RI")
                {
                    // RI = signed integer
                    throw new InvalidOperationException("Invalid file format found");
                }


                ptoff = Double.Parse(parameters["PT_OFF"], CultureInfo.InvariantCulture);
                NR_PT = Int32.Parse(parameters["NR_PT"], CultureInfo.InvariantCulture);
                vector.Horizontal.Spacing = Double.Parse(parameters["XINCR"], CultureInfo.InvariantCulture);
                XZERO = Double.Parse(parameters["XZERO"], CultureInfo.InvariantCulture);

                YMULT = Double.Parse(parameters["YMULT"], CultureInfo.InvariantCulture);
                YOFF = Double.Parse(parameters["YOFF"], CultureInfo.InvariantCulture);
                YZERO = Double.Parse(parameters["YZERO"], CultureInfo.InvariantCulture);

                // Index of the sample at time zero. With XZERO = -1e-3, XINCR = 1e-6 and PT_OFF =
                // 0, ZeroIndex = (0 - (-1e-3)) / 1e-6 = 1000.
                vector.Horizontal.ZeroIndex = (0.0 - (XZERO + vector.Horizontal.Spacing * (0 - ptoff)))/vector.Horizontal.Spacing;

                string[] parsedString;
                // The unit value is quoted, so splitting on '"' puts the text between the quotes
                // at index 1; an unquoted value makes the index throw.
                parsedString = parameters["YUNIT"].Split('"');
                vector.Vertical.Units = parsedString[1];
                
                parsedString = parameters["XUNIT"].Split('"');
                vector.Horizontal.Units = parsedString[1];

           
                // Only 16-bit samples get a count and a sample reader; for any other width the
                // method still returns true with neither set.
                if (BIT_NR == 16)
                {
					vector.Count = NR_PT;
                    VectorReader dat = new VectorReader(posFP, YOFF, YMULT, YZERO);
                    vector.ReadVector = dat;
                }
                return vector != null;
            }
            return false;
        }

        /// <summary>
        /// Reads 16-bit signed samples from the shared stream, converting raw counts into scaled
        /// values.
        /// </summary>
        internal class VectorReader : IReadWaveformData, System.IDisposable
        {
            System.IO.FileStream posFP;
            long dataOffset;
            System.IO.BinaryReader reader;
            double YOFF;
            double YMULT;
            double YZERO;

            public VectorReader(System.IO.FileStream fs, double yoff, double ymult, double yzero)
            {
                posFP = fs;
                reader = new System.IO.BinaryReader(fs);
                // assume position is already at the beginning of the waveform data
                dataOffset = posFP.Position;
                YOFF = yoff;
                YMULT = ymult;
                YZERO = yzero;
            }

            /// <summary>
            /// The offset is a sample count, converted to bytes at two bytes per sample. It
            /// returns the requested length without checking for end of file.
            /// </summary>
            public long Read(long offset, long length, double[] buf)
            {
                // second set of data sequentially follows first
                posFP.Seek(dataOffset + offset * 2, SeekOrigin.Begin);
                for (int i=0;i<length; i++)
                {
                    // At end of file ReadBytes returns fewer than two bytes, and the combined
                    // value then reflects only the bytes that were read.
                    int val = ISFReader.ArrayToInt(reader.ReadBytes(2)); // 16 bits per data point
                    // Scaling example: raw 100 with YOFF 0, YMULT 0.01 and YZERO 0.5 gives (100 -
                    // 0) * 0.01 + 0.5 = 1.5.
                    double data = ((double)val - YOFF) * YMULT + YZERO;
                    buf[i] = data;
                }
                return length;
            }
            public void Dispose()
            {
                if (posFP != null)
                    posFP.Close();
            }
        }
    }
}
