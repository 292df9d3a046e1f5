/*
 * Phase units for analysis results; Degrees is 0, the default value.
 */
using System;

namespace Zalrotor.RF.Lancer
{
	[Serializable]
	public enum AnalysisPhaseUnits
	{
		Degrees,
		Radians
	}
}
