/*
 * Builds a settings panel with Freq & Span, Trace, Scale and Prefs tabs, each hosting a shared
 * plugin control. The public constructor hands each control the parameter objects it edits:
 * time-axis and frequency settings from the system parameters, and vertical scale, trace and
 * display settings from the IQ-vs-time parameters. The base panel reaches those parameters through
 * Defaultable, and ShowTraceTab lets callers jump straight to the Trace tab.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Zalrotor.RF.RSA.Shared;
	using Zalrotor.RF.Lancer.PluginsShared;

	public class IQVsTimeControlPanel : ControlPanel, IControlPanelWithTracesTab
	{
		private System.Windows.Forms.TabPage tabPageTraces;
		private System.Windows.Forms.TabControl tabControlSignalVsTimeAnalysisSettings;

		private IIQVsTimeParameters signalVsTimeParams;

        private IQTraceParametersControl traceParametersControl1;
        private System.Windows.Forms.TabPage tabPageScale;
        private Zalrotor.RF.Lancer.PluginsShared.ScaleControl scaleControl1;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private DecimatableDisplayUserControl displayUserControl1;
        private System.Windows.Forms.TabPage tabPageFreqSpan;
        private FrequencySpanControl frequencySpanControl1;

        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Only builds the child controls and binds no parameters; it stays protected so designer
        /// support has a constructor without arguments.
        /// </summary>
        protected IQVsTimeControlPanel()
		{
			//
			// Required for Windows Form Designer support
            //
            this.InitializeComponent();
		}

		/// <summary>
		/// Chaining to this() makes InitializeComponent create every child control before the
		/// parameter calls below touch them. A null argument throws NullReferenceException at its
		/// first dereference.
		/// </summary>
		public IQVsTimeControlPanel(
            IIQVsTimeParameters signalVsTimeParams,
            ILancerAnalysisParameters systemParameters) 
			: this()
		{
			this.signalVsTimeParams = signalVsTimeParams;

			this.scaleControl1.SetHorizParameters(systemParameters.TimeAxisOffset,
				systemParameters.TimeAxisScale,
				systemParameters.ResetTimeScale, true);
			this.scaleControl1.SetVerticalParamters(this.signalVsTimeParams.VerticalOffset,
				this.signalVsTimeParams.VerticalScale,
				this.signalVsTimeParams.VerticalAutoScale);
			this.traceParametersControl1.SetTraceParameters(signalVsTimeParams.ITrace,
				signalVsTimeParams.ITrace.MultiTraceProcessing,
				signalVsTimeParams.ITrace.Detection);
            this.traceParametersControl1.IQParameters = signalVsTimeParams;

			this.displayUserControl1.GraphParameters = signalVsTimeParams.Graph;
			this.displayUserControl1.MaxTraceParameter = signalVsTimeParams.MaximumTracePoints;
			this.displayUserControl1.DecimationFactorParameter = signalVsTimeParams.DecimationFactor;

			this.frequencySpanControl1.SetParameters(systemParameters.MeasurementFrequency, systemParameters.MeasurementStartFrequency,
				systemParameters.MeasurementStopFrequency, systemParameters.MeasurementBandwidth, 
				systemParameters.MeasurementFrequencyStepSize, systemParameters.SetMaximumRealtimeBandwidth);
		}

		/// <summary>
		/// Disposes the designer container only if one was created, and always disposes the notify
		/// helper the panel created at field initialisation.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
				this.m_notifyHelper.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns null when the protected constructor alone was used, since only the public
		/// constructor assigns signalVsTimeParams.
		/// </summary>
		protected override IDefaultable Defaultable
		{
			get { return this.signalVsTimeParams; }
		}

		private void InitializeComponent()
		{
			this.tabPageTraces = new System.Windows.Forms.TabPage();
			this.traceParametersControl1 = new IQTraceParametersControl();
			this.tabControlSignalVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
			this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
			this.frequencySpanControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl();
			this.tabPageScale = new System.Windows.Forms.TabPage();
			this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.ScaleControl();
			this.tabPageDisplay = new System.Windows.Forms.TabPage();
			this.displayUserControl1 = new DecimatableDisplayUserControl();
			this.panelControlArea.SuspendLayout();
			this.tabPageTraces.SuspendLayout();
			this.tabControlSignalVsTimeAnalysisSettings.SuspendLayout();
			this.tabPageFreqSpan.SuspendLayout();
			this.tabPageScale.SuspendLayout();
			this.tabPageDisplay.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonRestoreDefaults
			// 
			this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
			// 
			// buttonClose
			// 
			this.buttonClose.Name = "buttonClose";
			// 
			// panelControlArea
			// 
			this.panelControlArea.Controls.Add(this.tabControlSignalVsTimeAnalysisSettings);
			this.panelControlArea.Name = "panelControlArea";
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Name = "labelControlPanelName";
			this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
			this.labelControlPanelName.Text = "RF I&&Q vs Time Settings";
			// 
			// tabPageTraces
			// 
			this.tabPageTraces.Controls.Add(this.traceParametersControl1);
			this.tabPageTraces.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
			this.tabPageTraces.Name = "tabPageTraces";
			this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
			this.tabPageTraces.TabIndex = 1;
			this.tabPageTraces.Text = "Trace";
			// 
			// traceParametersControl1
			// 
			this.traceParametersControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)| AnchorStyles.Left)| AnchorStyles.Right));
			this.traceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.traceParametersControl1.Location = new System.Drawing.Point(0, 0);
			this.traceParametersControl1.Name = "traceParametersControl1";
			this.traceParametersControl1.Size = new System.Drawing.Size(616, 144);
			this.traceParametersControl1.TabIndex = 0;
			// 
			// tabControlSignalVsTimeAnalysisSettings
			// 
			this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageFreqSpan);
			this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageTraces);
			this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageScale);
			this.tabControlSignalVsTimeAnalysisSettings.Controls.Add(this.tabPageDisplay);
			this.tabControlSignalVsTimeAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlSignalVsTimeAnalysisSettings.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabControlSignalVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
			this.tabControlSignalVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
			this.tabControlSignalVsTimeAnalysisSettings.Name = "tabControlSignalVsTimeAnalysisSettings";
			this.tabControlSignalVsTimeAnalysisSettings.SelectedIndex = 0;
			this.tabControlSignalVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
			this.tabControlSignalVsTimeAnalysisSettings.TabIndex = 8;
			// 
			// tabPageFreqSpan
			// 
			this.tabPageFreqSpan.Controls.Add(this.frequencySpanControl1);
			this.tabPageFreqSpan.Location = new System.Drawing.Point(4, 23);
			this.tabPageFreqSpan.Name = "tabPageFreqSpan";
			this.tabPageFreqSpan.Size = new System.Drawing.Size(608, 141);
			this.tabPageFreqSpan.TabIndex = 4;
			this.tabPageFreqSpan.Text = "Freq & Span";
			// 
			// frequencySpanControl1
			// 
			this.frequencySpanControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.frequencySpanControl1.Location = new System.Drawing.Point(0, 0);
			this.frequencySpanControl1.Name = "frequencySpanControl1";
			this.frequencySpanControl1.Size = new System.Drawing.Size(608, 157);
			this.frequencySpanControl1.TabIndex = 0;
			// 
			// tabPageScale
			// 
			this.tabPageScale.Controls.Add(this.scaleControl1);
			this.tabPageScale.Location = new System.Drawing.Point(4, 23);
			this.tabPageScale.Name = "tabPageScale";
			this.tabPageScale.Size = new System.Drawing.Size(608, 141);
			this.tabPageScale.TabIndex = 2;
			this.tabPageScale.Text = "Scale";
			// 
			// scaleControl1
			// 
			this.scaleControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)| AnchorStyles.Left)| AnchorStyles.Right));
			this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.scaleControl1.Location = new System.Drawing.Point(0, 0);
			this.scaleControl1.Name = "scaleControl1";
			this.scaleControl1.Size = new System.Drawing.Size(608, 144);
			this.scaleControl1.TabIndex = 0;
			// 
			// tabPageDisplay
			// 
			this.tabPageDisplay.Controls.Add(this.displayUserControl1);
			this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
			this.tabPageDisplay.Name = "tabPageDisplay";
			this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
			this.tabPageDisplay.TabIndex = 3;
			this.tabPageDisplay.Text = "Prefs";
			// 
			// displayUserControl1
			// 
			this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
			this.displayUserControl1.Name = "displayUserControl1";
			this.displayUserControl1.Size = new System.Drawing.Size(608, 144);
			this.displayUserControl1.TabIndex = 0;
			// 
			// IQVsTimeControlPanel
			// 
			this.Name = "IQVsTimeControlPanel";
			this.PanelName = "RF I&&Q vs Time Settings";
			this.panelControlArea.ResumeLayout(false);
			this.tabPageTraces.ResumeLayout(false);
			this.tabControlSignalVsTimeAnalysisSettings.ResumeLayout(false);
			this.tabPageFreqSpan.ResumeLayout(false);
			this.tabPageScale.ResumeLayout(false);
			this.tabPageDisplay.ResumeLayout(false);
			this.ResumeLayout(false);

		}	

				
		#region IControlPanelWithTracesTab Members

		/// <summary>
		/// Displays the Traces tab.
		/// </summary>
		public void ShowTraceTab()
		{
			// Selecting the TabPage switches the visible tab, whatever its position among the four
			// pages.
			this.tabControlSignalVsTimeAnalysisSettings.SelectedTab = this.tabPageTraces;
		}

		#endregion				
	}
}
