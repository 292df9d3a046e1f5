using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Scale tab of the phase noise control panel: the vertical scale and position, and the
    /// log frequency axis given by its start and stop offsets.
    /// </summary>
    public class PhaseNoiseScaleControl : ScaleControl
    {
        public PhaseNoiseScaleControl() : base()
        {
            this.labelHorizScale.Text = "Start:";
            this.labelHorizOffset.Text = "Stop:";
        }

        public IPhaseNoiseParameters Parameters
        {
            set
            {
                SetHorizParameters(value.Scale.DisplayStop, value.Scale.DisplayStart, value.Scale.HorizontalResetScale);
                SetVerticalParamters(value.Scale.TopOfGraph, value.Scale.VerticalScale, value.Scale.VerticalAutoScale);
            }
        }
    }
}
