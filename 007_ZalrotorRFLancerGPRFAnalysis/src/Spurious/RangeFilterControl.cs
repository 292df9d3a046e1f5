using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Drop-down control bound to a range's filter shape.
    /// </summary>
    public class RangeFilterControl : EnumControl<Filter>
    {
    }
}
