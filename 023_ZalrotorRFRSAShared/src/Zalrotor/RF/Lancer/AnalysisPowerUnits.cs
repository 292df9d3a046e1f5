using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
	/// <summary>
	/// Enumerated type for Power Domain units.
	/// </summary>
	[Serializable]
	public enum AnalysisPowerUnits
	{
		/// <summary>
		/// The explicit 0 makes dBm the default. Inserting a member shifts every later value.
		/// </summary>
		dBm = 0,
		dBmV,
		Watts,
		Volts,
		Amps,
		dBuW,
		dBuV,
		dBuA,
		dBW,
		dBV,
		[ValueDescriptionAttribute("dBuV/m")]
		dBuVPerMeter,
		[ValueDescriptionAttribute("dBuA/m")]
		dBuAPerMeter,
		// The DPX displays' own units (density, FFT hit counts and their dBm scales).
		Density,
		FFTCounts,
		dBm1DIV50,
		dBm10DIV50,
		dBmPerMHz
    }
}
