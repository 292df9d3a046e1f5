using Zalrotor.RF.RSA.PiNativeWrapperdll;

namespace PulseAnalysis
{
    /// <summary>
    /// Implements IPI with no state of its own; the constructor does nothing.
    /// </summary>
    public class PI : IPI
    {
        public PI()
        {
        }
    }
}
