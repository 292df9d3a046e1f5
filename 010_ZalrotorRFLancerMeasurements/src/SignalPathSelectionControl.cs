using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Selector for the signal path; all behaviour comes from the EnumControl base for SignalPathSelection.
    /// </summary>
    public class SignalPathSelectionControl : EnumControl<SignalPathSelection>
    {
        public SignalPathSelectionControl()
            : base()
        {
        }
    }
}
