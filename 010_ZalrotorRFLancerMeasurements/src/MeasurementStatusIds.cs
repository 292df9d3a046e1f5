using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Status conditions of the spectrum measurement, by their PI error numbers.
    /// </summary>
    public enum MeasurementStatusIds
    {
        RBWIncreased = (int)LancerPIErrors.RBWIncreased,
        RBWNotAchieved = (int)LancerPIErrors.RBWUnachievable,
        IncompleteMathTraceData = (int)LancerPIErrors.MathTraceCountMismatch,
        UnableToCompute = (int)LancerPIErrors.MathTraceXRangeMismatch,
        RFRangeTooNarrow = (int)LancerPIErrors.RFAcqBWTooNarrow
    }
}
