/*
 * Builds a tabbed settings panel for a DPX spectrum measurement and binds one IDPSAParameters
 * object onto its editors. The public constructor first runs InitializeComponent to create the tab
 * pages and child controls. It then gives each editor its part of the parameters: frequency and
 * span values, resolution bandwidth, signal path, traces, scaling, graph and audio demodulation
 * settings. The same parameter object is returned through Defaultable to the ControlPanel base.
 * The remaining methods only switch the selected tab or move focus to an editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.Measurements
{
	public class DPSAControlPanel : ControlPanel, IControlPanelWithTracesTab
	{
		private System.Windows.Forms.TabPage tabPageBW;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.TabControl tabControlDPSASettings;
		private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TabPage tabPageTraces;
        private DPSATraceParametersControl dpsaTPCTraces;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl displayUserControl1;
        private System.Windows.Forms.TabPage tabPageScale;
        private System.Windows.Forms.TabPage tabPageFreqSpan;
        private Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl frequencySpanControl1;
        private System.Windows.Forms.Label label3;
        private SignalPathSelectionControl eecSignalPath;
        private Zalrotor.RF.RSA.HI.UnstackedTEC tecRBW;
        private Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox acbRBW;
        private System.Windows.Forms.TabPage tabPageAudioDemod;
        private AudioDemodSettings audioDemodSettings1;
        private DPxScaleControl dPxScaleControl1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private IDPSAParameters dpsaParams;

        /// <summary>
        /// Builds the layout only; no parameters are bound, so the editors stay unconnected and
        /// dpsaParams stays null.
        /// </summary>
        protected DPSAControlPanel()
        {
            InitializeComponent();
        }

		public DPSAControlPanel(ILancerAnalysisParameters systemParameters,
                                   IDPSAParameters dpsaParams,
                                   IGlobalHIParameters hiParameters)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

            // Kept so that Defaultable and LogMode can reach the parameter set after construction.
            this.dpsaParams = dpsaParams;

            frequencySpanControl1.SetParameters(dpsaParams.CenterFrequency,
                                                dpsaParams.StartFrequency,
                                                dpsaParams.StopFrequency,
                                                dpsaParams.Span,
                                                dpsaParams.StepSize,
                                                dpsaParams.MaxRealtimeSpan);
            // The same ResolutionBandwidth parameter drives both the value editor and the Auto
            // check box.
            tecRBW.Parameter = dpsaParams.ResolutionBandwidth;
            acbRBW.Parameter = dpsaParams.ResolutionBandwidth;
            eecSignalPath.Parameter = dpsaParams.SignalPath;
            dpsaTPCTraces.Traces = dpsaParams.Traces;
            // Unlike the other editors, the scaling control receives the whole DPSA parameter set
            // plus the system and HI parameters, not a single cell.
            dPxScaleControl1.SetScalingParameters(dpsaParams, systemParameters,
                hiParameters);
            displayUserControl1.GraphParameters = dpsaParams.Graph;
            audioDemodSettings1.Parameters = dpsaParams.AudioDemod;
		}

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

        /// <summary>
        /// Hands the bound parameter set to the base class; this is null when the parameterless
        /// constructor was used.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get { return dpsaParams; }
        }

        private void InitializeComponent()
        {
            this.tabControlDPSASettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
            this.frequencySpanControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl();
            this.tabPageBW = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.eecSignalPath = new Zalrotor.RF.Lancer.Measurements.SignalPathSelectionControl();
            this.acbRBW = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.tecRBW = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.dpsaTPCTraces = new Zalrotor.RF.Lancer.Measurements.DPSATraceParametersControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl();
            this.tabPageAudioDemod = new System.Windows.Forms.TabPage();
            this.audioDemodSettings1 = new Zalrotor.RF.Lancer.Measurements.AudioDemodSettings();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.dPxScaleControl1 = new Zalrotor.RF.Lancer.Measurements.DPxScaleControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlDPSASettings.SuspendLayout();
            this.tabPageFreqSpan.SuspendLayout();
            this.tabPageBW.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.tabPageAudioDemod.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlDPSASettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "DPX Spectrum Settings";
            // 
            // tabControlDPSASettings
            // 
            this.tabControlDPSASettings.Controls.Add(this.tabPageFreqSpan);
            this.tabControlDPSASettings.Controls.Add(this.tabPageBW);
            this.tabControlDPSASettings.Controls.Add(this.tabPageTraces);
            this.tabControlDPSASettings.Controls.Add(this.tabPageScale);
            this.tabControlDPSASettings.Controls.Add(this.tabPageDisplay);
            this.tabControlDPSASettings.Controls.Add(this.tabPageAudioDemod);
            this.tabControlDPSASettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlDPSASettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlDPSASettings.Name = "tabControlDPSASettings";
            this.tabControlDPSASettings.SelectedIndex = 0;
            this.tabControlDPSASettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlDPSASettings.TabIndex = 8;
            // 
            // tabPageFreqSpan
            // 
            this.tabPageFreqSpan.Controls.Add(this.frequencySpanControl1);
            this.tabPageFreqSpan.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqSpan.Name = "tabPageFreqSpan";
            this.tabPageFreqSpan.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqSpan.TabIndex = 9;
            this.tabPageFreqSpan.Text = "Freq & Span";
            this.tabPageFreqSpan.UseVisualStyleBackColor = true;
            // 
            // frequencySpanControl1
            // 
            this.frequencySpanControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.frequencySpanControl1.BackColor = System.Drawing.SystemColors.Control;
            this.frequencySpanControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frequencySpanControl1.Location = new System.Drawing.Point(0, 0);
            this.frequencySpanControl1.Name = "frequencySpanControl1";
            this.frequencySpanControl1.Size = new System.Drawing.Size(608, 157);
            this.frequencySpanControl1.TabIndex = 0;
            // 
            // tabPageBW
            // 
            this.tabPageBW.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageBW.Controls.Add(this.label3);
            this.tabPageBW.Controls.Add(this.eecSignalPath);
            this.tabPageBW.Controls.Add(this.acbRBW);
            this.tabPageBW.Controls.Add(this.tecRBW);
            this.tabPageBW.Location = new System.Drawing.Point(4, 23);
            this.tabPageBW.Name = "tabPageBW";
            this.tabPageBW.Size = new System.Drawing.Size(608, 141);
            this.tabPageBW.TabIndex = 2;
            this.tabPageBW.Text = "BW";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(440, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 24);
            this.label3.TabIndex = 41;
            this.label3.Text = "RF && IF Optimization:";
            this.label3.Visible = false;
            // 
            // eecSignalPath
            // 
            this.eecSignalPath.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecSignalPath.Location = new System.Drawing.Point(440, 64);
            this.eecSignalPath.Name = "eecSignalPath";
            this.eecSignalPath.Size = new System.Drawing.Size(121, 22);
            this.eecSignalPath.TabIndex = 40;
            this.eecSignalPath.Visible = false;
            // 
            // acbRBW
            // 
            this.acbRBW.Location = new System.Drawing.Point(208, 63);
            this.acbRBW.Name = "acbRBW";
            this.acbRBW.Size = new System.Drawing.Size(56, 24);
            this.acbRBW.TabIndex = 39;
            this.acbRBW.Text = "Auto";
            // 
            // tecRBW
            // 
            this.tecRBW.KnobIcon = false;
            this.tecRBW.LabelText = "RBW:  ";
            this.tecRBW.Location = new System.Drawing.Point(64, 66);
            this.tecRBW.Name = "tecRBW";
            this.tecRBW.Size = new System.Drawing.Size(128, 19);
            this.tecRBW.TabIndex = 38;
            this.tecRBW.TabStop = false;
            this.tecRBW.TextBoxVisible = true;
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.dpsaTPCTraces);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 6;
            this.tabPageTraces.Text = "Traces";
            this.tabPageTraces.UseVisualStyleBackColor = true;
            // 
            // dpsaTPCTraces
            // 
            this.dpsaTPCTraces.BackColor = System.Drawing.SystemColors.Control;
            this.dpsaTPCTraces.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dpsaTPCTraces.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dpsaTPCTraces.Location = new System.Drawing.Point(0, 0);
            this.dpsaTPCTraces.Name = "dpsaTPCTraces";
            this.dpsaTPCTraces.Size = new System.Drawing.Size(608, 141);
            this.dpsaTPCTraces.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageScale.Controls.Add(this.dPxScaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 8;
            this.tabPageScale.Text = "Scale";
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 7;
            this.tabPageDisplay.Text = "Prefs";
            this.tabPageDisplay.UseVisualStyleBackColor = true;
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.displayUserControl1.BackColor = System.Drawing.SystemColors.Control;
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 152);
            this.displayUserControl1.TabIndex = 0;
            // 
            // tabPageAudioDemod
            // 
            this.tabPageAudioDemod.Controls.Add(this.audioDemodSettings1);
            this.tabPageAudioDemod.Location = new System.Drawing.Point(4, 23);
            this.tabPageAudioDemod.Name = "tabPageAudioDemod";
            this.tabPageAudioDemod.Size = new System.Drawing.Size(608, 141);
            this.tabPageAudioDemod.TabIndex = 10;
            this.tabPageAudioDemod.Text = "Audio Demod";
            this.tabPageAudioDemod.UseVisualStyleBackColor = true;
            // 
            // audioDemodSettings1
            // 
            this.audioDemodSettings1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.audioDemodSettings1.BackColor = System.Drawing.SystemColors.Control;
            this.audioDemodSettings1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.audioDemodSettings1.Location = new System.Drawing.Point(-4, 0);
            this.audioDemodSettings1.Name = "audioDemodSettings1";
            this.audioDemodSettings1.Size = new System.Drawing.Size(616, 141);
            this.audioDemodSettings1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(0, 0);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 0;
            // 
            // dPxScaleControl1
            // 
            this.dPxScaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dPxScaleControl1.Location = new System.Drawing.Point(0, 0);
            this.dPxScaleControl1.Name = "dPxScaleControl1";
            this.dPxScaleControl1.Size = new System.Drawing.Size(616, 144);
            this.dPxScaleControl1.TabIndex = 0;
            // 
            // DPSAControlPanel
            // 
            this.Name = "DPSAControlPanel";
            this.PanelName = "DPX Spectrum Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlDPSASettings.ResumeLayout(false);
            this.tabPageFreqSpan.ResumeLayout(false);
            this.tabPageBW.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.tabPageAudioDemod.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        private bool LogMode
        {
            // Requires dpsaParams to be a DPSAParameterCells; otherwise the as cast yields null
            // and reading LogMode throws NullReferenceException.
            get { return (dpsaParams as DPSAParameterCells).LogMode; }
        }

        internal void OpenFreqAndSpanTab()
        {
            tabControlDPSASettings.SelectedTab = this.tabPageFreqSpan;
        }

        internal void SelectSpanControl()
        {
            frequencySpanControl1.SelectSpanControl();
        }

        internal void OpenBWTab()
        {
            tabControlDPSASettings.SelectedTab = this.tabPageBW;
        }

        /// <summary>
        /// Only moves focus, so call OpenBWTab first; a control on a hidden tab page is not visible
        /// and cannot take focus.
        /// </summary>
        internal void SelectBWControl()
        {
            tecRBW.Focus();
        }

        #region IControlPanelWithTracesTab Members

        public void ShowTraceTab()
        {
            this.tabControlDPSASettings.SelectedTab = this.tabPageTraces;
        }

        #endregion
    }
}
