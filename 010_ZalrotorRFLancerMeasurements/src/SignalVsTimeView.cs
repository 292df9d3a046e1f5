/*
 * Provides the common window for signal-versus-time measurements: a time plot with a trigger
 * indicator, scale knobs, a trace readout and max/min readouts. Derived views first set the
 * protected Parameters property, which binds plot scaling and knobs and builds the control panel
 * through the virtual CreateControlPanel. They then call SetResults, which feeds traces, trigger
 * position, extremes and markers into the display. Both steps use the system parameters obtained
 * in the constructor.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    class SignalVsTimeView : RSAView
    {
        ISignalVsTimeMeasurementInformation m_measurementInfo;
        ILancerAnalysisParameters systemParameters;
        private System.ComponentModel.IContainer components;

        IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Every child control stays unbuilt because InitializeComponent is not called; only the
        /// four-argument constructor yields a usable view.
        /// </summary>
        public SignalVsTimeView()
            : base()
        {
        }

        public SignalVsTimeView(IRSASystem system, IMeasurement measurement, int viewId, ISignalVsTimeMeasurementInformation measurementInformation)
            : base(system, measurement, viewId)
        {
            // This must run first, since it creates timePlot1 and the other controls used below.
            InitializeComponent();

            m_measurementInfo = measurementInformation;
            timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);

            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            // Result synchronization is set up only when the analysis parameters are of the Lancer
            // type.
            if (systemParameters != null)
                timePlot1.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            // The status conditions are filtered by this measurement's identifier before the plot
            // receives them.
            IFilteredStatusConditions analysisStatusCondition = systemParameters.StatusManager.GetFilteredConditionsInterface();
            analysisStatusCondition.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            timePlot1.StatusConditions = analysisStatusCondition;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The helper created by the field initializer is released together with the
                // designer container.
                notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> Required method for Designer support - do not modify 
        /// the contents of this method with the code editor. </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.traceReadoutControl = new Zalrotor.RF.Lancer.PluginsShared.TraceReadoutControl();
            this.tecHorizOffset = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecHorizScale = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecYMax = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.tecVerticalOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.labelMax = new System.Windows.Forms.Label();
            this.resultMax = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.resultMaxAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label2 = new System.Windows.Forms.Label();
            this.resultMin = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelMin = new System.Windows.Forms.Label();
            this.resultMinAt = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonAutoscale = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.labelBottomOfGraph = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.timePlot1 = new Zalrotor.RF.Lancer.Measurements.SignalVsTimeTimePlot();
            this.triggerIndicator = new Zalrotor.RF.Lancer.PluginsShared.TimePlotTriggerIndicator();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(80, 24);
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceReadoutControl.Location = new System.Drawing.Point(80, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(298, 24);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click += new System.EventHandler(this.traceReadoutControl_Click);
            // 
            // tecHorizOffset
            // 
            this.tecHorizOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tecHorizOffset.KnobIcon = true;
            this.tecHorizOffset.LabelText = "Position:";
            this.tecHorizOffset.Location = new System.Drawing.Point(104, 150);
            this.tecHorizOffset.Name = "tecHorizOffset";
            this.tecHorizOffset.Size = new System.Drawing.Size(136, 19);
            this.tecHorizOffset.TabIndex = 7;
            this.tecHorizOffset.TabStop = false;
            this.tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            this.tecHorizScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tecHorizScale.KnobIcon = true;
            this.tecHorizScale.LabelText = "Scale:";
            this.tecHorizScale.Location = new System.Drawing.Point(242, 150);
            this.tecHorizScale.Name = "tecHorizScale";
            this.tecHorizScale.Size = new System.Drawing.Size(136, 19);
            this.tecHorizScale.TabIndex = 8;
            this.tecHorizScale.TabStop = false;
            this.tecHorizScale.TextBoxVisible = false;
            // 
            // tecYMax
            // 
            this.tecYMax.KnobIcon = true;
            this.tecYMax.LabelText = "";
            this.tecYMax.Location = new System.Drawing.Point(0, 24);
            this.tecYMax.Name = "tecYMax";
            this.tecYMax.Size = new System.Drawing.Size(96, 19);
            this.tecYMax.TabIndex = 2;
            this.tecYMax.TabStop = false;
            this.tecYMax.TextBoxVisible = false;
            // 
            // tecVerticalOffset
            // 
            this.tecVerticalOffset.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tecVerticalOffset.KnobIcon = true;
            this.tecVerticalOffset.LabelText = "Position:";
            this.tecVerticalOffset.Location = new System.Drawing.Point(0, 70);
            this.tecVerticalOffset.Name = "tecVerticalOffset";
            this.tecVerticalOffset.Size = new System.Drawing.Size(96, 38);
            this.tecVerticalOffset.TabIndex = 3;
            this.tecVerticalOffset.TabStop = false;
            this.tecVerticalOffset.TextBoxVisible = false;
            // 
            // labelMax
            // 
            this.labelMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMax.Location = new System.Drawing.Point(0, 170);
            this.labelMax.Name = "labelMax";
            this.labelMax.Size = new System.Drawing.Size(32, 20);
            this.labelMax.TabIndex = 9;
            this.labelMax.Text = "Max:";
            this.labelMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultMax
            // 
            this.resultMax.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMax.Location = new System.Drawing.Point(36, 170);
            this.resultMax.Name = "resultMax";
            this.resultMax.Result = null;
            this.resultMax.Size = new System.Drawing.Size(84, 20);
            this.resultMax.TabIndex = 10;
            this.resultMax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // resultMaxAt
            // 
            this.resultMaxAt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMaxAt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMaxAt.Location = new System.Drawing.Point(140, 170);
            this.resultMaxAt.Name = "resultMaxAt";
            this.resultMaxAt.Result = null;
            this.resultMaxAt.Size = new System.Drawing.Size(56, 20);
            this.resultMaxAt.TabIndex = 12;
            this.resultMaxAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(124, 170);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(10, 20);
            this.label2.TabIndex = 11;
            this.label2.Text = "@";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMin
            // 
            this.resultMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMin.Location = new System.Drawing.Point(232, 170);
            this.resultMin.Name = "resultMin";
            this.resultMin.Result = null;
            this.resultMin.Size = new System.Drawing.Size(84, 20);
            this.resultMin.TabIndex = 14;
            this.resultMin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMin
            // 
            this.labelMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMin.Location = new System.Drawing.Point(200, 170);
            this.labelMin.Name = "labelMin";
            this.labelMin.Size = new System.Drawing.Size(32, 20);
            this.labelMin.TabIndex = 13;
            this.labelMin.Text = "Min:";
            this.labelMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // resultMinAt
            // 
            this.resultMinAt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.resultMinAt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultMinAt.Location = new System.Drawing.Point(332, 170);
            this.resultMinAt.Name = "resultMinAt";
            this.resultMinAt.Result = null;
            this.resultMinAt.Size = new System.Drawing.Size(56, 20);
            this.resultMinAt.TabIndex = 16;
            this.resultMinAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(316, 170);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(16, 20);
            this.label1.TabIndex = 15;
            this.label1.Text = "@";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(4, 146);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            this.buttonAutoscale.TabIndex = 6;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // labelBottomOfGraph
            // 
            this.labelBottomOfGraph.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelBottomOfGraph.Location = new System.Drawing.Point(0, 122);
            this.labelBottomOfGraph.Name = "labelBottomOfGraph";
            this.labelBottomOfGraph.Size = new System.Drawing.Size(96, 19);
            this.labelBottomOfGraph.TabIndex = 4;
            // 
            // timePlot1
            // 
            this.timePlot1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.timePlot1.Location = new System.Drawing.Point(96, 26);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Size = new System.Drawing.Size(282, 117);
            this.timePlot1.TabIndex = 5;
            this.timePlot1.TabStop = false;
            this.timePlot1.Text = "timePlot1";
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.triggerIndicator.Location = new System.Drawing.Point(96, 143);
            this.triggerIndicator.MainPlot = this.timePlot1;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(282, 7);
            this.triggerIndicator.TabIndex = 17;
            this.triggerIndicator.Text = "timePlotTriggerIndicator1";
            // 
            // SignalVsTimeView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 189);
            this.Controls.Add(this.buttonAutoscale);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.resultMax);
            this.Controls.Add(this.labelMax);
            this.Controls.Add(this.tecHorizScale);
            this.Controls.Add(this.tecYMax);
            this.Controls.Add(this.tecVerticalOffset);
            this.Controls.Add(this.timePlot1);
            this.Controls.Add(this.resultMinAt);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.resultMin);
            this.Controls.Add(this.labelMin);
            this.Controls.Add(this.resultMaxAt);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.traceReadoutControl);
            this.Controls.Add(this.tecHorizOffset);
            this.Controls.Add(this.labelBottomOfGraph);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SignalVsTimeView";
            this.Text = "SignalVsTimeBase";
            this.Controls.SetChildIndex(this.labelBottomOfGraph, 0);
            this.Controls.SetChildIndex(this.tecHorizOffset, 0);
            this.Controls.SetChildIndex(this.traceReadoutControl, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.resultMaxAt, 0);
            this.Controls.SetChildIndex(this.labelMin, 0);
            this.Controls.SetChildIndex(this.resultMin, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.resultMinAt, 0);
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.Controls.SetChildIndex(this.tecVerticalOffset, 0);
            this.Controls.SetChildIndex(this.tecYMax, 0);
            this.Controls.SetChildIndex(this.tecHorizScale, 0);
            this.Controls.SetChildIndex(this.labelMax, 0);
            this.Controls.SetChildIndex(this.resultMax, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.buttonAutoscale, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.ResumeLayout(false);

        }
 
        #endregion

        #region Members

        IMarkers markers;

        /// <summary>
        /// This reads from the parameters stored by the Parameters setter, so it is usable only
        /// after that setter has run.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get { return parameters.GenericTraces; }
        }

        public IMarkers Markers
        {
            set
            {
                markers = value;
                timePlot1.Markers = markers;
            }
        }

        protected ISignalVsTimeParameters Parameters
        {
            set
            {
                // Each assignment rebinds every control and replaces the control panel; derived
                // constructors call this before SetResults.
                parameters = value;
                timePlot1.GraphParameters = parameters.Graph;
                // Vertical bounds and window come from the measurement parameters, while the
                // time-axis offset, scale and window come from the system parameters.
                timePlot1.SetScaling(parameters.BottomOfGraph, parameters.TopOfGraph, parameters.VerticalAxisWindow, systemParameters.TimeAxisOffset,
                                     systemParameters.TimeAxisScale, systemParameters.TimeAxisWindow);
                tecHorizScale.Parameter = systemParameters.TimeAxisScale;
                tecHorizOffset.Parameter = systemParameters.TimeAxisOffset;

                tecVerticalOffset.Parameter = parameters.VerticalOffset;
                tecYMax.Parameter = parameters.TopOfGraph;
                labelBottomOfGraph.Parameter = parameters.BottomOfGraph;

                traceReadoutControl.TraceCollection = parameters.GenericTraces;

                // This calls the virtual hook, so the derived override runs here; the base version
                // returns null, which leaves MeasurementControlPanel null.
                controlPanel = CreateControlPanel(parameters, systemParameters);
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, systemParameters.ResetTimeScale);
            }
        }

        public void SetResults(ISignalVsTimeResults results, params Zalrotor.RF.Lancer.PluginsShared.TimePlot.TraceInformation[] traceResults)
        {
            this.results = results;

            triggerIndicator.TriggerPosition = results.TriggerPosition;

            //----- DISPLAY -----
            timePlot1.CreateTraceRenderers(traceResults);

            resultMax.Result = results.Max;
            resultMaxAt.Result = results.MaxLocation;
            resultMin.Result = results.Min;
            resultMinAt.Result = results.MinLocation;

            // Markers are re-read from the system parameters on every result update, through the
            // Markers setter that also hands them to the plot.
            this.Markers = systemParameters.Markers;
            // The max result becomes the selected value in the results time window.
            ResultsTimeWindow.SetSelectedResults(results.Max);
        }

        protected virtual ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return null;
        }

        public override ControlPanel MeasurementControlPanel
        {
            get { return controlPanel; }
        }

        #endregion

        #region Protected Members

        private TraceReadoutControl traceReadoutControl;

        private UnstackedTEC tecYMax;  //Max
        private AutoScaleButton buttonAutoscale;

        ISignalVsTimeParameters parameters;
        ISignalVsTimeResults results;
        private ScalarResultsControl resultMax;
        private ScalarResultsControl resultMaxAt;
        private System.Windows.Forms.Label label2;

        private ControlPanel controlPanel;
        private ScalarResultsControl resultMin;
        private System.Windows.Forms.Label labelMin;
        private ScalarResultsControl resultMinAt;
        private System.Windows.Forms.Label label1;
        private SignalVsTimeTimePlot timePlot1;  //Plot1
        private UnstackedTEC tecHorizOffset; //Time Heoritzal offset
        private UnstackedTEC tecHorizScale;  //Horizontal scale
        private LeftStackedTEC tecVerticalOffset; //Vertical Offset
        private ParameterLabel labelBottomOfGraph;
        private System.Windows.Forms.Label labelMax;
        private TimePlotTriggerIndicator triggerIndicator;

        #endregion
        private void traceReadoutControl_Click(object sender, System.EventArgs e)
        {
            // A panel that exposes a traces tab is switched to that tab first; any other panel is
            // shown as it is.
            IControlPanelWithTracesTab tabs = controlPanel as IControlPanelWithTracesTab;
            if (tabs != null)
                tabs.ShowTraceTab();
            this.ShowMeasurementControlPanel();
        }
    }
}
