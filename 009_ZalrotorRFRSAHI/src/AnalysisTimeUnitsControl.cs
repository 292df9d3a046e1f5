using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Pick-list for AnalysisTimeUnits values; all behaviour comes from EnumControl.
	/// </summary>
	public class AnalysisTimeUnitsControl : EnumControl<AnalysisTimeUnits>
	{
		public AnalysisTimeUnitsControl()
		{
		}
	}
}
