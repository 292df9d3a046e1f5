/*
 * Builds a tabbed settings panel for the amplitude-versus-time measurement and binds each tab's
 * control to parameter objects passed in by the caller. The public constructor builds the controls
 * first. It then gives the scale control the shared time-axis parameters together with this
 * measurement's power-axis parameters, the trace and display controls the measurement's own
 * parameters, and the frequency control the shared frequency parameters. Defaultable hands the
 * base panel only the measurement's own parameters, and ShowTraceTab lets the host jump straight
 * to the Trace tab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Settings panel for amplitude versus time, with Freq &amp; Span, Trace, Scale and Prefs tabs
    /// bound to the measurement parameters.
    /// </summary>
    public class MagnitudeVsTimeControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        /// <summary>
        /// Set only by the public constructor, so it stays null when the protected constructor is
        /// used.
        /// </summary>
        private IMagnitudeVsTimeParameters signalVsTimeParams;
        private TabPage tabPageTraces;
        private TabControl tabControlSignalVsTimeAnalysisSettings;
        private MagnitudeVsTimeTraceParametersControl traceParametersControl1;
        private TabPage tabPageScale;
        private PowerVerticalScaleControl scaleControl1;
        private TabPage tabPageDisplay;
        private TabPage tabPageFreqSpan;
        private FrequencySpanControl frequencySpanControl1;
        private MagnitudeVsTimeDisplayControl displayUserControl1;
        private Container components;

        /// <summary>
        /// protected default constructor required by the VS2003 designer.
        /// </summary>
        protected MagnitudeVsTimeControlPanel()
        {
            // Only builds the controls; nothing is bound to parameters, so Defaultable returns
            // null for a panel made this way.
            InitializeComponent();
        }

        /// <summary>
        /// Creates a new instance of MagnitudeVsTimeControlPanel
        /// </summary>
        /// <param name="signalVsTimeParams">A reference to the amplitude vs time parameters being displayed</param>
        /// <param name="systemParameters">The analysis parameters shared by the measurements</param>
        public MagnitudeVsTimeControlPanel(IMagnitudeVsTimeParameters signalVsTimeParams, ILancerAnalysisParameters systemParameters)
        {
            // Must run before the bindings below, because every control field is created here and
            // would still be null otherwise.
            InitializeComponent();

            this.signalVsTimeParams = signalVsTimeParams;

            // The time axis is shared with the other measurements; the power axis follows this
            // measurement's own top/bottom of graph and power units.
            this.scaleControl1.SetHorizParameters(systemParameters.TimeAxisOffset, systemParameters.TimeAxisScale, systemParameters.ResetTimeScale, true);
            // The reset-scale parameter comes from this measurement, while the horizontal reset
            // comes from the shared systemParameters.
            this.scaleControl1.VerticalResetScaleParameter = signalVsTimeParams.VerticalResetScale;
            this.scaleControl1.SetPowerVerticalScaling(signalVsTimeParams.TopOfGraph, signalVsTimeParams.BottomOfGraph,
                                                       signalVsTimeParams.VerticalScale, signalVsTimeParams.VerticalAutoScale,
                                                       signalVsTimeParams.PowerUnits);

            // The Trace tab edits only the trace collection of these parameters, while the Prefs
            // tab gets the whole parameter object.
            this.traceParametersControl1.Traces = signalVsTimeParams.Traces;
            this.displayUserControl1.Parameters = signalVsTimeParams;

            // Freq & Span edits the shared analysis parameters rather than this measurement's own,
            // so its values are the ones every holder of systemParameters sees.
            this.frequencySpanControl1.SetParameters(systemParameters.MeasurementFrequency, systemParameters.MeasurementStartFrequency,
                                                      systemParameters.MeasurementStopFrequency, systemParameters.MeasurementBandwidth,
                                                      systemParameters.MeasurementFrequencyStepSize, systemParameters.SetMaximumRealtimeBandwidth);
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal releases the component container; a finalizer call goes
            // straight to the base class.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region IControlPanel Members

        /// <summary>
        /// Gets a reference to the IDefaultable object for the control panel.
        /// </summary>
        protected override Zalrotor.RF.RSA.Shared.IDefaultable Defaultable
        {
            get
            {
                // Returns the measurement's own parameters and never systemParameters; it is null
                // if the protected constructor built the panel.
                return this.signalVsTimeParams;
            }
        }

        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.traceParametersControl1 = new MagnitudeVsTimeTraceParametersControl();
            this.tabControlSignalVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
            this.frequencySpanControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new MagnitudeVsTimeDisplayControl();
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
            this.labelControlPanelName.Text = "Amplitude vs Time Settings";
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
            this.traceParametersControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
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
            this.tabControlSignalVsTimeAnalysisSettings.TabIndex = 0;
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
            this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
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
            this.displayUserControl1.Size = new System.Drawing.Size(624, 144);
            this.displayUserControl1.TabIndex = 1;
            // 
            // MagnitudeVsTimeControlPanel
            // 
            this.Name = "MagnitudeVsTimeControlPanel";
            this.PanelName = "Amplitude vs Time Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabControlSignalVsTimeAnalysisSettings.ResumeLayout(false);
            this.tabPageFreqSpan.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region IControlPanelWithTracesTab Members

        /// <summary>
        /// Lets the host open the panel on the Trace tab; the selection stays until the user picks
        /// another tab.
        /// </summary>
        public void ShowTraceTab()
        {
            this.tabControlSignalVsTimeAnalysisSettings.SelectedTab = this.tabPageTraces;
        }

        #endregion
    }
}
