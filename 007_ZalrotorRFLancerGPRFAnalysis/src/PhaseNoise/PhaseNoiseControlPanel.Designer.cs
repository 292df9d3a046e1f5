namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    partial class PhaseNoiseControlPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageFrequency = new System.Windows.Forms.TabPage();
            this.pcbTrackCarrierFrequency = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necCarrierThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label6 = new System.Windows.Forms.Label();
            this.necIntegrationStop = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necIntegrationStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necMeasurementStop = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necMeasurementStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageParameters = new System.Windows.Forms.TabPage();
            this.necAveragingCount = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbAveragingEnable = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.necSpurExcursion = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.eecOptimization = new Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise.PhaseNoiseOptimizationControl();
            this.label7 = new System.Windows.Forms.Label();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl = new Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise.PhaseNoiseScaleControl();
            this.tabPagePrefs = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl();
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.traceControl = new Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise.PhaseNoiseTraceControl();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageFrequency.SuspendLayout();
            this.tabPageParameters.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPagePrefs.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Phase Noise";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageFrequency);
            this.tabControl1.Controls.Add(this.tabPageParameters);
            this.tabControl1.Controls.Add(this.tabPageTraces);
            this.tabControl1.Controls.Add(this.tabPageScale);
            this.tabControl1.Controls.Add(this.tabPagePrefs);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageFrequency
            // 
            this.tabPageFrequency.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageFrequency.Controls.Add(this.pcbTrackCarrierFrequency);
            this.tabPageFrequency.Controls.Add(this.necCarrierThreshold);
            this.tabPageFrequency.Controls.Add(this.label6);
            this.tabPageFrequency.Controls.Add(this.necIntegrationStop);
            this.tabPageFrequency.Controls.Add(this.necIntegrationStart);
            this.tabPageFrequency.Controls.Add(this.necMeasurementStop);
            this.tabPageFrequency.Controls.Add(this.necMeasurementStart);
            this.tabPageFrequency.Controls.Add(this.label3);
            this.tabPageFrequency.Controls.Add(this.label2);
            this.tabPageFrequency.Controls.Add(this.label4);
            this.tabPageFrequency.Controls.Add(this.label1);
            this.tabPageFrequency.Location = new System.Drawing.Point(4, 23);
            this.tabPageFrequency.Name = "tabPageFrequency";
            this.tabPageFrequency.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageFrequency.Size = new System.Drawing.Size(608, 141);
            this.tabPageFrequency.TabIndex = 0;
            this.tabPageFrequency.Text = "Frequency";
            // 
            // pcbTrackCarrierFrequency
            // 
            this.pcbTrackCarrierFrequency.AutoSize = true;
            this.pcbTrackCarrierFrequency.Location = new System.Drawing.Point(429, 27);
            this.pcbTrackCarrierFrequency.Name = "pcbTrackCarrierFrequency";
            this.pcbTrackCarrierFrequency.Size = new System.Drawing.Size(152, 18);
            this.pcbTrackCarrierFrequency.TabIndex = 7;
            this.pcbTrackCarrierFrequency.Text = "Track carrier frequency";
            this.pcbTrackCarrierFrequency.UseVisualStyleBackColor = true;
            // 
            // necCarrierThreshold
            // 
            this.necCarrierThreshold.Location = new System.Drawing.Point(481, 82);
            this.necCarrierThreshold.Name = "necCarrierThreshold";
            this.necCarrierThreshold.Size = new System.Drawing.Size(100, 22);
            this.necCarrierThreshold.TabIndex = 6;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(478, 65);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 14);
            this.label6.TabIndex = 5;
            this.label6.Text = "Carrier threshold:";
            // 
            // necIntegrationStop
            // 
            this.necIntegrationStop.Location = new System.Drawing.Point(251, 79);
            this.necIntegrationStop.Name = "necIntegrationStop";
            this.necIntegrationStop.Size = new System.Drawing.Size(100, 22);
            this.necIntegrationStop.TabIndex = 4;
            // 
            // necIntegrationStart
            // 
            this.necIntegrationStart.Location = new System.Drawing.Point(130, 79);
            this.necIntegrationStart.Name = "necIntegrationStart";
            this.necIntegrationStart.Size = new System.Drawing.Size(100, 22);
            this.necIntegrationStart.TabIndex = 4;
            // 
            // necMeasurementStop
            // 
            this.necMeasurementStop.Location = new System.Drawing.Point(251, 44);
            this.necMeasurementStop.Name = "necMeasurementStop";
            this.necMeasurementStop.Size = new System.Drawing.Size(100, 22);
            this.necMeasurementStop.TabIndex = 3;
            // 
            // necMeasurementStart
            // 
            this.necMeasurementStart.Location = new System.Drawing.Point(130, 44);
            this.necMeasurementStart.Name = "necMeasurementStart";
            this.necMeasurementStart.Size = new System.Drawing.Size(100, 22);
            this.necMeasurementStart.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(29, 82);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 14);
            this.label3.TabIndex = 2;
            this.label3.Text = "Integration BW:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 47);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 14);
            this.label2.TabIndex = 1;
            this.label2.Text = "Measurement BW:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(248, 27);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 14);
            this.label4.TabIndex = 0;
            this.label4.Text = "Stop Offset";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(127, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Start Offset";
            // 
            // tabPageParameters
            // 
            this.tabPageParameters.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageParameters.Controls.Add(this.necAveragingCount);
            this.tabPageParameters.Controls.Add(this.pcbAveragingEnable);
            this.tabPageParameters.Controls.Add(this.label8);
            this.tabPageParameters.Controls.Add(this.necSpurExcursion);
            this.tabPageParameters.Controls.Add(this.eecOptimization);
            this.tabPageParameters.Controls.Add(this.label7);
            this.tabPageParameters.Location = new System.Drawing.Point(4, 23);
            this.tabPageParameters.Name = "tabPageParameters";
            this.tabPageParameters.Size = new System.Drawing.Size(608, 141);
            this.tabPageParameters.TabIndex = 3;
            this.tabPageParameters.Text = "Parameters";
            // 
            // necAveragingCount
            // 
            this.necAveragingCount.Location = new System.Drawing.Point(141, 90);
            this.necAveragingCount.Name = "necAveragingCount";
            this.necAveragingCount.Size = new System.Drawing.Size(60, 22);
            this.necAveragingCount.TabIndex = 5;
            // 
            // pcbAveragingEnable
            // 
            this.pcbAveragingEnable.AutoSize = true;
            this.pcbAveragingEnable.Location = new System.Drawing.Point(60, 92);
            this.pcbAveragingEnable.Name = "pcbAveragingEnable";
            this.pcbAveragingEnable.Size = new System.Drawing.Size(75, 18);
            this.pcbAveragingEnable.TabIndex = 4;
            this.pcbAveragingEnable.Text = "Average:";
            this.pcbAveragingEnable.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(382, 96);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(91, 14);
            this.label8.TabIndex = 3;
            this.label8.Text = "Spur Excursion:";
            this.label8.Visible = false;
            // 
            // necSpurExcursion
            // 
            this.necSpurExcursion.Location = new System.Drawing.Point(479, 93);
            this.necSpurExcursion.Name = "necSpurExcursion";
            this.necSpurExcursion.Size = new System.Drawing.Size(66, 22);
            this.necSpurExcursion.TabIndex = 2;
            this.necSpurExcursion.Visible = false;
            // 
            // eecOptimization
            // 
            this.eecOptimization.AbbreviatedNames = false;
            this.eecOptimization.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecOptimization.FormattingEnabled = true;
            this.eecOptimization.Location = new System.Drawing.Point(141, 35);
            this.eecOptimization.Name = "eecOptimization";
            this.eecOptimization.Size = new System.Drawing.Size(121, 22);
            this.eecOptimization.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(57, 38);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(78, 14);
            this.label7.TabIndex = 0;
            this.label7.Text = "Optimization:";
            // 
            // tabPageScale
            // 
            this.tabPageScale.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageScale.Controls.Add(this.scaleControl);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 2;
            this.tabPageScale.Text = "Scale";
            // 
            // scaleControl
            // 
            this.scaleControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scaleControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scaleControl.Location = new System.Drawing.Point(0, 0);
            this.scaleControl.Name = "scaleControl";
            this.scaleControl.Size = new System.Drawing.Size(608, 141);
            this.scaleControl.TabIndex = 0;
            // 
            // tabPagePrefs
            // 
            this.tabPagePrefs.BackColor = System.Drawing.SystemColors.Control;
            this.tabPagePrefs.Controls.Add(this.displayUserControl1);
            this.tabPagePrefs.Location = new System.Drawing.Point(4, 23);
            this.tabPagePrefs.Name = "tabPagePrefs";
            this.tabPagePrefs.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePrefs.Size = new System.Drawing.Size(608, 141);
            this.tabPagePrefs.TabIndex = 1;
            this.tabPagePrefs.Text = "Prefs";
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(3, 3);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(602, 135);
            this.displayUserControl1.TabIndex = 0;
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.traceControl);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 4;
            this.tabPageTraces.Text = "Traces";
            // 
            // traceControl
            // 
            this.traceControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceControl.Location = new System.Drawing.Point(0, 0);
            this.traceControl.Name = "traceControl";
            this.traceControl.Size = new System.Drawing.Size(608, 141);
            this.traceControl.TabIndex = 0;
            // 
            // PhaseNoiseControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PhaseNoiseControlPanel";
            this.PanelName = "Phase Noise";
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageFrequency.ResumeLayout(false);
            this.tabPageFrequency.PerformLayout();
            this.tabPageParameters.ResumeLayout(false);
            this.tabPageParameters.PerformLayout();
            this.tabPageTraces.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPagePrefs.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageFrequency;
        private System.Windows.Forms.TabPage tabPagePrefs;
        private System.Windows.Forms.TabPage tabPageScale;
        private PhaseNoiseScaleControl scaleControl;
        private Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl displayUserControl1;
        private System.Windows.Forms.TabPage tabPageParameters;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necIntegrationStart;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necMeasurementStart;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbTrackCarrierFrequency;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necCarrierThreshold;
        private System.Windows.Forms.Label label6;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necIntegrationStop;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necMeasurementStop;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TabPage tabPageTraces;
        private PhaseNoiseTraceControl traceControl;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necSpurExcursion;
        private PhaseNoiseOptimizationControl eecOptimization;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necAveragingCount;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbAveragingEnable;
    }
}
