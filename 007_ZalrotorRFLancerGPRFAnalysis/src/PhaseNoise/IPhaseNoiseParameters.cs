/*
 * Defines the phase noise optimization choice and the settings of a phase noise display, which has
 * just two traces (Trace1 and Trace2). Each trace adds multi-trace processing, detection and
 * smoothing parameters to the shared processed and savable trace contracts.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    [System.Serializable]
    public enum PhaseNoiseOptimization
    {
        [ValueDescription("Dynamic Range")]
        DynamicRange,
        Speed
    }

    public interface IPhaseNoiseTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
        IEnumParameter<TraceDetection> Detection { get; }
        IBooleanParameter SmoothingEnable { get; }
        INumericParameter SmoothingCount { get; }
    }

    public interface IPhaseNoiseTraces
    {
        IPhaseNoiseTraceParameters Trace1 { get; }
        IPhaseNoiseTraceParameters Trace2 { get; }
    }
}
