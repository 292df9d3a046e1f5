using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A class to encapsulate information about formatting a decimal number with units
	/// </summary>
	public class FormattedDecimalNumber
	{
		private RoundMode m_mode;
		private MetricPrefix m_unitsPrefix;
		private int  m_numDigits;
		/// <summary>
		/// Cached power of ten for NumberDigits, kept in step by its setter; no shown method reads
		/// it.
		/// </summary>
		private decimal m_tenToNumDigits;


		/// <summary>
		/// Default constructor.  Uses
		///		m_unitsPrefix = MetricPrefix.None
		///		m_mode = RoundMode.Decimal
		///		m_numDigits = 1
		/// </summary>
		public FormattedDecimalNumber()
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
		public FormattedDecimalNumber(UnitsType units)
		{
			SetupForUnitsType(units);
		}

        /// <summary>
        /// Setup the default scaling units.  In most cases should be set to AUTO prefix
        /// </summary>
        public MetricPrefix UnitsPrefix
        {
            get { return m_unitsPrefix;  }
            set { m_unitsPrefix = value; }
        }

        /// <summary>
        /// Setup the default rounding mode.  In most cases it should be set to Significant, but this
        /// makes it available in case an alternative is required
        /// </summary>
        public RoundMode RoundingMode
        {
            get { return m_mode;  }
            set { m_mode = value; }
        }

        /// <summary>
        /// Change the number of digits after the decimal, which would be significant digits
        /// for RoundingMode.Significant type roundings
        /// </summary>
        public int NumberDigits
        {
            get { return m_numDigits;  }
            set
            {
                m_numDigits = value;
                // Recomputed on every set so the cached power always matches m_numDigits, e.g. 3
                // gives 1000.
                m_tenToNumDigits = (decimal)Math.Pow(10.0, m_numDigits);
            }
        }

        /// <summary>
        /// This setup 3 digits and (auto unit) significant rounding for most units, but 2 digit
        /// (floating point) rounding for UnitsType.Log types
        /// </summary>
        /// <param name="units"></param>
        public void SetupForUnitsType(UnitsType units)
        {
            // Logarithmic units get two fixed decimals and no prefix, since a metric prefix on a
            // log value would change its meaning.
            if (UnitsTypeHelper.IsLogaramithic(units))
            {
                UnitsPrefix = MetricPrefix.None;
                RoundingMode = RoundMode.Decimal;
                NumberDigits = 2;
            }
            else
            {
                // Linear units get an automatic prefix and three significant digits, e.g. 12345 is
                // shown as 12.3 with a k prefix.
                UnitsPrefix = MetricPrefix.Auto;
                RoundingMode = RoundMode.Significant;
                NumberDigits = 3;
            }
        }

        /// <summary>
        /// Round the number according to the current rules
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public decimal RoundNumber(decimal val)
        {
            int unitsExponent;
			int decimalDigits;
			decimal unitsScaling;

			// The scaling out value is needed to undo the prefix scaling, so the result is back in
			// base units.
			decimal retVal = RoundAndAdjustNumber(val, out unitsExponent, out unitsScaling, out decimalDigits);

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
        /// <returns>decimal[2]</returns>
		public decimal[] GetNumber(decimal input)
		{
			decimal[] retVal = new decimal[2];

            int unitsExponent;
			int decimalDigits;
			decimal unitsScaling;
			// Index 0 holds the value scaled to its prefix and index 1 the exponent, e.g. 12345
			// gives {12.3, 3}.
			retVal[0] = RoundAndAdjustNumber(input, out unitsExponent, out unitsScaling, out decimalDigits);
            retVal[1] = unitsExponent;

            return retVal;
		}

        /// <summary>
        /// Returns a string array containing the numbers text string and the unit string
        /// </summary>
        /// <param name="input"></param>
        /// <returns>string[2]</returns>
        public string[] GetNumberString(decimal input)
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
        public string[] GetNumberString(decimal input, UnitsType units)
        {
            int unitsExponent;
            int decimalDigits;
            decimal unitsScaling;
            decimal retVal = RoundAndAdjustNumber(input, out unitsExponent, out unitsScaling, out decimalDigits);
            // The value is converted to double for formatting, so very large decimal values lose
            // precision here.
            return FormattedDoubleNumber.FormatValue((double)retVal, decimalDigits, units, GetUnitsPrefix((decimal)unitsExponent), RoundingMode);
        }

        // this is where the magic happens to round, adjust units and change to an appropriate power of 10
		// for engineering units
        private decimal RoundAndAdjustNumber(decimal valueIn,
								out int unitsExponent,
								out decimal unitsScaling,
								out int decimalDigits)
		{
			decimal retVal;

			// if we are rounding fixed digits or to base units, we need to know the decimalDigits of the 
			// power of 10 of the number first.
			if (m_mode == RoundMode.Fixed || m_mode == RoundMode.BaseUnits)
			{
				// In Fixed and BaseUnits modes, numDigits is a power of ten of the rounding step,
				// not a count of digits after the point.
				int ndigits = m_numDigits;
				// calculate the adhoc NumDigits in case it is necessary
				if (m_unitsPrefix == MetricPrefix.Auto)
				{
					decimal pwrOfTen;
					int exponent = GetUnitsPowerOfTen(valueIn, out pwrOfTen);
					// With the Auto prefix the step is capped at the value's own prefix exponent,
					// so the rounding never goes coarser than the displayed unit.
					if (m_numDigits > exponent)
					{
						ndigits = exponent;
					}
				}

                // round the number first.
                valueIn = RoundNumber(valueIn, out decimalDigits, ndigits);

                // adjust the value based on the units prefix (or AUTO).  Note that later we adjust the
                // decimal digits by the exponent (when in auto prefix mode)
                retVal = ScaleForUnits(valueIn, out unitsExponent, out unitsScaling);

                // adjust the decimal digits by the exponent
                decimalDigits = decimalDigits + unitsExponent;
			}
			else
			{
				// adjust the value based on the units prefix (or AUTO).  Note that later we adjust the
				// decimal digits by the exponent (when in auto prefix mode)
				retVal = ScaleForUnits(valueIn, out unitsExponent, out unitsScaling);
				retVal = RoundNumber(retVal, out decimalDigits);
			}
            // A negative count has no meaning for the format string, so it is clamped to zero.
            if (decimalDigits < 0)
            {
                decimalDigits = 0;
            }

			return retVal;
		}

		// gives us a unitsExponent and unitsScaling, and scales the number
        private decimal ScaleForUnits(decimal val,
								out int unitsExponent,
								out decimal unitsScaling)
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
		private decimal RoundNumber(decimal val, out int decimalDigits)
		{
			return RoundNumber(val, out decimalDigits, m_numDigits);
		}

		// rounds the number according to the digit and other rules
		// calculates the number of digits to display after the (adjusted exponent) decimal as well!!
		private decimal RoundNumber(decimal val,
									out int decimalDigits,
									int numDigits)
		{
            decimal retVal = val;
			// This starts from the field, not the numDigits argument, so Fixed and BaseUnits
			// overwrite it; the double version uses the argument.
			decimalDigits = m_numDigits;

			switch (m_mode)
			{
				// decimal is a special case of significant where numDigits are precisely after the DOT
				case RoundMode.Significant:
					if (val != 0)
					{
						// Flooring gives the count of integer digits for values of at least 1,
						// e.g. 123.4 gives 3; for values below 1 it gives 0 or a negative count.
						int expOfTen = (int)Math.Floor(Math.Log10((double)Math.Abs(val)) + 1.0);
						decimalDigits = numDigits - expOfTen;
                        if (decimalDigits < 0)
                            decimalDigits = 0;
                        // A power of ten beyond decimal's range (values near decimal.MaxValue,
                        // used as open range limits) leaves the value unrounded.
                        if (expOfTen > 28)
                            break;
                        decimal ten_input_exp = (decimal)Math.Pow(10.0, expOfTen);
                        val /= ten_input_exp;
                        // The value is rounded as a fraction of one, then scaled back, e.g. 123.4
                        // becomes 0.1234, then 0.123, then 123.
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
                    // The value is rounded to a multiple of 10^numDigits, e.g. with numDigits 1,
                    // 1234 becomes 1230.
                    decimal ten_numDigits = (decimal)Math.Pow(10.0, numDigits);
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
		private int GetUnitsPowerOfTen(decimal val, out decimal powerOfTen)
		{
			val = Math.Abs(val);

			// Magnitudes below the smallest prefix, including zero, get no prefix rather than a
			// zepto prefix.
			if (val < 1E-21M)
			{
				powerOfTen = 1M;
				return 0;
			}
			else if (val < 1E-18M)
			{
				powerOfTen = 1E-21M;
				return -21;
			}
			else if (val < 1E-15M)
			{
				powerOfTen = 1E-18M;
				return -18;
			}
			else if (val < 1E-12M)
			{
				powerOfTen = 1E-15M;
				return -15;
			}
			else if (val < 1E-9M)
			{
				powerOfTen = 1E-12M;
				return -12;
			}
			else if (val < 1E-6M)
			{
				powerOfTen = 1E-9M;
				return -9;
			}
			else if (val < 1E-3M)
			{
				powerOfTen = 1E-6M;
				return -6;
			}
			else if (val < 1M)
			{
				powerOfTen = 1E-3M;
				return -3;
			}
			else if (val < 1000M) // 1/10 kilo
			{
				powerOfTen = 1M;
				return 0;
			}
			else if (val < 1000000M)	// 1/10 Mega
			{
				powerOfTen = 1000M;
				return 3;
			}
			else if (val < 1000000000M)	// 1/10 Giga
			{
				powerOfTen = 1000000M;
				return 6;
			}
			else if (val < 1000000000000M)	// 1/10 Tera
			{
				powerOfTen = 1000000000M;
				return 9;
			}
			else
			{
				powerOfTen = 1000000000000M;
				return 12;
			}
		}


		// given a metric prefix, powerOfTen gets the proper power of 10 to represent MetricPrefix
		private int GetUnitsPowerOfTen(MetricPrefix prefix, out decimal powerOfTen)
		{
			switch (prefix)
			{
				case MetricPrefix.z:
					powerOfTen = 1E-21M;
					return -21;
				case MetricPrefix.a:
					powerOfTen = 1E-18M;
					return -18;
				case MetricPrefix.f:
					powerOfTen = 1E-15M;
					return -15;
				case MetricPrefix.p:
					powerOfTen = 1E-12M;
					return -12;
				case MetricPrefix.n:
					powerOfTen = 1E-9M;
					return -9;
				case MetricPrefix.u:
					powerOfTen = 1E-6M;
					return -6;
				case MetricPrefix.m:
					powerOfTen = 1E-3M;
					return -3;
				case MetricPrefix.None:
					powerOfTen = 1M;
					return 0;
				case MetricPrefix.k:
					powerOfTen = 1000M;
					return 3;
				case MetricPrefix.M:
					powerOfTen = 1000000M;
					return 6;
				case MetricPrefix.G:
					powerOfTen = 1000000000M;
					return 9;
				case MetricPrefix.T:
					powerOfTen = 1000000000000M;
					return 12;
				// Auto has no fixed scale; callers only reach this for non-Auto prefixes.
				case MetricPrefix.Auto:
				default:
					powerOfTen = 1M;
					return 0;
			}
		}


		// finds the prefix from one of the predefined powers of 10
		private string GetUnitsPrefix(decimal pwrOfTen)
		{
			// This relies on MetricPrefix member values being equal to their power-of-ten
			// exponents, so the exponent casts straight to the prefix.
			MetricPrefix prefix = ((MetricPrefix)(int)pwrOfTen);

			if (prefix == MetricPrefix.None)
			{
				return String.Empty;
			}

			// The enum name itself is the displayed prefix symbol, e.g. "k" or "u".
			return prefix.ToString();
		}
    }
}
