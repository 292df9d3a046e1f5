/*
 * Units for the analysis time axis; Seconds is 0, the default value.
 */
using System;

namespace Zalrotor.RF.Lancer
{
	[Serializable]
	public enum AnalysisTimeUnits
	{
		Seconds,
		Symbols
	}
}
