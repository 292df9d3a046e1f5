using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Interface for results from the statistics measurement.
    /// </summary>
    public interface IStatisticsResults
    {
        IPulseTrainResults TrainResults { get; }
        ISinglePulseResultCollection SinglePulseResultsArray { get; }
        INumericParameter TotalNumOfPulses { get; }

        /// <summary>
        /// Read only result to indicate the pulse number at which the user interface should indicate that the pulse has been read out.
        /// </summary>
        INumericParameter ReadoutPulseNumber { get; }
        /// <summary>
        /// Companion to ReadoutPulseNumber; both are unsaved integer cells.
        /// </summary>
        INumericParameter ZeroBasedReadoutPulseNumber { get; }

        /// <summary>
        /// Indicates that results have been reprocessed.
        /// </summary>
        IBooleanParameter ResultsReprocessed { get; }

        /// <summary>
        /// Time versus maximum, average or minimum result.
        /// </summary>
        IWaveformResult Trace { get; }
        /// <summary>
        /// Spectrum of the trend trace, plotted against frequency.
        /// </summary>
        IWaveformResult TraceFft { get; }
        
        /// <summary>
        /// The result type used in the trace.
        /// </summary>
        IEnumParameter<PulseResultType> TraceResultType { get; }

        /// <summary>
        /// The beginning time of the first pulse. This results is local to the UI. 
        /// </summary>
        IScalarResult TriggerPosition { get; }

        /// <summary>
       /// The window length from the beginning of the first pulse to the end of the last pulse. 
       /// The NoteScalarResultItem is only available from UI.
       /// </summary>
        IScalarResult AllPulsesTimeWindow { get; }

        /// <summary>
        /// Pass-through from the measurement results.
        /// </summary>
        IBooleanParameter SelectedPulseGap { get; }
    }
}
