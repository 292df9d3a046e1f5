using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    // IPulseTrainResults this is what system modules need access to
    // -------------------------------------------------------------------------
    public interface IPulseTrainResults
    {
        // methods
        // --------------
        // returns the result via the passed in storage as well as the IScalarResult property
        // for consumers that support both; NOTE - array results in the collections are what are returned to the caller
        IScalarResult GetResult(PulseResultType resultType, StatisticsType statisticsType);
        
        // Get an FFT results
        FFTTraceResultStatus GetFFTTraceResult(PulseResultType resultType, ImplicitXWaveform waveform, out double xStart, out double xLength);    

        // Get the results directly
        IScalarResult FrequencyError { get; }

        /// <summary>
        /// Count of pulses accumulated so far, returned as a scalar result like the measured
        /// values.
        /// </summary>
        IScalarResult CumulativeNofPulses { get; }

        /// <summary>
        /// Threshold level used to decide when a pulse is on, exposed alongside the measured
        /// results.
        /// </summary>
        IScalarResult OnThreshold { get; }

        // Expose when the TX power is valid or not from the PulseTrainAnalysis module 
        bool AverageTxInvalid(PulseResultType resultType);
    }
}
