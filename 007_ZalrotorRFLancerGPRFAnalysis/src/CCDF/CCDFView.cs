/*
 * Hosts the CCDF plot, which fills the space above a splitter, and a bottom panel that holds the
 * scalar result list, then connects both to a measurement. The measurement constructor casts the
 * measurement to its CCDF interface. When that cast succeeds, it passes parameters, results and
 * the results-collection parameter through three setters, and each setter hands the value on to
 * the plot and the list. When the analysis parameters are Lancer parameters, the plot also
 * receives the shared markers and a status-conditions view filtered to this measurement's
 * identifier. The parameters setter also builds the control panel that the platform reads back,
 * and a static one-element table publishes this view's measurement information.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// View for the CCDF measurement: the CCDF plot above a list of the scalar results.
    /// </summary>
    public class CCDFView : RSAView, IProvideReferencePlot
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelResults;
        private System.Windows.Forms.Splitter splitter1;
        private Zalrotor.RF.Lancer.GPRFAnalysis.CCDF.CCDFPlot ccdfPlot1;
        private Zalrotor.RF.Lancer.PluginsShared.ScalarResultListView scalarResultListView1;

        private ICCDFParameters parameters;
        private CCDFControlPanel ccdfControlPanel;

        /// <summary>
        /// Disposes the container only on an explicit dispose (disposing true), then always lets
        /// the base class release its own resources.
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
            this.ccdfPlot1 = new Zalrotor.RF.Lancer.GPRFAnalysis.CCDF.CCDFPlot();
            this.panelResults = new System.Windows.Forms.Panel();
            this.scalarResultListView1 = new Zalrotor.RF.Lancer.PluginsShared.ScalarResultListView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // ccdfPlot1
            // 
            this.ccdfPlot1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ccdfPlot1.Location = new System.Drawing.Point(0, 26);
            this.ccdfPlot1.Name = "ccdfPlot1";
            this.ccdfPlot1.Size = new System.Drawing.Size(386, 81);
            this.ccdfPlot1.TabIndex = 0;
            this.ccdfPlot1.Text = "ccdfPlot1";
            // 
            // panelResults
            // 
            this.panelResults.Controls.Add(this.scalarResultListView1);
            this.panelResults.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelResults.Location = new System.Drawing.Point(0, 115);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(386, 80);
            this.panelResults.TabIndex = 2;
            // 
            // scalarResultListView1
            // 
            this.scalarResultListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scalarResultListView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.scalarResultListView1.Location = new System.Drawing.Point(0, 0);
            this.scalarResultListView1.Name = "scalarResultListView1";
            this.scalarResultListView1.Size = new System.Drawing.Size(386, 80);
            this.scalarResultListView1.TabIndex = 0;
            this.scalarResultListView1.UseCompatibleStateImageBehavior = false;
            this.scalarResultListView1.View = System.Windows.Forms.View.Details;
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
            // CCDFView
            // 
            this.Controls.Add(this.ccdfPlot1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelResults);
            this.Name = "CCDFView";
            this.Text = "CCDF";
            this.Size = new System.Drawing.Size(386, 195);
            this.Controls.SetChildIndex(this.panelResults, 0);
            this.Controls.SetChildIndex(this.splitter1, 0);
            this.Controls.SetChildIndex(this.ccdfPlot1, 0);
            this.panelResults.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the controls with no measurement attached, so parameters and the control panel
        /// stay null until Parameters is assigned.
        /// </summary>
        public CCDFView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent must run first, because every setter called below writes to the
        /// controls it creates.
        /// </summary>
        public CCDFView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            InitializeComponent();

            // Both casts use as, so a non-CCDF measurement or non-Lancer analysis parameters just
            // skip the matching block below instead of throwing.
            ILancerAnalysisParameters analysisParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            ICCDFMeasurement ccdfMeasurement = measurement as ICCDFMeasurement;

            // The measurement identifier is set on the plot even when the CCDF cast fails.
            this.ccdfPlot1.MeasID = measurement.Type.MeasurementIdentifier;
            if (ccdfMeasurement != null)
            {
                // If this cast failed, Parameters is never set, and MeasurementControlPanel then
                // returns null.
                this.Parameters = ccdfMeasurement.Parameters;
                this.Results = ccdfMeasurement.Results;
                // The consumed-results parameter comes from the base view and is shared by the
                // plot and the list through the setter.
                this.ResultsToSynchronize = base.GetResultsConsumedParameter(measurement);
            }
            if (analysisParameters != null)
            {
                // The plot draws the analysis-wide marker set, not a private one.
                this.ccdfPlot1.Markers = analysisParameters.Markers;

                // Only this measurement's status conditions are shown on the plot.
                IFilteredStatusConditions conditions = analysisParameters.StatusManager.GetFilteredConditionsInterface();
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                this.ccdfPlot1.StatusConditions = conditions;
            }
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Set the ParameterSet to use for the View.
        /// </summary>
        public ICCDFParameters Parameters
        {
            set
            {
                // Kept for Traces, which reads GenericTraces from it.
                parameters = value;
                this.ccdfPlot1.Parameters = value;
                // Every assignment builds a new control panel for these parameters and replaces
                // the one returned by MeasurementControlPanel.
                ccdfControlPanel = new CCDFControlPanel(value);
            }
        }

        /// <summary>
        /// Set the Measurement results to use for plotting.
        /// </summary>
        public ICCDFResults Results
        {
            set
            {
                // The same results object serves both as the plot's results and as its trace
                // waveform source.
                this.ccdfPlot1.Results = value;
                this.ccdfPlot1.TraceWaveforms = value;
                // Adds three rows to the list, in order: average power, average percent and
                // peak-to-average; value must not be null because its members are read directly.
                this.scalarResultListView1.AddResult(value.AveragePower);
                this.scalarResultListView1.AddResult(value.AveragePercent);
                this.scalarResultListView1.AddResult(value.PeakToAverage);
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
                // The plot and the list receive one shared parameter, so both follow the same
                // chosen results.
                this.ccdfPlot1.ResultsToSynchronize = value;
                this.scalarResultListView1.ResultsToSynchronize = value;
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
                return ccdfControlPanel;
            }
        }

        /// <summary>
        /// The user-interface to the measurement's traces
        /// </summary>
        public override ITraceParametersCollection Traces
        {
            get
            {
                // Needs Parameters to have been assigned first; otherwise the parameters field is
                // null.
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
                // Returns the live plot control itself.
                return this.ccdfPlot1;
            }
        }
        #endregion

        /// <summary>
        /// A one-element array that the static constructor fills with the CCDF measurement's
        /// information; Information returns this same array instance every time.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];

        static CCDFView()
        {
            s_infos[0] = CCDFMeasurement.Information;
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
