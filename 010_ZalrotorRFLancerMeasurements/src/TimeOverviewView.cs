/*
 * Builds the Time Overview view. It lays out the plot with its indicator strips, the time window
 * editor, the vertical power control, the horizontal position and scale controls and the autoscale
 * button. It then binds these to the measurement's parameters and results, and to the analysis
 * timing, markers and filtered status conditions. The parameterless constructor leaves everything
 * unbound. Setting Parameters also creates the control panel that MeasurementControlPanel returns.
 */
using System.ComponentModel;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Summary description for TimeOverviewView.
    /// </summary>
    public partial class TimeOverviewView : RSAView
    {
        private UnstackedTEC tecHorizOffset;
        private UnstackedTEC tecHorizScale;
        private AutoScaleButton buttonAutoscale;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The single entry reuses the measurement's own information. The factory reads it through
        /// Information to register this view.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] { 
            TimeOverviewMeasurement.Information
        };

        /// <summary>
        /// Needed for Instantiate
        /// </summary>
        public TimeOverviewView()
        {
        }

        public TimeOverviewView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            // Creates every child control. All of the setters below write into those controls, so
            // this call has to run first.
            InitializeComponent();

            // measurement must be a TimeOverviewMeasurement, and its analysis's SystemParameters
            // must be an ILancerAnalysisParameters. Otherwise these casts give null and the lines
            // that follow throw.
            timeOverviewMeasurement = measurement as TimeOverviewMeasurement;
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            timeOverviewPlot.AnalysisTimingParameters = systemParameters.AnalysisTiming;
            timeWindowsIndicator.AnalysisTimingParameters = systemParameters.AnalysisTiming;
            timeWindowEditControl.AnalysisTimingParameters = systemParameters.AnalysisTiming;
            resultsTimeLine.ResultsTimeWindow = systemParameters.AnalysisTiming.PrimaryMeasurementResultsTimeWindow;
            // Has to come after systemParameters is assigned, because the setter passes
            // systemParameters into the new control panel.
            Parameters = timeOverviewMeasurement.Parameters;
            // Passes one results object to the plot, the window indicator and the trigger
            // indicator.
            Results = timeOverviewMeasurement.Results;
            timeOverviewPlot.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            Markers = systemParameters.Markers;
            
            // Setup the filtering for the status conditions
            IFilteredStatusConditions filteredInterface = systemParameters.StatusManager.GetFilteredConditionsInterface();
            // The filter is set to this measurement's identifier before the plot receives the
            // interface.
            filteredInterface.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            timeOverviewPlot.StatusConditions = filteredInterface;
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            timeOverviewPlot = new TimeOverviewPlot();
            resultsTimeLine = new TimeDomainResultsTimeLine();
            triggerIndicator = new PluginsShared.TimePlotTriggerIndicator();
            timeWindowsIndicator = new TimeOverviewTimeWindowsIndicator();
            timeWindowEditControl = new TimeWindowEditControl();
            powerVerticalControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalControl();
            tecHorizOffset = new UnstackedTEC();
            tecHorizScale = new UnstackedTEC();
            buttonAutoscale = new AutoScaleButton();
            SuspendLayout();
            // 
            // timeOverviewPlot
            // 
            timeOverviewPlot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            timeOverviewPlot.ForeColor = System.Drawing.Color.White;
            timeOverviewPlot.Location = new System.Drawing.Point(96, 44);
            timeOverviewPlot.Name = "timeOverviewPlot";
            timeOverviewPlot.Parameters = null;
            timeOverviewPlot.Results = null;
            timeOverviewPlot.Size = new System.Drawing.Size(280, 111);
            timeOverviewPlot.TabIndex = 4;
            timeOverviewPlot.TabStop = false;
            timeOverviewPlot.Text = "timeOverviewPlot";
            // 
            // resultsTimeLine
            // 
            resultsTimeLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            resultsTimeLine.Location = new System.Drawing.Point(96, 155);
            resultsTimeLine.MainPlot = timeOverviewPlot;
            resultsTimeLine.Name = "resultsTimeLine";
            resultsTimeLine.Size = new System.Drawing.Size(280, 8);
            resultsTimeLine.TabIndex = 5;
            resultsTimeLine.TabStop = false;
            // 
            // triggerIndicator
            // 
            triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            triggerIndicator.Location = new System.Drawing.Point(96, 159);
            triggerIndicator.MainPlot = timeOverviewPlot;
            triggerIndicator.Name = "triggerIndicator";
            triggerIndicator.Size = new System.Drawing.Size(280, 7);
            triggerIndicator.TabIndex = 6;
            triggerIndicator.TabStop = false;
            triggerIndicator.Text = "6";
            // 
            // timeWindowsIndicator
            // 
            timeWindowsIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            timeWindowsIndicator.Location = new System.Drawing.Point(96, 36);
            timeWindowsIndicator.MainPlot = timeOverviewPlot;
            timeWindowsIndicator.Name = "timeWindowsIndicator";
            timeWindowsIndicator.Size = new System.Drawing.Size(280, 8);
            timeWindowsIndicator.TabIndex = 3;
            timeWindowsIndicator.TabStop = false;
            
            // 
            // timeWindowEditControl
            // 
            timeWindowEditControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            timeWindowEditControl.Location = new System.Drawing.Point(4, 8);
            timeWindowEditControl.Name = "timeWindowEditControl";
            timeWindowEditControl.Size = new System.Drawing.Size(376, 24);
            timeWindowEditControl.TabIndex = 1;
            // 
            // powerVerticalControl1
            // 
            powerVerticalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            
            powerVerticalControl1.Location = new System.Drawing.Point(0, 40);
            powerVerticalControl1.Name = "powerVerticalControl1";
            powerVerticalControl1.Size = new System.Drawing.Size(96, 117);
            powerVerticalControl1.TabIndex = 2;
            powerVerticalControl1.TabStop = false;
            // 
            // tecHorizOffset
            // 
            tecHorizOffset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            tecHorizOffset.KnobIcon = true;
            tecHorizOffset.LabelText = "Position:";
            tecHorizOffset.Location = new System.Drawing.Point(96, 170);
            tecHorizOffset.Name = "tecHorizOffset";
            tecHorizOffset.Size = new System.Drawing.Size(168, 19);
            tecHorizOffset.TabIndex = 8;
            tecHorizOffset.TabStop = false;
            tecHorizOffset.TextBoxVisible = false;
            // 
            // tecHorizScale
            // 
            tecHorizScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            tecHorizScale.KnobIcon = true;
            tecHorizScale.LabelText = "Scale:";
            tecHorizScale.Location = new System.Drawing.Point(264, 170);
            tecHorizScale.Name = "tecHorizScale";
            tecHorizScale.Size = new System.Drawing.Size(136, 19);
            tecHorizScale.TabIndex = 9;
            tecHorizScale.TabStop = false;
            tecHorizScale.TextBoxVisible = false;
            // 
            // buttonAutoscale
            // 
            buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            buttonAutoscale.Location = new System.Drawing.Point(4, 166);
            buttonAutoscale.Name = "buttonAutoscale";
            buttonAutoscale.Size = new System.Drawing.Size(72, 22);
            buttonAutoscale.TabIndex = 7;
            buttonAutoscale.Text = "Autoscale";            
            // 
            // TimeOverviewView
            // 
            AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            ClientSize = new System.Drawing.Size(386, 190);
            Controls.Add(tecHorizScale);
            Controls.Add(tecHorizOffset);
            Controls.Add(powerVerticalControl1);
            Controls.Add(timeWindowEditControl);
            Controls.Add(timeWindowsIndicator);
            Controls.Add(triggerIndicator);
            Controls.Add(resultsTimeLine);
            Controls.Add(timeOverviewPlot);
            Controls.Add(buttonAutoscale);
            Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            Name = "TimeOverviewView";
            Text = "Time Overview";
            Controls.SetChildIndex(buttonAutoscale, 0);
            Controls.SetChildIndex(optimizedIndicator, 0);
            Controls.SetChildIndex(timeOverviewPlot, 0);
            Controls.SetChildIndex(resultsTimeLine, 0);
            Controls.SetChildIndex(triggerIndicator, 0);
            Controls.SetChildIndex(timeWindowsIndicator, 0);
            Controls.SetChildIndex(timeWindowEditControl, 0);
            Controls.SetChildIndex(powerVerticalControl1, 0);
            Controls.SetChildIndex(tecHorizOffset, 0);
            Controls.SetChildIndex(tecHorizScale, 0);
            ResumeLayout(false);

        }

        #endregion

        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                // Null until the Parameters setter has run, because that setter creates the panel.
                return timeOverviewControlPanel;
            }
        }

        public override ITraceParametersCollection Traces
        {
            get
            {
                // Depends on Parameters having been set; before that, parameters is null.
                return this.parameters.GenericTraces;
            }
        }

        public IMarkers Markers
        {
            set
            {
                this.markers = value;
                this.timeOverviewPlot.Markers = this.markers;
            }
        }

        private ITimeOverviewParameters Parameters
        {
            set
            {
                this.parameters = value;
                this.timeOverviewPlot.Parameters = this.parameters;

                // The parameter setter wires each control to its own member of the new parameter
                // set; the vertical control takes four values in one call.
                this.timeWindowEditControl.OverviewControlParameter = this.parameters.ControlParameter;                

                this.powerVerticalControl1.SetParameters(this.parameters.TopOfGraph,
                    this.parameters.BottomOfGraph, this.parameters.dBPerDiv, this.parameters.PowerUnits);
                this.tecHorizOffset.Parameter = this.parameters.HorizontalStart;
                this.tecHorizScale.Parameter = this.parameters.HorizontalScale;
                this.buttonAutoscale.SetAutoScaleParameters(this.parameters.VerticalAutoScale, this.parameters.ResetTimeScale);

                // create the control panel
                this.timeOverviewControlPanel = new TimeOverviewControlPanel(this.parameters, this.systemParameters);

                this.timeOverviewControlPanel.PanelName = "Time Overview Settings";
            }
        }

        private ITimeOverviewResults Results
        {
            get
            {
                return this.results;
            }
            set
            {
                this.results = value;
                this.timeOverviewPlot.Results = value;
                this.timeWindowsIndicator.Results = value;

                // value must be non-null, because the trigger position and the power trace are
                // both read from it.
                this.triggerIndicator.TriggerPosition = value.TriggerPosition;

                ResultsTimeWindow.SetSelectedResults(value.PowerTrace);
            }
        }

        private ITimeOverviewParameters parameters;
        private ITimeOverviewResults results;
        private IMarkers markers;
        private TimeOverviewMeasurement timeOverviewMeasurement;
        private ILancerAnalysisParameters systemParameters;
        /// <summary>
        /// Created in the Parameters setter and replaced each time that setter runs.
        /// </summary>
        private TimeOverviewControlPanel timeOverviewControlPanel;
    }
}
