using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Interface for results from several different pulse measurements.
    /// </summary>
    public interface IResultsTableResults
    {
        IPulseTrainResults TrainResults { get; }
        ISinglePulseResultCollection SinglePulseResultsArray { get; }

        /// <summary>
        /// The total number of pulses recorded and measured.
        /// </summary>
        INumericParameter TotalNumOfPulses { get; }
        /// <summary>
        /// Computed frequency error for a pulse trace
        /// </summary>
        IScalarResult FrequencyError { get; }
        /// <summary>
        /// Frequency Error mode result
        /// </summary>
        IEnumParameter<PulseFrequencyOffsetType> FrequencyErrorType { get; }

        /// <summary>
        /// True, if the results are valid. False if they aren't.
        /// </summary>
        IBooleanParameter ResultsAreValid { get; }
        /// <summary>
        /// Set when results are recomputed.
        /// </summary>
        IBooleanParameter ResultsReprocessed { get; }

        /// <summary>
        /// Same kind of scalar result as the statistics TriggerPosition and AllPulsesTimeWindow.
        /// </summary>
        IScalarResult TriggerPosition { get; }
        IScalarResult AllPulsesTimeWindow  { get; }

        /// <summary>
        /// Count of pulses added in the latest update.
        /// </summary>
        INumericParameter NumberNewPulses { get;  }
    }
}
