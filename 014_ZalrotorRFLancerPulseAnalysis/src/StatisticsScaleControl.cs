using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Scale tab of the statistics control panel. The vertical scale cells depend on the selected
    /// result (power or not) and plot type (trend or FFT), the horizontal ones on the plot type, so
    /// the entries are bound again when either changes.
    /// </summary>
    public class StatisticsScaleControl : ScaleControl
    {
        private IStatisticsParameters m_parameters;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public StatisticsScaleControl() : base()
        {
        }

        public IStatisticsParameters Parameters
        {
            set
            {
                m_parameters = value;
                m_notifyHelper.Add(value.ResultType, ScaleParametersChanged, true);
                m_notifyHelper.Add(value.PlotType, ScaleParametersChanged, true);
                m_notifyHelper.Initialize();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ScaleParametersChanged(object sender, EventArgs e)
        {
            SetHorizParameters(m_parameters.HorizontalOffset, m_parameters.HorizontalScale, m_parameters.HorizontalAutoScale);
            SetVerticalParamters(m_parameters.VerticalOffset, m_parameters.VerticalScale, m_parameters.VerticalAutoScale);
        }
    }
}
