using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Rounding (halves away from zero) and a double to decimal conversion that never throws.
	/// </summary>
	public class RSAMath
	{
		public static double Round(double value)
		{
			return Math.Round(value, MidpointRounding.AwayFromZero);
		}

		public static double Round(double value, int digits)
		{
			// Math.Round accepts 0..15 digits; beyond that a double has nothing left to round.
			if (digits > 15)
				return value;
			return Math.Round(value, Math.Max(digits, 0), MidpointRounding.AwayFromZero);
		}

		public static decimal Round(decimal value)
		{
			return Math.Round(value, MidpointRounding.AwayFromZero);
		}

		public static decimal Round(decimal value, int digits)
		{
			if (digits > 28)
				return value;
			return Math.Round(value, Math.Max(digits, 0), MidpointRounding.AwayFromZero);
		}

		public static int RoundInt(double value)
		{
			return (int)Round(value);
		}

		public static int RoundInt(decimal value)
		{
			return (int)Round(value);
		}

		public static long RoundLong(double value)
		{
			return (long)Round(value);
		}

		public static long RoundLong(decimal value)
		{
			return (long)Round(value);
		}

		/// <summary>
		/// The value as a decimal; values beyond the decimal range (infinities included) give
		/// decimal.MaxValue or decimal.MinValue, and NaN gives 0.
		/// </summary>
		public static decimal SafeConvert(double value)
		{
			if (double.IsNaN(value))
				return 0m;
			if (value >= (double)decimal.MaxValue)
				return decimal.MaxValue;
			if (value <= (double)decimal.MinValue)
				return decimal.MinValue;
			return (decimal)value;
		}
	}
}
