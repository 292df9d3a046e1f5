/*
 * A WinForms panel for spectrogram trace settings, built on the shared spectrum trace panel. It
 * hides the enable and count controls, relabels the function parameter as update time and adds a
 * selected-line readout. Assigning Parameters binds the controls to the model and subscribes to
 * processing changes. Those changes show or hide the update-time field, and the notify helper is
 * disposed with the control.
 */
using Zalrotor.RF.RSA.HI;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Summary description for SpectrogramTraceParametersControl.
    /// </summary>
    public class SpectrogramTraceParametersControl : SpectrumSharedTraceParametersControl
    {
        private System.ComponentModel.Container components = null;

        private ISpectrogramParameters parameters;
        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper helper = new Zalrotor.RF.RSA.Shared.IsdbNotifyHelper();

        public SpectrogramTraceParametersControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // We need to enable this from SharedTraceControl.
            this.EnableTraceVisible = false;
            // Hiding the count checkbox and enable control leaves the processing, detection and
            // update-time controls inherited from the shared panel.
            this.EnableCountCheckboxVisible = false;

            // Change label from Functional Parameter to Update Time in spectrogram
            this.labelFunctionParameter.Text = "Time (Minutes):";
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The helper is disposed only on explicit disposal, which ends its model subscriptions
            // along with the designer components.
            if (disposing)
            {
                ((IDisposable)helper).Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();

            this.labelSelectedLineData = new Zalrotor.RF.RSA.HI.StringParameterLabel();

            this.SuspendLayout();

            // 
            // DetectionControl
            // 
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            // 
            // Processing compo box
            // 
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 14);
            this.label1.TabIndex = 16;
            this.label1.Text = "Selected Line:";
            // 
            // labelSelectedLineData
            // 
            this.labelSelectedLineData.Location = new System.Drawing.Point(16, 29);
            this.labelSelectedLineData.Name = "labelSelectedLineData";
            this.labelSelectedLineData.Size = new System.Drawing.Size(160, 16);
            this.labelSelectedLineData.TabIndex = 17;
            this.Controls.Add(this.labelSelectedLineData);
            this.Controls.Add(this.label1);
            this.Name = "SpectrogramTraceParametersControl";

            this.Controls.SetChildIndex(this.checkBoxCount, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelSelectedLineData, 0);
            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public ISpectrogramParameters Parameters
        {
            set
            {
                parameters = value;

                // The value must be non-null with a trace; its processing and detection parameters
                // drive the shared controls through SetTraceParameters.
                ISpectrogramTraceParameters tp = parameters.Traces.Trace;

                SetTraceParameters(tp, tp.Processing, tp.Detection);

                // attach measurement specific controls to model
                necFunctionParameter.Parameter = tp.UpdateTime;
                // The selected-line label follows the model's selected line time, so it updates
                // without extra handlers here.
                labelSelectedLineData.Parameter = value.SelectedLineTime;

                this.CISPRMode = parameters.CISPRMode;

                this.EnableCISPRWarning = true;

                // Hide the update time setting if processing set to none
                this.helper.Add(tp.Processing, "ValueChanged", new EventHandler(Processing_ValueChanged), true);

                // The helper is initialized after the processing subscription is registered.
                this.helper.Initialize();

            }
        }

        /// <summary>
        /// Processing None hides both the update-time field and its label; any other processing
        /// value shows both.
        /// </summary>
        private void Processing_ValueChanged(object sender, EventArgs e)
        {
            TraceProcessing processingValue = (TraceProcessing)parameters.Traces.Trace.Processing.Value;
            if (processingValue == TraceProcessing.None)
            {
                this.necFunctionParameter.Visible = false;
                this.labelFunctionParameter.Visible = false;
            }
            else
            {
                this.necFunctionParameter.Visible = true;
                this.labelFunctionParameter.Visible = true;
            }
        }

        private Label label1;
        private StringParameterLabel labelSelectedLineData;
    }
}
