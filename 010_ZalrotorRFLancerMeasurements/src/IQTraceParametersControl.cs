using System;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Trace settings of RF I&amp;Q versus time: the I or the Q trace, chosen with two buttons,
    /// is shown in the trace controls.
    /// </summary>
    public class IQTraceParametersControl : TraceParametersControl
    {
        private RadioButton radioButtonI;
        private RadioButton radioButtonQ;
        private IIQVsTimeParameters m_iqParameters;

        public IQTraceParametersControl()
        {
            InitializeIQComponent();
        }

        /// <summary>
        /// The I trace is shown first; the buttons switch between the two traces.
        /// </summary>
        public IIQVsTimeParameters IQParameters
        {
            set
            {
                m_iqParameters = value;
                radioButtonI.Checked = true;
            }
        }

        private void OnTraceSelected(object sender, EventArgs e)
        {
            RadioButton button = sender as RadioButton;
            // A switch raises CheckedChanged on both buttons, including the one being unchecked.
            // Only the newly checked button passes this test, so each switch sets the trace once.
            if (m_iqParameters == null || button == null || !button.Checked)
                return;
            ISignalVsTimeTraceParameters trace = button == radioButtonI ? m_iqParameters.ITrace : m_iqParameters.QTrace;
            // The chosen trace is passed together with its own function and detection settings.
            SetTraceParameters(trace, trace.MultiTraceProcessing, trace.Detection);
        }

        private void InitializeIQComponent()
        {
            this.radioButtonI = new RadioButton();
            this.radioButtonQ = new RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonI
            // 
            this.radioButtonI.Size = new System.Drawing.Size(36, 20);
            this.radioButtonI.Location = new System.Drawing.Point(8, 4);
            this.radioButtonI.Name = "radioButtonI";
            this.radioButtonI.Text = "I";
            // Both buttons share one handler, which tells them apart by sender. Because they sit
            // in the same container, checking one unchecks the other.
            this.radioButtonI.CheckedChanged += new EventHandler(OnTraceSelected);
            // 
            // radioButtonQ
            // 
            this.radioButtonQ.Size = new System.Drawing.Size(36, 20);
            this.radioButtonQ.Location = new System.Drawing.Point(48, 4);
            this.radioButtonQ.Name = "radioButtonQ";
            this.radioButtonQ.Text = "Q";
            this.radioButtonQ.CheckedChanged += new EventHandler(OnTraceSelected);
            // 
            // IQTraceParametersControl
            // 
            this.Controls.Add(this.radioButtonI);
            this.Controls.Add(this.radioButtonQ);
            this.Name = "IQTraceParametersControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
