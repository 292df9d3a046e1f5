/*
 * Shows pulse statistics in one plot under a plot-type selector. The measurement constructor binds
 * the plot to the parameters, graph settings and results, and binds the selector to the plot type.
 * The notify helper calls PlotTypeChanged whenever the plot type changes, which swaps the plot's
 * trace between the trend and the FFT. Markers and status conditions are added only when the
 * analysis provides them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// View for the pulse statistics: the selected result over the pulse train (trend) or its
    /// spectrum (FFT), after the plot type.
    /// </summary>
    public class StatisticsView : RSAView, IProvideReferencePlot
    {
        private System.ComponentModel.IContainer components;
        private StatisticsFftPlot statisticsPlot1;
        private PulseStatisticsPlotTypeControl plotTypeControl1;
        private StatisticsControlPanel controlPanel;
        private IStatisticsParameters parameters;
        /// <summary>
        /// Kept so that PlotTypeChanged can choose between the trend and FFT result traces.
        /// </summary>
        private IStatisticsResults results;
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // The notify helper is released first, before the control panel and the designer
                // components.
                notifyHelper.Dispose();
                if (controlPanel != null)
                {
                    controlPanel.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statisticsPlot1 = new StatisticsFftPlot();
            this.plotTypeControl1 = new PulseStatisticsPlotTypeControl();
            this.SuspendLayout();
            // 
            // statisticsPlot1
            // 
            this.statisticsPlot1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statisticsPlot1.Location = new System.Drawing.Point(0, 21);
            this.statisticsPlot1.Name = "statisticsPlot1";
            this.statisticsPlot1.Size = new System.Drawing.Size(386, 174);
            this.statisticsPlot1.TabIndex = 0;
            this.statisticsPlot1.Text = "statisticsPlot1";
            // 
            // plotTypeControl1
            // 
            this.plotTypeControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.plotTypeControl1.Location = new System.Drawing.Point(0, 0);
            this.plotTypeControl1.Name = "plotTypeControl1";
            this.plotTypeControl1.Size = new System.Drawing.Size(386, 21);
            this.plotTypeControl1.TabIndex = 1;
            // 
            // StatisticsView
            // 
            this.Controls.Add(this.statisticsPlot1);
            this.Controls.Add(this.plotTypeControl1);
            this.Name = "StatisticsView";
            this.Size = new System.Drawing.Size(386, 195);
            this.Text = "Pulse Statistics";
            this.Controls.SetChildIndex(this.plotTypeControl1, 0);
            this.Controls.SetChildIndex(this.statisticsPlot1, 0);
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the layout only; no measurement is bound.
        /// </summary>
        public StatisticsView()
        {
            InitializeComponent();
        }

        public StatisticsView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            InitializeComponent();

            // analysisParameters may be null and is checked before use, but statisticsMeasurement
            // is used unchecked, so an IStatisticsMeasurement is required.
            ILancerAnalysisParameters analysisParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            IStatisticsMeasurement statisticsMeasurement = measurement as IStatisticsMeasurement;
            IPulseParameters pulseParameters = MeasurementsFactory.GetPulseParameters(measurement.Analysis);

            this.parameters = statisticsMeasurement.Parameters;
            this.results = statisticsMeasurement.Results;
            this.statisticsPlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);
            this.statisticsPlot1.Parameters = statisticsMeasurement.Parameters;
            this.statisticsPlot1.GraphParameters = statisticsMeasurement.Parameters.Graph;
            this.statisticsPlot1.Results = statisticsMeasurement.Results;
            // The selector writes the plot-type parameter, and the subscription below turns that
            // change into a new trace.
            this.plotTypeControl1.Parameter = statisticsMeasurement.Parameters.PlotType;

            // The trend and the FFT are two traces; the plot shows the one of the plot type.
            notifyHelper.Add(statisticsMeasurement.Parameters.PlotType, new EventHandler(PlotTypeChanged), true);
            // Initialize runs only after the handler has been added.
            notifyHelper.Initialize();

            if (analysisParameters != null)
            {
                // Markers and status conditions are set only when the analysis offers them; the
                // filter limits the conditions to this measurement's identifier.
                this.statisticsPlot1.Markers = analysisParameters.Markers;
                IFilteredStatusConditions conditions = analysisParameters.StatusManager.GetFilteredConditionsInterface();
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                this.statisticsPlot1.StatusConditions = conditions;
            }

            // The control panel is released in Dispose.
            this.controlPanel = new StatisticsControlPanel(pulseParameters, statisticsMeasurement.Parameters, analysisParameters);
        }
        #endregion

        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                return this.controlPanel;
            }
        }

        public override ITraceParametersCollection Traces
        {
            get
            {
                return this.parameters.GenericTraces;
            }
        }

        /// <summary>
        /// Gets a reference to the Plot that should be copied.
        /// </summary>
        public Plot ReferencePlot
        {
            get
            {
                return this.statisticsPlot1;
            }
        }

        private void PlotTypeChanged(object sender, EventArgs e)
        {
            // Trend picks the Trace settings and results.Trace. Every other plot type picks the
            // TraceFft pair, so settings and result always come from the same side.
            bool trend = parameters.PlotType.Value == PulseStatisticsPlotType.Trend;
            IWaveformResult trace = trend ? results.Trace : results.TraceFft;
            // The renderer is rebuilt with the chosen pair, and the time window then follows the
            // same result.
            this.statisticsPlot1.CreateTraceRenderers(new TimePlot.TraceInformation(
                trend ? parameters.Traces.Trace : parameters.Traces.TraceFft, trace, Color.Yellow));
            this.ResultsTimeWindow.SetSelectedResults(trace);
        }

        /// <summary>
        /// A one-element array filled by the static constructor; Information hands out this same
        /// instance each time.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];

        static StatisticsView()
        {
            s_infos[0] = StatisticsMeasurement.Information;
        }

        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }
    }
}
