/*
 * Lets the user pick how the frequency offset is obtained and enter a manual offset. The
 * write-only Parameters setter hands two entries the matching members of an IPulseParameters set.
 * InitializeComponent, run by the constructor, must create the entries before that setter is used.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Freq Estimation tab of the pulse control panels: whether the carrier frequency offset is
    /// estimated from the pulses or entered by hand, and the manual offset.
    /// </summary>
    public class FreqEstimationControl : System.Windows.Forms.UserControl
    {
        private PulseFrequencyOffsetTypeControl frequencyOffsetTypeControl;
        private System.Windows.Forms.Label labelFrequencyOffsetTypeControl;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necManualFrequencyOffset;
        private System.Windows.Forms.Label labelNecManualFrequencyOffset;

        public FreqEstimationControl()
        {
            InitializeComponent();
        }

        public IPulseParameters Parameters
        {
            set
            {
                // A null value throws NullReferenceException here, before either entry is bound.
                frequencyOffsetTypeControl.Parameter = value.FrequencyOffsetType;
                necManualFrequencyOffset.Parameter = value.ManualFrequencyOffset;
            }
        }


        private void InitializeComponent()
        {
            this.frequencyOffsetTypeControl = new PulseFrequencyOffsetTypeControl();
            this.labelFrequencyOffsetTypeControl = new System.Windows.Forms.Label();
            this.necManualFrequencyOffset = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecManualFrequencyOffset = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelFrequencyOffsetTypeControl
            // 
            this.labelFrequencyOffsetTypeControl.AutoSize = true;
            this.labelFrequencyOffsetTypeControl.Location = new System.Drawing.Point(12, 12);
            this.labelFrequencyOffsetTypeControl.Name = "labelFrequencyOffsetTypeControl";
            this.labelFrequencyOffsetTypeControl.Text = "Freq Offset:";
            // 
            // frequencyOffsetTypeControl
            // 
            this.frequencyOffsetTypeControl.Location = new System.Drawing.Point(12, 30);
            this.frequencyOffsetTypeControl.Name = "frequencyOffsetTypeControl";
            this.frequencyOffsetTypeControl.Size = new System.Drawing.Size(130, 22);
            this.frequencyOffsetTypeControl.TabIndex = 0;
            // 
            // labelNecManualFrequencyOffset
            // 
            this.labelNecManualFrequencyOffset.AutoSize = true;
            this.labelNecManualFrequencyOffset.Location = new System.Drawing.Point(12, 64);
            this.labelNecManualFrequencyOffset.Name = "labelNecManualFrequencyOffset";
            this.labelNecManualFrequencyOffset.Text = "Manual Offset:";
            // 
            // necManualFrequencyOffset
            // 
            this.necManualFrequencyOffset.Location = new System.Drawing.Point(12, 82);
            this.necManualFrequencyOffset.Name = "necManualFrequencyOffset";
            this.necManualFrequencyOffset.Size = new System.Drawing.Size(130, 22);
            this.necManualFrequencyOffset.TabIndex = 1;
            // 
            // FreqEstimationControl
            // 
            this.Controls.Add(this.labelFrequencyOffsetTypeControl);
            this.Controls.Add(this.frequencyOffsetTypeControl);
            this.Controls.Add(this.labelNecManualFrequencyOffset);
            this.Controls.Add(this.necManualFrequencyOffset);
            this.Name = "FreqEstimationControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
