/*
 * Builds the spectrum measurement's window: a plot with a power axis on the left, a frequency axis
 * below, a trace readout on top and an autoscale button. The constructor lays out the controls and
 * then, if the measurement is a spectrum analyzer measurement, passes its parameters and results
 * to every control through the private Parameters and Results setters. The Parameters setter also
 * creates the measurement control panel. Front-panel Span and BW buttons move focus to a control
 * on a press and open a control panel tab on a hold.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// View for the Spectrum Analysis Application.
	/// </summary>
	public class SpectrumView : RSAView, ISupportFrontPanelSAButtons, IProvideReferencePlot
	{
		/// <summary>
		/// Disposed in Dispose(bool) only when disposing is true.
		/// </summary>
		private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		
		/////////////////////////////////////////////////////////////////////////
		// Private fields.
		/////////////////////////////////////////////////////////////////////////

		// HI components
		private SpectrumPlot		spectrumPlot;
		private Lancer.PluginsShared.TraceReadoutControl traceReadoutControl;
		private SpectrumPowerVerticalControl spectrumPowerVerticalControl1;
		private SpectrumFrequencyAxisControl frequencyAxisControl;
		private AutoScaleButton		buttonAutoscale;
    
		/// <summary>
		/// One static array shared by every instance and returned as is by Information; the static
		/// constructor fills its single slot.
		/// </summary>
		private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1];
		private ISpectrumAnalyzerParameters			parameters;
        private SpectrumControlPanel spectrumControlPanel;
        private ILancerAnalysisParameters m_systemParameters;

		/// <summary>Static constructor for static field initialization.</summary>
		static SpectrumView()
		{
			s_infos[0] = 
				SpectrumAnalyzerMeasurement.Information;
		}

		/////////////////////////////////////////////////////////////////////////
		// Constructor(s) & destructor
		/////////////////////////////////////////////////////////////////////////
		
		/// <summary>Parameterless constructor needed for designer.</summary>
		protected SpectrumView()
		{
		}

		/// <summary>Used to construct the view.</summary>
		/// <param name="system">The RSA system</param>
		/// <param name="measurement">The measurement this view is monitoring.</param>
		/// <param name="viewIdentifier">Lancer supports only one view per measurement. The view
		/// identifier should always be 0.</param>
		public SpectrumView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
			: base(system, measurement, viewIdentifier)
		{			
			// Must run first, because the Parameters and Results setters below use spectrumPlot
			// and the other controls it creates.
			InitializeComponent();
      // Null if the system parameters are not ILancerAnalysisParameters; the marker, status and
      // search wiring below is then skipped. It must be set before Parameters, whose setter passes
      // it to the new SpectrumControlPanel.
      m_systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;

			ISpectrumAnalyzerMeasurement sam = measurement as ISpectrumAnalyzerMeasurement;
			// For any other measurement type, parameters and spectrumControlPanel stay null.
			if(sam != null)
			{
				Parameters = sam.Parameters;
				Results = sam.Results;
				spectrumPlot.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);				
			}

      // set the HI.Plot markers parameters
      if (m_systemParameters != null)
      {
        spectrumPlot.Markers = m_systemParameters.Markers;
        // The filter is narrowed to this measurement's identifier, so the plot gets only the
        // status conditions that belong to it.
        IFilteredStatusConditions sc = m_systemParameters.StatusManager.GetFilteredConditionsInterface();
        sc.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
        spectrumPlot.StatusConditions = sc;
        spectrumPlot.SearchSystem = m_systemParameters.SearchSystem;
      }
		}
				
		public static IMeasurementViewInformation[] Information
		{
			get { return s_infos;}
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/////////////////////////////////////////////////////////////////////////
		// Component Designer generated code
		/////////////////////////////////////////////////////////////////////////
		/// <summary>Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.</summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
			this.spectrumPlot = new SpectrumPlot();
			this.traceReadoutControl = new Lancer.PluginsShared.TraceReadoutControl();
			this.spectrumPowerVerticalControl1 = new SpectrumPowerVerticalControl();
			this.frequencyAxisControl = new SpectrumFrequencyAxisControl();
			this.buttonAutoscale = new AutoScaleButton();
      this.SuspendLayout();
			
			this.optimizedIndicator.Size = new System.Drawing.Size(88, 24);
			
			//
			// spectrumPlot
			// 
			this.spectrumPlot.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right;
			this.spectrumPlot.ForeColor = System.Drawing.Color.White;
			this.spectrumPlot.Location = new System.Drawing.Point(96, 26);
			this.spectrumPlot.Name = "spectrumPlot";
			this.spectrumPlot.Size = new System.Drawing.Size(280, 136);
			this.spectrumPlot.TabIndex = 3;
			this.spectrumPlot.TabStop = false;

			this.traceReadoutControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
			this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.traceReadoutControl.Location = new System.Drawing.Point(88, 0);
			this.traceReadoutControl.Name = "traceReadoutControl";
			this.traceReadoutControl.Size = new System.Drawing.Size(288, 24);
			this.traceReadoutControl.TabIndex = 1;
			this.traceReadoutControl.Click += new System.EventHandler(this.traceReadoutControl_Click);
			
			//
			// spectrumPowerVerticalControl1
			// 
			this.spectrumPowerVerticalControl1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left);
			this.spectrumPowerVerticalControl1.Location = new System.Drawing.Point(0, 26);
			this.spectrumPowerVerticalControl1.Name = "spectrumPowerVerticalControl1";
			this.spectrumPowerVerticalControl1.Size = new System.Drawing.Size(96, 136);
			this.spectrumPowerVerticalControl1.TabIndex = 2;
			this.spectrumPowerVerticalControl1.TabStop = false;
			
			//
			// frequencyAxisControl
			// 
			this.frequencyAxisControl.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right);
			this.frequencyAxisControl.Location = new System.Drawing.Point(88, 162);
			this.frequencyAxisControl.Name = "frequencyAxisControl";
			this.frequencyAxisControl.Size = new System.Drawing.Size(288, 24);
			this.frequencyAxisControl.TabIndex = 5;
			this.frequencyAxisControl.TabStop = false;

			//
			// buttonAutoscale
			// 
			this.buttonAutoscale.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonAutoscale.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonAutoscale.Location = new System.Drawing.Point(4, 162);
			this.buttonAutoscale.Name = "buttonAutoscale";
			this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
			this.buttonAutoscale.TabIndex = 4;
			this.buttonAutoscale.Text = "Autoscale";
			
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(386, 186);
			this.Controls.Add(this.buttonAutoscale);
			this.Controls.Add(this.spectrumPowerVerticalControl1);
			this.Controls.Add(this.frequencyAxisControl);
			this.Controls.Add(this.traceReadoutControl);
			this.Controls.Add(this.spectrumPlot);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "SpectrumView";
			this.Text = "Spectrum";
			this.Controls.SetChildIndex(this.spectrumPlot, 0);
			this.Controls.SetChildIndex(this.traceReadoutControl, 0);
			this.Controls.SetChildIndex(this.frequencyAxisControl, 0);
			this.Controls.SetChildIndex(this.spectrumPowerVerticalControl1, 0);
			this.Controls.SetChildIndex(this.buttonAutoscale, 0);
			this.Controls.SetChildIndex(this.optimizedIndicator, 0);
      this.ResumeLayout(false);
		}

    private ISpectrumAnalyzerParameters Parameters
    {
      set
			{
				parameters = value;
				// Hands the same parameter set to the plot, both axes, the autoscale button and
				// the trace readout, so every control works from one shared source.
				spectrumPlot.Parameters = parameters;
				frequencyAxisControl.Parameters = parameters;
        spectrumPowerVerticalControl1.SetParameters(
					parameters.TopOfGraph,
					parameters.BottomOfGraph,
					parameters.dBPerDiv,
					parameters.PowerUnits);
				spectrumPowerVerticalControl1.ResolutionBandwidth = parameters.ResolutionBandwidth;
				spectrumPowerVerticalControl1.SetVideoBandwidth(
					parameters.VideoBandwidth,
					parameters.VideoBandwidthEnable);
				spectrumPowerVerticalControl1.CISPRMode = parameters.CISPRMode;
				buttonAutoscale.SetAutoScaleParameters(
					parameters.VerticalAutoScale,
					parameters.FrequencyAutoScale);
				traceReadoutControl.TraceCollection = parameters.GenericTraces;
        spectrumControlPanel = new SpectrumControlPanel(parameters, m_systemParameters);
			}
    }

    private ISpectrumAnalyzerResults Results
    {
      set
			{
				spectrumPlot.TraceWaveforms = value;
				// The results time window follows Trace1.
				ResultsTimeWindow.SetSelectedResults(value.Trace1);
			}
    }

    void ISupportFrontPanelSAButtons.SpanPress()
    {
      // A press only moves focus to the span field on the frequency axis.
      frequencyAxisControl.SpanFocus();
    }

    void ISupportFrontPanelSAButtons.SpanHold()
    {
      // A hold opens the frequency and span tab and selects its span control; this uses
      // spectrumControlPanel, which the Parameters setter creates.
      spectrumControlPanel.OpenFreqAndSpanTab();
      spectrumControlPanel.SelectSpanControl();
    }

    void ISupportFrontPanelSAButtons.BWPress()
    {
      // A press only moves focus to the resolution bandwidth on the power axis.
      spectrumPowerVerticalControl1.ResolutionBandwidthFocus();
    }

    void ISupportFrontPanelSAButtons.BWHold()
    {
      // A hold opens the bandwidth tab and selects its bandwidth control.
      spectrumControlPanel.OpenBWTab();
      spectrumControlPanel.SelectBWControl();
    }

    public Zalrotor.RF.RSA.HI.Plot ReferencePlot
    {
      get { return this.spectrumPlot; }
    }

    public override ITraceParametersCollection Traces
    {
      get { return this.parameters.GenericTraces; }
    }

    public override ControlPanel MeasurementControlPanel
    {
      get { return this.spectrumControlPanel; }
    }

    private void traceReadoutControl_Click(object sender, EventArgs e)
    {
      IControlPanelWithTracesTab tabContainer = this.spectrumControlPanel;
      // When the panel exists, it switches to its trace tab; the control panel is then shown in
      // either case.
      if (tabContainer != null)
      {
        tabContainer.ShowTraceTab();
      }
      ShowMeasurementControlPanel();
    }
  }
}
