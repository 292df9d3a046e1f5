using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Drop-down control bound to the PowerReferenceSelection enumeration values.
    /// </summary>
    public class PowerReferenceControl : EnumControl<PowerReferenceSelection>
    {
    }
}
