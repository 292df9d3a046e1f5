/*
 * Processing and detection choices per trace, implemented above by
 * SignalVsTimeTraceParameterCells.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISignalVsTimeTraceParameters : IProcessedTraceParameters
    {
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
        IEnumParameter<TraceDetection> Detection { get; }
    }
}
