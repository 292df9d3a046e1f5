/*
 * A Windows Forms panel showing three parameter check boxes, a caption and a reset button for
 * digitizer settings. Setting DigitizerType rewrites the caption and the button text. Setting
 * Parameters binds each check box to one control flag of the given parameter set and stores the
 * set for the reset button.
 */
using Zalrotor.RF.RSA.HI;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public class DigitizerSettings : UserControl
    {
        private IContainer components;
        private ParameterCheckBox pcbSampleRate;
        private ParameterCheckBox pcbVertParams;
        private ParameterCheckBox pcbAcqParams;
        private Label labelCheckBoxes;
        private IAcquisitionParametersInternal parameters;
        private Button buttonReset;

        /// <summary>
        /// Frees the designer container only on explicit disposal, then lets the base control
        /// finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        ///<summary>Required method for Designer support - do not modify the contents of this method with the 
        /// code editor.</summary>
        private void InitializeComponent()
        {
            this.labelCheckBoxes = new System.Windows.Forms.Label();
            this.pcbSampleRate = new ParameterCheckBox();
            this.pcbVertParams = new ParameterCheckBox();
            this.pcbAcqParams = new ParameterCheckBox();
            this.buttonReset = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelCheckBoxes
            // 
            this.labelCheckBoxes.Location = new System.Drawing.Point(5, 4);
            this.labelCheckBoxes.Name = "labelCheckBoxes";
            this.labelCheckBoxes.Size = new System.Drawing.Size(254, 23);
            this.labelCheckBoxes.TabIndex = 4;
            this.labelCheckBoxes.Text = "checkbox label placed here:";
            this.labelCheckBoxes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pcbSampleRate
            // 
            this.pcbSampleRate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbSampleRate.Location = new System.Drawing.Point(150, 30);
            this.pcbSampleRate.Name = "pcbSampleRate";
            this.pcbSampleRate.Size = new System.Drawing.Size(125, 24);
            this.pcbSampleRate.TabIndex = 5;
            this.pcbSampleRate.Text = "Sample Rate";
            // 
            // pcbVertParams
            // 
            this.pcbVertParams.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbVertParams.Location = new System.Drawing.Point(150, 90);
            this.pcbVertParams.Name = "pcbVertParams";
            this.pcbVertParams.Size = new System.Drawing.Size(125, 24);
            this.pcbVertParams.TabIndex = 6;
            this.pcbVertParams.Text = "Vertical settings";
            // 
            // pcbAcqParams
            // 
            this.pcbAcqParams.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbAcqParams.Location = new System.Drawing.Point(150, 60);
            this.pcbAcqParams.Name = "pcbAcqParams";
            this.pcbAcqParams.Size = new System.Drawing.Size(223, 24);
            this.pcbAcqParams.TabIndex = 7;
            this.pcbAcqParams.Text = "Other acquisition/horizontal settings";
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(413, 27);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(152, 37);
            this.buttonReset.TabIndex = 8;
            this.buttonReset.Text = "Reset all scope settings to default values";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // DigitizerSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.pcbAcqParams);
            this.Controls.Add(this.pcbVertParams);
            this.Controls.Add(this.pcbSampleRate);
            this.Controls.Add(this.labelCheckBoxes);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DigitizerSettings";
            this.Size = new System.Drawing.Size(709, 143);
            this.ResumeLayout(false);

        }

        public DigitizerSettings()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Write-only; for example, the value "scope" makes the button read "Reset all scope
        /// settings to default values", the same as its designer text.
        /// </summary>
        public string DigitizerType
        {
            set
            {
                labelCheckBoxes.Text = "SignalVu sets " + value + " controls:";
                buttonReset.Text = "Reset all " + value + " settings to default values";
            }
        }

        /// <summary>
        /// The value must not be null, because its three control flags are read straight away.
        /// </summary>
        public IAcquisitionParametersInternal Parameters
        {
            set
            {
                parameters = value;
                pcbSampleRate.Parameter = value.ControlSampleRate;
                pcbAcqParams.Parameter = value.ControlAcquisitionParameters;
                pcbVertParams.Parameter = value.ControlVerticalParameters;
            }
        }

        /// <summary>
        /// Clicks before Parameters is assigned do nothing; afterwards each click sets the stored
        /// set's reset flag to true.
        /// </summary>
        private void buttonReset_Click(object sender, System.EventArgs e)
        {
            if (parameters != null)
                parameters.ResetDigitizerToDefaults.Value = true;
        }
    }
}
