/*
 * Turns a MaxTracePoints choice into a point count and a flag saying whether decimation is
 * allowed.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
	public class MaxTracePointsHelper
	{
		/// <summary>
		/// NoLimit clears allowDecimation and leaves the count at 1. Unknown values also return 1,
		/// but with decimation allowed. TenK gives 10000 and true.
		/// </summary>
		public static void GetInfo(MaxTracePoints val, out bool allowDecimation, out int maxTracePoints)
		{
			allowDecimation = true;
			maxTracePoints = 1;

			switch (val)
			{
				case MaxTracePoints.OneK:
					maxTracePoints = 1000;
					break;
				case MaxTracePoints.TenK:
					maxTracePoints = 10000;
					break;
				case MaxTracePoints.OneHundredK:
					maxTracePoints = 100000;
					break;
				case MaxTracePoints.OneM:
					maxTracePoints = 1000000;
					break;
				case MaxTracePoints.NoLimit:
					allowDecimation = false;
					break;
				default:
					break;
			}
		}
	}
}
