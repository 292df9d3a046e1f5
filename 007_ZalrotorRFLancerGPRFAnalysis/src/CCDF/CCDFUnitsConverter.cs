/*
 * Converts a CCDF value between dB and percent through a percent intermediate, and returns the
 * value unchanged when both unit types match. Any unit other than dB is treated as percent, and
 * the result goes through RSAMath.SafeConvert.
 */
using System;
using System.Resources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
	[Serializable]
	public class CCDFUnitsConverter : IUnitsConverter
	{
		public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
		{
			return convert(x, originalUnits, targetUnits);
		}

		public static decimal convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
		{
			if (originalUnits == targetUnits)
				return x;

			double y = (double)x;
			try
			{
				double percent = (double)x;
				switch (originalUnits)
				{
					case UnitsType.dB:
						// A dB ratio becomes a percentage; for example, -10 dB gives 10^-1 × 100 =
						// 10 percent.
						percent = Math.Pow(10.0, (double)x / 10.0) * 100;
						break;
				}
				y = percent;
				switch (targetUnits)
				{
					case UnitsType.dB:
						// A percentage that is zero or negative has no logarithm, so
						// double.MinValue is used in its place.
						if (percent > 0)
							y = Math.Log10(percent / 100.0) * 10;
						else
							y = double.MinValue;
						break;
				}
			}
			catch
			{
			}
			return RSAMath.SafeConvert(y);
		}
	}
}
