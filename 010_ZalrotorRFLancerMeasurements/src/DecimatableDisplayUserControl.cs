/*
 * Adds a max-trace-points selector and a "Decimating" label to the base display control, and shows
 * the label only while a supplied decimation factor is above 1. Both inputs arrive through
 * write-only properties. The trace-points parameter goes straight to the selector. The decimation
 * setting is watched for ValueChanged through an IsdbNotifyHelper, which is released in Dispose.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// DecimatableDisplayUserControl.
    /// </summary>
    public class DecimatableDisplayUserControl : DisplayUserControl
    {
        private System.ComponentModel.IContainer components;
        protected MaxTracePointsControl maxTracePointsControl1;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label labelDecimating;

        /// <summary>
        /// Holds the registration made in DecimationFactorParameter and is disposed together with
        /// the designer components in Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IReadOnlyNumericSetting decimationFactor;

        public DecimatableDisplayUserControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }

        /// <summary>
        /// The MaxTracePoints parameter.
        /// </summary>
        public IEnumParameter<MaxTracePoints> MaxTraceParameter
        {
            set { maxTracePointsControl1.Parameter = value; }
        }

        /// <summary>
        /// The decimation factor.
        /// </summary>
        public IReadOnlyNumericSetting DecimationFactorParameter
        {
            set
            {
                decimationFactor = value;
                // Registers OnDecimationFactorChange for the setting's ValueChanged event and then
                // calls Initialize on the helper; the field is assigned first because the handler
                // reads it.
                helper.Add(decimationFactor, "ValueChanged", new EventHandler(OnDecimationFactorChange), true);
                helper.Initialize();
            }
        }

        /// <summary>
        /// Called when the decimation factor has changed.
        /// </summary>
        private void OnDecimationFactorChange(object sender, EventArgs e)
        {
            // A factor of 1 or less hides the label, so a factor of 1 shows nothing while a factor
            // of 4 shows "Decimating".
            labelDecimating.Visible = decimationFactor.Value > 1;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                helper.Dispose();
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
            this.labelDecimating = new System.Windows.Forms.Label();
            this.maxTracePointsControl1 = new MaxTracePointsControl();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(207, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 14);
            this.label1.TabIndex = 5;
            this.label1.Text = "Max trace points:";
            // 
            // labelDecimating
            // 
            this.labelDecimating.AutoSize = true;
            this.labelDecimating.Location = new System.Drawing.Point(437, 22);
            this.labelDecimating.Name = "labelDecimating";
            this.labelDecimating.Size = new System.Drawing.Size(67, 14);
            this.labelDecimating.TabIndex = 6;
            this.labelDecimating.Text = "Decimating";
            // 
            // maxTracePointsControl1
            // 
            this.maxTracePointsControl1.AbbreviatedNames = false;
            this.maxTracePointsControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.maxTracePointsControl1.FormattingEnabled = true;
            this.maxTracePointsControl1.Location = new System.Drawing.Point(316, 19);
            this.maxTracePointsControl1.Name = "maxTracePointsControl1";
            this.maxTracePointsControl1.Size = new System.Drawing.Size(115, 22);
            this.maxTracePointsControl1.TabIndex = 4;
            // 
            // DecimatableDisplayUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelDecimating);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.maxTracePointsControl1);
            this.Name = "DecimatableDisplayUserControl";
            this.Controls.SetChildIndex(this.maxTracePointsControl1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelDecimating, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
