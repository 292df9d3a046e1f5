/*
 * Shows the spurious measurement as a plot with frequency and power scale controls, a results
 * grid, and a top bar with the pass/fail result, the reference power and the trace processing
 * summary. The constructor connects these controls to the measurement's parameters and results and
 * to the analysis-wide parameters. Setting Parameters builds the control panel and binds the scale
 * controls. A notify helper watches PowerReference and shows or hides the reference readout. The
 * static Information array publishes the single view description for the measurement.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
	/// <summary>
	/// Spurious view
	/// </summary>
	public class SpuriousView : RSAView
	{
		#region RSAView stuff
		public SpuriousView()
		{
			InitializeComponent();
		}

	    public SpuriousView(
			IRSASystem system, 
			IMeasurement measurement, 
			int viewIdentifier
			) : base(system, measurement, viewIdentifier)
	    {
			InitializeComponent();
			
			// This must be set before Parameters below, because that setter passes it to the
			// control panel and reads PowerUnits from it.
			this.analysisParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

			// The grid is initialized before its Parameters and Results are assigned further down.
			this.spuriiGrid1.Initialize();
			
			ISpuriousMeasurement mod1 = measurement as ISpuriousMeasurement;
			// When the measurement is not an ISpuriousMeasurement, no parameters or results are
			// bound, and Traces then returns null.
			if (mod1 != null)
			{
				this.Parameters = mod1.Parameters;
				this.Results = mod1.Results;
				this.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
			}

			if (this.analysisParameters != null)
			{
				this.spuriousPlot1.AnalysisParameters = this.analysisParameters;
				this.spuriousPlot1.Markers = this.analysisParameters.Markers;

				IFilteredStatusConditions filteredStatus = this.analysisParameters.StatusManager.GetFilteredConditionsInterface();
				// Status conditions are filtered to this measurement's identifier before they are
				// handed to the plot.
				filteredStatus.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
				this.spuriousPlot1.StatusConditions = filteredStatus;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}

				// The helper was registered in the Parameters setter, so it is released here
				// together with the designer components.
				this.helper.Dispose();
			}
			base.Dispose(disposing);
		}

		public ISpuriousParameters Parameters
		{
			set
			{
				this.parameters = value;

				// A new control panel is created on each assignment, and MeasurementControlPanel
				// returns the latest one.
				this.controlPanel = new SpuriousControlPanel(this.analysisParameters, this.parameters);
				
				this.spuriiGrid1.Parameters = this.parameters;
				this.spuriousPlot1.Parameters = this.parameters;

				this.powerVerticalControl1.SetParameters(
					this.parameters.Scale.TopOfGraph,
					this.parameters.Scale.BottomOfGraph,
					this.parameters.Scale.dBPerDiv,
                    this.analysisParameters.PowerUnits);

				this.tecStartFreq.Parameter = this.parameters.Scale.FrequencyStart;
				this.tecStopFreq.Parameter = this.parameters.Scale.FrequencyStop;

				this.labelTraceProcessing.Parameter = this.parameters.TraceParameters.SettingsDescription;

				// PowerReference is registered before Initialize is called on the helper.
				this.helper.Add(this.parameters.PowerReference, OnPowerReferenceChanged, true);
				this.helper.Initialize();
			}
		}

		public ISpuriousResults Results
		{
			set
			{
				this.results = value;

				this.spuriiGrid1.Results = this.results;
				this.spuriousPlot1.Results = this.results;
				this.passFailControl.Result = this.results.LimitTestResult;
				this.scalarResultsControlRef.Result = this.results.ReferencePower;

				// Uses value directly; it is the same object as this.results.
				this.ResultsTimeWindow.SetSelectedResults(value.Waveform);
			}
		}

		private IResultsCollectionParameter ResultsToSynchronize
		{
			set 
			{
				this.spuriousPlot1.ResultsToSynchronize = value;
			}
		}

		public override ControlPanel MeasurementControlPanel
		{
			get { return this.controlPanel; }
		}
	
		public override ITraceParametersCollection Traces
		{
			get
			{
				if (this.parameters != null)
					return this.parameters.Traces;
				return null;
			}
		}

		private void buttonAutoScale_Click(object sender, EventArgs e)
		{
			if (this.parameters != null)
			{
				// Turns on both frequency and vertical autoscale together.
				this.parameters.Scale.FrequencyAutoScale.Value = true;
				this.parameters.Scale.VerticalAutoScale.Value = true;
			}
		}

		private void buttonClear_Click(object sender, EventArgs e)
		{
			if (this.parameters != null)
				this.parameters.Reset.Value = true;
		}

		private void labelTraceProcessing_Click(object sender, EventArgs e)
		{
			// Shows the traces tab first so that the panel opens on it.
			IControlPanelWithTracesTab tracesTabPanel = this.controlPanel;
			if (tracesTabPanel != null)
				tracesTabPanel.ShowTraceTab();

			this.ShowMeasurementControlPanel();
		}
		#endregion // RSAView stuff

		#region internal/private stuff
		private ISpuriousParameters parameters;
		private ISpuriousResults results;
		private ILancerAnalysisParameters analysisParameters;
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		private SpuriousControlPanel controlPanel;

		private void OnPowerReferenceChanged(object sender, EventArgs e)
		{
			// Any selection other than None shows both the "Ref:" label and the reference power
			// value.
			bool refPowerVisible = (this.parameters.PowerReference.Value != PowerReferenceSelection.None);
			this.labelRef.Visible = refPowerVisible;
			this.scalarResultsControlRef.Visible = refPowerVisible;
		}

		static SpuriousView()
		{
			// Holds exactly one entry, the spurious measurement's view information.
			s_infos = new MeasurementViewInformation[1];
			s_infos[0] = SpuriousMeasurement.Info;
		}

		public static IMeasurementViewInformation[] Information
		{
			get { return s_infos; }
		}

		#endregion // Internal/private stuff

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.tecStopFreq = new UnstackedTEC();
            this.tecStartFreq = new UnstackedTEC();
            this.buttonAutoScale = new System.Windows.Forms.Button();
            this.powerVerticalControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalControl();
            this.spuriousPlot1 = new SpuriousPlot();
            this.panelGrid = new System.Windows.Forms.Panel();
            this.spuriiGrid1 = new SpuriiGrid();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelTop = new System.Windows.Forms.Panel();
            this.passFailControl = new Zalrotor.RF.RSA.HI.PassFailResultControl();
            this.buttonClear = new System.Windows.Forms.Button();
            this.labelTraceProcessing = new Zalrotor.RF.RSA.HI.StringParameterLabel();
            this.labelRef = new System.Windows.Forms.Label();
            this.scalarResultsControlRef = new Zalrotor.RF.RSA.HI.ScalarResultsControl();
            this.panelPlot.SuspendLayout();
            this.panelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spuriiGrid1)).BeginInit();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Size = new System.Drawing.Size(28, 26);
            // 
            // panelPlot
            // 
            this.panelPlot.Controls.Add(this.tecStopFreq);
            this.panelPlot.Controls.Add(this.tecStartFreq);
            this.panelPlot.Controls.Add(this.buttonAutoScale);
            this.panelPlot.Controls.Add(this.powerVerticalControl1);
            this.panelPlot.Controls.Add(this.spuriousPlot1);
            this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlot.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelPlot.Location = new System.Drawing.Point(0, 28);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(450, 101);
            this.panelPlot.TabIndex = 2;
            // 
            // tecStopFreq
            // 
            this.tecStopFreq.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tecStopFreq.KnobIcon = true;
            this.tecStopFreq.LabelText = "Stop:";
            this.tecStopFreq.Location = new System.Drawing.Point(312, 70);
            this.tecStopFreq.Name = "tecStopFreq";
            this.tecStopFreq.Size = new System.Drawing.Size(150, 19);
            this.tecStopFreq.TabIndex = 4;
            this.tecStopFreq.TextBoxVisible = false;
            // 
            // tecStartFreq
            // 
            this.tecStartFreq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tecStartFreq.KnobIcon = true;
            this.tecStartFreq.LabelText = "Start:";
            this.tecStartFreq.Location = new System.Drawing.Point(101, 70);
            this.tecStartFreq.Name = "tecStartFreq";
            this.tecStartFreq.Size = new System.Drawing.Size(150, 19);
            this.tecStartFreq.TabIndex = 3;
            this.tecStartFreq.TextBoxVisible = false;
            // 
            // buttonAutoScale
            // 
            this.buttonAutoScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAutoScale.Location = new System.Drawing.Point(6, 66);
            this.buttonAutoScale.Name = "buttonAutoScale";
            this.buttonAutoScale.Size = new System.Drawing.Size(90, 25);
            this.buttonAutoScale.TabIndex = 2;
            this.buttonAutoScale.Text = "Autoscale";
            this.buttonAutoScale.UseVisualStyleBackColor = true;
            this.buttonAutoScale.Click += new System.EventHandler(this.buttonAutoScale_Click);
            // 
            // powerVerticalControl1
            // 
            this.powerVerticalControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.powerVerticalControl1.Location = new System.Drawing.Point(0, 0);
            this.powerVerticalControl1.Name = "powerVerticalControl1";
            this.powerVerticalControl1.Size = new System.Drawing.Size(94, 65);
            this.powerVerticalControl1.TabIndex = 1;
            // 
            // spuriousPlot1
            // 
            this.spuriousPlot1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spuriousPlot1.Location = new System.Drawing.Point(101, 0);
            this.spuriousPlot1.Name = "spuriousPlot1";
            this.spuriousPlot1.Size = new System.Drawing.Size(335, 68);
            this.spuriousPlot1.TabIndex = 0;
            this.spuriousPlot1.Text = "spuriousPlot1";
            // 
            // panelGrid
            // 
            this.panelGrid.Controls.Add(this.spuriiGrid1);
            this.panelGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelGrid.Location = new System.Drawing.Point(0, 129);
            this.panelGrid.Name = "panelGrid";
            this.panelGrid.Size = new System.Drawing.Size(450, 105);
            this.panelGrid.TabIndex = 3;
            // 
            // spuriiGrid1
            // 
            this.spuriiGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spuriiGrid1.Location = new System.Drawing.Point(0, 0);
            this.spuriiGrid1.Name = "spuriiGrid1";
            this.spuriiGrid1.Size = new System.Drawing.Size(450, 105);
            this.spuriiGrid1.TabIndex = 1;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 121);
            this.splitter1.MinExtra = 0;
            this.splitter1.MinSize = 0;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(450, 8);
            this.splitter1.TabIndex = 0;
            this.splitter1.TabStop = false;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.passFailControl);
            this.panelTop.Controls.Add(this.buttonClear);
            this.panelTop.Controls.Add(this.labelTraceProcessing);
            this.panelTop.Controls.Add(this.labelRef);
            this.panelTop.Controls.Add(this.scalarResultsControlRef);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(450, 28);
            this.panelTop.TabIndex = 4;
            // 
            // passFailControl
            // 
            this.passFailControl.AutoSize = true;
            this.passFailControl.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.passFailControl.Location = new System.Drawing.Point(36, 4);
            this.passFailControl.Name = "passFailControl";
            this.passFailControl.Result = null;
            this.passFailControl.Size = new System.Drawing.Size(38, 18);
            this.passFailControl.TabIndex = 4;
            this.passFailControl.Text = "Pass";
            // 
            // buttonClear
            // 
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClear.Location = new System.Drawing.Point(383, 2);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(52, 25);
            this.buttonClear.TabIndex = 3;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // labelTraceProcessing
            // 
            this.labelTraceProcessing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTraceProcessing.AutoSize = true;
            this.labelTraceProcessing.Location = new System.Drawing.Point(290, 6);
            this.labelTraceProcessing.Name = "labelTraceProcessing";
            this.labelTraceProcessing.Size = new System.Drawing.Size(53, 14);
            this.labelTraceProcessing.TabIndex = 2;
            this.labelTraceProcessing.Text = "Avg 100";
            this.labelTraceProcessing.Click += new System.EventHandler(this.labelTraceProcessing_Click);
            // 
            // labelRef
            // 
            this.labelRef.AutoSize = true;
            this.labelRef.Location = new System.Drawing.Point(99, 6);
            this.labelRef.Name = "labelRef";
            this.labelRef.Size = new System.Drawing.Size(29, 14);
            this.labelRef.TabIndex = 1;
            this.labelRef.Text = "Ref:";
            // 
            // scalarResultsControlRef
            // 
            this.scalarResultsControlRef.AutoSize = true;
            this.scalarResultsControlRef.Location = new System.Drawing.Point(131, 6);
            this.scalarResultsControlRef.Name = "scalarResultsControlRef";
            this.scalarResultsControlRef.Result = null;
            this.scalarResultsControlRef.Size = new System.Drawing.Size(64, 14);
            this.scalarResultsControlRef.TabIndex = 0;
            this.scalarResultsControlRef.Text = "-17.2 dBm";
            // 
            // SpuriousView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 210);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelPlot);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelGrid);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SpuriousView";
            this.Text = "Spurious";
            this.Controls.SetChildIndex(this.panelGrid, 0);
            this.Controls.SetChildIndex(this.panelTop, 0);
            this.Controls.SetChildIndex(this.panelPlot, 0);
            this.Controls.SetChildIndex(this.splitter1, 0);
            this.Controls.SetChildIndex(this.optimizedIndicator, 0);
            this.panelPlot.ResumeLayout(false);
            this.panelGrid.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spuriiGrid1)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        private System.ComponentModel.IContainer components;
		private SpuriiGrid spuriiGrid1;
		private System.Windows.Forms.Panel panelPlot;
		private System.Windows.Forms.Panel panelGrid;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panelTop;
		private SpuriousPlot spuriousPlot1;
		private Zalrotor.RF.Lancer.PluginsShared.PowerVerticalControl powerVerticalControl1;
		private System.Windows.Forms.Button buttonAutoScale;
		private ScalarResultsControl scalarResultsControlRef;
		private System.Windows.Forms.Label labelRef;
		private System.Windows.Forms.Button buttonClear;
		private StringParameterLabel labelTraceProcessing;
        private PassFailResultControl passFailControl;
		private UnstackedTEC tecStartFreq;
        private UnstackedTEC tecStopFreq;

        private static MeasurementViewInformation[] s_infos;
	}
}
