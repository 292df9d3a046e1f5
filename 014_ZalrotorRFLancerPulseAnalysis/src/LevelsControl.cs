/*
 * Lets the user choose three pulse measurement settings and keeps them in two-way sync with an
 * IPulseParameters: how the 100% level is found, whether the 50% level is taken in voltage or
 * power, and the 10–90% or 20–80% rise/fall points. Setting Parameters registers one change
 * callback per setting with the notify helper and then initializes it. Each callback checks the
 * radio button that matches the parameter's current value. In the other direction, CheckedChanged
 * handlers write the user's pick back to the parameter. Parameters must be set before any wired
 * radio button changes, because those handlers dereference the stored parameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// LevelsControl class.
    /// Controls the how/where to set the 0% and 100%
    /// power threshold measurement points.
    public class LevelsControl : System.Windows.Forms.UserControl
    {
        #region Private Designer Fields

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbIndependent;
        private System.Windows.Forms.RadioButton rbPulseAverageAmplitude;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbFiftyPercentPower;
        private System.Windows.Forms.RadioButton rbFiftyPercentVoltage;
        private System.Windows.Forms.RadioButton rbRiseFallTwentyEighty;
        private System.Windows.Forms.RadioButton rbRiseFallTenNinety;
        /// <summary>
        /// Owned by this control and released in Dispose, so the registrations made in the
        /// Parameters setter end with the control.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();  

        #endregion Private Designer Fields

        #region Private Data Members

        /// <summary>
        /// Stays null until the Parameters setter runs; the three CheckedChanged handlers read it
        /// without a null check.
        /// </summary>
        private IPulseParameters parameters;
        private System.ComponentModel.IContainer components;

        #endregion Private Data Members

        #region Inherited Methods

        /// Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Runs only on explicit disposal (disposing true), after the designer components
                // and before the base control is disposed.
                helper.Dispose(); 
            }
            base.Dispose(disposing);
        }

        #endregion Inherited Methods

        /// Standard designer generated method
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LevelsControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.rbIndependent = new System.Windows.Forms.RadioButton();
            this.rbPulseAverageAmplitude = new System.Windows.Forms.RadioButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbFiftyPercentPower = new System.Windows.Forms.RadioButton();
            this.rbFiftyPercentVoltage = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rbRiseFallTwentyEighty = new System.Windows.Forms.RadioButton();
            this.rbRiseFallTenNinety = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.rbIndependent);
            this.groupBox1.Controls.Add(this.rbPulseAverageAmplitude);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Location = new System.Drawing.Point(9, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(297, 130);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "100% Level";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(31, 79);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 31);
            this.label2.TabIndex = 4;
            this.label2.Text = "Independent (adjust for droop)";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(28, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 33);
            this.label1.TabIndex = 3;
            this.label1.Text = "Pulse Average Amplitude";
            // 
            // rbIndependent
            // 
            this.rbIndependent.AutoSize = true;
            this.rbIndependent.Location = new System.Drawing.Point(7, 86);
            this.rbIndependent.Name = "rbIndependent";
            this.rbIndependent.Size = new System.Drawing.Size(14, 13);
            this.rbIndependent.TabIndex = 2;
            this.rbIndependent.TabStop = true;
            this.rbIndependent.UseVisualStyleBackColor = true;
            // 
            // rbPulseAverageAmplitude
            // 
            this.rbPulseAverageAmplitude.AutoSize = true;
            this.rbPulseAverageAmplitude.Location = new System.Drawing.Point(7, 35);
            this.rbPulseAverageAmplitude.Name = "rbPulseAverageAmplitude";
            this.rbPulseAverageAmplitude.Size = new System.Drawing.Size(14, 13);
            this.rbPulseAverageAmplitude.TabIndex = 1;
            this.rbPulseAverageAmplitude.TabStop = true;
            this.rbPulseAverageAmplitude.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.rbPulseAverageAmplitude.UseVisualStyleBackColor = true;
            this.rbPulseAverageAmplitude.CheckedChanged += new System.EventHandler(this.rbPulseAverageAmplitude_CheckedChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.ImageLocation = "";
            this.pictureBox1.Location = new System.Drawing.Point(166, 16);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(113, 101);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbFiftyPercentPower);
            this.groupBox2.Controls.Add(this.rbFiftyPercentVoltage);
            this.groupBox2.Location = new System.Drawing.Point(318, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(121, 130);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "50% Level";
            // 
            // rbFiftyPercentPower
            // 
            this.rbFiftyPercentPower.AutoSize = true;
            this.rbFiftyPercentPower.Location = new System.Drawing.Point(19, 86);
            this.rbFiftyPercentPower.Name = "rbFiftyPercentPower";
            this.rbFiftyPercentPower.Size = new System.Drawing.Size(60, 18);
            this.rbFiftyPercentPower.TabIndex = 1;
            this.rbFiftyPercentPower.TabStop = true;
            this.rbFiftyPercentPower.Text = "Power";
            this.rbFiftyPercentPower.UseVisualStyleBackColor = true;
            // 
            // rbFiftyPercentVoltage
            // 
            this.rbFiftyPercentVoltage.AutoSize = true;
            this.rbFiftyPercentVoltage.Location = new System.Drawing.Point(19, 35);
            this.rbFiftyPercentVoltage.Name = "rbFiftyPercentVoltage";
            this.rbFiftyPercentVoltage.Size = new System.Drawing.Size(67, 18);
            this.rbFiftyPercentVoltage.TabIndex = 0;
            this.rbFiftyPercentVoltage.TabStop = true;
            this.rbFiftyPercentVoltage.Text = "Voltage";
            this.rbFiftyPercentVoltage.UseVisualStyleBackColor = true;
            this.rbFiftyPercentVoltage.CheckedChanged += new System.EventHandler(this.rbFiftyPercentVoltage_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rbRiseFallTwentyEighty);
            this.groupBox3.Controls.Add(this.rbRiseFallTenNinety);
            this.groupBox3.Location = new System.Drawing.Point(463, 4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(121, 130);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Rise/Fall Levels";
            // 
            // rbRiseFallTwentyEighty
            // 
            this.rbRiseFallTwentyEighty.AutoSize = true;
            this.rbRiseFallTwentyEighty.Location = new System.Drawing.Point(16, 86);
            this.rbRiseFallTwentyEighty.Name = "rbRiseFallTwentyEighty";
            this.rbRiseFallTwentyEighty.Size = new System.Drawing.Size(77, 18);
            this.rbRiseFallTwentyEighty.TabIndex = 1;
            this.rbRiseFallTwentyEighty.TabStop = true;
            this.rbRiseFallTwentyEighty.Text = "20 - 80%";
            this.rbRiseFallTwentyEighty.UseVisualStyleBackColor = true;
            // 
            // rbRiseFallTenNinety
            // 
            this.rbRiseFallTenNinety.AutoSize = true;
            this.rbRiseFallTenNinety.Location = new System.Drawing.Point(16, 35);
            this.rbRiseFallTenNinety.Name = "rbRiseFallTenNinety";
            this.rbRiseFallTenNinety.Size = new System.Drawing.Size(77, 18);
            this.rbRiseFallTenNinety.TabIndex = 0;
            this.rbRiseFallTenNinety.TabStop = true;
            this.rbRiseFallTenNinety.Text = "10 - 90%";
            this.rbRiseFallTenNinety.UseVisualStyleBackColor = true;
            this.rbRiseFallTenNinety.CheckedChanged += new System.EventHandler(this.rbRiseFallTenNinety_CheckedChanged);
            // 
            // LevelsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "LevelsControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        /// Constructor
        public LevelsControl()
        {
            InitializeComponent();
        }           

        #region Public Properties

        /// Parameters this control will work on.
        public IPulseParameters Parameters
        {
            set
            {
                // Set up our UI interactions.
                parameters = value;

                helper.Add(parameters.PointLocationMethod, this.OnPointLocationMethodChanged, true);
                helper.Add(parameters.FiftyPercentLevel, this.OnFiftyPercentLevelChanged, true);
                helper.Add(parameters.RiseFall, this.OnRiseFallChanged, true);

                helper.Initialize(); 
            }
        }

        #endregion Public Properties
    
       #region Handler Methods

        /// <summary>
        /// Only one button of each pair is wired to a handler. Radio buttons in the same group box
        /// uncheck each other, so a click on either button changes this one's Checked state. For
        /// example, clicking Independent unchecks PulseAverageAmplitude, and Value becomes
        /// Independent.
        /// </summary>
        private void rbPulseAverageAmplitude_CheckedChanged(object sender, EventArgs e)
        {
            parameters.PointLocationMethod.Value = rbPulseAverageAmplitude.Checked ? PulsePointLocationMethod.PulseAverageAmplitude : PulsePointLocationMethod.Independent;
        }

        /// <summary>
        /// Checking a button here raises its CheckedChanged event when the state changes, and the
        /// handler then writes back the value this method just read.
        /// </summary>
        void OnPointLocationMethodChanged(object sender, EventArgs e)
        {
            switch (parameters.PointLocationMethod.Value)
            {
                case PulsePointLocationMethod.PulseAverageAmplitude:
                    {
                        rbPulseAverageAmplitude.Checked = true;
                        break;
                    }
                case PulsePointLocationMethod.Independent:
                    {
                        rbIndependent.Checked = true;
                        break;
                    }
                // Any other enum value leaves both buttons unchanged, so the UI keeps showing the
                // previous choice.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Same pairing as the 100% level: clicking Power unchecks Voltage, which sets the level to
        /// Power.
        /// </summary>
        private void rbFiftyPercentVoltage_CheckedChanged(object sender, EventArgs e)
        {
            parameters.FiftyPercentLevel.Value = rbFiftyPercentVoltage.Checked ? PulseFiftyPercentLevel.Voltage : PulseFiftyPercentLevel.Power;
        }

        void OnFiftyPercentLevelChanged(object sender, EventArgs e)
        {
            switch (parameters.FiftyPercentLevel.Value)
            {
                case PulseFiftyPercentLevel.Voltage:
                    {
                        rbFiftyPercentVoltage.Checked = true;
                        break;
                    }
                case PulseFiftyPercentLevel.Power:
                    {
                        rbFiftyPercentPower.Checked = true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Clicking 20–80% unchecks 10–90%, so the unchecked state maps to TwentyEighty.
        /// </summary>
        private void rbRiseFallTenNinety_CheckedChanged(object sender, EventArgs e)
        {
            parameters.RiseFall.Value = rbRiseFallTenNinety.Checked ? PulseRiseFall.TenNinety : PulseRiseFall.TwentyEighty;
        }

        void OnRiseFallChanged(object sender, EventArgs e)
        {
            switch (parameters.RiseFall.Value)
            {
                case PulseRiseFall.TenNinety:
                    {
                        rbRiseFallTenNinety.Checked = true;
                        break;
                    }
                case PulseRiseFall.TwentyEighty:
                    {
                        rbRiseFallTwentyEighty.Checked = true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

       #endregion Handler Methods
    }
}
