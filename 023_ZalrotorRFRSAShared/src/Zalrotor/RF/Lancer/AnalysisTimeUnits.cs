using System;

namespace Zalrotor.RF.Lancer
{
	[Serializable]
	public enum AnalysisTimeUnits
	{
		/// <summary>
		/// Seconds is 0, so an unset field reads as Seconds.
		/// </summary>
		Seconds,
		Symbols,
		// Values that no member above stands for.
		Samples,
		// Other names that callers use for the values above.
		Symbol = Symbols,
		Sample = Samples,
	}
}
