using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    partial class AcquisitionSetupControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageVertical = new System.Windows.Forms.TabPage();
            this.labelWarning = new System.Windows.Forms.Label();
            this.labelBW = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.labelCoupling = new Zalrotor.RF.RSA.HI.StringParameterLabel();
            this.labelTerm = new System.Windows.Forms.Label();
            this.labelChannel = new System.Windows.Forms.Label();
            this.labelBandwidth = new System.Windows.Forms.Label();
            this.labelCoup = new System.Windows.Forms.Label();
            this.radioButton1Mohm = new System.Windows.Forms.RadioButton();
            this.radioButton50ohms = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.necRefLevel = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.parameterComboBox1 = new Zalrotor.RF.RSA.HI.ParameterComboBox();
            this.tabPageSamplingParameters = new System.Windows.Forms.TabPage();
            this.labelUsing = new System.Windows.Forms.Label();
            this.labelCapacity = new System.Windows.Forms.Label();
            this.parameterLabelSamplingInterval = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.parameterLabelSamplingRate = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.labelAcqSamples = new System.Windows.Forms.Label();
            this.labelAcqLen = new System.Windows.Forms.Label();
            this.labelAcqBW = new System.Windows.Forms.Label();
            this.necAcqSamples = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necAcqLen = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necAcqBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.enumControl1 = new Zalrotor.RF.Lancer.DigitizerSource.AcqControlEnumControl();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageSettings = new System.Windows.Forms.TabPage();
            this.digitizerSettings1 = new Zalrotor.RF.Lancer.DigitizerSource.DigitizerSettings();
            this.tabPageData = new System.Windows.Forms.TabPage();
            this.scalarResultsControlSamples = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.scalarResultsControlSampleRate = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPageVertical.SuspendLayout();
            this.tabPageSamplingParameters.SuspendLayout();
            this.tabPageSettings.SuspendLayout();
            this.tabPageData.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageVertical);
            this.tabControl1.Controls.Add(this.tabPageSamplingParameters);
            this.tabControl1.Controls.Add(this.tabPageSettings);
            this.tabControl1.Controls.Add(this.tabPageData);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageVertical
            // 
            this.tabPageVertical.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageVertical.Controls.Add(this.labelWarning);
            this.tabPageVertical.Controls.Add(this.labelBW);
            this.tabPageVertical.Controls.Add(this.labelCoupling);
            this.tabPageVertical.Controls.Add(this.labelTerm);
            this.tabPageVertical.Controls.Add(this.labelChannel);
            this.tabPageVertical.Controls.Add(this.labelBandwidth);
            this.tabPageVertical.Controls.Add(this.labelCoup);
            this.tabPageVertical.Controls.Add(this.radioButton1Mohm);
            this.tabPageVertical.Controls.Add(this.radioButton50ohms);
            this.tabPageVertical.Controls.Add(this.label4);
            this.tabPageVertical.Controls.Add(this.necRefLevel);
            this.tabPageVertical.Controls.Add(this.parameterComboBox1);
            this.tabPageVertical.Location = new System.Drawing.Point(4, 23);
            this.tabPageVertical.Name = "tabPageVertical";
            this.tabPageVertical.Size = new System.Drawing.Size(608, 141);
            this.tabPageVertical.TabIndex = 3;
            this.tabPageVertical.Text = "Vertical";
            // 
            // labelWarning
            // 
            this.labelWarning.AutoSize = true;
            this.labelWarning.Location = new System.Drawing.Point(323, 58);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(276, 14);
            this.labelWarning.TabIndex = 27;
            this.labelWarning.Text = "Reference Level will not affect hardware settings";
            // 
            // labelBW
            // 
            this.labelBW.AutoSize = true;
            this.labelBW.Location = new System.Drawing.Point(140, 82);
            this.labelBW.Name = "labelBW";
            this.labelBW.Size = new System.Drawing.Size(50, 14);
            this.labelBW.TabIndex = 24;
            this.labelBW.Text = "2.5 GHz";
            // 
            // labelCoupling
            // 
            this.labelCoupling.AutoSize = true;
            this.labelCoupling.Location = new System.Drawing.Point(144, 59);
            this.labelCoupling.Name = "labelCoupling";
            this.labelCoupling.Size = new System.Drawing.Size(22, 14);
            this.labelCoupling.TabIndex = 23;
            this.labelCoupling.Text = "AC";
            // 
            // labelTerm
            // 
            this.labelTerm.AutoSize = true;
            this.labelTerm.Location = new System.Drawing.Point(308, 72);
            this.labelTerm.Name = "labelTerm";
            this.labelTerm.Size = new System.Drawing.Size(76, 14);
            this.labelTerm.TabIndex = 22;
            this.labelTerm.Text = "Termination:";
            // 
            // labelChannel
            // 
            this.labelChannel.Location = new System.Drawing.Point(50, 27);
            this.labelChannel.Name = "labelChannel";
            this.labelChannel.Size = new System.Drawing.Size(80, 14);
            this.labelChannel.TabIndex = 21;
            this.labelChannel.Text = "Ch:";
            this.labelChannel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelBandwidth
            // 
            this.labelBandwidth.AutoSize = true;
            this.labelBandwidth.Location = new System.Drawing.Point(61, 82);
            this.labelBandwidth.Name = "labelBandwidth";
            this.labelBandwidth.Size = new System.Drawing.Size(69, 14);
            this.labelBandwidth.TabIndex = 20;
            this.labelBandwidth.Text = "Bandwidth:";
            // 
            // labelCoup
            // 
            this.labelCoup.AutoSize = true;
            this.labelCoup.Location = new System.Drawing.Point(73, 59);
            this.labelCoup.Name = "labelCoup";
            this.labelCoup.Size = new System.Drawing.Size(57, 14);
            this.labelCoup.TabIndex = 19;
            this.labelCoup.Text = "Coupling:";
            // 
            // radioButton1Mohm
            // 
            this.radioButton1Mohm.AutoSize = true;
            this.radioButton1Mohm.Enabled = false;
            this.radioButton1Mohm.Location = new System.Drawing.Point(403, 97);
            this.radioButton1Mohm.Name = "radioButton1Mohm";
            this.radioButton1Mohm.Size = new System.Drawing.Size(69, 18);
            this.radioButton1Mohm.TabIndex = 18;
            this.radioButton1Mohm.TabStop = true;
            this.radioButton1Mohm.Text = "1 Mohm";
            this.radioButton1Mohm.UseVisualStyleBackColor = true;
            // 
            // radioButton50ohms
            // 
            this.radioButton50ohms.AutoSize = true;
            this.radioButton50ohms.Enabled = false;
            this.radioButton50ohms.Location = new System.Drawing.Point(403, 72);
            this.radioButton50ohms.Name = "radioButton50ohms";
            this.radioButton50ohms.Size = new System.Drawing.Size(72, 18);
            this.radioButton50ohms.TabIndex = 17;
            this.radioButton50ohms.TabStop = true;
            this.radioButton50ohms.Text = "50 ohms";
            this.radioButton50ohms.UseVisualStyleBackColor = true;
            this.radioButton50ohms.CheckedChanged += new System.EventHandler(this.radioButton50ohms_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(323, 25);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 14);
            this.label4.TabIndex = 16;
            this.label4.Text = "Ref Level:";
            // 
            // necRefLevel
            // 
            this.necRefLevel.Location = new System.Drawing.Point(403, 22);
            this.necRefLevel.Name = "necRefLevel";
            this.necRefLevel.Size = new System.Drawing.Size(116, 22);
            this.necRefLevel.TabIndex = 15;
            // 
            // parameterComboBox1
            // 
            this.parameterComboBox1.FormattingEnabled = true;
            this.parameterComboBox1.Location = new System.Drawing.Point(144, 22);
            this.parameterComboBox1.Name = "parameterComboBox1";
            this.parameterComboBox1.Size = new System.Drawing.Size(65, 22);
            this.parameterComboBox1.TabIndex = 14;
            // 
            // tabPageSamplingParameters
            // 
            this.tabPageSamplingParameters.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageSamplingParameters.Controls.Add(this.labelUsing);
            this.tabPageSamplingParameters.Controls.Add(this.labelCapacity);
            this.tabPageSamplingParameters.Controls.Add(this.parameterLabelSamplingInterval);
            this.tabPageSamplingParameters.Controls.Add(this.parameterLabelSamplingRate);
            this.tabPageSamplingParameters.Controls.Add(this.labelAcqSamples);
            this.tabPageSamplingParameters.Controls.Add(this.labelAcqLen);
            this.tabPageSamplingParameters.Controls.Add(this.labelAcqBW);
            this.tabPageSamplingParameters.Controls.Add(this.necAcqSamples);
            this.tabPageSamplingParameters.Controls.Add(this.necAcqLen);
            this.tabPageSamplingParameters.Controls.Add(this.necAcqBW);
            this.tabPageSamplingParameters.Controls.Add(this.enumControl1);
            this.tabPageSamplingParameters.Controls.Add(this.label1);
            this.tabPageSamplingParameters.Location = new System.Drawing.Point(4, 23);
            this.tabPageSamplingParameters.Name = "tabPageSamplingParameters";
            this.tabPageSamplingParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSamplingParameters.Size = new System.Drawing.Size(608, 141);
            this.tabPageSamplingParameters.TabIndex = 0;
            this.tabPageSamplingParameters.Text = "IQ Sampling Parameters";
            // 
            // labelUsing
            // 
            this.labelUsing.Location = new System.Drawing.Point(257, 114);
            this.labelUsing.Name = "labelUsing";
            this.labelUsing.Size = new System.Drawing.Size(345, 14);
            this.labelUsing.TabIndex = 14;
            this.labelUsing.Text = "using here";
            // 
            // labelCapacity
            // 
            this.labelCapacity.Location = new System.Drawing.Point(257, 66);
            this.labelCapacity.Name = "labelCapacity";
            this.labelCapacity.Size = new System.Drawing.Size(128, 31);
            this.labelCapacity.TabIndex = 10;
            this.labelCapacity.Text = "capacity here";
            // 
            // parameterLabelSamplingInterval
            // 
            this.parameterLabelSamplingInterval.AutoSize = true;
            this.parameterLabelSamplingInterval.Location = new System.Drawing.Point(253, 35);
            this.parameterLabelSamplingInterval.Name = "parameterLabelSamplingInterval";
            this.parameterLabelSamplingInterval.Size = new System.Drawing.Size(125, 14);
            this.parameterLabelSamplingInterval.TabIndex = 9;
            this.parameterLabelSamplingInterval.Text = "sampling interval here";
            // 
            // parameterLabelSamplingRate
            // 
            this.parameterLabelSamplingRate.AutoSize = true;
            this.parameterLabelSamplingRate.Location = new System.Drawing.Point(253, 19);
            this.parameterLabelSamplingRate.Name = "parameterLabelSamplingRate";
            this.parameterLabelSamplingRate.Size = new System.Drawing.Size(108, 14);
            this.parameterLabelSamplingRate.TabIndex = 8;
            this.parameterLabelSamplingRate.Text = "sampling rate here";
            // 
            // labelAcqSamples
            // 
            this.labelAcqSamples.AutoSize = true;
            this.labelAcqSamples.Location = new System.Drawing.Point(49, 117);
            this.labelAcqSamples.Name = "labelAcqSamples";
            this.labelAcqSamples.Size = new System.Drawing.Size(55, 14);
            this.labelAcqSamples.TabIndex = 7;
            this.labelAcqSamples.Text = "Samples:";
            // 
            // labelAcqLen
            // 
            this.labelAcqLen.AutoSize = true;
            this.labelAcqLen.Location = new System.Drawing.Point(30, 83);
            this.labelAcqLen.Name = "labelAcqLen";
            this.labelAcqLen.Size = new System.Drawing.Size(75, 14);
            this.labelAcqLen.TabIndex = 6;
            this.labelAcqLen.Text = "Acq Length:";
            // 
            // labelAcqBW
            // 
            this.labelAcqBW.AutoSize = true;
            this.labelAcqBW.Location = new System.Drawing.Point(50, 49);
            this.labelAcqBW.Name = "labelAcqBW";
            this.labelAcqBW.Size = new System.Drawing.Size(55, 14);
            this.labelAcqBW.TabIndex = 5;
            this.labelAcqBW.Text = "Acq BW:";
            // 
            // necAcqSamples
            // 
            this.necAcqSamples.Location = new System.Drawing.Point(111, 113);
            this.necAcqSamples.Name = "necAcqSamples";
            this.necAcqSamples.Size = new System.Drawing.Size(100, 22);
            this.necAcqSamples.TabIndex = 4;
            // 
            // necAcqLen
            // 
            this.necAcqLen.Location = new System.Drawing.Point(112, 79);
            this.necAcqLen.Name = "necAcqLen";
            this.necAcqLen.Size = new System.Drawing.Size(100, 22);
            this.necAcqLen.TabIndex = 3;
            // 
            // necAcqBW
            // 
            this.necAcqBW.Location = new System.Drawing.Point(112, 45);
            this.necAcqBW.Name = "necAcqBW";
            this.necAcqBW.Size = new System.Drawing.Size(100, 22);
            this.necAcqBW.TabIndex = 2;
            // 
            // enumControl1
            // 
            this.enumControl1.AbbreviatedNames = false;
            this.enumControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumControl1.FormattingEnabled = true;
            this.enumControl1.Location = new System.Drawing.Point(69, 11);
            this.enumControl1.Name = "enumControl1";
            this.enumControl1.Size = new System.Drawing.Size(144, 22);
            this.enumControl1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Adjust:";
            // 
            // tabPageSettings
            // 
            this.tabPageSettings.Controls.Add(this.digitizerSettings1);
            this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
            this.tabPageSettings.Name = "tabPageSettings";
            this.tabPageSettings.Size = new System.Drawing.Size(608, 141);
            this.tabPageSettings.TabIndex = 1;
            this.tabPageSettings.Text = "Settings";
            this.tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // digitizerSettings1
            // 
            this.digitizerSettings1.BackColor = System.Drawing.SystemColors.Control;
            this.digitizerSettings1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.digitizerSettings1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.digitizerSettings1.Location = new System.Drawing.Point(0, 0);
            this.digitizerSettings1.Name = "digitizerSettings1";
            this.digitizerSettings1.Size = new System.Drawing.Size(608, 141);
            this.digitizerSettings1.TabIndex = 0;
            // 
            // tabPageData
            // 
            this.tabPageData.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageData.Controls.Add(this.scalarResultsControlSamples);
            this.tabPageData.Controls.Add(this.scalarResultsControlSampleRate);
            this.tabPageData.Controls.Add(this.label3);
            this.tabPageData.Controls.Add(this.label2);
            this.tabPageData.Location = new System.Drawing.Point(4, 23);
            this.tabPageData.Name = "tabPageData";
            this.tabPageData.Size = new System.Drawing.Size(608, 141);
            this.tabPageData.TabIndex = 2;
            this.tabPageData.Text = "Data";
            // 
            // scalarResultsControlSamples
            // 
            this.scalarResultsControlSamples.AutoSize = true;
            this.scalarResultsControlSamples.Location = new System.Drawing.Point(142, 74);
            this.scalarResultsControlSamples.Name = "scalarResultsControlSamples";
            this.scalarResultsControlSamples.Result = null;
            this.scalarResultsControlSamples.Size = new System.Drawing.Size(73, 14);
            this.scalarResultsControlSamples.TabIndex = 3;
            this.scalarResultsControlSamples.Text = "xxx Samples";
            // 
            // scalarResultsControlSampleRate
            // 
            this.scalarResultsControlSampleRate.AutoSize = true;
            this.scalarResultsControlSampleRate.Location = new System.Drawing.Point(142, 37);
            this.scalarResultsControlSampleRate.Name = "scalarResultsControlSampleRate";
            this.scalarResultsControlSampleRate.Result = null;
            this.scalarResultsControlSampleRate.Size = new System.Drawing.Size(93, 14);
            this.scalarResultsControlSampleRate.TabIndex = 2;
            this.scalarResultsControlSampleRate.Text = "nnn GSamp/sec";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(48, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(92, 14);
            this.label3.TabIndex = 1;
            this.label3.Text = "Record Length:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(61, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(79, 14);
            this.label2.TabIndex = 0;
            this.label2.Text = "Sample Rate:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AcquisitionSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AcquisitionSetupControl";
            this.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.ResumeLayout(false);
            this.tabPageVertical.ResumeLayout(false);
            this.tabPageVertical.PerformLayout();
            this.tabPageSamplingParameters.ResumeLayout(false);
            this.tabPageSamplingParameters.PerformLayout();
            this.tabPageSettings.ResumeLayout(false);
            this.tabPageData.ResumeLayout(false);
            this.tabPageData.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageSamplingParameters;
        private System.Windows.Forms.Label labelUsing;
        private System.Windows.Forms.Label labelCapacity;
        private ParameterLabel parameterLabelSamplingInterval;
        private ParameterLabel parameterLabelSamplingRate;
        private System.Windows.Forms.Label labelAcqSamples;
        private System.Windows.Forms.Label labelAcqLen;
        private System.Windows.Forms.Label labelAcqBW;
        private NumericEntryControl necAcqSamples;
        private NumericEntryControl necAcqLen;
        private NumericEntryControl necAcqBW;
        private AcqControlEnumControl enumControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabPageSettings;
        private DigitizerSettings digitizerSettings1;
        private System.Windows.Forms.TabPage tabPageData;
        private ScalarResultsControl scalarResultsControlSamples;
        private ScalarResultsControl scalarResultsControlSampleRate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage tabPageVertical;
        private System.Windows.Forms.Label labelWarning;
        private ParameterLabel labelBW;
        private StringParameterLabel labelCoupling;
        private System.Windows.Forms.Label labelTerm;
        private System.Windows.Forms.Label labelChannel;
        private System.Windows.Forms.Label labelBandwidth;
        private System.Windows.Forms.Label labelCoup;
        private System.Windows.Forms.RadioButton radioButton1Mohm;
        private System.Windows.Forms.RadioButton radioButton50ohms;
        private System.Windows.Forms.Label label4;
        private NumericEntryControl necRefLevel;
        private ParameterComboBox parameterComboBox1;
    }
}
