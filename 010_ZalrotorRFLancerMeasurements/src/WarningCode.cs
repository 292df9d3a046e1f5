using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Math trace warnings of the DPX spectrum measurement, by their PI error numbers.
    /// </summary>
    public enum WarningCode
    {
        MathTraceInvalid = (int)LancerPIErrors.MathTraceXRangeMismatch,
        MathTraceTruncated = (int)LancerPIErrors.MathTraceCountMismatch
    }
}
