/*
 * Parameter contracts for the frequency overview: graph settings, generic traces, a control
 * choice, and a single spectrogram trace.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IFrequencyOverviewParameters
    {
        IGraphParameters Graph { get; }
        IFrequencyOverviewTraces Traces { get; }
        ITraceParametersCollection GenericTraces { get; }
        IEnumParameter<OverviewControl> ControlParameter { get; }
    }

    public interface IFrequencyOverviewTraces
    {
        IFrequencyOverviewTraceParameters SpectrogramTrace { get; }
    }

    /// <summary>
    /// Adds a multi-trace processing choice to the processed-trace settings.
    /// </summary>
    public interface IFrequencyOverviewTraceParameters : IProcessedTraceParameters
    {
	IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
    }
}
