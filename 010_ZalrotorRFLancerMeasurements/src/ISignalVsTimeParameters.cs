/*
 * Graph, vertical scale and axis settings, trace point limit and trace parameters shared by all
 * time-domain measurements.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISignalVsTimeParameters : IDefaultable
    {
        IGraphParameters Graph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter VerticalScale { get; }
        INumericParameter VerticalOffset { get; }
        IBooleanParameter VerticalAutoScale { get; }
        IAxisWindow VerticalAxisWindow { get; }
        IEnumParameter<MaxTracePoints> MaximumTracePoints { get; }
        /// <summary>
        /// Read-only, so callers cannot set it directly.
        /// </summary>
        IReadOnlyNumericSetting DecimationFactor { get; }
        ISignalVsTimeTraceParameters TraceParams { get; }
        ITraceParametersCollection GenericTraces { get; }
    }
}
