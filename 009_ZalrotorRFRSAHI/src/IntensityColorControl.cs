using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Selector for the intensity color gradient; all behaviour comes from the EnumControl base class
    /// for IntensityColor values.
    /// </summary>
    public class IntensityColorControl : EnumControl<IntensityColor>
    {
        public IntensityColorControl()
            : base()
        {
        }
    }
}
