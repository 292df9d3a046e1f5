/*
 * Base form for a magnitude-versus-time view. The full constructor builds the child controls and
 * ties the time plot to the measurement's identifier, its synchronized results and its filtered
 * status conditions. Assigning Parameters then pushes graph, vertical and time-axis settings from
 * both the measurement and the system parameters into the plot, the axis controls, the readout and
 * the autoscale button, and builds the control panel through the virtual CreateControlPanel.
 * SetResults then hands per-trace data to the plot, fills the max, min and RMS readouts and
 * reapplies the system markers. Clicking the trace readout opens the control panel, on its traces
 * tab when the panel has one.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Zalrotor.RF.Lancer.PluginsShared;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// This class has base implementations for magnitude vs. time
    /// </summary>
    internal class MagnitudeVsTimeViewBase : RSAView
    {
        #region Private Fields
        /// <summary>
        /// Child controls are created and laid out by InitializeComponent, so they stay null when
        /// the parameterless constructor is used.
        /// </summary>
        private TraceReadoutControl traceReadoutControl;
        private ScalarResultsControl resultMax;
        private ScalarResultsControl resultMaxAt;
        private Label label2;
        private Label labelMax;
        private ScalarResultsControl resultMin;
        private Label labelMin;
        private ScalarResultsControl resultMinAt;
        private MagnitudeVsTimeTimePlot timePlot1;
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private AutoScaleButton buttonAutoscale;
        private MagnitudePowerVerticalControl powerVerticalControl1;
        private Label labelAverage;
        private ScalarResultsControl resultAverage;
        private TimePlotTriggerIndicator triggerIndicator;
        private Label label1;
        private IContainer components;
        /// <summary>
        /// The field initializer runs for every constructor, so Dispose can always release this
        /// helper.
        /// </summary>
        private readonly IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();
        private IMarkers markers;
        private ISignalVsTimeMeasurementInformation m_measurementInfo;
        private IMagnitudeVsTimeParameters parameters;
        private IMagnitudeVsTimeResults results;
        /// <summary>
        /// Taken from the measurement's analysis in the constructor. Parameters and SetResults read
        /// the time-axis settings, autoscale reset and markers from it.
        /// </summary>
        private ILancerAnalysisParameters systemParameters;
        /// <summary>
        /// Rebuilt on every Parameters assignment. It stays null unless a subclass overrides
        /// CreateControlPanel.
        /// </summary>
        private ControlPanel controlPanel;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MagnitudeVsTimeViewBase" /> class.
        /// </summary>
        public MagnitudeVsTimeViewBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MagnitudeVsTimeViewBase" /> class.
        /// </summary>
        /// <param name="system">The RSA system.</param>
        /// <param name="measurement">The measurement.</param>
        public MagnitudeVsTimeViewBase(IRSASystem system, IMeasurement measurement, int viewId, ISignalVsTimeMeasurementInformation measurementInformation)
            : base(system, measurement, viewId)
        {
            // The controls must exist before the following lines reach timePlot1.
            this.InitializeComponent();

            this.m_measurementInfo = measurementInformation;
            // The same measurement identifier later filters the status conditions, so the plot and
            // its status refer to one measurement.
            this.timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);

            // Connect view to system
            this.systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            if (this.systemParameters != null)
            {
                this.timePlot1.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);
            }
            #region StatusManager

            // StatusManager fill out
            var filteredConditions = this.systemParameters.StatusManager.GetFilteredConditionsInterface();
            // Limits the status manager's conditions to this measurement before they are given to
            // the plot.
            filteredConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            this.timePlot1.StatusConditions = filteredConditions;
            #endregion
        }
        #endregion

        #region Overrides.
        /// <summary>
        /// Releases the resources used by the view.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Child components and the notify helper are released only on an explicit dispose.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                this.notifyHelper.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.traceReadoutControl = new TraceReadoutControl();
            this.tecHorizOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecHorizScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.labelMax = new System.Windows.Forms.Label();
            this.resultMax = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.resultMaxAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label2 = new System.Windows.Forms.Label();
            this.resultMin = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelMin = new System.Windows.Forms.Label();
            this.resultMinAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.labelAverage = new System.Windows.Forms.Label();
            this.resultAverage = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.timePlot1 = new Zalrotor.RF.Lancer.Measurements.MagnitudeVsTimeTimePlot();
            this.powerVerticalControl1 = new Zalrotor.RF.Lancer.Measurements.MagnitudePowerVerticalControl();
            this.SuspendLayout();
            this.optimizedIndicator.Size = new System.Drawing.Size(96, 24);
            // 
            // traceReadoutControl
            //
            this.traceReadoutControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceReadoutControl.Location = new System.Drawing.Point(96, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(282, 26);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click += new System.EventHandler(this.traceReadoutControl_Click);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(112, 150);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(136, 19);
            this.tecHorizOffset.TabIndex = 6;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new System.Drawing.Point(242, 150);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(144, 19);
            this.tecHorizScale.TabIndex = 7;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // 
            // labelMax
            // 
            this.labelMax.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.labelMax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMax.Location = new System.Drawing.Point(0, 170);
            this.labelMax.Name = "labelMax";
            this.labelMax.Size = new System.Drawing.Size(32, 20);
            this.labelMax.TabIndex = 10;
            this.labelMax.Text = "Max:";
            this.labelMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultMax
            // 
            this.resultMax.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.resultMax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMax.Location = new System.Drawing.Point(36, 170);
            this.resultMax.Name = "resultMax";
            this.resultMax.Result = null;
            this.resultMax.Size = new System.Drawing.Size(84, 20);
            this.resultMax.TabIndex = 11;
            this.resultMax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // resultMaxAt
            // 
            this.resultMaxAt.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.resultMaxAt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMaxAt.Location = new System.Drawing.Point(140, 170);
            this.resultMaxAt.Name = "resultMaxAt";
            this.resultMaxAt.Result = null;
            this.resultMaxAt.Size = new System.Drawing.Size(56, 20);
            this.resultMaxAt.TabIndex = 13;
            this.resultMaxAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(124, 170);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(10, 20);
            this.label2.TabIndex = 12;
            this.label2.Text = "@";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMin
            // 
            this.resultMin.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.resultMin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMin.Location = new System.Drawing.Point(232, 170);
            this.resultMin.Name = "resultMin";
            this.resultMin.Result = null;
            this.resultMin.Size = new System.Drawing.Size(84, 20);
            this.resultMin.TabIndex = 15;
            this.resultMin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMin
            // 
            this.labelMin.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.labelMin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMin.Location = new System.Drawing.Point(200, 170);
            this.labelMin.Name = "labelMin";
            this.labelMin.Size = new System.Drawing.Size(32, 20);
            this.labelMin.TabIndex = 14;
            this.labelMin.Text = "Min:";
            this.labelMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultMinAt
            // 
            this.resultMinAt.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.resultMinAt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMinAt.Location = new System.Drawing.Point(332, 170);
            this.resultMinAt.Name = "resultMinAt";
            this.resultMinAt.Result = null;
            this.resultMinAt.Size = new System.Drawing.Size(56, 20);
            this.resultMinAt.TabIndex = 17;
            this.resultMinAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(316, 170);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 20);
            this.label1.TabIndex = 16;
            this.label1.Text = "@";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(6, 130);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 5;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // labelAverage
            // 
            this.labelAverage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.labelAverage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAverage.Location = new System.Drawing.Point(0, 154);
            this.labelAverage.Name = "labelAverage";
            this.labelAverage.Size = new System.Drawing.Size(32, 16);
            this.labelAverage.TabIndex = 8;
            this.labelAverage.Text = "RMS:";
            this.labelAverage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultAverage
            // 
            this.resultAverage.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.resultAverage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultAverage.Location = new System.Drawing.Point(32, 154);
            this.resultAverage.Name = "resultAverage";
            this.resultAverage.Result = null;
            this.resultAverage.Size = new System.Drawing.Size(84, 16);
            this.resultAverage.TabIndex = 9;
            this.resultAverage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.triggerIndicator.Location = new System.Drawing.Point(96, 143);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(282, 7);
            this.triggerIndicator.TabIndex = 4;
            this.triggerIndicator.TabStop = false;
            // 
            // timePlot1
            // 
            this.timePlot1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Size = new System.Drawing.Size(282, 117);
            this.timePlot1.TabIndex = 3;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            // 
            // powerVerticalControl1
            // 
            this.powerVerticalControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.powerVerticalControl1.Location = new System.Drawing.Point(0, 26);
            this.powerVerticalControl1.Name = "powerVerticalControl1";
            this.powerVerticalControl1.Size = new System.Drawing.Size(96, 104);
            this.powerVerticalControl1.TabIndex = 2;
            this.powerVerticalControl1.TabStop = false;
            // 
            // MagnitudeVsTimeViewBase
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 189);
            this.Controls.Add(this.tecHorizOffset);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.labelMax);
            this.Controls.Add(this.resultMax);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.resultAverage);
            this.Controls.Add(this.labelAverage);
            this.Controls.Add(this.powerVerticalControl1);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelMin);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.resultMin);
            this.Controls.Add(this.resultMaxAt);
            this.Controls.Add(this.resultMinAt);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "MagnitudeVsTimeViewBase";
            this.Text = "Amplitude vs Time";
            this.Controls.SetChildIndex(this.resultMinAt, 0);
            this.Controls.SetChildIndex(this.resultMaxAt, 0);
            this.Controls.SetChildIndex(this.resultMin, 0);
            this.Controls.SetChildIndex(this.traceReadoutControl, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.labelMin, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.Controls.SetChildIndex(this.powerVerticalControl1, 0);
            this.Controls.SetChildIndex(this.labelAverage, 0);
            this.Controls.SetChildIndex(this.resultAverage, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.resultMax, 0);
            this.Controls.SetChildIndex(this.labelMax, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.ResumeLayout(false);
        }
        #endregion

        #region Accessors

        /// <summary>
        /// Gets the ITraceParametersCollection for the view to use instead of parameters.trace
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            // Reading this before Parameters has been assigned dereferences a null parameters
            // field.
            get { return this.parameters.GenericTraces; }
        }

        /// <summary>
        /// Sets the markers of the View
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                this.markers = value;
                // The setter keeps no readable copy for callers and only forwards the markers to
                // the plot.
                this.timePlot1.Markers = this.markers;
            }
        }

        /// <summary>
        /// Sets the parameters of the View
        /// </summary>
        protected IMagnitudeVsTimeParameters Parameters
        {
            // Set-only. It reads systemParameters and the child controls, so it needs the full
            // constructor to have run.
            set
            {
                this.parameters = value;
                this.timePlot1.GraphParameters = this.parameters.Graph;
                // The vertical range comes from this measurement's parameters, while the time
                // offset, scale and window come from the shared system parameters.
                this.timePlot1.SetScaling(this.parameters.BottomOfGraph, this.parameters.TopOfGraph, this.parameters.VerticalAxisWindow, this.systemParameters.TimeAxisOffset, this.systemParameters.TimeAxisScale, this.systemParameters.TimeAxisWindow);
                this.timePlot1.Parameters = this.parameters;
                this.tecHorizScale.Parameter = this.systemParameters.TimeAxisScale;
                this.tecHorizOffset.Parameter = this.systemParameters.TimeAxisOffset;
                this.powerVerticalControl1.SetParameters(this.parameters.TopOfGraph, this.parameters.BottomOfGraph, this.parameters.dBPerDiv, this.parameters.PowerUnits);
                this.traceReadoutControl.TraceCollection = this.parameters.GenericTraces;

                // Each assignment creates a new panel, which replaces the one
                // MeasurementControlPanel returns.
                this.controlPanel = this.CreateControlPanel(this.parameters, this.systemParameters);
                // The autoscale button drives this measurement's vertical autoscale and resets the
                // shared time scale.
                this.buttonAutoscale.SetAutoScaleParameters(this.parameters.VerticalAutoScale, this.systemParameters.ResetTimeScale);

                this.powerVerticalControl1.Parameters = this.parameters;
            }
        }

        /// <summary>
        /// Sets the results of the View.
        /// </summary>
        /// <param name="results">The results to display.</param>
        public void SetResults(IMagnitudeVsTimeResults results, params TimePlot.TraceInformation[] traceResults)
        {
            this.results = results;
            // Creates one renderer per traceResults entry. The derived view passes four entries,
            // each pairing trace parameters, trace data and a colour.
            this.timePlot1.CreateTraceRenderers(traceResults);

            // Display the results
            this.triggerIndicator.TriggerPosition = results.TriggerPosition;
            // The "At" readouts beside Max and Min show the locations of those extremes.
            this.resultMax.Result = results.Max;
            this.resultMaxAt.Result = results.MaxLocation;
            this.resultMin.Result = results.Min;
            this.resultMinAt.Result = results.MinLocation;
            this.resultAverage.Result = results.Average;

            // Synchronize markers
            this.Markers = this.systemParameters.Markers;

            // The Max result is what gets selected in the results time window.
            this.ResultsTimeWindow.SetSelectedResults(results.Max);
        }

        /// <summary>
        /// Creates the correct view's MeasurementControlPanel
        /// </summary>
        /// <param name="parameters">The parameters to associate with the control panel</param>
        protected virtual ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // This is the default when a subclass supplies no panel. MeasurementControlPanel then
            // returns null, and a click on the trace readout switches to no traces tab.
            return null;
        }

        /// <summary>
        /// Gets the measurement's control panel.
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get { return this.controlPanel; }
        }

        /// <summary>
        /// Event handler to display the traces tab on the control panel when user clicks
        /// on the trace information area.
        /// </summary>
        /// <param name="sender">Reference to the sender object</param>
        /// <param name="e">Event arguments</param>
        private void traceReadoutControl_Click(object sender, EventArgs e)
        {
            // Only panels that implement IControlPanelWithTracesTab can switch to their traces
            // tab. Other panels are shown as they are.
            var icp = this.controlPanel as IControlPanelWithTracesTab;
            if (icp != null)
            {
                icp.ShowTraceTab();
            }
            
            // Runs in both cases, after any tab switch, so a panel with a traces tab opens on it.
            this.ShowMeasurementControlPanel();           
        }
        #endregion
    }
}
