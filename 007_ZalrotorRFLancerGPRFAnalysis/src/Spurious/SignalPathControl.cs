using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Drop-down control bound to the SignalPathSelection enumeration values.
    /// </summary>
    public class SignalPathControl : EnumControl<SignalPathSelection>
    {
    }
}
