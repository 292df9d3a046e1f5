/*
 * A single power trace whose MultiTraceProcessing is redeclared with new to return a
 * TraceProcessing enum parameter.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ITimeOverviewTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        new IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
    }

    public interface ITimeOverviewTraces
    {
        ITimeOverviewTraceParameters PowerTrace { get; }
    }
}
