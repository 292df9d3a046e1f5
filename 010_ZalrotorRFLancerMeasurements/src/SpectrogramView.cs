/*
 * Shows a spectrogram measurement in a Windows Forms view. The measurement constructor takes the
 * parameters and results from the SpectrogramMeasurement and wires them into the plot, the trigger
 * and record-separator strips, the entry controls and the time readouts. Setting Parameters binds
 * the on-screen controls and builds the control panel. Setting Results feeds the plot and
 * subscribes to time-range and security-level changes, which refresh the two time labels.
 * Front-panel span and bandwidth buttons either focus a control or open a tab of the control
 * panel.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// View for the Spectrogram Measurement
    /// </summary>
    public class SpectrogramView : RSAView, ISupportFrontPanelSAButtons
    {
        /// <summary>
        /// Filled once by the static constructor with a single entry, the SpectrogramMeasurement
        /// information, and handed out unchanged by Information.
        /// </summary>
        private static MeasurementViewInformation[] s_infos;
        private System.ComponentModel.IContainer components;
        private SpectrogramPlot plot;
        /// <summary>
        /// Holds the subscriptions made in the Results setter, while helper2 holds those made in
        /// the Parameters setter; both are disposed in Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IsdbNotifyHelper helper2 = new IsdbNotifyHelper();
        private LeftStackedTEC tecRBW;
        private SpectrogramTriggerIndicator triggerIndicator;
        private UnstackedTEC tecVScale;
        private LeftStackedTEC tecVOffset;
        private SpectrogramRecordSeparators recordSeparators;
        private FrequencyHorizontalControl frequencyHorizontalControl1;
        private AutoScaleButton buttonAutoscale;
        private IMarkers markers;
        private ISpectrogramParameters parameters;
        private ISpectrogramResults results;
        private SpectrogramControlPanel spectrogramControlPanel;
        private SpectrogramTraceReadoutControl spectrogramTraceReadoutControl;
        private Label labelTotalTime;
        private Button buttonClear;
        private Label labelBottomTime;
        private CheckedTouchEntryControl checkedTouchEntryControl1;
        private ILancerAnalysisParameters systemParameters;
        private Redactor redactor = new Redactor();

        /// <summary>
        /// Class constructor
        /// </summary>
        public SpectrogramView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="system">The system</param>
        /// <param name="measurement">The measurement to view</param>
        /// <param name="viewId">The view Id</param>
        public SpectrogramView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            InitializeComponent();
            // The measurement must be a SpectrogramMeasurement, because the as-cast yields null
            // otherwise and m is dereferenced at once.
            SpectrogramMeasurement m = measurement as SpectrogramMeasurement;

            // Must be assigned before Parameters, since that setter passes systemParameters into
            // the SpectrogramControlPanel it builds; Markers and the status conditions below also
            // read it.
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            this.Parameters = m.Parameters;
            this.Results = m.Results;

            ILancerSystem sy = RSASystem as ILancerSystem;
            this.plot.GlobalHIParameters = sy.GlobalHIParameters;

            // The indicator strips already get the plot as MainPlot in InitializeComponent; here
            // the plot also becomes their line mapping so their rows line up with the
            // spectrogram's.
            triggerIndicator.LineMapping = plot;
            recordSeparators.LineMapping = plot;

            plot.ResultsToSynchronize = GetResultsConsumedParameter(measurement);

            this.Markers = systemParameters.Markers;

            // The conditions are narrowed to this measurement's type identifier before the plot
            // receives them.
            IFilteredStatusConditions conditions = systemParameters.StatusManager.GetFilteredConditionsInterface();
            conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            this.plot.StatusConditions = conditions;
        }

        static SpectrogramView()
        {
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = SpectrogramMeasurement.Information;
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                helper.Dispose();
                helper2.Dispose();
                redactor.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the panel created in the Parameters setter, so it is null for a view made with
        /// the parameterless constructor.
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get { return spectrogramControlPanel; }
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tecRBW = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.tecVScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.frequencyHorizontalControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencyHorizontalControl();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.labelTotalTime = new System.Windows.Forms.Label();
            this.buttonClear = new System.Windows.Forms.Button();
            this.labelBottomTime = new System.Windows.Forms.Label();
            this.checkedTouchEntryControl1 = new Zalrotor.RF.Lancer.PluginsShared.CheckedTouchEntryControl();
            this.spectrogramTraceReadoutControl = new Zalrotor.RF.Lancer.Measurements.SpectrogramTraceReadoutControl();
            this.recordSeparators = new Zalrotor.RF.Lancer.Measurements.SpectrogramRecordSeparators();
            this.plot = new Zalrotor.RF.Lancer.Measurements.SpectrogramPlot();
            this.triggerIndicator = new Zalrotor.RF.Lancer.Measurements.SpectrogramTriggerIndicator();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(88, 24);
            // 
            // tecRBW
            // 
            this.tecRBW.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecRBW.KnobIcon = true;
            this.tecRBW.LabelText = "RBW:";
            this.tecRBW.Location = new System.Drawing.Point(0, 55);
            this.tecRBW.Name = "tecRBW";
            this.tecRBW.Size = new System.Drawing.Size(72, 38);
            this.tecRBW.TabIndex = 4;
            this.tecRBW.TabStop = false;
            this.tecRBW.TextBoxVisible = false;
            // 
            // tecVScale
            // 
            this.tecVScale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecVScale.KnobIcon = true;
            this.tecVScale.LabelText = "Scale:";
            this.tecVScale.Location = new System.Drawing.Point(0, 20);
            this.tecVScale.Name = "tecVScale";
            this.tecVScale.Size = new System.Drawing.Size(80, 19);
            this.tecVScale.TabIndex = 2;
            this.tecVScale.TabStop = false;
            this.tecVScale.TextBoxVisible = false;
            // 
            // tecVOffset
            // 
            this.tecVOffset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.tecVOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecVOffset.KnobIcon = true;
            this.tecVOffset.LabelText = "Pos:";
            this.tecVOffset.Location = new System.Drawing.Point(0, 107);
            this.tecVOffset.Name = "tecVOffset";
            this.tecVOffset.Size = new System.Drawing.Size(72, 38);
            this.tecVOffset.TabIndex = 5;
            this.tecVOffset.TabStop = false;
            this.tecVOffset.TextBoxVisible = false;
            // 
            // frequencyHorizontalControl1
            // 
            this.frequencyHorizontalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.frequencyHorizontalControl1.Location = new System.Drawing.Point(88, 162);
            this.frequencyHorizontalControl1.Name = "frequencyHorizontalControl1";
            this.frequencyHorizontalControl1.Size = new System.Drawing.Size(288, 24);
            this.frequencyHorizontalControl1.TabIndex = 10;
            this.frequencyHorizontalControl1.TabStop = false;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 162);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 9;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // labelTotalTime
            // 
            this.labelTotalTime.Location = new System.Drawing.Point(12, 40);
            this.labelTotalTime.Name = "labelTotalTime";
            this.labelTotalTime.Size = new System.Drawing.Size(60, 17);
            this.labelTotalTime.TabIndex = 3;
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClear.Location = new System.Drawing.Point(344, 1);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(40, 24);
            this.buttonClear.TabIndex = 11;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // labelBottomTime
            // 
            this.labelBottomTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelBottomTime.Location = new System.Drawing.Point(12, 144);
            this.labelBottomTime.Name = "labelBottomTime";
            this.labelBottomTime.Size = new System.Drawing.Size(60, 17);
            this.labelBottomTime.TabIndex = 3;
            // 
            // checkedTouchEntryControl1
            // 
            this.checkedTouchEntryControl1.LabelText = "VBW:";
            this.checkedTouchEntryControl1.Location = new System.Drawing.Point(4, 91);
            this.checkedTouchEntryControl1.Name = "checkedTouchEntryControl1";
            this.checkedTouchEntryControl1.Size = new System.Drawing.Size(72, 43);
            this.checkedTouchEntryControl1.TabIndex = 12;
            this.checkedTouchEntryControl1.TextBoxVisible = false;
            // 
            // spectrogramTraceReadoutControl
            // 
            this.spectrogramTraceReadoutControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spectrogramTraceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spectrogramTraceReadoutControl.Location = new System.Drawing.Point(96, 0);
            this.spectrogramTraceReadoutControl.Name = "spectrogramTraceReadoutControl";
            this.spectrogramTraceReadoutControl.Size = new System.Drawing.Size(280, 24);
            this.spectrogramTraceReadoutControl.TabIndex = 1;
            this.spectrogramTraceReadoutControl.TabStop = false;
            this.spectrogramTraceReadoutControl.Click += new System.EventHandler(this.spectrogramTraceReadoutControl_Click);
            // 
            // recordSeparators
            // 
            this.recordSeparators.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.recordSeparators.Location = new System.Drawing.Point(376, 26);
            this.recordSeparators.MainPlot = this.plot;
            this.recordSeparators.Name = "recordSeparators";
            this.recordSeparators.Size = new System.Drawing.Size(8, 134);
            this.recordSeparators.TabIndex = 8;
            this.recordSeparators.TabStop = false;
            // 
            // plot
            // 
            this.plot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plot.Location = new System.Drawing.Point(96, 26);
            this.plot.Name = "plot";
            this.plot.Size = new System.Drawing.Size(280, 134);
            this.plot.TabIndex = 7;
            this.plot.TabStop = false;
            this.plot.Text = "plot";
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.triggerIndicator.Location = new System.Drawing.Point(80, 26);
            this.triggerIndicator.MainPlot = this.plot;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(16, 134);
            this.triggerIndicator.TabIndex = 6;
            this.triggerIndicator.TabStop = false;
            // 
            // SpectrogramView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 186);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.tecVOffset);
            this.Controls.Add(this.labelBottomTime);
            this.Controls.Add(this.labelTotalTime);
            this.Controls.Add(this.tecVScale);
            this.Controls.Add(this.tecRBW);
            this.Controls.Add(this.checkedTouchEntryControl1);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.spectrogramTraceReadoutControl);
            this.Controls.Add(this.frequencyHorizontalControl1);
            this.Controls.Add(this.recordSeparators);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.plot);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SpectrogramView";
            this.Text = "Spectrogram";
            this.Controls.SetChildIndex(this.plot, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.recordSeparators, 0);
            this.Controls.SetChildIndex(this.frequencyHorizontalControl1, 0);
            this.Controls.SetChildIndex(this.spectrogramTraceReadoutControl, 0);
            this.Controls.SetChildIndex(this.buttonClear, 0);
            this.Controls.SetChildIndex(this.checkedTouchEntryControl1, 0);
            this.Controls.SetChildIndex(this.tecRBW, 0);
            this.Controls.SetChildIndex(this.tecVScale, 0);
            this.Controls.SetChildIndex(this.labelTotalTime, 0);
            this.Controls.SetChildIndex(this.labelBottomTime, 0);
            this.Controls.SetChildIndex(this.tecVOffset, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.ResumeLayout(false);

        }
        #endregion

        public override ITraceParametersCollection Traces
        {
            get
            {
                // Reads from the parameters set in the measurement constructor.
                return parameters.GenericTraces;
            }
        }

        public IMarkers Markers
        {
            set
            {
                markers = value;
                plot.Markers = markers;
            }
        }

        /// <summary>
        /// Each assignment builds a new control panel and adds two more handlers to helper2; only
        /// the measurement constructor assigns it.
        /// </summary>
        private ISpectrogramParameters Parameters
        {
            set
            {
                parameters = value;
                plot.Parameters = parameters;

                ILancerSystem system = this.RSASystem as ILancerSystem;
                this.spectrogramControlPanel = new SpectrogramControlPanel(parameters, systemParameters, system.GlobalHIParameters);

                frequencyHorizontalControl1.SetParameters(parameters.CenterFrequency,
                   parameters.FrequencyOffset,
                   parameters.Span,
                   parameters.FrequencyScale,
                   parameters.FrequencyZoomed);

                tecVScale.Parameter = parameters.VerticalScale;
                tecVOffset.Parameter = parameters.VerticalOffset;
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, parameters.FrequencyAutoScale);

                tecRBW.Parameter = parameters.ResolutionBandwidth;
                checkedTouchEntryControl1.SetParameters(parameters.VideoBandwidth, parameters.VideoBandwidthEnable);

                this.spectrogramTraceReadoutControl.Parameters = parameters;
                this.spectrogramTraceReadoutControl.ResetButtonVisible(false);

                // Reacts to changes in the trace's data source and in CISPR mode; Initialize runs
                // after both Add calls so both handlers are registered first.
                helper2.Add(parameters.Traces.Trace.TraceContent, new EventHandler(OnTraceContentChanged), true);
                helper2.Add(parameters.CISPRMode, new EventHandler(OnCISPRModeChanged), true);
                helper2.Initialize();
            }
        }

        private ISpectrogramResults Results
        {
            get
            {
                return results;
            }
            set
            {
                // Every use of value dereferences Trace, so a null results object is not accepted.
                results = value;
                plot.Results = value;
                recordSeparators.Result = value.Trace;
                triggerIndicator.Result = value.Trace;

                // Selects this trace in the inherited results time window.
                this.ResultsTimeWindow.SetSelectedResults(value.Trace);

                // Handlers are bound by event name, so a renamed event on the trace or the
                // redactor would no longer reach UpdateTimeReadouts.
                helper.Add(value.Trace, "ValidTimeRangeChanged", new EventHandler(OnValidTimeRangeChanged), true);
                helper.Add(redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true);
                helper.Initialize();
            }
        }

        #region ISupportFrontPanelSAButtons Members

        /// <summary>
        /// A short press only moves focus to the on-screen span control, while a hold opens the
        /// frequency-and-span tab and selects its span control.
        /// </summary>
        void ISupportFrontPanelSAButtons.SpanPress()
        {
            frequencyHorizontalControl1.SpanFocus();
        }

        void ISupportFrontPanelSAButtons.SpanHold()
        {
            spectrogramControlPanel.OpenFreqAndSpanTab();
            spectrogramControlPanel.SelectSpanControl();
        }

        /// <summary>
        /// Mirrors the span pair: a press focuses the RBW entry, and a hold opens the bandwidth
        /// tab.
        /// </summary>
        void ISupportFrontPanelSAButtons.BWPress()
        {
            this.tecRBW.Focus();
        }

        void ISupportFrontPanelSAButtons.BWHold()
        {
            spectrogramControlPanel.OpenBWTab();
            spectrogramControlPanel.SelectBWControl();
        }

        #endregion

        private void spectrogramTraceReadoutControl_Click(object sender, EventArgs e)
        {
            // The trace tab is opened only when the panel implements IControlPanelWithTracesTab,
            // but the control panel is shown either way.
            IControlPanelWithTracesTab cpt = spectrogramControlPanel as IControlPanelWithTracesTab;
            if (cpt != null)
            {
                cpt.ShowTraceTab();
            }
            ShowMeasurementControlPanel();
        }

        private void OnTraceContentChanged(object sender, EventArgs e)
        {
            // When the trace content comes from a file, the vertical scale, offset and autoscale
            // controls are disabled; for any other source they are enabled.
            bool enable = false;
            if (parameters.Traces.Trace.TraceContent.Value == TraceDataSource.File)
            {
                enable = true;
            }

            this.tecVOffset.Enabled = !enable;
            this.tecVScale.Enabled = !enable;
            this.buttonAutoscale.Enabled = !enable;
        }

        private void OnValidTimeRangeChanged(object sender, EventArgs e)
        {
            UpdateTimeReadouts();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            UpdateTimeReadouts();
        }

        /// <summary>
        /// Shared by both change handlers. It passes both strings through the redactor, so the
        /// labels follow the current security level, and it does nothing until results are set.
        /// </summary>
        private void UpdateTimeReadouts()
        {
            if (null != this.results)
            {
                labelTotalTime.Text = redactor.RedactString(results.Trace.ValidTimeRangeAsString);
                labelBottomTime.Text = redactor.RedactString(results.Trace.BottomOfTraceTime);
            }
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            // Clear does not empty the plot itself; it sets the trace's ResetProcessing parameter
            // to true and leaves the reset to whatever watches that parameter.
            this.parameters.Traces.Trace.ResetProcessing.Value = true;
        }

        private void OnCISPRModeChanged(object sender, EventArgs e)
        {
            // The VBW entry is disabled while CISPR mode is on and re-enabled when it turns off.
            this.checkedTouchEntryControl1.Enabled = !parameters.CISPRMode.Value;
        }      
    }
}
