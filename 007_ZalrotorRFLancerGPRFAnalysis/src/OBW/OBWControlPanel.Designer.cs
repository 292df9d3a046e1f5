namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
  partial class OBWControlPanel
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPageFreqRBW;
    private System.Windows.Forms.TabPage tabPagePrefs;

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
      this.tabPageFreqRBW = new System.Windows.Forms.TabPage();
      this.tabPageParameters = new System.Windows.Forms.TabPage();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.parameterCheckBoxAverageResults = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
      this.parameterCheckBoxMaxHold = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
      this.necAverages = new Zalrotor.RF.RSA.HI.NumericEntryControl();
      this.necMeasurementBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
      this.necXdBLevel = new Zalrotor.RF.RSA.HI.NumericEntryControl();
      this.necBWPercent = new Zalrotor.RF.RSA.HI.NumericEntryControl();
      this.tabPageScale = new System.Windows.Forms.TabPage();
      this.powerVerticalScaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl();
      this.tabPagePrefs = new System.Windows.Forms.TabPage();
      this.displayUserControl1 = new Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl();
      this.freqRBWControl1 = new Zalrotor.RF.Lancer.GPRFAnalysis.FreqRBWControl();
      this.panelControlArea.SuspendLayout();
      this.tabControl1.SuspendLayout();
      this.tabPageFreqRBW.SuspendLayout();
      this.tabPageParameters.SuspendLayout();
      this.tabPageScale.SuspendLayout();
      this.tabPagePrefs.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonRestoreDefaults
      // 
      this.buttonRestoreDefaults.Location = new System.Drawing.Point(9, 132);
      this.buttonRestoreDefaults.Size = new System.Drawing.Size(87, 34);
      // 
      // buttonClose
      // 
      this.buttonClose.Location = new System.Drawing.Point(736, 9);
      this.buttonClose.Size = new System.Drawing.Size(42, 39);
      // 
      // panelControlArea
      // 
      this.panelControlArea.Controls.Add(this.tabControl1);
      this.panelControlArea.Location = new System.Drawing.Point(131, 4);
      this.panelControlArea.Size = new System.Drawing.Size(587, 167);
      // 
      // labelControlPanelName
      // 
      this.labelControlPanelName.Location = new System.Drawing.Point(9, 9);
      this.labelControlPanelName.Size = new System.Drawing.Size(112, 52);
      this.labelControlPanelName.Text = "Occupied BW";
      // 
      // tabControl1
      // 
      this.tabControl1.Controls.Add(this.tabPageFreqRBW);
      this.tabControl1.Controls.Add(this.tabPageParameters);
      this.tabControl1.Controls.Add(this.tabPageScale);
      this.tabControl1.Controls.Add(this.tabPagePrefs);
      this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControl1.Location = new System.Drawing.Point(0, 0);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(587, 167);
      this.tabControl1.TabIndex = 0;
      // 
      // tabPageFreqRBW
      // 
      this.tabPageFreqRBW.BackColor = System.Drawing.SystemColors.Control;
      this.tabPageFreqRBW.Controls.Add(this.freqRBWControl1);
      this.tabPageFreqRBW.Location = new System.Drawing.Point(4, 23);
      this.tabPageFreqRBW.Name = "tabPageFreqRBW";
      this.tabPageFreqRBW.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageFreqRBW.Size = new System.Drawing.Size(579, 140);
      this.tabPageFreqRBW.TabIndex = 0;
      this.tabPageFreqRBW.Text = "Freq & RBW";
      // 
      // tabPageParameters
      // 
      this.tabPageParameters.BackColor = System.Drawing.SystemColors.Control;
      this.tabPageParameters.Controls.Add(this.label4);
      this.tabPageParameters.Controls.Add(this.label3);
      this.tabPageParameters.Controls.Add(this.label2);
      this.tabPageParameters.Controls.Add(this.label1);
      this.tabPageParameters.Controls.Add(this.parameterCheckBoxAverageResults);
      this.tabPageParameters.Controls.Add(this.parameterCheckBoxMaxHold);
      this.tabPageParameters.Controls.Add(this.necAverages);
      this.tabPageParameters.Controls.Add(this.necMeasurementBW);
      this.tabPageParameters.Controls.Add(this.necXdBLevel);
      this.tabPageParameters.Controls.Add(this.necBWPercent);
      this.tabPageParameters.Location = new System.Drawing.Point(4, 23);
      this.tabPageParameters.Name = "tabPageParameters";
      this.tabPageParameters.Size = new System.Drawing.Size(579, 140);
      this.tabPageParameters.TabIndex = 3;
      this.tabPageParameters.Text = "Parameters";
      // 
      // label4
      // 
      this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(453, 78);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(44, 14);
      this.label4.TabIndex = 9;
      this.label4.Text = "Count:";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(60, 109);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(108, 14);
      this.label3.TabIndex = 8;
      this.label3.Text = "Measurement BW:";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(105, 66);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(63, 14);
      this.label2.TabIndex = 7;
      this.label2.Text = "x dB level:";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(28, 22);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(140, 14);
      this.label1.TabIndex = 6;
      this.label1.Text = "Occupied BW % Power:";
      // 
      // parameterCheckBoxAverageResults
      // 
      this.parameterCheckBoxAverageResults.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.parameterCheckBoxAverageResults.AutoSize = true;
      this.parameterCheckBoxAverageResults.Location = new System.Drawing.Point(318, 97);
      this.parameterCheckBoxAverageResults.Name = "parameterCheckBoxAverageResults";
      this.parameterCheckBoxAverageResults.Size = new System.Drawing.Size(110, 18);
      this.parameterCheckBoxAverageResults.TabIndex = 5;
      this.parameterCheckBoxAverageResults.Text = "Average results";
      this.parameterCheckBoxAverageResults.UseVisualStyleBackColor = true;
      // 
      // parameterCheckBoxMaxHold
      // 
      this.parameterCheckBoxMaxHold.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.parameterCheckBoxMaxHold.AutoSize = true;
      this.parameterCheckBoxMaxHold.Location = new System.Drawing.Point(318, 36);
      this.parameterCheckBoxMaxHold.Name = "parameterCheckBoxMaxHold";
      this.parameterCheckBoxMaxHold.Size = new System.Drawing.Size(149, 18);
      this.parameterCheckBoxMaxHold.TabIndex = 4;
      this.parameterCheckBoxMaxHold.Text = "Max Hold spectral data";
      this.parameterCheckBoxMaxHold.UseVisualStyleBackColor = true;
      // 
      // necAverages
      // 
      this.necAverages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.necAverages.Location = new System.Drawing.Point(453, 97);
      this.necAverages.Name = "necAverages";
      this.necAverages.Size = new System.Drawing.Size(100, 22);
      this.necAverages.TabIndex = 3;
      // 
      // necMeasurementBW
      // 
      this.necMeasurementBW.Location = new System.Drawing.Point(171, 105);
      this.necMeasurementBW.Name = "necMeasurementBW";
      this.necMeasurementBW.Size = new System.Drawing.Size(100, 22);
      this.necMeasurementBW.TabIndex = 2;
      // 
      // necXdBLevel
      // 
      this.necXdBLevel.Location = new System.Drawing.Point(171, 62);
      this.necXdBLevel.Name = "necXdBLevel";
      this.necXdBLevel.Size = new System.Drawing.Size(100, 22);
      this.necXdBLevel.TabIndex = 1;
      // 
      // necBWPercent
      // 
      this.necBWPercent.Location = new System.Drawing.Point(171, 18);
      this.necBWPercent.Name = "necBWPercent";
      this.necBWPercent.Size = new System.Drawing.Size(100, 22);
      this.necBWPercent.TabIndex = 0;
      // 
      // tabPageScale
      // 
      this.tabPageScale.BackColor = System.Drawing.SystemColors.Control;
      this.tabPageScale.Controls.Add(this.powerVerticalScaleControl1);
      this.tabPageScale.Location = new System.Drawing.Point(4, 23);
      this.tabPageScale.Name = "tabPageScale";
      this.tabPageScale.Size = new System.Drawing.Size(579, 140);
      this.tabPageScale.TabIndex = 2;
      this.tabPageScale.Text = "Scale";
      // 
      // powerVerticalScaleControl1
      // 
      this.powerVerticalScaleControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.powerVerticalScaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.powerVerticalScaleControl1.Location = new System.Drawing.Point(0, 0);
      this.powerVerticalScaleControl1.Name = "powerVerticalScaleControl1";
      this.powerVerticalScaleControl1.Size = new System.Drawing.Size(579, 141);
      this.powerVerticalScaleControl1.TabIndex = 0;
      // 
      // tabPagePrefs
      // 
      this.tabPagePrefs.BackColor = System.Drawing.SystemColors.Control;
      this.tabPagePrefs.Controls.Add(this.displayUserControl1);
      this.tabPagePrefs.Location = new System.Drawing.Point(4, 23);
      this.tabPagePrefs.Name = "tabPagePrefs";
      this.tabPagePrefs.Padding = new System.Windows.Forms.Padding(3);
      this.tabPagePrefs.Size = new System.Drawing.Size(579, 140);
      this.tabPagePrefs.TabIndex = 1;
      this.tabPagePrefs.Text = "Prefs";
      // 
      // displayUserControl1
      // 
      this.displayUserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.displayUserControl1.Location = new System.Drawing.Point(3, 3);
      this.displayUserControl1.Name = "displayUserControl1";
      this.displayUserControl1.Size = new System.Drawing.Size(573, 135);
      this.displayUserControl1.TabIndex = 0;
      // 
      // freqRBWControl1
      // 
      this.freqRBWControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.freqRBWControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.freqRBWControl1.Location = new System.Drawing.Point(3, 3);
      this.freqRBWControl1.Name = "freqRBWControl1";
      this.freqRBWControl1.Size = new System.Drawing.Size(573, 134);
      this.freqRBWControl1.TabIndex = 0;
      // 
      // OBWControlPanel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "OBWControlPanel";
      this.PanelName = "Occupied BW";
      this.panelControlArea.ResumeLayout(false);
      this.tabControl1.ResumeLayout(false);
      this.tabPageFreqRBW.ResumeLayout(false);
      this.tabPageParameters.ResumeLayout(false);
      this.tabPageParameters.PerformLayout();
      this.tabPageScale.ResumeLayout(false);
      this.tabPagePrefs.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TabPage tabPageScale;
    private Zalrotor.RF.Lancer.GPRFAnalysis.FreqRBWControl freqRBWControl1;    
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private Zalrotor.RF.RSA.HI.ParameterCheckBox parameterCheckBoxAverageResults;
    private Zalrotor.RF.RSA.HI.ParameterCheckBox parameterCheckBoxMaxHold;
    private Zalrotor.RF.RSA.HI.NumericEntryControl necAverages;
    private Zalrotor.RF.RSA.HI.NumericEntryControl necMeasurementBW;
    private Zalrotor.RF.RSA.HI.NumericEntryControl necXdBLevel;
    private Zalrotor.RF.RSA.HI.NumericEntryControl necBWPercent;
    private System.Windows.Forms.TabPage tabPageParameters;
    private System.Windows.Forms.Label label4;
    private Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl powerVerticalScaleControl1;
    private Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl displayUserControl1;
  }
}
