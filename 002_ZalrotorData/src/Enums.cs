using System;

namespace Zalrotor.Data
{
	/// <summary>
	/// Invalid comes first in each of these enums so a default value reads as not set.
	/// </summary>
	public enum DataNumberFormat
	{
		Invalid,
		Int32,
		Single,
		Double,
	}	// enum DataNumberFormat

	public enum DataSamplesType
	{
		Invalid,
		IQ,
		XY,
		Y,
	}	// enum DataSamplesType

	public enum Units
	{
		Invalid,
		None,
		Hz,
		Seconds,
		dBm,
		Watts,
		Volts,
		dB,
	}	// enum Units

	public enum DataNumberEndian
	{
		Invalid,
		Big,
		Little
	}
}	// namespace Zalrotor.Data
