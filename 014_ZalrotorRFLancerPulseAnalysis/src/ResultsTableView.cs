/*
 * Shows the pulse results table as a grid that fills the view below a frequency offset readout
 * docked at the top. The measurement constructor initialises the grid before binding the pulse
 * settings, table parameters and results. It then gives the readout the frequency error and its
 * type, and builds the control panel that Dispose releases.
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
    /// View for the pulse results table: one row per pulse, one column per enabled result, under
    /// the frequency offset readout.
    /// </summary>
    public class ResultsTableView : RSAView
    {
        private System.ComponentModel.IContainer components;
        private ResultsGrid resultsGrid1;
        private FrequencyOffsetReadoutControl frequencyOffsetReadoutControl1;
        private ResultsTableControlPanel controlPanel;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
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
            this.resultsGrid1 = new ResultsGrid();
            this.frequencyOffsetReadoutControl1 = new FrequencyOffsetReadoutControl();
            ((System.ComponentModel.ISupportInitialize)(this.resultsGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // resultsGrid1
            // 
            this.resultsGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsGrid1.Location = new System.Drawing.Point(0, 20);
            this.resultsGrid1.Name = "resultsGrid1";
            this.resultsGrid1.Size = new System.Drawing.Size(386, 175);
            this.resultsGrid1.TabIndex = 0;
            // 
            // frequencyOffsetReadoutControl1
            // 
            this.frequencyOffsetReadoutControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.frequencyOffsetReadoutControl1.Location = new System.Drawing.Point(0, 0);
            this.frequencyOffsetReadoutControl1.Name = "frequencyOffsetReadoutControl1";
            this.frequencyOffsetReadoutControl1.Size = new System.Drawing.Size(386, 20);
            this.frequencyOffsetReadoutControl1.TabIndex = 1;
            // 
            // ResultsTableView
            // 
            this.Controls.Add(this.resultsGrid1);
            this.Controls.Add(this.frequencyOffsetReadoutControl1);
            this.Name = "ResultsTableView";
            this.Size = new System.Drawing.Size(386, 195);
            this.Text = "Pulse Table";
            this.Controls.SetChildIndex(this.frequencyOffsetReadoutControl1, 0);
            this.Controls.SetChildIndex(this.resultsGrid1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.resultsGrid1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the layout only; no measurement is bound.
        /// </summary>
        public ResultsTableView()
        {
            InitializeComponent();
        }

        public ResultsTableView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            InitializeComponent();

            // analysisParameters may be null and only goes to the control panel, but
            // tableMeasurement is used unchecked, so an IResultsTableMeasurement is required.
            ILancerAnalysisParameters analysisParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            IResultsTableMeasurement tableMeasurement = measurement as IResultsTableMeasurement;
            IPulseParameters pulseParameters = MeasurementsFactory.GetPulseParameters(measurement.Analysis);

            // The columns must exist before the parameters connect their enable flags.
            this.resultsGrid1.Initialize();
            this.resultsGrid1.Analysis = pulseParameters;
            this.resultsGrid1.Parameters = tableMeasurement.Parameters;
            this.resultsGrid1.Results = tableMeasurement.Results;
            // The grid is given the results-consumed parameter that the base view takes from this
            // measurement.
            this.resultsGrid1.ResultsToSynchronize = base.GetResultsConsumedParameter(measurement);

            // The readout takes both the error value and its type from the table results.
            this.frequencyOffsetReadoutControl1.FrequencyErrorType = tableMeasurement.Results.FrequencyErrorType;
            this.frequencyOffsetReadoutControl1.FrequencyError = tableMeasurement.Results.FrequencyError;

            // The control panel is released in Dispose.
            this.controlPanel = new ResultsTableControlPanel(pulseParameters, tableMeasurement.Parameters, analysisParameters);
        }
        #endregion

        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                return this.controlPanel;
            }
        }

        /// <summary>
        /// A one-element array filled by the static constructor; Information hands out this same
        /// instance each time.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];

        static ResultsTableView()
        {
            s_infos[0] = ResultsTableMeasurement.Information;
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
