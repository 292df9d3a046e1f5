using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Scale tab of the statistics control panel. The vertical scale cells depend on the selected
    /// result (power or not) and plot type (trend or FFT), so the vertical entries are bound again when
    /// it changes.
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
                SetHorizParameters(value.HorizontalOffset, value.HorizontalScale, value.HorizontalAutoScale);
                m_notifyHelper.Add(value.ResultType, VerticalParametersChanged, true);
                m_notifyHelper.Add(value.PlotType, VerticalParametersChanged, true);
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

        private void VerticalParametersChanged(object sender, EventArgs e)
        {
            SetVerticalParamters(m_parameters.VerticalOffset, m_parameters.VerticalScale, m_parameters.VerticalAutoScale);
        }
    }
}
