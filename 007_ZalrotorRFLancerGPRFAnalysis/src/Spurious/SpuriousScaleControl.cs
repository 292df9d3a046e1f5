using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Scale tab of the spurious control panel: the power scale and the displayed frequency
    /// range given by its start and stop.
    /// </summary>
    public class SpuriousScaleControl : PowerVerticalScaleControl
    {
        public SpuriousScaleControl() : base()
        {
            this.labelHorizScale.Text = "Start:";
            this.labelHorizOffset.Text = "Stop:";
        }

        public void SetParameters(ILancerAnalysisParameters analysisParameters, ISpuriousParameters parameters)
        {
            ISpuriousScaleParameters scale = parameters.Scale;
            SetPowerVerticalScaling(scale.TopOfGraph, scale.BottomOfGraph, scale.VerticalScale, scale.VerticalAutoScale,
                analysisParameters.PowerUnits);
            VerticalResetScaleParameter = scale.VerticalResetScale;
            SetHorizParameters(scale.FrequencyStop, scale.FrequencyStart, scale.FrequencyAutoScale);
        }
    }
}
