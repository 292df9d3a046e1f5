using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Drop-down control bound to the carrier's detector.
    /// </summary>
    public class CarrierDetectionControl : EnumControl<DetectorType>
    {
    }
}
