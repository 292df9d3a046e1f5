namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public partial class SpuriousControlPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageParameters = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.signalPathControl1 = new SignalPathControl();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButtonAllSpurs = new System.Windows.Forms.RadioButton();
            this.radioButtonOverLimit = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonSingle = new System.Windows.Forms.RadioButton();
            this.radioButtonMulti = new System.Windows.Forms.RadioButton();
            this.tabPageReference = new System.Windows.Forms.TabPage();
            this.labelCarrierDetection = new System.Windows.Forms.Label();
            this.labelReferencePowerLevel = new System.Windows.Forms.Label();
            this.labelResBW = new System.Windows.Forms.Label();
            this.labelIntegrationBW = new System.Windows.Forms.Label();
            this.labelThreshold = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.necRBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necReferencePowerLevel = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necIntegrationBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.groupBoxReference = new System.Windows.Forms.GroupBox();
            this.labelChannelWidth = new System.Windows.Forms.Label();
            this.labelCarrierFreq = new System.Windows.Forms.Label();
            this.parameterLabelChanWidth = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.parameterLabelCF = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.buttonEditRangeFrequencies = new System.Windows.Forms.Button();
            this.checkBoxAuto = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.enumControlPowerReference = new PowerReferenceControl();
            this.enumControlDetection = new CarrierDetectionControl();
            this.tabPageRanges = new System.Windows.Forms.TabPage();
            this.rangesControl1 = new RangesControl();
            this.tabPageLimits = new System.Windows.Forms.TabPage();
            this.limitsControl1 = new LimitsControl();
            this.tabPageTrace = new System.Windows.Forms.TabPage();
            this.spuriousTraceParametersControl1 = new SpuriousTraceParametersControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.spuriousScaleControl1 = new SpuriousScaleControl();
            this.tabPagePreferences = new System.Windows.Forms.TabPage();
            this.spuriousPrefsControl1 = new SpuriousPrefsControl();
            this.button1 = new System.Windows.Forms.Button();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageParameters.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageReference.SuspendLayout();
            this.groupBoxReference.SuspendLayout();
            this.tabPageRanges.SuspendLayout();
            this.tabPageLimits.SuspendLayout();
            this.tabPageTrace.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPagePreferences.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(736, 9);
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            this.panelControlArea.Location = new System.Drawing.Point(100, 4);
            this.panelControlArea.Size = new System.Drawing.Size(630, 167);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Spurious Settings";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageParameters);
            this.tabControl1.Controls.Add(this.tabPageReference);
            this.tabControl1.Controls.Add(this.tabPageRanges);
            this.tabControl1.Controls.Add(this.tabPageLimits);
            this.tabControl1.Controls.Add(this.tabPageTrace);
            this.tabControl1.Controls.Add(this.tabPageScale);
            this.tabControl1.Controls.Add(this.tabPagePreferences);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(630, 167);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageParameters
            // 
            this.tabPageParameters.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageParameters.Controls.Add(this.label2);
            this.tabPageParameters.Controls.Add(this.signalPathControl1);
            this.tabPageParameters.Controls.Add(this.groupBox2);
            this.tabPageParameters.Controls.Add(this.groupBox1);
            this.tabPageParameters.Location = new System.Drawing.Point(4, 23);
            this.tabPageParameters.Name = "tabPageParameters";
            this.tabPageParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageParameters.Size = new System.Drawing.Size(622, 140);
            this.tabPageParameters.TabIndex = 0;
            this.tabPageParameters.Text = "Parameters";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(346, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(121, 14);
            this.label2.TabIndex = 3;
            this.label2.Text = "RF && IF Optimization:";
            // 
            // signalPathControl1
            // 
            this.signalPathControl1.AbbreviatedNames = false;
            this.signalPathControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.signalPathControl1.FormattingEnabled = true;
            this.signalPathControl1.Location = new System.Drawing.Point(346, 63);
            this.signalPathControl1.Name = "signalPathControl1";
            this.signalPathControl1.Size = new System.Drawing.Size(189, 22);
            this.signalPathControl1.TabIndex = 2;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButtonAllSpurs);
            this.groupBox2.Controls.Add(this.radioButtonOverLimit);
            this.groupBox2.Location = new System.Drawing.Point(84, 73);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(222, 58);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "List Spurs";
            // 
            // radioButtonAllSpurs
            // 
            this.radioButtonAllSpurs.AutoSize = true;
            this.radioButtonAllSpurs.Location = new System.Drawing.Point(22, 18);
            this.radioButtonAllSpurs.Name = "radioButtonAllSpurs";
            this.radioButtonAllSpurs.Size = new System.Drawing.Size(69, 18);
            this.radioButtonAllSpurs.TabIndex = 2;
            this.radioButtonAllSpurs.TabStop = true;
            this.radioButtonAllSpurs.Text = "All spurs";
            this.radioButtonAllSpurs.UseVisualStyleBackColor = true;
            this.radioButtonAllSpurs.CheckedChanged += new System.EventHandler(this.radioButtonAllSpurs_CheckedChanged);
            // 
            // radioButtonOverLimit
            // 
            this.radioButtonOverLimit.AutoSize = true;
            this.radioButtonOverLimit.Location = new System.Drawing.Point(120, 18);
            this.radioButtonOverLimit.Name = "radioButtonOverLimit";
            this.radioButtonOverLimit.Size = new System.Drawing.Size(80, 18);
            this.radioButtonOverLimit.TabIndex = 3;
            this.radioButtonOverLimit.TabStop = true;
            this.radioButtonOverLimit.Text = "Over Limit";
            this.radioButtonOverLimit.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonSingle);
            this.groupBox1.Controls.Add(this.radioButtonMulti);
            this.groupBox1.Location = new System.Drawing.Point(84, 11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(222, 58);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Frequency Ranges";
            // 
            // radioButtonSingle
            // 
            this.radioButtonSingle.AutoSize = true;
            this.radioButtonSingle.Location = new System.Drawing.Point(120, 22);
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.Size = new System.Drawing.Size(57, 18);
            this.radioButtonSingle.TabIndex = 1;
            this.radioButtonSingle.TabStop = true;
            this.radioButtonSingle.Text = "Single";
            this.radioButtonSingle.UseVisualStyleBackColor = true;
            // 
            // radioButtonMulti
            // 
            this.radioButtonMulti.AutoSize = true;
            this.radioButtonMulti.Location = new System.Drawing.Point(22, 22);
            this.radioButtonMulti.Name = "radioButtonMulti";
            this.radioButtonMulti.Size = new System.Drawing.Size(50, 18);
            this.radioButtonMulti.TabIndex = 0;
            this.radioButtonMulti.TabStop = true;
            this.radioButtonMulti.Text = "Multi";
            this.radioButtonMulti.UseVisualStyleBackColor = true;
            this.radioButtonMulti.CheckedChanged += new System.EventHandler(this.radioButtonMulti_CheckedChanged);
            // 
            // tabPageReference
            // 
            this.tabPageReference.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageReference.Controls.Add(this.labelCarrierDetection);
            this.tabPageReference.Controls.Add(this.labelReferencePowerLevel);
            this.tabPageReference.Controls.Add(this.labelResBW);
            this.tabPageReference.Controls.Add(this.labelIntegrationBW);
            this.tabPageReference.Controls.Add(this.labelThreshold);
            this.tabPageReference.Controls.Add(this.label1);
            this.tabPageReference.Controls.Add(this.necRBW);
            this.tabPageReference.Controls.Add(this.necReferencePowerLevel);
            this.tabPageReference.Controls.Add(this.necIntegrationBW);
            this.tabPageReference.Controls.Add(this.necThreshold);
            this.tabPageReference.Controls.Add(this.groupBoxReference);
            this.tabPageReference.Controls.Add(this.checkBoxAuto);
            this.tabPageReference.Controls.Add(this.enumControlPowerReference);
            this.tabPageReference.Controls.Add(this.enumControlDetection);
            this.tabPageReference.Location = new System.Drawing.Point(4, 23);
            this.tabPageReference.Name = "tabPageReference";
            this.tabPageReference.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageReference.Size = new System.Drawing.Size(622, 140);
            this.tabPageReference.TabIndex = 1;
            this.tabPageReference.Text = "Reference";
            // 
            // labelCarrierDetection
            // 
            this.labelCarrierDetection.AutoSize = true;
            this.labelCarrierDetection.Location = new System.Drawing.Point(501, 42);
            this.labelCarrierDetection.Name = "labelCarrierDetection";
            this.labelCarrierDetection.Size = new System.Drawing.Size(65, 14);
            this.labelCarrierDetection.TabIndex = 22;
            this.labelCarrierDetection.Text = "Detection:";
            // 
            // labelReferencePowerLevel
            // 
            this.labelReferencePowerLevel.AutoSize = true;
            this.labelReferencePowerLevel.Location = new System.Drawing.Point(344, 13);
            this.labelReferencePowerLevel.Name = "labelReferencePowerLevel";
            this.labelReferencePowerLevel.Size = new System.Drawing.Size(134, 14);
            this.labelReferencePowerLevel.TabIndex = 21;
            this.labelReferencePowerLevel.Text = "Reference power level:";
            // 
            // labelResBW
            // 
            this.labelResBW.AutoSize = true;
            this.labelResBW.Location = new System.Drawing.Point(344, 42);
            this.labelResBW.Name = "labelResBW";
            this.labelResBW.Size = new System.Drawing.Size(53, 14);
            this.labelResBW.TabIndex = 19;
            this.labelResBW.Text = "Res BW:";
            // 
            // labelIntegrationBW
            // 
            this.labelIntegrationBW.AutoSize = true;
            this.labelIntegrationBW.Location = new System.Drawing.Point(183, 93);
            this.labelIntegrationBW.Name = "labelIntegrationBW";
            this.labelIntegrationBW.Size = new System.Drawing.Size(95, 14);
            this.labelIntegrationBW.TabIndex = 18;
            this.labelIntegrationBW.Text = "Integration BW:";
            // 
            // labelThreshold
            // 
            this.labelThreshold.AutoSize = true;
            this.labelThreshold.Location = new System.Drawing.Point(36, 93);
            this.labelThreshold.Name = "labelThreshold";
            this.labelThreshold.Size = new System.Drawing.Size(65, 14);
            this.labelThreshold.TabIndex = 17;
            this.labelThreshold.Text = "Threshold:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(56, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 14);
            this.label1.TabIndex = 16;
            this.label1.Text = "Power reference:";
            // 
            // necRBW
            // 
            this.necRBW.Location = new System.Drawing.Point(347, 61);
            this.necRBW.Name = "necRBW";
            this.necRBW.Size = new System.Drawing.Size(79, 22);
            this.necRBW.TabIndex = 14;
            // 
            // necReferencePowerLevel
            // 
            this.necReferencePowerLevel.Location = new System.Drawing.Point(483, 10);
            this.necReferencePowerLevel.Name = "necReferencePowerLevel";
            this.necReferencePowerLevel.Size = new System.Drawing.Size(95, 22);
            this.necReferencePowerLevel.TabIndex = 13;
            // 
            // necIntegrationBW
            // 
            this.necIntegrationBW.Location = new System.Drawing.Point(181, 113);
            this.necIntegrationBW.Name = "necIntegrationBW";
            this.necIntegrationBW.Size = new System.Drawing.Size(120, 22);
            this.necIntegrationBW.TabIndex = 11;
            // 
            // necThreshold
            // 
            this.necThreshold.Location = new System.Drawing.Point(36, 113);
            this.necThreshold.Name = "necThreshold";
            this.necThreshold.Size = new System.Drawing.Size(100, 22);
            this.necThreshold.TabIndex = 10;
            // 
            // groupBoxReference
            // 
            this.groupBoxReference.Controls.Add(this.labelChannelWidth);
            this.groupBoxReference.Controls.Add(this.labelCarrierFreq);
            this.groupBoxReference.Controls.Add(this.parameterLabelChanWidth);
            this.groupBoxReference.Controls.Add(this.parameterLabelCF);
            this.groupBoxReference.Controls.Add(this.buttonEditRangeFrequencies);
            this.groupBoxReference.Location = new System.Drawing.Point(36, 32);
            this.groupBoxReference.Name = "groupBoxReference";
            this.groupBoxReference.Size = new System.Drawing.Size(265, 59);
            this.groupBoxReference.TabIndex = 9;
            this.groupBoxReference.TabStop = false;
            // 
            // labelChannelWidth
            // 
            this.labelChannelWidth.AutoSize = true;
            this.labelChannelWidth.Location = new System.Drawing.Point(6, 36);
            this.labelChannelWidth.Name = "labelChannelWidth";
            this.labelChannelWidth.Size = new System.Drawing.Size(73, 14);
            this.labelChannelWidth.TabIndex = 6;
            this.labelChannelWidth.Text = "Chan width:";
            // 
            // labelCarrierFreq
            // 
            this.labelCarrierFreq.AutoSize = true;
            this.labelCarrierFreq.Location = new System.Drawing.Point(6, 18);
            this.labelCarrierFreq.Name = "labelCarrierFreq";
            this.labelCarrierFreq.Size = new System.Drawing.Size(71, 14);
            this.labelCarrierFreq.TabIndex = 5;
            this.labelCarrierFreq.Text = "Carrier freq:";
            // 
            // parameterLabelChanWidth
            // 
            this.parameterLabelChanWidth.AutoSize = true;
            this.parameterLabelChanWidth.Location = new System.Drawing.Point(76, 37);
            this.parameterLabelChanWidth.Name = "parameterLabelChanWidth";
            this.parameterLabelChanWidth.Size = new System.Drawing.Size(79, 14);
            this.parameterLabelChanWidth.TabIndex = 4;
            this.parameterLabelChanWidth.Text = "123.456 MHz";
            // 
            // parameterLabelCF
            // 
            this.parameterLabelCF.AutoSize = true;
            this.parameterLabelCF.Location = new System.Drawing.Point(76, 18);
            this.parameterLabelCF.Name = "parameterLabelCF";
            this.parameterLabelCF.Size = new System.Drawing.Size(100, 14);
            this.parameterLabelCF.TabIndex = 3;
            this.parameterLabelCF.Text = "123.456789 MHz";
            // 
            // buttonEditRangeFrequencies
            // 
            this.buttonEditRangeFrequencies.Location = new System.Drawing.Point(181, 21);
            this.buttonEditRangeFrequencies.Name = "buttonEditRangeFrequencies";
            this.buttonEditRangeFrequencies.Size = new System.Drawing.Size(75, 23);
            this.buttonEditRangeFrequencies.TabIndex = 2;
            this.buttonEditRangeFrequencies.Text = "Edit...";
            this.buttonEditRangeFrequencies.UseVisualStyleBackColor = true;
            this.buttonEditRangeFrequencies.Click += new System.EventHandler(this.buttonEditRangeFrequencies_Click);
            // 
            // checkBoxAuto
            // 
            this.checkBoxAuto.AutoSize = true;
            this.checkBoxAuto.Location = new System.Drawing.Point(433, 64);
            this.checkBoxAuto.Name = "checkBoxAuto";
            this.checkBoxAuto.Size = new System.Drawing.Size(53, 18);
            this.checkBoxAuto.TabIndex = 8;
            this.checkBoxAuto.Text = "Auto";
            this.checkBoxAuto.UseVisualStyleBackColor = true;
            // 
            // enumControlPowerReference
            // 
            this.enumControlPowerReference.AbbreviatedNames = false;
            this.enumControlPowerReference.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumControlPowerReference.FormattingEnabled = true;
            this.enumControlPowerReference.Location = new System.Drawing.Point(165, 10);
            this.enumControlPowerReference.Name = "enumControlPowerReference";
            this.enumControlPowerReference.Size = new System.Drawing.Size(115, 22);
            this.enumControlPowerReference.TabIndex = 12;
            // 
            // enumControlDetection
            // 
            this.enumControlDetection.AbbreviatedNames = false;
            this.enumControlDetection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumControlDetection.FormattingEnabled = true;
            this.enumControlDetection.Location = new System.Drawing.Point(501, 61);
            this.enumControlDetection.Name = "enumControlDetection";
            this.enumControlDetection.Size = new System.Drawing.Size(77, 22);
            this.enumControlDetection.TabIndex = 5;
            // 
            // tabPageRanges
            // 
            this.tabPageRanges.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageRanges.Controls.Add(this.rangesControl1);
            this.tabPageRanges.Location = new System.Drawing.Point(4, 23);
            this.tabPageRanges.Name = "tabPageRanges";
            this.tabPageRanges.Size = new System.Drawing.Size(622, 140);
            this.tabPageRanges.TabIndex = 2;
            this.tabPageRanges.Text = "Ranges";
            // 
            // rangesControl1
            // 
            this.rangesControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rangesControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rangesControl1.Location = new System.Drawing.Point(0, 0);
            this.rangesControl1.Name = "rangesControl1";
            this.rangesControl1.Size = new System.Drawing.Size(622, 140);
            this.rangesControl1.TabIndex = 0;
            // 
            // tabPageLimits
            // 
            this.tabPageLimits.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageLimits.Controls.Add(this.limitsControl1);
            this.tabPageLimits.Location = new System.Drawing.Point(4, 23);
            this.tabPageLimits.Name = "tabPageLimits";
            this.tabPageLimits.Size = new System.Drawing.Size(622, 140);
            this.tabPageLimits.TabIndex = 3;
            this.tabPageLimits.Text = "Limits";
            // 
            // limitsControl1
            // 
            this.limitsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.limitsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.limitsControl1.Location = new System.Drawing.Point(0, 0);
            this.limitsControl1.Name = "limitsControl1";
            this.limitsControl1.Size = new System.Drawing.Size(622, 140);
            this.limitsControl1.TabIndex = 0;
            // 
            // tabPageTrace
            // 
            this.tabPageTrace.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageTrace.Controls.Add(this.spuriousTraceParametersControl1);
            this.tabPageTrace.Location = new System.Drawing.Point(4, 23);
            this.tabPageTrace.Name = "tabPageTrace";
            this.tabPageTrace.Size = new System.Drawing.Size(622, 140);
            this.tabPageTrace.TabIndex = 4;
            this.tabPageTrace.Text = "Trace";
            // 
            // spuriousTraceParametersControl1
            // 
            this.spuriousTraceParametersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spuriousTraceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spuriousTraceParametersControl1.Location = new System.Drawing.Point(0, 0);
            this.spuriousTraceParametersControl1.Name = "spuriousTraceParametersControl1";
            this.spuriousTraceParametersControl1.Size = new System.Drawing.Size(622, 140);
            this.spuriousTraceParametersControl1.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageScale.Controls.Add(this.spuriousScaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(622, 140);
            this.tabPageScale.TabIndex = 5;
            this.tabPageScale.Text = "Scale";
            // 
            // spuriousScaleControl1
            // 
            this.spuriousScaleControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spuriousScaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spuriousScaleControl1.Location = new System.Drawing.Point(0, 0);
            this.spuriousScaleControl1.Name = "spuriousScaleControl1";
            this.spuriousScaleControl1.Size = new System.Drawing.Size(622, 140);
            this.spuriousScaleControl1.TabIndex = 0;
            // 
            // tabPagePreferences
            // 
            this.tabPagePreferences.BackColor = System.Drawing.SystemColors.Control;
            this.tabPagePreferences.Controls.Add(this.spuriousPrefsControl1);
            this.tabPagePreferences.Location = new System.Drawing.Point(4, 23);
            this.tabPagePreferences.Name = "tabPagePreferences";
            this.tabPagePreferences.Size = new System.Drawing.Size(622, 140);
            this.tabPagePreferences.TabIndex = 6;
            this.tabPagePreferences.Text = "Prefs";
            // 
            // spuriousPrefsControl1
            // 
            this.spuriousPrefsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spuriousPrefsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spuriousPrefsControl1.Location = new System.Drawing.Point(0, 0);
            this.spuriousPrefsControl1.Name = "spuriousPrefsControl1";
            this.spuriousPrefsControl1.Size = new System.Drawing.Size(622, 140);
            this.spuriousPrefsControl1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(189, 15);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Edit...";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // SpuriousControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SpuriousControlPanel";
            this.PanelName = "Spurious Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageParameters.ResumeLayout(false);
            this.tabPageParameters.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageReference.ResumeLayout(false);
            this.tabPageReference.PerformLayout();
            this.groupBoxReference.ResumeLayout(false);
            this.groupBoxReference.PerformLayout();
            this.tabPageRanges.ResumeLayout(false);
            this.tabPageLimits.ResumeLayout(false);
            this.tabPageTrace.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPagePreferences.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageParameters;
        private System.Windows.Forms.TabPage tabPageReference;
        private System.Windows.Forms.TabPage tabPageRanges;
        private System.Windows.Forms.TabPage tabPageLimits;
        private System.Windows.Forms.TabPage tabPageTrace;
        private System.Windows.Forms.TabPage tabPageScale;
        private System.Windows.Forms.TabPage tabPagePreferences;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton radioButtonAllSpurs;
        private System.Windows.Forms.RadioButton radioButtonOverLimit;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonSingle;
        private System.Windows.Forms.RadioButton radioButtonMulti;
        private CarrierDetectionControl enumControlDetection;
        private System.Windows.Forms.GroupBox groupBoxReference;
        private System.Windows.Forms.Button buttonEditRangeFrequencies;
        private Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox checkBoxAuto;
        private System.Windows.Forms.Label labelCarrierDetection;
        private System.Windows.Forms.Label labelReferencePowerLevel;
        private System.Windows.Forms.Label labelResBW;
        private System.Windows.Forms.Label labelIntegrationBW;
        private System.Windows.Forms.Label labelThreshold;
        private System.Windows.Forms.Label label1;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necRBW;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necReferencePowerLevel;
        private PowerReferenceControl enumControlPowerReference;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necIntegrationBW;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necThreshold;
        private System.Windows.Forms.Label labelChannelWidth;
        private System.Windows.Forms.Label labelCarrierFreq;
        private Zalrotor.RF.RSA.HI.ParameterLabel parameterLabelChanWidth;
        private Zalrotor.RF.RSA.HI.ParameterLabel parameterLabelCF;
        private System.Windows.Forms.Button button1;
        private RangesControl rangesControl1;
        private LimitsControl limitsControl1;
        private SpuriousTraceParametersControl spuriousTraceParametersControl1;
        private SpuriousScaleControl spuriousScaleControl1;
        private SpuriousPrefsControl spuriousPrefsControl1;
        private SignalPathControl signalPathControl1;
        private System.Windows.Forms.Label label2;
    }
}
