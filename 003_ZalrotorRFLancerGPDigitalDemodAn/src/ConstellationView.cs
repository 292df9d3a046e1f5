/*
 * Builds a Windows Forms view for a constellation measurement, made of a square plot, a marker
 * readout, and peak, peak-location and RMS result fields. The constructor builds the child
 * controls first. It then binds the measurement's parameters, results, markers and status
 * conditions to them through the Parameters, Results and Markers setters. Turning the
 * ShowMarkerReadout parameter on or off changes the readout's visibility, and that reruns the
 * size-change layout. The layout keeps the plot square and right-aligned, and places the readout
 * beside it or below it, whichever leaves the larger plot.
 */
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Constellation view.
    /// </summary>
    public class ConstellationView : RSAView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constelation Marker Readout
        /// </summary>
        private ConstellationMarkerReadoutControl constellationMarkerReadoutControl1;
        /// <summary>
        /// The four axis labels are created hidden. The layout still reads their sizes (10x0 for
        /// labelYMax, 0x0 for the others) as margins.
        /// </summary>
        private System.Windows.Forms.Label labelYMax;
        private System.Windows.Forms.Label labelYMin;
        private System.Windows.Forms.Label labelXMax;
        private System.Windows.Forms.Label labelXMin;
        private ScalarResultsControl resultRMS;
        private System.Windows.Forms.Label label5;
        private ScalarResultsControl resultMaxAt;
        private System.Windows.Forms.Label label2;
        private ScalarResultsControl resultMax;
        private System.Windows.Forms.Label label1;
        private ConstellationPlot plot;

        /// <summary>
        /// There is a single entry, the constellation measurement's information, and the static
        /// Information property returns this same array.
        /// </summary>
        private static MeasurementViewInformation[] s_infos =
            new MeasurementViewInformation[]
            {
                ConstellationMeasurement.Information,
            };

        private IMarkers markers;
        private IConstellationParameters parameters;
        private IConstellationResults results;
        private ConstellationControlPanel constellationControlPanel;
        private ConstellationMeasurement constellationMeasurement;
        private IGPDigitalDemodParameters gpDemodAnalysis;
        private ILancerAnalysisParameters systemParameters;

        /// <summary>
        /// Holds the ShowMarkerReadout subscription made in the Parameters setter and is disposed
        /// in Dispose.
        /// </summary>
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Constructor used in design mode only.
        /// </summary>
        public ConstellationView()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConstellationView" /> class.
        /// </summary>
        /// <param name="system">The system.</param>
        /// <param name="measurement">The measurement.</param>
        /// <param name="viewId">int</param>
        public ConstellationView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            // Must run first, because the setters and assignments below write to plot and to the
            // readout control.
            this.InitializeComponent();

            // measurement must be a ConstellationMeasurement. Otherwise this is null and the
            // Parameters line below throws.
            this.constellationMeasurement = measurement as ConstellationMeasurement;
            // These two fields are assigned before Parameters because its setter passes both of
            // them to the ConstellationControlPanel it creates.
            this.gpDemodAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(measurement.Analysis);
            this.systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            this.Parameters = this.constellationMeasurement.Parameters;
            this.Results = this.constellationMeasurement.Results;

            ILancerSystem lancerSystem = this.RSASystem as ILancerSystem;
            var globalHIParameters = lancerSystem.GlobalHIParameters;

            // Hands the plot the value the base view returns for this measurement, for the plot to
            // use when synchronizing results.
            this.plot.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);

            this.Markers = this.systemParameters.Markers;

            // With no demodulation parameters, the plot keeps its default modulation type.
            if (this.gpDemodAnalysis != null)
            {
                this.plot.ModulationType = this.gpDemodAnalysis.ModulationType;
            }

            ////Visibility/text initialization
            this.labelYMax.Text = 1.5.ToString();
            // These texts are set even though the labels start hidden.
            this.labelYMin.Text = (-1.5).ToString();
            this.labelXMax.Text = 1.5.ToString();
            this.labelXMin.Text = (-1.5).ToString();

            // The plot only receives status conditions filtered to this measurement's identifier.
            IFilteredStatusConditions conditionsFilter = this.systemParameters.StatusManager.GetFilteredConditionsInterface();
            conditionsFilter.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            this.plot.StatusConditions = conditionsFilter;

            // Initialize the marker readout
            this.constellationMarkerReadoutControl1.MeasurementId = measurement.Type.MeasurementIdentifier;
            // The readout and the plot (through the Markers setter above) share the same markers
            // object from the system parameters.
            this.constellationMarkerReadoutControl1.Markers = this.systemParameters.Markers;

        }

        /// <summary>
        /// Gets the view information.
        /// </summary>
        /// <value>The view information.</value>
        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
                // Disposing the helper ends the ShowMarkerReadout subscription made in the
                // Parameters setter.
                this.notifyHelper.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.plot = new ConstellationPlot();
            this.constellationMarkerReadoutControl1 = new ConstellationMarkerReadoutControl();
            this.labelYMax = new System.Windows.Forms.Label();
            this.labelYMin = new System.Windows.Forms.Label();
            this.labelXMax = new System.Windows.Forms.Label();
            this.labelXMin = new System.Windows.Forms.Label();
            this.resultRMS = new ScalarResultsControl();
            this.label5 = new System.Windows.Forms.Label();
            this.resultMaxAt = new ScalarResultsControl();
            this.label2 = new System.Windows.Forms.Label();
            this.resultMax = new ScalarResultsControl();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // plot
            // 
            this.plot.Anchor = AnchorStyles.None;
            this.plot.ForeColor = System.Drawing.Color.White;
            this.plot.Location = new System.Drawing.Point(154, 8);
            this.plot.Name = "plot";
            this.plot.Results = null;
            this.plot.Size = new System.Drawing.Size(224, 224);
            this.plot.TabIndex = 5;
            this.plot.TabStop = false;
            this.plot.Text = "plot";

            // 
            // constellationMarkerReadoutControl1
            // 
            this.constellationMarkerReadoutControl1.Anchor = AnchorStyles.None;
            this.constellationMarkerReadoutControl1.Location = new System.Drawing.Point(8, 80);
            this.constellationMarkerReadoutControl1.Name = "constellationMarkerReadoutControl1";
            this.constellationMarkerReadoutControl1.Size = new System.Drawing.Size(136, 104);
            this.constellationMarkerReadoutControl1.TabIndex = 2;
            this.constellationMarkerReadoutControl1.TabStop = false;
            this.constellationMarkerReadoutControl1.VisibleChanged += new System.EventHandler(this.constellationMarkerReadoutControl1_VisibleChanged);
            // 
            // labelYMax
            // 
            this.labelYMax.Location = new System.Drawing.Point(112, 8);
            this.labelYMax.Name = "labelYMax";
            this.labelYMax.Size = new System.Drawing.Size(10, 0);
            this.labelYMax.TabIndex = 3;
            this.labelYMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelYMax.Visible = false;
            // 
            // labelYMin
            // 
            this.labelYMin.Location = new System.Drawing.Point(112, 208);
            this.labelYMin.Name = "labelYMin";
            this.labelYMin.Size = new System.Drawing.Size(0, 0);
            this.labelYMin.TabIndex = 4;
            this.labelYMin.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelYMin.Visible = false;
            // 
            // labelXMax
            // 
            this.labelXMax.Location = new System.Drawing.Point(336, 240);
            this.labelXMax.Name = "labelXMax";
            this.labelXMax.Size = new System.Drawing.Size(0, 0);
            this.labelXMax.TabIndex = 6;
            this.labelXMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.labelXMax.Visible = false;
            // 
            // labelXMin
            // 
            this.labelXMin.Location = new System.Drawing.Point(160, 240);
            this.labelXMin.Name = "labelXMin";
            this.labelXMin.Size = new System.Drawing.Size(0, 0);
            this.labelXMin.TabIndex = 6;
            this.labelXMin.Visible = false;
            // 
            // resultRMS
            // 
            this.resultRMS.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.resultRMS.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.resultRMS.Location = new System.Drawing.Point(40, 304);
            this.resultRMS.Name = "resultRMS";
            this.resultRMS.Result = null;
            this.resultRMS.Size = new System.Drawing.Size(72, 23);
            this.resultRMS.TabIndex = 9;
            this.resultRMS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label5.Location = new System.Drawing.Point(8, 304);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(32, 23);
            this.label5.TabIndex = 8;
            this.label5.Text = "RMS:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMaxAt
            // 
            this.resultMaxAt.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.resultMaxAt.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.resultMaxAt.Location = new System.Drawing.Point(272, 303);
            this.resultMaxAt.Name = "resultMaxAt";
            this.resultMaxAt.Result = null;
            this.resultMaxAt.Size = new System.Drawing.Size(86, 24);
            this.resultMaxAt.TabIndex = 13;
            this.resultMaxAt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.Location = new System.Drawing.Point(256, 304);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 23);
            this.label2.TabIndex = 12;
            this.label2.Text = "@";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // resultMax
            // 
            this.resultMax.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.resultMax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.resultMax.Location = new System.Drawing.Point(184, 303);
            this.resultMax.Name = "resultMax";
            this.resultMax.Result = null;
            this.resultMax.Size = new System.Drawing.Size(72, 24);
            this.resultMax.TabIndex = 11;
            this.resultMax.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(120, 304);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 10;
            this.label1.Text = "Peak EVM:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ConstellationView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(386, 325);
            this.Controls.Add(this.plot);
            this.Controls.Add(this.constellationMarkerReadoutControl1);
            this.Controls.Add(this.resultRMS);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.resultMaxAt);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.resultMax);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelXMin);
            this.Controls.Add(this.labelXMax);
            this.Controls.Add(this.labelYMin);
            this.Controls.Add(this.labelYMax);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "ConstellationView";
            this.Text = "Constellation";
            this.SizeChanged += new System.EventHandler(this.ConstellationView_SizeChanged);
            this.Controls.SetChildIndex(this.labelYMax, 0);
            this.Controls.SetChildIndex(this.labelYMin, 0);
            this.Controls.SetChildIndex(this.labelXMax, 0);
            this.Controls.SetChildIndex(this.labelXMin, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.resultMax, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.resultMaxAt, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.resultRMS, 0);
            this.Controls.SetChildIndex(this.constellationMarkerReadoutControl1, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.Controls.SetChildIndex(this.plot, 0);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Gets the trace parameters.
        /// </summary>
        /// <value>The trace parameters collection.</value>
        public override ITraceParametersCollection Traces
        {
            get
            {
                // This is only set by the full constructor. On a view made with the design-mode
                // constructor, parameters is null and this getter throws.
                return this.parameters.GenericTraces;
            }
        }

        /// <summary>
        /// Sets the markers.
        /// </summary>
        /// <value>
        /// The markers.
        /// </value>
        public IMarkers Markers
        {
            set
            {
                this.markers = value;
                // The marker set is kept both here and on the plot, so the plot draws the same
                // markers the readout lists.
                this.plot.Markers = this.markers;
            }
        }

        #region Parameters

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <value>The parameters.  Setting this property will
        /// also create the required <see cref="ConstellationControlPanel" />.</value>
        private IConstellationParameters Parameters
        {
            set
            {
                this.parameters = value;
                // Graph and trace settings go to the plot before the control panel is created from
                // the same parameters object.
                this.plot.GraphParameters = this.parameters.Graph;

                this.plot.TraceParameters = this.parameters.TraceSettings;

                this.constellationControlPanel = new ConstellationControlPanel(this.gpDemodAnalysis, this.parameters, this.systemParameters);

                // Routes changes of ShowMarkerReadout to the handler that shows or hides the
                // readout.
                this.notifyHelper.Add(
                                      this.parameters.Graph.ShowMarkerReadout,
                                      this.ShowMarkerReadout_ValueChanged,
                                      true);

                this.notifyHelper.Initialize();
            }
        }

        #endregion

        #region Results

        /// <summary>
        /// Gets or sets the results.
        /// </summary>
        /// <value>The results.  Setting this property will also
        /// populate many result controls and set up bindings.</value>
        private IConstellationResults Results
        {
            get
            {
                return this.results;
            }

            set
            {
                this.results = value;
                this.plot.Results = value;
                // Each scalar control is bound to one result: the peak, its location and the RMS.
                this.resultMax.Result = this.results.Peak;
                this.resultMaxAt.Result = this.results.PeakLocation;
                this.resultRMS.Result = this.results.RMS;

                // Tells the base view's results time window that the constellation result is the
                // one it works with.
                this.ResultsTimeWindow.SetSelectedResults(this.results.Constellation);
            }
        }

        #endregion

        /// <summary>
        /// Gets the measurement control panel.
        /// </summary>
        /// <value>The measurement control panel.</value>
        public override ControlPanel MeasurementControlPanel
        {
            get
            {
                // This is the panel created in the Parameters setter, so it is null until that
                // setter has run.
                return this.constellationControlPanel;
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the ShowMarkerReadout control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ShowMarkerReadout_ValueChanged(object sender, EventArgs e)
        {
            // Changing Visible raises the readout's VisibleChanged event, which lays the view out
            // again so the plot can claim or give back the readout's space.
            this.constellationMarkerReadoutControl1.Visible = this.parameters.Graph.ShowMarkerReadout.Value;
        }

        /// <summary>
        /// Handles the SizeChanged event of the ConstellationView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ConstellationView_SizeChanged(object sender, EventArgs e)
        {
            // Sizes the square plot and places the readout, the plot and the axis labels. The
            // readout's size only counts while it is visible. For example, take a 386x325 client
            // and a 136x104 readout. Then width is 386-136-30-10 = 210 and height is
            // 325-104-10-0-24-10 = 177. The first branch gives side = min(210, 291) = 210, the
            // readout at (10, 63) and the plot at (166, 10).
            int side;
            int markerControlWidth = 0, markerControlHeight = 0;
            if (this.constellationMarkerReadoutControl1.Visible)
            {
                markerControlWidth = this.constellationMarkerReadoutControl1.ClientSize.Width;
                markerControlHeight = this.constellationMarkerReadoutControl1.ClientSize.Height;
            }

            int client_width = this.ClientSize.Width;
            int client_height = this.ClientSize.Height;
            int yLabelWidth = this.labelYMax.Size.Width;
            int xLabelHeight = this.labelXMax.Size.Height;
            int rmsLabelHeight = this.resultMax.Size.Height;

            // width is the room for the plot if the readout sits to its left, and height is the
            // room if the readout sits below it. The constants are pixel margins.
            int width = client_width - markerControlWidth - 30 - yLabelWidth;
            int height = client_height - markerControlHeight - 10 - xLabelHeight - rmsLabelHeight - 10;

            // The first branch places the readout left of the plot, centered on the plot's
            // vertical midpoint and never above y = 10. Its side is limited by the full height
            // minus the result row.
            if (width > height)
            {
                side = Math.Min(width, client_height - 10 - xLabelHeight - rmsLabelHeight);

                int markerControlY = 10 + (side / 2) - (markerControlHeight / 2);
                if (markerControlY < 10)
                {
                    markerControlY = 10;
                }

                // The readout's left edge is the plot's left edge minus 10 pixels, the Y-label
                // width, 10 more pixels and the readout's width.
                Point markerocontrolLocation = new Point(client_width - 10 - side - 10 - yLabelWidth - markerControlWidth, markerControlY);
                this.constellationMarkerReadoutControl1.Location = markerocontrolLocation;
            }
            else
            {
                // The second branch places the readout below the plot. Its side is limited by the
                // client width minus 20 pixels and the Y-label width.
                side = Math.Min(height, client_width - 20 - yLabelWidth);

                // Centers the readout under the plot, then pulls it left if it would pass the
                // 10-pixel right margin.
                int markerControlX = client_width - 10 - (side / 2) - (markerControlWidth / 2);
                if ((client_width - 10) < (markerControlX + markerControlWidth))
                {
                    markerControlX = (client_width - 10) - markerControlWidth;
                }

                // Vertically, the readout is centered between the bottom of the plot and X labels
                // and the top of the result row.
                Point markerControlLocation = new Point(markerControlX, (10 + side + xLabelHeight + 10 + client_height - rmsLabelHeight - markerControlHeight) / 2);
                this.constellationMarkerReadoutControl1.Location = markerControlLocation;
            }

            this.plot.ClientSize = new Size(side, side);
            // The plot is always anchored 10 pixels from the right and top edges, and the labels
            // are positioned relative to it.
            Point plotLocation = new Point(client_width - side - 10, 10);
            this.plot.Location = plotLocation;

            this.labelYMax.Location = new Point(plotLocation.X - yLabelWidth - 5, plotLocation.Y);

            // Reuses the variable for labelYMin's own width, so that label's right edge also sits
            // 5 pixels left of the plot.
            yLabelWidth = this.labelYMin.Size.Width;
            this.labelYMin.Location = new Point(plotLocation.X - yLabelWidth - 5, plotLocation.Y + side - xLabelHeight);

            this.labelXMin.Location = new Point(plotLocation.X, plotLocation.Y + side + 5);
            // Reuses xLabelHeight to hold labelXMax's width, so that label ends flush with the
            // plot's right edge.
            xLabelHeight = this.labelXMax.Size.Width;
            this.labelXMax.Location = new Point(plotLocation.X + side - xLabelHeight, this.labelXMin.Location.Y);
        }

        /// <summary>
        /// Handles the VisibleChanged event of the constellationMarkerReadoutControl1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void constellationMarkerReadoutControl1_VisibleChanged(object sender, EventArgs e)
        {
            // Reruns the layout because the readout's space is reserved only while it is visible.
            this.ConstellationView_SizeChanged(null, EventArgs.Empty);
        }
    }
}
