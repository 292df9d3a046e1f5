using System;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The units, and their display format, of a trace or readout in the analysis power units.
	/// </summary>
	public class PowerUnitsFormatHelper
	{
		/// <summary>
		/// The units that values in the given power units are shown in.
		/// </summary>
		public static UnitsType LookupDisplayUnits(AnalysisPowerUnits powerUnits)
		{
			switch (powerUnits)
			{
				case AnalysisPowerUnits.dBmV: return UnitsType.dBmV;
				case AnalysisPowerUnits.Watts: return UnitsType.W;
				case AnalysisPowerUnits.Volts: return UnitsType.V;
				case AnalysisPowerUnits.Amps: return UnitsType.A;
				case AnalysisPowerUnits.dBuW: return UnitsType.dBuW;
				case AnalysisPowerUnits.dBuV: return UnitsType.dBuV;
				case AnalysisPowerUnits.dBuA: return UnitsType.dBuA;
				case AnalysisPowerUnits.dBW: return UnitsType.dBW;
				case AnalysisPowerUnits.dBV: return UnitsType.dBV;
				case AnalysisPowerUnits.dBuVPerMeter: return UnitsType.dBuVPerMeter;
				case AnalysisPowerUnits.dBuAPerMeter: return UnitsType.dBuAPerMeter;
				default: return UnitsType.dBm;
			}
		}

		/// <summary>
		/// True when the power units are logarithmic (dB based).
		/// </summary>
		public static bool LogScale(AnalysisPowerUnits powerUnits)
		{
			return UnitsTypeHelper.IsLogaramithic(LookupDisplayUnits(powerUnits));
		}

		/// <summary>
		/// The units and display format for the power units: logarithmic units with two decimal
		/// places, linear units with three significant digits and an automatic prefix.
		/// </summary>
		public static void GetFormatParameters(AnalysisPowerUnits powerUnits, out UnitsType units,
			out MetricPrefix prefix, out RoundMode roundMode, out int digits)
		{
			units = LookupDisplayUnits(powerUnits);
			FormattedDoubleNumber format = new FormattedDoubleNumber(units);
			prefix = format.UnitsPrefix;
			roundMode = format.RoundingMode;
			digits = format.NumberDigits;
		}
	}
}
