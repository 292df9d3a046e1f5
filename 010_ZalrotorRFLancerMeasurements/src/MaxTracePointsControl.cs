using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Selector for the maximum number of trace points; all behaviour comes from the EnumControl
    /// base for MaxTracePoints.
    /// </summary>
    public class MaxTracePointsControl : EnumControl<MaxTracePoints>
    {
        public MaxTracePointsControl()
            : base()
        {
        }
    }
}
