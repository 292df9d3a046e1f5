using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Lets the pulse result cells ask a units value whether it is a power unit.
    /// </summary>
    public static class UnitsTypeExtensions
    {
        public static bool IsPower(this UnitsType units)
        {
            return UnitsTypeHelper.IsPower(units);
        }
    }
}
