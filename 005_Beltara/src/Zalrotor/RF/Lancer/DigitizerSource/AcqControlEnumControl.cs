using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// An enumeration control for the acquisition control parameter: whether the acquisition
    /// settings follow the analysis automatically or are set by hand.
    /// </summary>
    public class AcqControlEnumControl : EnumControl<AcqControl>
    {
        public AcqControlEnumControl()
        {
        }
    }
}
