/*
 * Lists the scalar results of one signal quality run. These are EVM, magnitude error and phase
 * error as RMS and peak values with peak locations, several also in dB. The list also has the
 * frequency error, gain imbalance, quadrature error, current average, rho and carrier feedthrough.
 */
using Zalrotor.RF.RSA.Shared;
using dt302 = Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Results of the signal quality measurement.
   /// </summary>
   public interface ISignalQualityResults
   {
      IScalarResult RMSEVM { get; }
      IScalarResult RMSEVMDB { get; }
      IScalarResult PeakEVM { get; }
      IScalarResult PeakEVMDB { get; }
      IScalarResult PeakEVMLocation { get; }
      IScalarResult RMSMERDB { get; }
      IScalarResult RMSMagnitudeError { get; }
      IScalarResult RMSMagnitudeErrorDB { get; }
      IScalarResult PeakMagnitudeError { get; }
      IScalarResult PeakMagnitudeErrorDB { get; }
      IScalarResult PeakMagnitudeErrorLocation { get; }
      IScalarResult RMSPhaseError { get; }
      IScalarResult PeakPhaseError { get; }
      IScalarResult PeakPhaseErrorLocation { get; }
      IScalarResult FrequencyError { get; }
      IEnumParameter<dt302.GPFrequencyErrorType> FrequencyErrorType { get; }
      IScalarResult GainImbalance { get; }
      IScalarResult QuadratureError { get; }
      IScalarResult CurrentAverage { get; }
      IScalarResult RHO { get; }
      IScalarResult CarrierFeedthrough { get; }
   }
}
