using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Scale tab of the pulse trace control panel. The vertical scale cells depend on the selected
    /// result (power or not), so the vertical entries are bound again when
    /// it changes.
    /// </summary>
    public class PulseTraceScaleControl : ScaleControl
    {
        private IPulseTraceParameters m_parameters;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public PulseTraceScaleControl() : base()
        {
        }

        public IPulseTraceParameters Parameters
        {
            set
            {
                m_parameters = value;
                SetHorizParameters(value.HorizontalOffset, value.HorizontalScale, value.HorizontalAutoScale);
                m_notifyHelper.Add(value.ResultType, VerticalParametersChanged, true);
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
