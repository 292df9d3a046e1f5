using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Status conditions of the channel power measurements, by their PI error numbers.
    /// </summary>
    public static class ResultsMessages
    {
        public const int RBWCoerced = (int)LancerPIErrors.RBWDecreased;
        public const int AveragingDone = (int)LancerPIErrors.MeasuringNoise;
        public const int AnalysisFailure = (int)LancerPIErrors.AnalysisFailure;
        public const int InsufficientData = (int)LancerPIErrors.AcqDataTooShort;
    }
}
