/*
 * Shows a symbol table for a general-purpose digital demodulation measurement, with a marker
 * readout strip beneath it and a status banner above. The constructor that takes a measurement
 * pulls parameters and results from it, builds the control panel through the Parameters setter,
 * and gives the readout table its results, demodulation parameters and markers before calling its
 * Initialize. A notify helper ties the ShowMarkerReadout setting to the readout control's
 * visibility. Each visibility or size change reruns the layout handler, so the table grows or
 * shrinks to fill the space left.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SymbolTableView : RSAView
	{
		private System.ComponentModel.Container components;
		private SymbolReadoutTable symbolReadoutTable;
        private ISymbolTableParameters parameters;
        private ISymbolTableResults results;

        private IGPDigitalDemodParameters ddAnalysis;
        private SymbolTableControlPanel symbolTableControlPanel;
        private SymbolTableMarkerReadoutControl symbolTableMarkerReadoutControl1;
        private StatusMessageControl statusMessageControl1;
        private IMarkers markers;

        private ILancerAnalysisParameters systemParameters;

        /// <summary>
        /// One-entry array filled by the static constructor and returned by Information.
        /// </summary>
        private static MeasurementViewInformation[] s_infos;
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();
        private SymbolTableMeasurement symbolTableMeasurement;

        /// <summary>
        /// Only builds the child controls, so the measurement-related fields stay unset.
        /// </summary>
        public SymbolTableView()
		{
			InitializeComponent();
		}

        /*Summary
    -------
    Constructor. Assumes the associated control panel shares the same parent as specified by argument.
    Parameters
    ----------
    measurement: IMeasurement parent of the view (via control panel)
    viewID: an id used to differentiate one view from another
    See Also
    --------
    IMeasurement
    */
        public SymbolTableView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            InitializeComponent();
            // Expects the measurement to be a SymbolTableMeasurement, because the lines below read
            // its Parameters and Results.
            this.symbolTableMeasurement = measurement as SymbolTableMeasurement;
            this.ddAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);
            this.systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            // Must follow the assignments of ddAnalysis and systemParameters, because the
            // Parameters setter passes both to the new control panel.
            this.Parameters = symbolTableMeasurement.Parameters;
            this.Results = symbolTableMeasurement.Results;

            Markers = this.systemParameters.Markers;

            symbolReadoutTable.Results = symbolTableMeasurement.Results;
            symbolReadoutTable.DemodParameters = this.ddAnalysis;
            symbolReadoutTable.Markers = this.systemParameters.Markers;
            symbolReadoutTable.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
            // Called last, after results, demodulation parameters, markers and synchronized
            // results are all assigned.
            symbolReadoutTable.Initialize();
            
            // Restricts the filtered status conditions to this measurement's identifier.
            IFilteredStatusConditions filteredConditions = systemParameters.StatusManager.GetFilteredConditionsInterface();
            filteredConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);

            symbolTableMarkerReadoutControl1.MeasurementId = measurement.Type.MeasurementIdentifier;
            symbolTableMarkerReadoutControl1.Markers = this.systemParameters.Markers;
            symbolTableMarkerReadoutControl1.Results = symbolTableMeasurement.Results;
            statusMessageControl1.Measurement = measurement;
        }

        static SymbolTableView()
        {
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = SymbolTableMeasurement.Information;
        }

        public static IMeasurementViewInformation[] Information => s_infos;

        /*Summary
        -------
        Cleans up any resources being used.
        Parameters
        ----------
        disposing: true to release both managed and unmanaged resources
        */
        protected override void Dispose(bool disposing)
		{
			// When disposing is false, only the base class cleanup runs.
			if (disposing)
			{
				symbolReadoutTable.Dispose();
				if(components != null)
					components.Dispose();
                notifyHelper.Dispose();
            }
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/*Summary
        -------
        Required method for Designer support
        Remarks
        -------
        Do not modify the contents of this method with the code editor.
        */
		private void InitializeComponent()
		{
            this.symbolReadoutTable = new SymbolReadoutTable();
            this.symbolTableMarkerReadoutControl1 = new SymbolTableMarkerReadoutControl();
            this.statusMessageControl1 = new StatusMessageControl();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Name = "optimizedIndicator";
            // 
            // symbolReadoutTable
            // 
            this.symbolReadoutTable.Anchor = AnchorStyles.None;
            this.symbolReadoutTable.GridLines = true;
            this.symbolReadoutTable.HeaderStyle = ColumnHeaderStyle.None;
            this.symbolReadoutTable.Location = new Point(8, 32);
            this.symbolReadoutTable.MultiSelect = false;
            this.symbolReadoutTable.Name = "symbolReadoutTable";
            this.symbolReadoutTable.Size = new Size(400, 192);
            this.symbolReadoutTable.TabIndex = 2;
            this.symbolReadoutTable.View = View.Details;
            // 
            // symbolTableMarkerReadoutControl1
            // 
            this.symbolTableMarkerReadoutControl1.Anchor = AnchorStyles.None;
            this.symbolTableMarkerReadoutControl1.Location = new Point(48, 230);
            this.symbolTableMarkerReadoutControl1.Name = "symbolTableMarkerReadoutControl1";
            this.symbolTableMarkerReadoutControl1.Size = new Size(312, 40);
            this.symbolTableMarkerReadoutControl1.TabIndex = 3;
            this.symbolTableMarkerReadoutControl1.TabStop = false;
            this.symbolTableMarkerReadoutControl1.VisibleChanged += new System.EventHandler(this.symbolTableMarkerReadoutControl1_VisibleChanged);
            // 
            // statusMessageControl1
            // 
            statusMessageControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.statusMessageControl1.BackColor = System.Drawing.Color.Yellow;
            this.statusMessageControl1.ForeColor = System.Drawing.Color.Black;
            this.statusMessageControl1.Location = new System.Drawing.Point(32, 0);
            this.statusMessageControl1.Name = "statusMessageControl1";
            this.statusMessageControl1.Size = new System.Drawing.Size(384, 32);
            this.statusMessageControl1.TabIndex = 1;
            this.statusMessageControl1.Text = "statusMessageControl1";
            statusMessageControl1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // SymbolTableView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(416, 275);
            this.Controls.Add(statusMessageControl1);
            this.Controls.Add(this.symbolTableMarkerReadoutControl1);
            this.Controls.Add(this.symbolReadoutTable);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "SymbolTableView";
            this.Text = "Symbol Table";
            this.SizeChanged += new System.EventHandler(this.SymbolTableView_SizeChanged);
            this.Controls.SetChildIndex(this.symbolReadoutTable, 0);
            this.Controls.SetChildIndex(this.symbolTableMarkerReadoutControl1, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(statusMessageControl1, 0);
            this.ResumeLayout(false);

		}
		#endregion

        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                return this.symbolTableControlPanel;
            }
        }

        private ISymbolTableParameters Parameters
        {
            set
            {
                this.parameters = value;
                symbolTableControlPanel = new SymbolTableControlPanel(ddAnalysis, parameters, systemParameters);
                // Registers the handler that shows or hides the marker readout, then initializes
                // the helper.
                notifyHelper.Add(parameters.Graph.ShowMarkerReadout,
                    new EventHandler(ShowMarkerReadout_ValueChanged), true);
                notifyHelper.Initialize();
            }
        }

        private ISymbolTableResults Results
        {
            get { return this.results; }
            set
            {
                this.results = value;
                // Marks the symbol results as the selected results for the time window.
                ResultsTimeWindow.SetSelectedResults(results.Symbols);
            }
        }

        public IMarkers Markers
        {
            set { this.markers = value; }
        }

        private void ShowMarkerReadout_ValueChanged(object sender, EventArgs e)
        {
            // Changing Visible raises VisibleChanged, which reruns the layout.
            symbolTableMarkerReadoutControl1.Visible = parameters.Graph.ShowMarkerReadout.Value;
        }

        /// <summary>
        /// Lays out with 15-pixel margins and a 32-pixel top band for the status banner. With a
        /// 416x275 client and a visible 312x40 readout, the table is 386 wide. The readout's x is
        /// 15+(386-312)/2=52 and its y is 275-15-40=220. The table height is 275-15-40-15-32=173.
        /// With the readout hidden, its size counts as zero, so the table height becomes 228.
        /// </summary>
        private void SymbolTableView_SizeChanged(object sender, EventArgs e)
        {
            int readoutTableHeight;
            int markerReadoutHeight = 0;
            int markerReadoutWidth = 0;
            if (symbolTableMarkerReadoutControl1.Visible)
            {
                markerReadoutWidth = symbolTableMarkerReadoutControl1.ClientSize.Width;
                markerReadoutHeight = symbolTableMarkerReadoutControl1.ClientSize.Height;
            }

            int viewWidth = this.ClientSize.Width;
            int viewHeight = this.ClientSize.Height;

            int readoutWidth = viewWidth - 2 * 15;
            int x = 15 + (readoutWidth - markerReadoutWidth) / 2;
            // Clamps to the left margin when the readout is wider than the space available, since
            // the centering offset then goes negative.
            if (x < 15)
                x = 15;
            this.symbolTableMarkerReadoutControl1.Location = new System.Drawing.Point(x, viewHeight - 15 - markerReadoutHeight);

            if (symbolTableMarkerReadoutControl1.Visible)
                readoutTableHeight = viewHeight - 15 - markerReadoutHeight - 15 - 32;
            else
                readoutTableHeight = viewHeight - 15 - 32;
            this.symbolReadoutTable.ClientSize = new System.Drawing.Size(readoutWidth, readoutTableHeight);
            this.symbolReadoutTable.Location = new System.Drawing.Point(15, 32);
        }

        private void symbolTableMarkerReadoutControl1_VisibleChanged(object sender, EventArgs e)
        {
            // Reuses the size handler so that showing or hiding the readout resizes the table.
            SymbolTableView_SizeChanged(null, EventArgs.Empty);
        }
    }
}
