/*
 * Shows the pulse trace measurement in one plot that fills the view. The measurement constructor
 * binds the plot to the measurement's parameters, graph settings and results, draws its single
 * trace, and subscribes ScalingChanged to the result type so the plot rebinds to the scale cells
 * on each change. Markers and status conditions are bound only when the analysis provides them.
 * The control panel is built last and disposed with the view.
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
    /// View for the pulse trace: the selected pulse over time, with the arrows that mark the
    /// measured widths, times and levels.
    /// </summary>
    public class PulseTraceView : RSAView, IProvideReferencePlot
    {
        private System.ComponentModel.IContainer components;
        private PulseTracePlot timePlot1;
        private PulseTraceControlPanel controlPanel;
        private IPulseTraceParameters parameters;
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
            this.timePlot1 = new PulseTracePlot();
            this.SuspendLayout();
            // 
            // timePlot1
            // 
            this.timePlot1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timePlot1.Location = new System.Drawing.Point(0, 0);
            this.timePlot1.Name = "timePlot1";
            this.timePlot1.Size = new System.Drawing.Size(386, 195);
            this.timePlot1.TabIndex = 0;
            this.timePlot1.Text = "timePlot1";
            // 
            // PulseTraceView
            // 
            this.Controls.Add(this.timePlot1);
            this.Name = "PulseTraceView";
            this.Size = new System.Drawing.Size(386, 195);
            this.Text = "Pulse Trace";
            this.Controls.SetChildIndex(this.timePlot1, 0);
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the layout only; no measurement is bound.
        /// </summary>
        public PulseTraceView()
        {
            InitializeComponent();
        }

        public PulseTraceView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            InitializeComponent();

            // analysisParameters may be null and is checked before use, but traceMeasurement is
            // used unchecked, so this constructor needs an IPulseTraceMeasurement.
            ILancerAnalysisParameters analysisParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            IPulseTraceMeasurement traceMeasurement = measurement as IPulseTraceMeasurement;
            IPulseParameters pulseParameters = MeasurementsFactory.GetPulseParameters(measurement.Analysis);

            // Kept so that Traces and ScalingChanged can read the parameters later.
            this.parameters = traceMeasurement.Parameters;
            this.timePlot1.SetMeasurementId(measurement.Type.MeasurementIdentifier);
            this.timePlot1.Parameters = traceMeasurement.Parameters;
            this.timePlot1.GraphParameters = traceMeasurement.Parameters.Graph;
            this.timePlot1.Results = traceMeasurement.Results;
            // One yellow renderer pairs the trace settings with the result trace.
            this.timePlot1.CreateTraceRenderers(new TimePlot.TraceInformation(
                traceMeasurement.Parameters.Traces.Trace, traceMeasurement.Results.Trace, Color.Yellow));
            // The time window tracks the same result trace the plot draws.
            this.ResultsTimeWindow.SetSelectedResults(traceMeasurement.Results.Trace);

            // The vertical scale cells follow the result type, so the plot is bound to them again
            // when it changes.
            notifyHelper.Add(traceMeasurement.Parameters.ResultType, new EventHandler(ScalingChanged), true);
            // Initialize runs only after every handler has been added.
            notifyHelper.Initialize();

            if (analysisParameters != null)
            {
                // Markers and status conditions are set only when the analysis offers them; the
                // filter limits the conditions to this measurement's identifier.
                this.timePlot1.Markers = analysisParameters.Markers;
                IFilteredStatusConditions conditions = analysisParameters.StatusManager.GetFilteredConditionsInterface();
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                this.timePlot1.StatusConditions = conditions;
            }

            // The control panel is built last and is released in Dispose.
            this.controlPanel = new PulseTraceControlPanel(pulseParameters, traceMeasurement.Parameters, analysisParameters);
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
                return this.timePlot1;
            }
        }

        /// <summary>
        /// Scale values are read from the parameters at call time, so after a change of result type
        /// the plot takes the current cells for both axes.
        /// </summary>
        private void ScalingChanged(object sender, EventArgs e)
        {
            this.timePlot1.SetScaling(parameters.BottomOfGraph, parameters.TopOfGraph, parameters.VerticalAxisWindow,
                parameters.HorizontalOffset, parameters.HorizontalScale, parameters.HorizontalAxisWindow);
        }

        /// <summary>
        /// A one-element array filled by the static constructor; Information hands out this same
        /// instance each time.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];

        static PulseTraceView()
        {
            s_infos[0] = PulseTraceMeasurement.Information;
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
