using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Status conditions of the phase noise measurement, by their PI error numbers.
    /// </summary>
    public enum StatusConditions
    {
        InvalidMeasSetup = (int)LancerPIErrors.SetupFailure,
        CarrierNotFound = (int)LancerPIErrors.CarrierNotFound,
        DataAcquFail = (int)LancerPIErrors.AnalysisFailure,
        InsuffData = (int)LancerPIErrors.AcqDataTooShort
    }
}
