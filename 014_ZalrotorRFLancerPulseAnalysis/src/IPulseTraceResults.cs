using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Interface for results from the pulse trace measurement.
    /// </summary>
    public interface IPulseTraceResults
    {
        IPulseTrainResults TrainResults { get; }
        ISinglePulseResultCollection SinglePulseResultsArray { get; }
        INumericParameter TotalNumOfPulses { get; }

        /// <summary>
        /// Set when target analyzer results are recomputed.
        /// </summary>
        IBooleanParameter ResultsReprocessed { get; }

        /// <summary>
        /// The trace, in the vertical units set by ResultType.
        /// </summary>
        IWaveformResult Trace { get; }
        
        /// <summary>
        /// The result type used in the trace.
        /// </summary>
        IEnumParameter<PulseResultType> TraceResultType { get; }
        
        /// <summary>
        /// Zero-based index of the pulse that the trace shows.
        /// </summary>
        INumericParameter ZeroBasedTracePulseNumber { get; }

        /// <summary>
        /// Pulse trigger position result.
        /// </summary>
        IScalarResult TriggerPosition { get; }

        /// <summary>
        /// Flag tied to the selected pulse gap.
        /// </summary>
        IBooleanParameter SelectedPulseGap { get; }

    }
}
