using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Status conditions of the amplitude versus time measurement, by their PI error numbers.
    /// </summary>
    internal static class StatusMessage
    {
        public const int UserSetSpan = (int)LancerPIErrors.TDBWActual;
        public const int AnalysisFailure = (int)LancerPIErrors.AnalysisFailure;
        public const int DSPLSetupError = (int)LancerPIErrors.SetupFailure;
        public const int MathOperandNotSelectedError = (int)LancerPIErrors.MathTraceCountMismatch;
        public const int MathOperandOutOfDomainError = (int)LancerPIErrors.MathTraceXRangeMismatch;
    }
}
