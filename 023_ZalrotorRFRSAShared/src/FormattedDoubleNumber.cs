using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A class to encapsulate information about formatting a double number with units
    /// </summary>
    public class FormattedDoubleNumber
    {
        private RoundMode m_mode;
        private MetricPrefix m_unitsPrefix;
        private int m_numDigits;
        /// <summary>
        /// Cached power of ten for NumberDigits, kept in step by its setter; no shown method reads
        /// it.
        /// </summary>
        private double m_tenToNumDigits;


        /// <summary>
        /// Default constructor.  Uses
        ///		m_unitsPrefix = MetricPrefix.None
        ///		m_mode = RoundMode.Decimal
        ///		m_numDigits = 1
        /// </summary>
        public FormattedDoubleNumber()
        {
            UnitsPrefix = MetricPrefix.None;
            RoundingMode = RoundMode.Decimal;
            NumberDigits = 1;
        }

        /// <summary>
        /// Appropriate constructor for automatically selecting number formatting based
        /// on the UnitsType
        /// </summary>
        /// <param name="units"></param>
        public FormattedDoubleNumber(UnitsType units)
        {
            SetupForUnitsType(units);
        }

        /// <summary>
        /// Setup the default scaling units.  In most cases should be set to AUTO prefix
        /// </summary>
        public MetricPrefix UnitsPrefix
        {
            get { return m_unitsPrefix; }
            set { m_unitsPrefix = value; }
        }

        /// <summary>
        /// Setup the default rounding mode.  In most cases it should be set to Significant, but this
        /// makes it available in case an alternative is required
        /// </summary>
        public RoundMode RoundingMode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        /// <summary>
        /// Change the number of digits after the decimal, which would be significant digits
        /// for RoundingMode.Significant type roundings
        /// </summary>
        public int NumberDigits
        {
            get { return m_numDigits; }
            set
            {
                m_numDigits = value;
                // Recomputed on every set so the cached power always matches m_numDigits.
                m_tenToNumDigits = Math.Pow(10.0, m_numDigits);
            }
        }

        /// <summary>
        /// This setup 3 digits and (auto unit) significant rounding for most units, but 2 digit
        /// (floating point) rounding for UnitsType.Log types
        /// </summary>
        /// <param name="units"></param>
        public void SetupForUnitsType(UnitsType units)
        {
            // Logarithmic units get two fixed decimals and no prefix; linear units get an
            // automatic prefix and three significant digits.
            if (UnitsTypeHelper.IsLogaramithic(units))
            {
                UnitsPrefix = MetricPrefix.None;
                RoundingMode = RoundMode.Decimal;
                NumberDigits = 2;
            }
            else
            {
                UnitsPrefix = MetricPrefix.Auto;
                RoundingMode = RoundMode.Significant;
                NumberDigits = 3;
            }
        }

        /// <summary>
        /// Shared with FormattedDecimalNumber. It returns [value text, prefix plus units text], and
        /// the value is assumed to be already scaled and rounded.
        /// </summary>
        public static string[] FormatValue(double val, int decimalDigits, UnitsType units, string unitsPrefix, RoundMode roundMode)
        {
            string[] retVal = new string[2];  // [0]=val,[1]=unitsString

            double absVal = Math.Abs(val);
            // NaN, or a magnitude outside the range the prefixes cover, is shown as "---" with the
            // bare unit and no prefix.
            if (double.IsNaN(val) || absVal > 1.0E21 || (absVal != 0.0 && absVal < 1.0E-21))
            {
                retVal[0] = "---";
                retVal[1] = AttributedEnum.ToString(units);
            }
            else
            {
                if (roundMode == RoundMode.None || roundMode == RoundMode.BaseUnits)
                {
                    // In None and BaseUnits modes, decimalDigits is ignored and the general format
                    // shows up to 15 significant digits.
                    retVal[0] = val.ToString("G");  // use as many digits as needed up to 15
                }
                else
                {
                    // This is fixed-point output with decimalDigits places, e.g. 12.3 with 2
                    // digits gives "12.30".
                    retVal[0] = val.ToString("F" + decimalDigits.ToString());
                }

                if (units != UnitsType.None)
                {
                    // The prefix goes in front of the unit name, e.g. "k" plus "Hz".
                    retVal[1] = unitsPrefix + AttributedEnum.ToString(units);
                }
                else
                {
                    retVal[1] = unitsPrefix;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Round the number according to the current rules
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public double RoundNumber(double val)
        {
            int unitsExponent;
            int decimalDigits;
            double unitsScaling;

            // The prefix scaling is multiplied back so the rounded result is in base units.
            double retVal = RoundAndAdjustNumber(val, out unitsExponent, out unitsScaling, out decimalDigits);

            // scale back up to the value in BASE UNIQUES
            retVal = retVal * unitsScaling;

            return retVal;
        }

        /// <summary>
        /// Returns the input number adjusted into a units size, the exponent
        /// to base10 and the number of decimal digits to display (not including
        /// the unit exponent)
        /// </summary>
        /// <param name="input"></param>
        /// <returns>double[2]</returns>
        public double[] GetNumber(double input)
        {
            double[] retVal = new double[2];

            int unitsExponent;
            int decimalDigits;
            double unitsScaling;
            // Index 0 holds the value scaled to its prefix and index 1 the prefix exponent.
            retVal[0] = RoundAndAdjustNumber(input, out unitsExponent, out unitsScaling, out decimalDigits);
            retVal[1] = unitsExponent;

            return retVal;
        }

        /// <summary>
        /// Returns a string array containing the numbers text string and the unit string
        /// </summary>
        /// <param name="input"></param>
        /// <returns>string[2]</returns>
        public string[] GetNumberString(double input)
        {
            return GetNumberString(input, UnitsType.None);
        }

        /// <summary>
        /// Returns a string array containing the numbers text string and the unit string
        /// and provide the units as a parameter (required for UnitsType with power of 10
        /// exponents)
        /// </summary>
        /// <param name="input"></param>
        /// <param name="units"></param>
        /// <returns>string[2]</returns>
        public string[] GetNumberString(double input, UnitsType units)
        {
            int unitsExponent;
            int decimalDigits;
            double unitsScaling;
            double retVal = RoundAndAdjustNumber(input, out unitsExponent, out unitsScaling, out decimalDigits);
            return FormatValue((double)retVal, decimalDigits, units, GetUnitsPrefix((double)unitsExponent), RoundingMode);
        }

        // this is where the magic happens to round, adjust units and change to an appropriate power of 10
        // for engineering units
        private double RoundAndAdjustNumber(double valueIn,
                                out int unitsExponent,
                                out double unitsScaling,
                                out int decimalDigits)
        {
            double retVal;

            // if we are rounding fixed digits or to base units, we need to know the decimalDigits of the 
            // power of 10 of the number first.
            if (m_mode == RoundMode.Fixed || m_mode == RoundMode.BaseUnits)
            {
                // In Fixed and BaseUnits modes, numDigits is the power of ten of the rounding step
                // in base units.
                int ndigits = m_numDigits;
                // calculate the adhoc NumDigits in case it is necessary
                if (m_unitsPrefix == MetricPrefix.Auto)
                {
                    double pwrOfTen;
                    int exponent = GetUnitsPowerOfTen(valueIn, out pwrOfTen);
                    // With the Auto prefix the step is capped at the value's prefix exponent, so
                    // rounding stays within the displayed unit.
                    if (m_numDigits > exponent)
                    {
                        ndigits = exponent;
                    }
                }

                // round the number first.
                retVal = RoundNumber(valueIn, out decimalDigits, ndigits);

                // adjust the value based on the units prefix (or AUTO).  Note that later we adjust the
                // decimal digits by the exponent (when in auto prefix mode)
                retVal = ScaleForUnits(retVal, out unitsExponent, out unitsScaling);

                // adjust the decimal digits by the exponent
                decimalDigits = decimalDigits + unitsExponent;
            }
            else
            {
                // adjust the value based on the units prefix (or AUTO).  Note that later we adjust the
                // decimal digits by the exponent (when in auto prefix mode)
                retVal = ScaleForUnits(valueIn, out unitsExponent, out unitsScaling);
                // Significant and Decimal round after scaling, so their digits count within the
                // prefixed value.
                retVal = RoundNumber(retVal, out decimalDigits);
            }
            // Negative counts are clamped so the "F" format string stays valid.
            if (decimalDigits < 0)
            {
                decimalDigits = 0;
            }

            return retVal;
        }

        // gives us a unitsExponent and unitsScaling, and scales the number
        private double ScaleForUnits(double val,
                                out int unitsExponent,
                                out double unitsScaling)
        {
            if (m_unitsPrefix == MetricPrefix.Auto)
            {
                // this is a little weird, but means that decimalDigits are changed and the
                // units exponent is calculated.  Note this only applies to MetricPrefix.Auto,
                // otherwise the units are all set.
                unitsExponent = GetUnitsPowerOfTen(val, out unitsScaling);
            }
            else
            {
                unitsExponent = GetUnitsPowerOfTen(m_unitsPrefix, out unitsScaling);
            }
            // unitsScaling is never zero, because every branch of both lookups returns a nonzero
            // power.
            val = val / unitsScaling;

            return val;
        }


        // rounds the number according to the digit and other rules
        // calculates the number of digits to display after the (adjusted exponent) decimal as well!!
        private double RoundNumber(double val, out int decimalDigits)
        {
            return RoundNumber(val, out decimalDigits, m_numDigits);
        }

        // rounds the number according to the digit and other rules
        // calculates the number of digits to display after the (adjusted exponent) decimal as well!!
        private double RoundNumber(double val,
                                    out int decimalDigits,
                                    int numDigits)
        {
            double retVal = val;
            decimalDigits = numDigits;

            switch (m_mode)
            {
                // decimal is a special case of significant where numDigits are precisely after the DOT
                case RoundMode.Significant:
                    // Zero and subnormal magnitudes skip the rounding, because Log10 would give
                    // -Infinity.
                    if (Math.Abs(val) > double.Epsilon)
                    {
                        // Flooring gives the count of integer digits for values of at least 1,
                        // e.g. 45.6 gives 2 and 2 - 2 = 0 decimals for 3 digits.
                        int expOfTen = (int)Math.Floor(Math.Log10(Math.Abs(val)) + 1.0);
                        decimalDigits = numDigits - expOfTen;
                        if (decimalDigits < 0)
                            decimalDigits = 0;
                        double ten_input_exp = Math.Pow(10.0, expOfTen);
                        val /= ten_input_exp;
                        // The value is rounded as a mantissa and scaled back, e.g. 45.6 becomes
                        // 0.456 and rounds to 0.456 with 3 digits.
                        retVal = ten_input_exp * RSAMath.Round(val, numDigits);
                    }
                    else
                        retVal = val;
                    break;

                case RoundMode.Decimal:
                    retVal = RSAMath.Round(val, numDigits);
                    break;

                // in this case numDigits are relative to the power of 10 of the units
                // power of ten of the number is set by the caller outside of this method
                case RoundMode.Fixed:
                case RoundMode.BaseUnits:
                    // The value is rounded to a multiple of 10^numDigits, e.g. with numDigits 3,
                    // 12345 becomes 12000.
                    double ten_numDigits = Math.Pow(10.0, numDigits);
                    val /= ten_numDigits;
                    retVal = ten_numDigits * RSAMath.Round(val, 0);
                    decimalDigits = -numDigits;
                    break;

                case RoundMode.None:
                default:
                    break;
            };

            return retVal;
        }


        // gets the power of 10 exponent from the val to form the units
        // returns val as the remaining power of 10 to use after the units portion
        private int GetUnitsPowerOfTen(double val, out double powerOfTen)
        {
            val = Math.Abs(val);

            // Magnitudes below the smallest prefix, including zero, get no prefix.
            if (val < 1.0E-21)
            {
                powerOfTen = 1.0;
                return 0;
            }
            if (val < 1.0E-18)
            {
                powerOfTen = 1.0E-21;
                return -21;
            }
            else if (val < 1.0E-15)
            {
                powerOfTen = 1.0E-18;
                return -18;
            }
            else if (val < 1.0E-12)
            {
                powerOfTen = 1.0E-15;
                return -15;
            }
            else if (val < 1.0E-9)
            {
                powerOfTen = 1.0E-12;
                return -12;
            }
            else if (val < 1.0E-6)
            {
                powerOfTen = 1.0E-9;
                return -9;
            }
            else if (val < 1.0E-3)
            {
                powerOfTen = 1.0E-6;
                return -6;
            }
            else if (val < 1.0)
            {
                powerOfTen = 1.0E-3;
                return -3;
            }
            else if (val < 1000.0) // 1/10 kilo
            {
                powerOfTen = 1.0;
                return 0;
            }
            else if (val < 1000000.0)	// 1/10 Mega
            {
                powerOfTen = 1000.0;
                return 3;
            }
            else if (val < 1000000000.0)	// 1/10 Giga
            {
                powerOfTen = 1000000.0;
                return 6;
            }
            else if (val < 1000000000000.0)	// 1/10 Tera
            {
                powerOfTen = 1000000000.0;
                return 9;
            }
            else
            {
                powerOfTen = 1000000000000.0;
                return 12;
            }
        }


        // given a metric prefix, powerOfTen gets the proper power of 10 to represent MetricPrefix
        private int GetUnitsPowerOfTen(MetricPrefix prefix, out double powerOfTen)
        {
            switch (prefix)
            {
                case MetricPrefix.z:
                    powerOfTen = 1.0E-21;
                    return -21;
                case MetricPrefix.a:
                    powerOfTen = 1.0E-18;
                    return -18;
                case MetricPrefix.f:
                    powerOfTen = 1.0E-15;
                    return -15;
                case MetricPrefix.p:
                    powerOfTen = 1.0E-12;
                    return -12;
                case MetricPrefix.n:
                    powerOfTen = 1.0E-9;
                    return -9;
                case MetricPrefix.u:
                    powerOfTen = 1.0E-6;
                    return -6;
                case MetricPrefix.m:
                    powerOfTen = 1.0E-3;
                    return -3;
                case MetricPrefix.None:
                    powerOfTen = 1.0;
                    return 0;
                case MetricPrefix.k:
                    powerOfTen = 1000.0;
                    return 3;
                case MetricPrefix.M:
                    powerOfTen = 1000000.0;
                    return 6;
                case MetricPrefix.G:
                    powerOfTen = 1000000000.0;
                    return 9;
                case MetricPrefix.T:
                    powerOfTen = 1000000000000.0;
                    return 12;
                case MetricPrefix.Auto:
                default:
                    powerOfTen = 1.0;
                    return 0;
            }
        }


        // finds the prefix from one of the predefined powers of 10
        private string GetUnitsPrefix(double pwrOfTen)
        {
            // This relies on MetricPrefix values being equal to their exponents.
            MetricPrefix prefix = ((MetricPrefix)(int)pwrOfTen);

            if (prefix == MetricPrefix.None)
            {
                return String.Empty;
            }

            return prefix.ToString();
        }
    }
}
