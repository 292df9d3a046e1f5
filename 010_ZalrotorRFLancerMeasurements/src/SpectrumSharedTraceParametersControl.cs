/*
 * Extends the trace parameter control with a CISPR warning label that is visible only while the
 * bound CISPR mode parameter is on and the owner has enabled the warning. Setting CISPRMode
 * registers a change handler with an IsdbNotifyHelper, which is disposed along with the control.
 * Both setters and the handler re-evaluate the label through one method.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumSharedTraceParametersControl : TraceParametersControl
    {
        private IBooleanParameter cisprMode;
        private bool enableCisprWarning;

        /// <summary>
        /// Cached value of the CISPR mode parameter. It is updated only by the change handler and
        /// stays false until that handler runs.
        /// </summary>
        private bool cisprModeEnabled;

        IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public SpectrumSharedTraceParametersControl()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The notify helper is disposed only on explicit disposal, before the designer components
        /// and the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                helper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public IBooleanParameter CISPRMode
        {
            set
            {
                cisprMode = value;
                // The handler is registered before helper.Initialize is called.
                helper.Add(cisprMode, OnCISPRModeChanged, true);
                helper.Initialize();
            }
        }

        public bool EnableCISPRWarning
        {
            set
            {
                enableCisprWarning = value;
                UpdateWarningMessage();
            }
        }

        private void OnCISPRModeChanged(object sender, EventArgs e)
        {
            cisprModeEnabled = cisprMode.Value;
            UpdateWarningMessage();
        }

        private void UpdateWarningMessage()
        {
            // Example: CISPR mode on with the warning disabled hides the label; both true shows
            // it.
            labelCISPRWarning.Visible = (cisprModeEnabled && enableCisprWarning);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelCISPRWarning;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelCISPRWarning = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // eecDetection
            // 
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            // 
            // eecProcessing
            // 
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            // 
            // checkBoxCount
            // 
            this.checkBoxCount.Location = new System.Drawing.Point(320, 106);
            // 
            // labelCISPRWarning
            // 
            this.labelCISPRWarning.Location = new System.Drawing.Point(194, 55);
            this.labelCISPRWarning.Name = "labelCISPRWarning";
            this.labelCISPRWarning.Size = new System.Drawing.Size(158, 33);
            this.labelCISPRWarning.TabIndex = 68;
            this.labelCISPRWarning.Text = "All Spectrum/Spectrogram traces using CISPR";
            this.labelCISPRWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelCISPRWarning.Visible = false;
            // 
            // SpectrumSharedTraceParametersControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelCISPRWarning);
            this.Name = "SpectrumSharedTraceParametersControl";
            this.Controls.SetChildIndex(this.checkBoxCount, 0);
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
            this.Controls.SetChildIndex(this.labelCISPRWarning, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
