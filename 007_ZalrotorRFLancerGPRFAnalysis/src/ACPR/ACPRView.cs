/*
 * A Windows Forms view that shows one channel-power measurement: a spectrum plot with readout and
 * axis controls on top, and a reference-power readout plus a per-channel power table below a
 * splitter. The constructor builds the controls, then passes the measurement's parameters, results
 * and synchronisation collection through private setters that forward each one to the plot, the
 * table and the axis controls. Because `s_infos` lists both the ACPR and the MCPR measurement
 * types, the same view serves both. The `Parameters` setter then picks the window title and label
 * text from the concrete parameter type.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
	public class ACPRView : RSAView, IProvideReferencePlot
	{
        private System.ComponentModel.Container components = null;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        private ACPRPlot acprPlot;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private ACPRPowerTable tableChannelPower;
        private ScalarResultsControl srcReferencePower;
        private System.Windows.Forms.Label labelReferencePower;
        private TraceReadoutControl traceReadoutControl;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Panel panelTableArea;
        private System.Windows.Forms.Panel panelPlotArea;
        private System.Windows.Forms.Splitter splitter1;
        private PowerVerticalControl powerVerticalControl1;
        private FrequencyHorizontalControl frequencyHorizontalControl1;
        private AutoScaleButton buttonAutoscale;
        private System.Windows.Forms.ColumnHeader columnHeader2;

        /// <summary>
        /// Two entries, ACPR and MCPR, so the host can open this view for either measurement type.
        /// </summary>
        static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[2] {ACPRMeasurement.Information, MCPRMeasurement.Information};
        public static IMeasurementViewInformation[] Information {get{return s_infos;}}
        
        private IACPRParameters parameters;
        private IMarkers markers;

        private ACPRControlPanel acprControlPanel;

        private ILancerAnalysisParameters systemParameters;
        
		public ACPRView()
        {
		}
        
        /// <summary>
        /// The order matters: controls must exist before `acprPlot.MeasID` is set, and
        /// `systemParameters` must be set before `Parameters`, whose setter builds the
        /// `ACPRControlPanel` from it.
        /// </summary>
        public ACPRView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
			InitializeComponent();
			
            systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

            // Get Measurement identifier, we need to pass this
		    // into the Plot.
            acprPlot.MeasID = measurement.Type.MeasurementIdentifier;

		    // If the measurement is not an `IACPRMeasurement`, parameters, results and the control
		    // panel stay unset, so `MeasurementControlPanel` then returns null.
		    IACPRMeasurement acprMeas = measurement as IACPRMeasurement;
            if (acprMeas != null)
            {
                Parameters = acprMeas.Parameters;
                Results = acprMeas.Results;
                ResultsToSynchronize =  GetResultsConsumedParameter(measurement);
            }
            IAnalysisParameters sysParams = measurement.Analysis.SystemParameters;
            Markers = sysParams.Markers;

            // The status filter is narrowed to this measurement's identifier, so the plot only
            // sees conditions for this measurement.
            IFilteredStatusConditions filter = sysParams.StatusManager.GetFilteredConditionsInterface();
            filter.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            acprPlot.StatusConditions = filter;
        }

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                // The notify helper is disposed along with the designer components.
                helper.Dispose();
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// The "A1"/"A2" rows are design-time placeholders. The splitter's `MinSize` of 66 equals
		/// the table panel's height. The `SetChildIndex` calls fix the z-order, which WinForms also
		/// uses to order docking of the bottom table, the splitter and the filling plot panel.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("A1");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("A2");
            this.tableChannelPower 
                = new Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.ACPRPowerTable();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.acprPlot 
                = new Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.ACPRPlot();
            this.srcReferencePower 
                = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.labelReferencePower = new System.Windows.Forms.Label();
            this.traceReadoutControl 
                = new Zalrotor.RF.Lancer.PluginsShared.TraceReadoutControl();
            this.panelTableArea = new System.Windows.Forms.Panel();
            this.panelPlotArea = new System.Windows.Forms.Panel();
            this.buttonAutoscale 
                = new Zalrotor.RF.RSA.HI.AutoScaleButton();
            this.frequencyHorizontalControl1 
                = new Zalrotor.RF.Lancer.PluginsShared.FrequencyHorizontalControl();
            this.powerVerticalControl1 
                = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalControl();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelTableArea.SuspendLayout();
            this.panelPlotArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Name = "optimizedIndicator";
            this.optimizedIndicator.Size = new System.Drawing.Size(88, 24);
            // 
            // tableChannelPower
            // 
            this.tableChannelPower.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableChannelPower.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.tableChannelPower.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this.tableChannelPower.Location = new System.Drawing.Point(96, 8);
            this.tableChannelPower.Name = "tableChannelPower";
            this.tableChannelPower.Size = new System.Drawing.Size(280, 54);
            this.tableChannelPower.TabIndex = 9;
            this.tableChannelPower.TabStop = false;
            this.tableChannelPower.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Ch";
            this.columnHeader1.Width = 30;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Offset";
            this.columnHeader2.Width = 80;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Lower";
            this.columnHeader3.Width = 74;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Upper";
            this.columnHeader4.Width = 74;

            // 
            // acprPlot
            // 
            this.acprPlot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.acprPlot.Location = new System.Drawing.Point(96, 26);
            this.acprPlot.MeasID = null;
            this.acprPlot.Name = "acprPlot";
            this.acprPlot.Size = new System.Drawing.Size(280, 68);
            this.acprPlot.TabIndex = 3;
            this.acprPlot.TabStop = false;
            // 
            // srcReferencePower
            // 
            this.srcReferencePower.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.srcReferencePower.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.srcReferencePower.Location = new System.Drawing.Point(8, 44);
            this.srcReferencePower.Name = "srcReferencePower";
            this.srcReferencePower.Result = null;
            this.srcReferencePower.Size = new System.Drawing.Size(88, 16);
            this.srcReferencePower.TabIndex = 8;
            this.srcReferencePower.TabStop = false;
            // 
            // labelReferencePower
            // 
            this.labelReferencePower.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelReferencePower.Location = new System.Drawing.Point(8, 12);
            this.labelReferencePower.Name = "labelReferencePower";
            this.labelReferencePower.Size = new System.Drawing.Size(88, 32);
            this.labelReferencePower.TabIndex = 7;
            this.labelReferencePower.Text = "Avg Channel Power (Main):";
            // 
            // traceReadoutControl
            // 
            this.traceReadoutControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.traceReadoutControl.Location = new System.Drawing.Point(88, 0);
            this.traceReadoutControl.Name = "traceReadoutControl";
            this.traceReadoutControl.Size = new System.Drawing.Size(288, 24);
            this.traceReadoutControl.TabIndex = 1;
            this.traceReadoutControl.Click 
                += new System.EventHandler(this.traceReadoutControl_Click);
            // 
            // panelTableArea
            // 
            this.panelTableArea.Controls.Add(this.srcReferencePower);
            this.panelTableArea.Controls.Add(this.labelReferencePower);
            this.panelTableArea.Controls.Add(this.tableChannelPower);
            this.panelTableArea.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTableArea.Location = new System.Drawing.Point(0, 124);
            this.panelTableArea.Name = "panelTableArea";
            this.panelTableArea.Size = new System.Drawing.Size(384, 66);
            this.panelTableArea.TabIndex = 11;
            // 
            // panelPlotArea
            // 
            this.panelPlotArea.Controls.Add(this.buttonAutoscale);
            this.panelPlotArea.Controls.Add(this.frequencyHorizontalControl1);
            this.panelPlotArea.Controls.Add(this.powerVerticalControl1);
            this.panelPlotArea.Controls.Add(this.acprPlot);
            this.panelPlotArea.Controls.Add(this.traceReadoutControl);
            this.panelPlotArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlotArea.Location = new System.Drawing.Point(0, 0);
            this.panelPlotArea.Name = "panelPlotArea";
            this.panelPlotArea.Size = new System.Drawing.Size(384, 124);
            this.panelPlotArea.TabIndex = 10;
            // 
            // buttonAutoscale
            // 
            this.buttonAutoscale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.buttonAutoscale.Location = new System.Drawing.Point(8, 92);
            this.buttonAutoscale.Name = "buttonAutoscale";
            this.buttonAutoscale.Size = new System.Drawing.Size(64, 23);
            this.buttonAutoscale.TabIndex = 4;
            this.buttonAutoscale.Text = "Autoscale";
            // 
            // frequencyHorizontalControl1
            // 
            this.frequencyHorizontalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.frequencyHorizontalControl1.Location = new System.Drawing.Point(88, 94);
            this.frequencyHorizontalControl1.Name = "frequencyHorizontalControl1";
            this.frequencyHorizontalControl1.Size = new System.Drawing.Size(288, 24);
            this.frequencyHorizontalControl1.TabIndex = 5;
            this.frequencyHorizontalControl1.TabStop = false;
            // 
            // powerVerticalControl1
            // 
            this.powerVerticalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left)));
            this.powerVerticalControl1.Location = new System.Drawing.Point(0, 26);
            this.powerVerticalControl1.Name = "powerVerticalControl1";
            this.powerVerticalControl1.Size = new System.Drawing.Size(96, 64);
            this.powerVerticalControl1.TabIndex = 2;
            this.powerVerticalControl1.TabStop = false;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 116);
            this.splitter1.MinSize = 66;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(384, 8);
            this.splitter1.TabIndex = 6;
            this.splitter1.TabStop = false;
            // 
            // ACPRView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(384, 190);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelPlotArea);
            this.Controls.Add(this.panelTableArea);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "ACPRView";
            this.Text = "Channel Power and ACPR";
            this.Controls.SetChildIndex(this.panelTableArea, 0);
            this.Controls.SetChildIndex(this.panelPlotArea, 0);
            this.Controls.SetChildIndex(this.splitter1, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.panelTableArea.ResumeLayout(false);
            this.panelPlotArea.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Fans one parameter set out to every child control. After that, `helper.Initialize` runs,
        /// and a fresh control panel is built on each assignment.
        /// </summary>
        private IACPRParameters Parameters
        {
            set 
            {
                parameters = value;
                acprPlot.Parameters = parameters;
                tableChannelPower.Parameters = parameters;
                traceReadoutControl.TraceCollection = parameters.GenericTraces;
                powerVerticalControl1.SetParameters(parameters.TopOfGraph, parameters.BottomOfGraph, parameters.dBPerDiv, parameters.PowerUnits);
                frequencyHorizontalControl1.SetParameters(parameters.CenterFrequency, parameters.FrequencyOffset, parameters.Span, parameters.FrequencyScale, parameters.FrequencyZoomed);
                buttonAutoscale.SetAutoScaleParameters(parameters.VerticalAutoScale, parameters.FrequencyAutoScale);

                // this needs to be after all the post-processing is set!
                helper.Initialize();

                acprControlPanel = new ACPRControlPanel(systemParameters, parameters);

                // Basic ACPR parameters give the "Channel Power and ACPR" title. Any other
                // `IACPRParameters` is treated as MCPR.
                if (parameters is IBasicACPRParameters)
                {
                    Text = "Channel Power and ACPR";
                    labelReferencePower.Text = "Avg Channel Power (Main):";
                }
                else
                {
                    Text = "MCPR";
                    labelReferencePower.Text = "Reference Power:";
                }
            }
        }
        /// <summary>
        /// The value must be non-null, since `ReferencePower` and `SpectrumTrace` are read from it
        /// directly.
        /// </summary>
        private IACPRResults Results
        {
            set
            {
                acprPlot.Results = value;
                tableChannelPower.Results = value;
                srcReferencePower.Result = value.ReferencePower;

                ResultsTimeWindow.SetSelectedResults(value.SpectrumTrace);
            }
        }
        private IResultsCollectionParameter ResultsToSynchronize
        {
            set 
            {
                acprPlot.ResultsToSynchronize = value;
                tableChannelPower.ResultsToSynchronize = value;
            }
        }
        public IMarkers Markers
        {
            set
            {
                markers = value;
                acprPlot.Markers = markers;
            }
        }


        /// <summary>
        /// Null until the `Parameters` setter has run.
        /// </summary>
        public override ControlPanel MeasurementControlPanel
        {
            get { return acprControlPanel; }
        }


        #region IProvideReferencePlot Members

        public Plot ReferencePlot
        {
            get { return acprPlot; }
        }

        #endregion

        /// <summary>
        /// Clicking the trace readout opens the traces tab first, if the panel has one, and then
        /// shows the panel.
        /// </summary>
        private void traceReadoutControl_Click(object sender, EventArgs e)
        {
            IControlPanelWithTracesTab withTraceTabControl = acprControlPanel as IControlPanelWithTracesTab;
            if (withTraceTabControl != null)
                withTraceTabControl.ShowTraceTab();
            ShowMeasurementControlPanel();
        }

	}
}
