using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// Status conditions of the OBW measurement, by their PI error numbers.
    /// </summary>
    public enum StatusCodes
    {
        ApplicationDefaultSettingsAdjustment = (int)LancerPIErrors.RBWDecreased,
        InternalError = (int)LancerPIErrors.OBWAcqBWTooSmallRBW,
        AcquisitionBandwidthTooSmall = (int)LancerPIErrors.OBWAcqBWTooSmall,
        NotEnoughDataCouldNotComplete = (int)LancerPIErrors.AnalysisFailure,
        RBW_Requirement_Not_Met = (int)LancerPIErrors.RBWIncreased,
        RBW_Requirements_Violate_Hardware_Capabilities = (int)LancerPIErrors.RBWUnachievable
    }
}
