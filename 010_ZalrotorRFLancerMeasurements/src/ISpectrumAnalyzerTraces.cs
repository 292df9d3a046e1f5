/*
 * Gives the spectrum analyzer three processed traces with redeclared MultiTraceProcessing and
 * Detection, a math trace, a savable trace and a shared trace-point count.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrumAnalyzerTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        new IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
        new IEnumParameter<TraceDetection> Detection { get; }
    }

    public interface ISpectrumAnalyzerTraces
    {
        ISpectrumAnalyzerTraceParameters Trace1 { get; }
        ISpectrumAnalyzerTraceParameters Trace2 { get; }
        ISpectrumAnalyzerTraceParameters Trace3 { get; }
        /// <summary>
        /// Unlike Trace1 to Trace3, these two are not ISpectrumAnalyzerTraceParameters.
        /// </summary>
        IMathTraceParameters Trace4 { get; }
        ISavableTraceParameters Trace5 { get; }

        IEnumParameter<SpectrumTracePoints> NumberTracePoints { get; }
    }
    
}
