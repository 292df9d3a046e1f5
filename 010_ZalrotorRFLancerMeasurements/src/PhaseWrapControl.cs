using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Selector for the phase wrap mode; all behaviour comes from the EnumControl base for PhaseWrap.
    /// </summary>
    public class PhaseWrapControl : EnumControl<PhaseWrap>
    {
        public PhaseWrapControl()
            : base()
        {
        }
    }
}
