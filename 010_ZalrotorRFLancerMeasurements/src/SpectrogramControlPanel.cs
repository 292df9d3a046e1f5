/*
 * Binds spectrogram parameters and shared display settings to child editors on five tabs:
 * frequency and span, bandwidth, trace, scale and preferences. The parameterised constructor
 * builds the controls, hands each one its parameter objects, and subscribes to changes in the
 * trace's content source. When the trace comes from a file, the vertical time-scale editors are
 * disabled. The autoscale buttons only raise boolean flags on the parameters. Internal and public
 * methods let callers switch tabs and focus the span or bandwidth editors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This class updates the spectrogram control panel based on the changes in ISpectrogramParameters.
    /// </summary>
    public class SpectrogramControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        private System.Windows.Forms.TabControl tabControlAnalysisSettings;
        private System.Windows.Forms.TabPage tabPageBW;
        private System.Windows.Forms.TabPage tabPageTrace;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private System.Windows.Forms.TabPage tabPageScale;
        private System.Windows.Forms.GroupBox groupBoxVerticalScale;
        private NumericEntryControl necVZoom;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private NumericEntryControl necVStart;
        private System.Windows.Forms.GroupBox groupBoxHorizontalScale;
        private NumericEntryControl necHScale;
        private System.Windows.Forms.Label label4; 
        private System.Windows.Forms.Label label5;
        private NumericEntryControl necHOffset;
        private System.Windows.Forms.GroupBox groupBoxColorScale;
        private NumericEntryControl necColorMax;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private NumericEntryControl necColorMin;
        private SpectrogramTraceParametersControl tpControl;
        private ParameterCheckBox checkBoxAllowOverlap;
        private System.Windows.Forms.Label label8;
        private IntensityColorControl eecColorScheme;
        private ColorLegend colorLegend;
        private SpectrogramDisplayControl displayUserControl1;

        private System.Windows.Forms.Button buttonHorizontalAutoscale;
        private System.Windows.Forms.Button buttonVerticalAutoscale;
        private TabPage tabPageFreqSpan;
        private FrequencySpanControl frequencySpanControl1;
        private SpectrumBWControl spectrumBWControl1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set only by the parameterised constructor. It stays null for a panel built with the
        /// parameterless constructor, and both the event handlers and Defaultable read it.
        /// </summary>
        private ISpectrogramParameters parameters;
        private ILancerAnalysisParameters systemParameters;

        /// <summary>
        /// Holds the subscription to the trace content's ValueChanged event. It is released in
        /// Dispose.
        /// </summary>
        IsdbNotifyHelper helper = new IsdbNotifyHelper();
        
        /// <summary>
        /// Constructor only used by the control panel builder
        /// </summary>
        public SpectrogramControlPanel()
        {
            // Only lays out the controls. No parameters are bound here, so parameters and
            // systemParameters remain null.
            InitializeComponent();
        }

        public SpectrogramControlPanel(ISpectrogramParameters parameters, ILancerAnalysisParameters systemParameters, IGlobalHIParameters hiParameters)
        {
            // Must run before the bindings below, because it creates every child control that they
            // assign to.
            InitializeComponent();

            this.parameters = parameters;
            this.systemParameters = systemParameters;

            //Set Dependency properties
            necColorMax.Parameter = parameters.ColorMappingMaxY;
            necColorMin.Parameter = parameters.ColorMappingMinY;
            eecColorScheme.Parameter = hiParameters.IntensityColorGradient;
            colorLegend.IntensityColorParameter = hiParameters.IntensityColorGradient;
            tpControl.Parameters = parameters;            
            checkBoxAllowOverlap.Parameter = parameters.OverlapEnable;
            displayUserControl1.Parameters = parameters;


            // The frequency editor receives its six related parameters in one call. MaxSpanMode is
            // set after the parameters have been supplied.
            frequencySpanControl1.SetParameters(parameters.CenterFrequency, parameters.StartFrequency,
                parameters.StopFrequency, parameters.Span,
                parameters.StepSize, parameters.SetMaxSpan);
            frequencySpanControl1.MaxSpanMode = MaxSpanType.RTSAMin10MHz;

            // The bandwidth editor receives eight parameters in one call, covering both resolution
            // and video bandwidth settings.
            spectrumBWControl1.SetParameters(parameters.ResolutionBandwidth,
                parameters.ResolutionBandwidthMode, parameters.SpanToRBWRatio, 
                parameters.ResolutionBandwidthWindowType, parameters.SignalPath, 
                parameters.CISPRMode, parameters.VideoBandwidthEnable,parameters.VideoBandwidth);
            
            necVZoom.Parameter = parameters.VerticalScale;
            necVStart.Parameter = parameters.VerticalOffset;
            necHOffset.Parameter = parameters.FrequencyOffset;
            necHScale.Parameter = parameters.FrequencyScale;

            // Routes changes of the trace's content source to TraceContentChanged, which enables
            // or disables the vertical controls.
            helper.Add(parameters.Traces.Trace.TraceContent, "ValueChanged", new System.EventHandler(this.TraceContentChanged), true);

            // Runs after the Add call, so the registration above is already in the helper when it
            // is initialised.
            helper.Initialize();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper and the container are released only on an explicit dispose.
                // base.Dispose runs in both cases.
                helper.Dispose();
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override Zalrotor.RF.RSA.Shared.IDefaultable Defaultable
        {
            // Gives the base panel the spectrogram parameters as its defaultable object.
            get { return parameters; }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
            this.frequencySpanControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl();
            this.tabPageBW = new System.Windows.Forms.TabPage();
            this.spectrumBWControl1 = new Zalrotor.RF.Lancer.Measurements.SpectrumBWControl();
            this.tabPageTrace = new System.Windows.Forms.TabPage();
            this.tpControl = new Zalrotor.RF.Lancer.Measurements.SpectrogramTraceParametersControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.groupBoxColorScale = new System.Windows.Forms.GroupBox();
            this.eecColorScheme = new Zalrotor.RF.RSA.HI.IntensityColorControl();
            this.necColorMax = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.necColorMin = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label8 = new System.Windows.Forms.Label();
            this.colorLegend = new Zalrotor.RF.RSA.HI.ColorLegend();
            this.groupBoxHorizontalScale = new System.Windows.Forms.GroupBox();
            this.necHScale = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.buttonHorizontalAutoscale = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.necHOffset = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.groupBoxVerticalScale = new System.Windows.Forms.GroupBox();
            this.checkBoxAllowOverlap = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necVZoom = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.buttonVerticalAutoscale = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.necVStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.Measurements.SpectrogramDisplayControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlAnalysisSettings.SuspendLayout();
            this.tabPageFreqSpan.SuspendLayout();
            this.tabPageBW.SuspendLayout();
            this.tabPageTrace.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.groupBoxColorScale.SuspendLayout();
            this.groupBoxHorizontalScale.SuspendLayout();
            this.groupBoxVerticalScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlAnalysisSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Spectrogram Settings";
            // 
            // tabControlAnalysisSettings
            // 
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageFreqSpan);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageBW);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageTrace);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageScale);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlAnalysisSettings.HotTrack = true;
            this.tabControlAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlAnalysisSettings.Name = "tabControlAnalysisSettings";
            this.tabControlAnalysisSettings.SelectedIndex = 0;
            this.tabControlAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlAnalysisSettings.TabIndex = 8;
            // 
            // tabPageFreqSpan
            // 
            this.tabPageFreqSpan.Controls.Add(this.frequencySpanControl1);
            this.tabPageFreqSpan.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqSpan.Name = "tabPageFreqSpan";
            this.tabPageFreqSpan.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqSpan.TabIndex = 10;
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
            // tabPageBW
            // 
            this.tabPageBW.Controls.Add(this.spectrumBWControl1);
            this.tabPageBW.Location = new System.Drawing.Point(4, 23);
            this.tabPageBW.Name = "tabPageBW";
            this.tabPageBW.Size = new System.Drawing.Size(608, 141);
            this.tabPageBW.TabIndex = 7;
            this.tabPageBW.Text = "BW";
            // 
            // spectrumBWControl1
            // 
            this.spectrumBWControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spectrumBWControl1.Location = new System.Drawing.Point(0, 0);
            this.spectrumBWControl1.Name = "spectrumBWControl1";
            this.spectrumBWControl1.Size = new System.Drawing.Size(608, 140);
            this.spectrumBWControl1.TabIndex = 0;
            // 
            // tabPageTrace
            // 
            this.tabPageTrace.Controls.Add(this.tpControl);
            this.tabPageTrace.Location = new System.Drawing.Point(4, 23);
            this.tabPageTrace.Name = "tabPageTrace";
            this.tabPageTrace.Size = new System.Drawing.Size(608, 141);
            this.tabPageTrace.TabIndex = 3;
            this.tabPageTrace.Text = "Trace";
            this.tabPageTrace.Visible = false;
            // 
            // tpControl
            // 
            this.tpControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tpControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tpControl.Location = new System.Drawing.Point(0, 0);
            this.tpControl.Name = "tpControl";
            this.tpControl.Size = new System.Drawing.Size(608, 141);
            this.tpControl.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.groupBoxColorScale);
            this.tabPageScale.Controls.Add(this.groupBoxHorizontalScale);
            this.tabPageScale.Controls.Add(this.groupBoxVerticalScale);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 9;
            this.tabPageScale.Text = "Scale";
            // 
            // groupBoxColorScale
            // 
            this.groupBoxColorScale.Controls.Add(this.eecColorScheme);
            this.groupBoxColorScale.Controls.Add(this.necColorMax);
            this.groupBoxColorScale.Controls.Add(this.label6);
            this.groupBoxColorScale.Controls.Add(this.label7);
            this.groupBoxColorScale.Controls.Add(this.necColorMin);
            this.groupBoxColorScale.Controls.Add(this.label8);
            this.groupBoxColorScale.Controls.Add(this.colorLegend);
            this.groupBoxColorScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxColorScale.Location = new System.Drawing.Point(408, 8);
            this.groupBoxColorScale.Name = "groupBoxColorScale";
            this.groupBoxColorScale.Size = new System.Drawing.Size(192, 128);
            this.groupBoxColorScale.TabIndex = 13;
            this.groupBoxColorScale.TabStop = false;
            this.groupBoxColorScale.Text = "Color (Power)";
            // 
            // eecColorScheme
            // 
            this.eecColorScheme.AbbreviatedNames = false;
            this.eecColorScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecColorScheme.Location = new System.Drawing.Point(48, 24);
            this.eecColorScheme.Name = "eecColorScheme";
            this.eecColorScheme.Size = new System.Drawing.Size(128, 22);
            this.eecColorScheme.TabIndex = 15;
            // 
            // necColorMax
            // 
            this.necColorMax.Location = new System.Drawing.Point(48, 60);
            this.necColorMax.Name = "necColorMax";
            this.necColorMax.Size = new System.Drawing.Size(88, 22);
            this.necColorMax.TabIndex = 17;
            this.necColorMax.TabStop = false;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 60);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(32, 24);
            this.label6.TabIndex = 16;
            this.label6.Text = "Max:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 96);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(32, 24);
            this.label7.TabIndex = 18;
            this.label7.Text = "Min:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necColorMin
            // 
            this.necColorMin.Location = new System.Drawing.Point(48, 96);
            this.necColorMin.Name = "necColorMin";
            this.necColorMin.Size = new System.Drawing.Size(88, 22);
            this.necColorMin.TabIndex = 19;
            this.necColorMin.TabStop = false;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 24);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 24);
            this.label8.TabIndex = 14;
            this.label8.Text = "Color:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // colorLegend
            // 
            this.colorLegend.BackColor = System.Drawing.Color.Black;
            this.colorLegend.Location = new System.Drawing.Point(144, 60);
            this.colorLegend.Name = "colorLegend";
            this.colorLegend.Size = new System.Drawing.Size(31, 58);
            this.colorLegend.TabIndex = 20;
            this.colorLegend.TabStop = false;
            // 
            // groupBoxHorizontalScale
            // 
            this.groupBoxHorizontalScale.Controls.Add(this.necHScale);
            this.groupBoxHorizontalScale.Controls.Add(this.buttonHorizontalAutoscale);
            this.groupBoxHorizontalScale.Controls.Add(this.label4);
            this.groupBoxHorizontalScale.Controls.Add(this.label5);
            this.groupBoxHorizontalScale.Controls.Add(this.necHOffset);
            this.groupBoxHorizontalScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxHorizontalScale.Location = new System.Drawing.Point(208, 8);
            this.groupBoxHorizontalScale.Name = "groupBoxHorizontalScale";
            this.groupBoxHorizontalScale.Size = new System.Drawing.Size(192, 128);
            this.groupBoxHorizontalScale.TabIndex = 7;
            this.groupBoxHorizontalScale.TabStop = false;
            this.groupBoxHorizontalScale.Text = "Horizontal (Frequency)";
            // 
            // necHScale
            // 
            this.necHScale.Location = new System.Drawing.Point(80, 24);
            this.necHScale.Name = "necHScale";
            this.necHScale.Size = new System.Drawing.Size(88, 22);
            this.necHScale.TabIndex = 9;
            this.necHScale.TabStop = false;
            // 
            // buttonHorizontalAutoscale
            // 
            this.buttonHorizontalAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonHorizontalAutoscale.Location = new System.Drawing.Point(80, 96);
            this.buttonHorizontalAutoscale.Name = "buttonHorizontalAutoscale";
            this.buttonHorizontalAutoscale.Size = new System.Drawing.Size(88, 23);
            this.buttonHorizontalAutoscale.TabIndex = 12;
            this.buttonHorizontalAutoscale.Text = "Autoscale";
            this.buttonHorizontalAutoscale.Click += new System.EventHandler(this.buttonHorizontalAutoscale_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 24);
            this.label4.TabIndex = 8;
            this.label4.Text = "Scale:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(16, 60);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 24);
            this.label5.TabIndex = 10;
            this.label5.Text = "Position:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necHOffset
            // 
            this.necHOffset.Location = new System.Drawing.Point(80, 60);
            this.necHOffset.Name = "necHOffset";
            this.necHOffset.Size = new System.Drawing.Size(88, 22);
            this.necHOffset.TabIndex = 11;
            this.necHOffset.TabStop = false;
            // 
            // groupBoxVerticalScale
            // 
            this.groupBoxVerticalScale.Controls.Add(this.checkBoxAllowOverlap);
            this.groupBoxVerticalScale.Controls.Add(this.necVZoom);
            this.groupBoxVerticalScale.Controls.Add(this.buttonVerticalAutoscale);
            this.groupBoxVerticalScale.Controls.Add(this.label1);
            this.groupBoxVerticalScale.Controls.Add(this.label2);
            this.groupBoxVerticalScale.Controls.Add(this.necVStart);
            this.groupBoxVerticalScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxVerticalScale.Location = new System.Drawing.Point(8, 8);
            this.groupBoxVerticalScale.Name = "groupBoxVerticalScale";
            this.groupBoxVerticalScale.Size = new System.Drawing.Size(192, 128);
            this.groupBoxVerticalScale.TabIndex = 0;
            this.groupBoxVerticalScale.TabStop = false;
            this.groupBoxVerticalScale.Text = "Vertical (Time)";
            // 
            // checkBoxAllowOverlap
            // 
            this.checkBoxAllowOverlap.Location = new System.Drawing.Point(16, 88);
            this.checkBoxAllowOverlap.Name = "checkBoxAllowOverlap";
            this.checkBoxAllowOverlap.Size = new System.Drawing.Size(72, 32);
            this.checkBoxAllowOverlap.TabIndex = 5;
            this.checkBoxAllowOverlap.Text = "Allow Overlap";
            // 
            // necVZoom
            // 
            this.necVZoom.Location = new System.Drawing.Point(80, 24);
            this.necVZoom.Name = "necVZoom";
            this.necVZoom.Size = new System.Drawing.Size(88, 22);
            this.necVZoom.TabIndex = 2;
            this.necVZoom.TabStop = false;
            // 
            // buttonVerticalAutoscale
            // 
            this.buttonVerticalAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonVerticalAutoscale.Location = new System.Drawing.Point(96, 96);
            this.buttonVerticalAutoscale.Name = "buttonVerticalAutoscale";
            this.buttonVerticalAutoscale.Size = new System.Drawing.Size(72, 23);
            this.buttonVerticalAutoscale.TabIndex = 6;
            this.buttonVerticalAutoscale.Text = "Autoscale";
            this.buttonVerticalAutoscale.Click += new System.EventHandler(this.buttonVerticalAutoscale_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 24);
            this.label1.TabIndex = 1;
            this.label1.Text = "Scale:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 24);
            this.label2.TabIndex = 3;
            this.label2.Text = "Position:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necVStart
            // 
            this.necVStart.Location = new System.Drawing.Point(80, 60);
            this.necVStart.Name = "necVStart";
            this.necVStart.Size = new System.Drawing.Size(88, 22);
            this.necVStart.TabIndex = 4;
            this.necVStart.TabStop = false;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 0;
            this.tabPageDisplay.Text = "Prefs";
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 152);
            this.displayUserControl1.TabIndex = 0;
            // 
            // SpectrogramControlPanel
            // 
            this.Name = "SpectrogramControlPanel";
            this.PanelName = "Spectrogram Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlAnalysisSettings.ResumeLayout(false);
            this.tabPageFreqSpan.ResumeLayout(false);
            this.tabPageBW.ResumeLayout(false);
            this.tabPageTrace.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.groupBoxColorScale.ResumeLayout(false);
            this.groupBoxColorScale.PerformLayout();
            this.groupBoxHorizontalScale.ResumeLayout(false);
            this.groupBoxHorizontalScale.PerformLayout();
            this.groupBoxVerticalScale.ResumeLayout(false);
            this.groupBoxVerticalScale.PerformLayout();
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Only changes the selected tab. Focusing the span editor inside it is a separate call to
        /// SelectSpanControl.
        /// </summary>
        internal void OpenFreqAndSpanTab()
        {
            this.tabControlAnalysisSettings.SelectedTab = this.tabPageFreqSpan;
        }
        internal void SelectSpanControl()
        {
            this.frequencySpanControl1.SelectSpanControl();
        }

        /// <summary>
        /// Only changes the selected tab. Focusing the bandwidth editor is a separate call to
        /// SelectBWControl.
        /// </summary>
        internal void OpenBWTab()
        {
            this.tabControlAnalysisSettings.SelectedTab = this.tabPageBW;
        }

        internal void SelectBWControl()
        {
            this.spectrumBWControl1.SelectBWControl();
        }
        #endregion

        #region Private Event Handlers
        /// <summary>
        /// Opens the Trace tab of the control panel
        /// </summary>
        public void ShowTraceTab()
        {
            // Public so that callers can open the Trace tab through IControlPanelWithTracesTab.
            this.tabControlAnalysisSettings.SelectedTab = this.tabPageTrace;
        }

        private void TraceContentChanged(System.Object sender, System.EventArgs e)
        {
            // Starts as false, so every content value other than File leaves the controls enabled.
            bool isSave = false;

            // Only a trace recalled from a file disables the vertical controls; any other content value, live
            // or otherwise, re-enables them, so a new source that should also lock them needs
            // adding here.
            if (this.parameters.Traces.Trace.TraceContent.Value == TraceDataSource.File)
            {
                isSave = true;
            }

            // For example, when the content is File, isSave is true and the position editor, the
            // scale editor and the vertical autoscale button are all disabled. Switching to any
            // other value enables all three again.
            this.necVStart.Enabled = !isSave;
            this.necVZoom.Enabled = !isSave;
            this.buttonVerticalAutoscale.Enabled = !isSave;

        }

        private void buttonHorizontalAutoscale_Click(System.Object sender, System.EventArgs e)
        {
            // Sets the FrequencyAutoScale flag to true and does no scaling in this class.
            parameters.FrequencyAutoScale.Value = true;
        }

        private void buttonVerticalAutoscale_Click(System.Object sender, System.EventArgs e)
        {
            // Sets the VerticalAutoScale flag to true and does no scaling in this class. The
            // button is disabled while the trace content is File.
            parameters.VerticalAutoScale.Value = true;
        }
        #endregion

    }
}
