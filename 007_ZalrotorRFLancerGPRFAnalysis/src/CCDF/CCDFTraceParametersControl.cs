/*
 * Lets the user pick which of three CCDF traces the trace parameter panel edits, and keeps the
 * combo box and the save and freeze controls in step with the traces' Active cells. Setting Traces
 * subscribes to each trace's Active cell through m_notifyHelper. DoActiveValueChangedActions then
 * reselects the combo entry for the first active trace and passes that trace to
 * SetTraceParameters. Choosing a combo entry does not change the display directly; it writes true
 * to that trace's Active cell. Traces must be set before either handler runs, since both
 * dereference m_traces.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public partial class CCDFTraceParametersControl : TraceParametersControl
    {
        /// <summary>
        /// Positions of the three entries in comboBoxSelectedTrace, in the order the designer adds
        /// them.
        /// </summary>
        const int IndexTrace1 = 0;
        const int IndexTrace2 = 1;
        const int IndexTrace3 = 2;

        /// <summary>
        /// Owned by this control and disposed in its Dispose override.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public CCDFTraceParametersControl()
        {
            InitializeComponent();
        }

        public ICCDFTraces Traces
        {
            set
            {
                m_traces = value;

                m_notifyHelper.Add(m_traces.Trace1.Active, Active_ValueChanged, false);
                m_notifyHelper.Add(m_traces.Trace2.Active, Active_ValueChanged, false);
                m_notifyHelper.Add(m_traces.Trace3.Active, Active_ValueChanged, true);
                m_notifyHelper.Initialize();
            }
        }

        private void SetupDisplayDetails()
        {
            // Checked in order Trace1, Trace2, Trace3, so the first active trace wins; with Trace1
            // and Trace3 both active, index 0 is selected. If none is active, m_selectedTrace and
            // the combo index keep their earlier values.
            if (m_traces.Trace1.Active.Value)
            {
                m_selectedTrace = m_traces.Trace1;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace1;
            }
            else if (m_traces.Trace2.Active.Value)
            {
                m_selectedTrace = m_traces.Trace2;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace2;
            }
            else if (m_traces.Trace3.Active.Value)
            {
                m_selectedTrace = m_traces.Trace3;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace3;
            }

            // The third trace offers no freeze, save or saved-trace controls, so all five are
            // hidden while it is selected.
            bool tracesFrozenVisible = (m_selectedTrace != m_traces.Trace3);

            pcbFreezeTrace.Visible = tracesFrozenVisible;
            buttonSaveTrace.Visible = tracesFrozenVisible;
            checkBoxSavedTrace.Visible = tracesFrozenVisible;
            textBoxSavedTrace.Visible = tracesFrozenVisible;
            buttonBrowse.Visible = tracesFrozenVisible;
        }

        protected override void DoActiveValueChangedActions()
        {
            SetupDisplayDetails();
            SetTraceParameters(m_selectedTrace);
        }

        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IgnoreSelectedTraceIndexChanged)
            {
                return;
            }

            // Only marks the chosen trace active; the display is refreshed later by the
            // active-change handling. Any other index, including -1 for no selection, is ignored.
            switch (comboBoxSelectedTrace.SelectedIndex)
            {
                case IndexTrace1:
                    m_traces.Trace1.Active.Value = true;
                    break;
                case IndexTrace2:
                    m_traces.Trace2.Active.Value = true;
                    break;
                case IndexTrace3:
                    m_traces.Trace3.Active.Value = true;
                    break;
                default:
                    break;
            }
        }

        ICCDFTraces m_traces;
        ITraceParameters m_selectedTrace;
    }
}
