/*
 * Groups one error vs time run's trace with its peak, peak location and RMS, the analysis start
 * and the trigger position.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Results of an error vs time measurement.
   /// </summary>
   public interface IErrorVsTimeResults
   {
      IWaveformResult Trace { get; }
      IScalarResult Peak { get; }
      IScalarResult PeakLocation { get; }
      IScalarResult RMS { get; }
      /// <summary>
      /// This value and the type below are the pair the frequency offset readout label takes.
      /// </summary>
      IScalarResult FrequencyError { get; }
      IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get; }
      INumericParameter AnalysisStart { get; }
      IScalarResult TriggerPosition { get; }
   }
}
