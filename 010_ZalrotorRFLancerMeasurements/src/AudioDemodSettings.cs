/*
 * Panel of five audio demodulation controls, each under a label in one column. Assigning
 * Parameters hands every control the matching member of the given set: the enabled flag, demod
 * type, gain, frequency control and IF bandwidth. From then on, the panel itself keeps no
 * reference to the set.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Audio demodulation settings of the DPX control panel: on/off, demodulation type, gain,
    /// frequency control and IF bandwidth.
    /// </summary>
    public class AudioDemodSettings : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private ParameterCheckBox checkEnabled;
        private Label labelType;
        private EnumControl<AudioDemodType> typeControl;
        private Label labelGain;
        private NumericEntryControl entryGain;
        private Label labelFreqControl;
        private EnumControl<AudioDemodFrequencyControl> freqControl;
        private Label labelIFBandwidth;
        private NumericEntryControl entryIFBandwidth;

        public AudioDemodSettings()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        public IAudioDemodParameters Parameters
        {
            set
            {
                // The setter reads the members of value one after another. A null set throws at
                // this first line, before any control has been bound.
                checkEnabled.Parameter = value.Enabled;
                typeControl.Parameter = value.DemodType;
                entryGain.Parameter = value.Gain;
                freqControl.Parameter = value.FreqControl;
                entryIFBandwidth.Parameter = value.IFBandwidth;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base Dispose disposes the child
            // controls.
            if (disposing)
            {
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
            this.checkEnabled = new ParameterCheckBox();
            this.labelType = new Label();
            this.typeControl = new EnumControl<AudioDemodType>();
            this.labelGain = new Label();
            this.entryGain = new NumericEntryControl();
            this.labelFreqControl = new Label();
            this.freqControl = new EnumControl<AudioDemodFrequencyControl>();
            this.labelIFBandwidth = new Label();
            this.entryIFBandwidth = new NumericEntryControl();
            this.SuspendLayout();
            // 
            // checkEnabled
            // 
            this.checkEnabled.Location = new System.Drawing.Point(8, 8);
            this.checkEnabled.Name = "checkEnabled";
            this.checkEnabled.Size = new System.Drawing.Size(120, 22);
            this.checkEnabled.TabIndex = 0;
            this.checkEnabled.Text = "Audio demod";
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(8, 42);
            this.labelType.Name = "labelType";
            this.labelType.Text = "Type:";
            // 
            // typeControl
            // 
            this.typeControl.AbbreviatedNames = false;
            this.typeControl.Location = new System.Drawing.Point(110, 38);
            this.typeControl.Name = "typeControl";
            this.typeControl.Size = new System.Drawing.Size(110, 22);
            this.typeControl.TabIndex = 1;
            // 
            // labelGain
            // 
            this.labelGain.AutoSize = true;
            this.labelGain.Location = new System.Drawing.Point(8, 72);
            this.labelGain.Name = "labelGain";
            this.labelGain.Text = "Gain:";
            // 
            // entryGain
            // 
            this.entryGain.Location = new System.Drawing.Point(110, 68);
            this.entryGain.Name = "entryGain";
            this.entryGain.Size = new System.Drawing.Size(110, 22);
            this.entryGain.TabIndex = 2;
            // 
            // labelFreqControl
            // 
            this.labelFreqControl.AutoSize = true;
            this.labelFreqControl.Location = new System.Drawing.Point(8, 102);
            this.labelFreqControl.Name = "labelFreqControl";
            this.labelFreqControl.Text = "Frequency:";
            // 
            // freqControl
            // 
            this.freqControl.AbbreviatedNames = false;
            this.freqControl.Location = new System.Drawing.Point(110, 98);
            this.freqControl.Name = "freqControl";
            this.freqControl.Size = new System.Drawing.Size(110, 22);
            this.freqControl.TabIndex = 3;
            // 
            // labelIFBandwidth
            // 
            this.labelIFBandwidth.AutoSize = true;
            this.labelIFBandwidth.Location = new System.Drawing.Point(8, 132);
            this.labelIFBandwidth.Name = "labelIFBandwidth";
            this.labelIFBandwidth.Text = "IF bandwidth:";
            // 
            // entryIFBandwidth
            // 
            this.entryIFBandwidth.Location = new System.Drawing.Point(110, 128);
            this.entryIFBandwidth.Name = "entryIFBandwidth";
            this.entryIFBandwidth.Size = new System.Drawing.Size(110, 22);
            this.entryIFBandwidth.TabIndex = 4;
            // 
            // AudioDemodSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkEnabled);
            this.Controls.Add(this.labelType);
            this.Controls.Add(this.typeControl);
            this.Controls.Add(this.labelGain);
            this.Controls.Add(this.entryGain);
            this.Controls.Add(this.labelFreqControl);
            this.Controls.Add(this.freqControl);
            this.Controls.Add(this.labelIFBandwidth);
            this.Controls.Add(this.entryIFBandwidth);
            this.Name = "AudioDemodSettings";
            this.Size = new System.Drawing.Size(240, 160);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
