using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Status conditions of the CCDF measurement, by their PI error numbers.
    /// </summary>
    public static class CCDFStatusInfo
    {
        public const int DspCcdfSetup = (int)LancerPIErrors.SetupFailure;
        public const int DspCcdfAnalysis = (int)LancerPIErrors.AnalysisFailure;
        public const int InsufficientInputForAnalysisLength = (int)LancerPIErrors.AnalysisLengthTooLong;
    }
}
