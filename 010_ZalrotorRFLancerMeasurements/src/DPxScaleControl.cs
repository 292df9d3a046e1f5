/*
 * Adds a signal-density color-scale group beside the inherited power and frequency scale panels.
 * SetScalingParameters wires everything: it passes graph limits, units and frequency settings to
 * the base class, then binds the color entry boxes to the bitmap trace limits.
 */
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public partial class DPxScaleControl : Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl
    {
        /// <summary>
        /// Null until SetScalingParameters stores it.
        /// </summary>
        IDPSAParameters parameters;

        public DPxScaleControl()
        {
            InitializeComponent();
        }

        public void SetScalingParameters(IDPSAParameters parameters,
            ILancerAnalysisParameters systemParameters,
            IGlobalHIParameters hiParameters)
        {
            this.parameters = parameters;
            this.SetPowerVerticalScaling(parameters.TopOfGraph, parameters.BottomOfGraph, parameters.VertScale, 
                parameters.VerticalAutoScale, systemParameters.PowerUnits);
            this.SetHorizParameters(parameters.FrequencyOffset, parameters.FrequencyScale, parameters.FrequencyResetScale, false);
            necColorMin.Parameter = this.parameters.Traces.BitmapTrace.ColorMin;
            necColorMax.Parameter = this.parameters.Traces.BitmapTrace.ColorMax;
            // The scheme picker and the legend get the same gradient parameter, so both reflect
            // one shared setting.
            this.eecColorScheme.Parameter = hiParameters.IntensityColorGradient;
            this.colorLegend.IntensityColorParameter = hiParameters.IntensityColorGradient;
        }
    }
}
