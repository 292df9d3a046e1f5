/*
 * Hosts the phase noise plot, which fills the space above a splitter, and a bottom panel with the
 * scalar result list on the left and the decade readout table filling the rest. The measurement
 * constructor first stores the analysis parameters and then, if the measurement casts to its phase
 * noise interface, assigns parameters, results and the results-collection parameter. The setters
 * pass each value to the plot, the decade table and the list. The analysis parameters must be
 * stored first because the parameters setter passes them into the new control panel. The plot also
 * receives the markers and a status-conditions view filtered to this measurement, and a static
 * table publishes this view's information.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// View for the phase noise measurement: the log-frequency plot, the scalar results and the
    /// per-decade readout table.
    /// </summary>
    public class PhaseNoiseView : RSAView, IProvideReferencePlot
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelResults;
        private System.Windows.Forms.Splitter splitter1;
        private Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise.PhaseNoisePlot phaseNoisePlot1;
        private Zalrotor.RF.Lancer.PluginsShared.ScalarResultListView scalarResultListView1;
        private Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise.DecadeReadoutTable decadeReadoutTable1;

        private IPhaseNoiseParameters parameters;
        /// <summary>
        /// Kept in a field because the Parameters setter passes it to the control panel; it is null
        /// when the analysis parameters are not Lancer parameters.
        /// </summary>
        private ILancerAnalysisParameters analysisParameters;
        private PhaseNoiseControlPanel phaseNoiseControlPanel;

        /// <summary>
        /// Disposes the container only on an explicit dispose, then always calls the base class.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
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
            this.phaseNoisePlot1 = new Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise.PhaseNoisePlot();
            this.panelResults = new System.Windows.Forms.Panel();
            this.scalarResultListView1 = new Zalrotor.RF.Lancer.PluginsShared.ScalarResultListView();
            this.decadeReadoutTable1 = new Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise.DecadeReadoutTable();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // phaseNoisePlot1
            // 
            this.phaseNoisePlot1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.phaseNoisePlot1.Location = new System.Drawing.Point(0, 26);
            this.phaseNoisePlot1.Name = "phaseNoisePlot1";
            this.phaseNoisePlot1.Size = new System.Drawing.Size(386, 81);
            this.phaseNoisePlot1.TabIndex = 0;
            this.phaseNoisePlot1.Text = "phaseNoisePlot1";
            // 
            // panelResults
            // 
            this.panelResults.Controls.Add(this.decadeReadoutTable1);
            this.panelResults.Controls.Add(this.scalarResultListView1);
            this.panelResults.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelResults.Location = new System.Drawing.Point(0, 115);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(386, 80);
            this.panelResults.TabIndex = 2;
            // 
            // scalarResultListView1
            // 
            this.scalarResultListView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.scalarResultListView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.scalarResultListView1.Location = new System.Drawing.Point(0, 0);
            this.scalarResultListView1.Name = "scalarResultListView1";
            this.scalarResultListView1.Size = new System.Drawing.Size(193, 80);
            this.scalarResultListView1.TabIndex = 0;
            this.scalarResultListView1.UseCompatibleStateImageBehavior = false;
            this.scalarResultListView1.View = System.Windows.Forms.View.Details;
            // 
            // decadeReadoutTable1
            // 
            this.decadeReadoutTable1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.decadeReadoutTable1.Location = new System.Drawing.Point(193, 0);
            this.decadeReadoutTable1.Name = "decadeReadoutTable1";
            this.decadeReadoutTable1.Size = new System.Drawing.Size(193, 80);
            this.decadeReadoutTable1.TabIndex = 1;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 107);
            this.splitter1.MinExtra = 0;
            this.splitter1.MinSize = 0;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(386, 8);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // PhaseNoiseView
            // 
            this.Controls.Add(this.phaseNoisePlot1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelResults);
            this.Name = "PhaseNoiseView";
            this.Size = new System.Drawing.Size(386, 195);
            this.Controls.SetChildIndex(this.panelResults, 0);
            this.Controls.SetChildIndex(this.splitter1, 0);
            this.Controls.SetChildIndex(this.phaseNoisePlot1, 0);
            this.panelResults.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the controls only; parameters, the analysis parameters and the control panel all
        /// stay null.
        /// </summary>
        public PhaseNoiseView()
        {
            InitializeComponent();
        }

        public PhaseNoiseView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            // Must run before the setters below, which write to the controls it creates.
            InitializeComponent();

            // Assigned before Parameters runs, because that setter reads this field when it builds
            // the control panel.
            this.analysisParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            IPhaseNoiseMeasurement phaseNoiseMeasurement = measurement as IPhaseNoiseMeasurement;

            if (phaseNoiseMeasurement != null)
            {
                // If the cast failed, MeasurementControlPanel returns null and Traces has no
                // parameters to read.
                this.Parameters = phaseNoiseMeasurement.Parameters;
                this.Results = phaseNoiseMeasurement.Results;
                this.ResultsToSynchronize = base.GetResultsConsumedParameter(measurement);
            }
            if (analysisParameters != null)
            {
                // The plot shows the analysis-wide marker set.
                this.phaseNoisePlot1.Markers = analysisParameters.Markers;

                // Only this measurement's status conditions are shown on the plot.
                IFilteredStatusConditions conditions = analysisParameters.StatusManager.GetFilteredConditionsInterface();
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                this.phaseNoisePlot1.StatusConditions = conditions;
            }
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Set the ParameterSet to use for the View; also builds the control panel.
        /// </summary>
        public IPhaseNoiseParameters Parameters
        {
            set
            {
                // Kept for Traces, which reads GenericTraces from it.
                parameters = value;
                this.phaseNoisePlot1.Parameters = value;
                // The decade table receives the same parameter set as the plot.
                this.decadeReadoutTable1.Parameters = value;
                // Every assignment builds a new control panel from the stored analysis parameters
                // and this set.
                phaseNoiseControlPanel = new PhaseNoiseControlPanel(analysisParameters, parameters);
            }
        }

        /// <summary>
        /// Set the Measurement results to use for plotting.
        /// </summary>
        public IPhaseNoiseResults Results
        {
            set
            {
                this.phaseNoisePlot1.Results = value;
                this.decadeReadoutTable1.Results = value;
                // Adds six rows, in order: carrier power, frequency error, phase noise, total
                // jitter, random jitter and residual FM; value must not be null because its
                // members are read directly.
                this.scalarResultListView1.AddResult(value.CarrierPower);
                this.scalarResultListView1.AddResult(value.FrequencyError);
                this.scalarResultListView1.AddResult(value.PhaseNoise);
                this.scalarResultListView1.AddResult(value.TotalJitter);
                this.scalarResultListView1.AddResult(value.RandomJitter);
                this.scalarResultListView1.AddResult(value.ResidualFM);
                // Trace1 is the result the base view's time window selects.
                this.ResultsTimeWindow.SetSelectedResults(value.Trace1);
            }
        }

        /// <summary>
        /// The time window parameter to synchronize when actual time of next
        /// results is selected.
        /// </summary>
        IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                // All three displays share one parameter, so they follow the same chosen results.
                this.phaseNoisePlot1.ResultsToSynchronize = value;
                this.scalarResultListView1.ResultsToSynchronize = value;
                this.decadeReadoutTable1.ResultsToSynchronize = value;
            }
        }

        /// <summary>
        /// Returns the top-level meas control panel for integration
        /// with RSA platform
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                // Null until Parameters has been assigned.
                return phaseNoiseControlPanel;
            }
        }

        /// <summary>
        /// The user-interface to the measurement's traces
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get
            {
                // Needs Parameters to have been assigned first.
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
                return this.phaseNoisePlot1;
            }
        }
        #endregion

        /// <summary>
        /// A one-element array that the static constructor fills with the phase noise measurement's
        /// information; Information returns this same array instance.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];

        static PhaseNoiseView()
        {
            s_infos[0] = PhaseNoiseMeasurement.Info;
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
