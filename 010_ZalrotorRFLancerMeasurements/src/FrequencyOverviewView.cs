/*
 * A Windows Forms view for the frequency overview. It places the main plot, the axis labels, three
 * narrow indicator strips and a time window editor. The main constructor builds the controls
 * first, then passes the measurement's parameters, results, markers and filtered status conditions
 * to them through property setters. The Parameters and Results setters fan each object out to
 * every child control that needs it. The static Information array publishes the measurement's view
 * information.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.HI;
    using Lancer.PluginsShared;

    public class FrequencyOverviewView : RSAView
	{
		private System.Windows.Forms.Label labelYMax;
		private System.Windows.Forms.Label labelYMin;
		private Zalrotor.RF.Lancer.Measurements.FrequencyOverviewPlot plot;
		private System.Windows.Forms.Label labelXMax;
		private System.Windows.Forms.Label labelXMin;
        private FrequencyOverviewResultsTimeLine resultsTimeLine;
        private SpectrogramTriggerIndicator triggerIndicator;
        private FrequencyOverviewTimeWindowsIndicator timeWindowsIndicator;
		private TimeWindowEditControl timeWindowEditControl;
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// A one-element array filled by the static constructor from
        /// FrequencyOverviewMeasurement.Information.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];

        private IMarkers markers;
        private IFrequencyOverviewParameters parameters;
        private IFrequencyOverviewResults results;

        /// <summary>
        /// Disposed together with the designer components when the view is disposed.
        /// </summary>
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

		public FrequencyOverviewView()
		{
            // This empty constructor is require to support use of the visual studio designer.
        }

        /// <summary>
        /// InitializeComponent must run before the property setters below, because those setters
        /// write to plot, timeWindowEditControl and the indicators, which exist only after it has
        /// run.
        /// </summary>
        public FrequencyOverviewView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Set up connections to the HI objects.
            FrequencyOverviewMeasurement m = measurement as FrequencyOverviewMeasurement;
            
            ILancerAnalysisParameters sysParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            timeWindowEditControl.AnalysisTimingParameters = sysParameters.AnalysisTiming;

            this.Parameters = m.Parameters;
			this.Results = m.Results;

            ILancerSystem lancerSystem = RSASystem as ILancerSystem;
			
			IGlobalHIParameters gParams = lancerSystem.GlobalHIParameters;

			// The plot is given the results-consumed parameter for this measurement so that it can
			// synchronize with those results.
			this.plot.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);

			// Set up acquisition markers.
			this.Markers = sysParameters.Markers;


            // Hook up the conditions to the plot for bad condition drawing
            IFilteredStatusConditions conditions = sysParameters.StatusManager.GetFilteredConditionsInterface();
            // The filter limits the status conditions to this measurement's identifier before the
            // plot uses them to draw bad conditions.
            conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            this.plot.StatusConditions = conditions;

		}

        static FrequencyOverviewView()
        {
            s_infos[0] = FrequencyOverviewMeasurement.Information;
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
                notifyHelper.Dispose();
			}
			base.Dispose( disposing );
		}

	
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelYMax = new System.Windows.Forms.Label();
            this.labelYMin = new System.Windows.Forms.Label();
            this.plot = new Zalrotor.RF.Lancer.Measurements.FrequencyOverviewPlot();
            this.labelXMax = new System.Windows.Forms.Label();
            this.labelXMin = new System.Windows.Forms.Label();
            this.triggerIndicator = new Zalrotor.RF.Lancer.Measurements.SpectrogramTriggerIndicator();
            this.resultsTimeLine = new Zalrotor.RF.Lancer.Measurements.FrequencyOverviewResultsTimeLine();
            this.timeWindowsIndicator = new Zalrotor.RF.Lancer.Measurements.FrequencyOverviewTimeWindowsIndicator();
            this.timeWindowEditControl = new Zalrotor.RF.Lancer.Measurements.TimeWindowEditControl();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Name = "optimizedIndicator";
            // 
            // labelYMax
            // 
            this.labelYMax.Location = new System.Drawing.Point(0, 24);
            this.labelYMax.Name = "labelYMax";
            this.labelYMax.Size = new System.Drawing.Size(80, 23);
            this.labelYMax.TabIndex = 31;
            this.labelYMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelYMin
            // 
            this.labelYMin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.labelYMin.Location = new System.Drawing.Point(0, 144);
            this.labelYMin.Name = "labelYMin";
            this.labelYMin.Size = new System.Drawing.Size(80, 23);
            this.labelYMin.TabIndex = 32;
            this.labelYMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // plot
            // 
            this.plot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plot.ForeColor = System.Drawing.Color.White;
            this.plot.Location = new System.Drawing.Point(104, 40);
            this.plot.Name = "plot";
            this.plot.Parameters = null;
            this.plot.Size = new System.Drawing.Size(264, 120);
            this.plot.TabIndex = 7;
            this.plot.TabStop = false;
            this.plot.Text = "Frequency Overview";
            // 
            // labelXMax
            // 
            this.labelXMax.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
            this.labelXMax.Location = new System.Drawing.Point(280, 160);
            this.labelXMax.Name = "labelXMax";
            this.labelXMax.TabIndex = 33;
            this.labelXMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelXMin
            // 
            this.labelXMin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
            this.labelXMin.Location = new System.Drawing.Point(80, 160);
            this.labelXMin.Name = "labelXMin";
            this.labelXMin.TabIndex = 34;
            this.labelXMin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // triggerIndicator
            // 
            this.triggerIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.triggerIndicator.Location = new System.Drawing.Point(88, 40);
            this.triggerIndicator.MainPlot = this.plot;
            this.triggerIndicator.Name = "triggerIndicator";
            this.triggerIndicator.Size = new System.Drawing.Size(12, 120);
            this.triggerIndicator.TabIndex = 35;
            // 
            // resultsTimeLine
            // 
            this.resultsTimeLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.resultsTimeLine.Location = new System.Drawing.Point(100, 40);
            this.resultsTimeLine.MainPlot = this.plot;
            this.resultsTimeLine.Name = "resultsTimeLine";
            this.resultsTimeLine.Size = new System.Drawing.Size(4, 120);
            this.resultsTimeLine.TabIndex = 36;
            // 
            // timeWindowsIndicator
            // 
            this.timeWindowsIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.timeWindowsIndicator.Location = new System.Drawing.Point(368, 40);
            this.timeWindowsIndicator.MainPlot = this.plot;
            this.timeWindowsIndicator.Name = "timeWindowsIndicator";
            this.timeWindowsIndicator.Size = new System.Drawing.Size(8, 120);
            this.timeWindowsIndicator.TabIndex = 37;
            // 
            // timeWindowEditControl
            // 
            this.timeWindowEditControl.Location = new System.Drawing.Point(8, 8);
            this.timeWindowEditControl.Name = "timeWindowEditControl";
            this.timeWindowEditControl.Size = new System.Drawing.Size(368, 24);
            this.timeWindowEditControl.TabIndex = 48;
            // 
            // FrequencyOverviewView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 186);
            this.Controls.Add(this.timeWindowEditControl);
            this.Controls.Add(this.timeWindowsIndicator);
            this.Controls.Add(this.resultsTimeLine);
            this.Controls.Add(this.triggerIndicator);
            this.Controls.Add(this.labelXMin);
            this.Controls.Add(this.labelXMax);
            this.Controls.Add(this.plot);
            this.Controls.Add(this.labelYMin);
            this.Controls.Add(this.labelYMax);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "FrequencyOverviewView";
            this.Text = "Frequency Overview";
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.labelYMax, 0);
            this.Controls.SetChildIndex(this.labelYMin, 0);
            this.Controls.SetChildIndex(this.plot, 0);
            this.Controls.SetChildIndex(this.labelXMax, 0);
            this.Controls.SetChildIndex(this.labelXMin, 0);
            this.Controls.SetChildIndex(this.triggerIndicator, 0);
            this.Controls.SetChildIndex(this.resultsTimeLine, 0);
            this.Controls.SetChildIndex(this.timeWindowsIndicator, 0);
            this.Controls.SetChildIndex(this.timeWindowEditControl, 0);
            this.ResumeLayout(false);
        }

		#endregion


        /// <summary>
        /// The view's generic trace collection comes straight from the parameter cells, so it
        /// depends on Parameters having been set.
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get { return this.parameters.GenericTraces; }
        }

        public IMarkers Markers
        {
            set
            {
                this.markers = value;
                this.plot.Markers = this.markers;
            }
        }

        private IFrequencyOverviewParameters Parameters
        {
            set
            {
                this.parameters = value;
                // The plot and the time window editor both get their parameters here. The editor
                // receives only the overview control selector.
                this.plot.Parameters = this.parameters;
                this.timeWindowEditControl.OverviewControlParameter = this.parameters.ControlParameter;
            }
        }

        private IFrequencyOverviewResults Results
        {
            get { return this.results; }
            set
            {
                // Every consumer of the results receives the same object: the plot, the results
                // timeline strip and the time windows indicator.
                this.results = value;
                this.plot.Results = value;
                this.resultsTimeLine.Results = value;
                this.timeWindowsIndicator.Results = value;
            }
        }





	}
}
