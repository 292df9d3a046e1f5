using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
   /// <summary>
   /// Status conditions of the digital demod measurement, by their PI error numbers.
   /// </summary>
   internal enum MeasurementInfoMsg
   {
      /// <summary>The demodulation failed (no burst, sync word not found, DSP error).</summary>
      AnalysisFailure = (int)LancerPIErrors.AnalysisFailure,
      /// <summary>The analysis window was cut to fit the record.</summary>
      AnalysisDataClipping = (int)LancerPIErrors.AnalysisLengthTooLong,
   }
}
