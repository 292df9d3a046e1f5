/*
 * Hosts a DPX spectrum display: a plot, a power axis with an RBW entry, a frequency axis, a trace
 * readout and an autoscale button, each bound to one DPSA measurement's parameter and result
 * cells. The constructor builds the controls first, then feeds them through the Parameters,
 * Results and Markers setters. The Parameters setter also creates the control panel. The
 * front-panel span and bandwidth buttons rely on that panel: a press focuses a control on this
 * view, and a hold opens the matching control-panel tab.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.ComponentModel;


  using Zalrotor.RF.Lancer.PluginsShared;
  using Zalrotor.RF.RSA.Shared;
  using Zalrotor.RF.RSA.HI;

  public class DPSAView : RSAView, Zalrotor.RF.RSA.Shared.ISupportFrontPanelSAButtons, IProvideReferencePlot
  {
    private System.ComponentModel.Container components = null;
    private DPSAPlot dpsaPlot;
    private TraceReadoutControl traceReadoutControl;
    private FrequencyHorizontalControl frequencyHorizontalControl1;
    private AutoScaleButton buttonAutoscale;
    private DPxPowerVerticalControl spectrumPowerVerticalControl1;
    private IsdbNotifyHelper helper = new IsdbNotifyHelper();
    private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] { DPSAMeasurement.Information };
    private IDPSAParameters parameters;
    private IDPSAResults results;
    private IMarkers markers;
    private DPSAControlPanel dpsaControlPanel;
    private ILancerAnalysisParameters systemParameters;

    public DPSAView()
    {
    }

    public DPSAView(IRSASystem system, IMeasurement measurement, int viewId)
      : base(system, measurement, viewId)
    {
      // Must run before the setters below, because they write straight into the plot and axis
      // controls that InitializeComponent creates.
      InitializeComponent();
      // The constructor expects a DPSAMeasurement and an ILancerSystem; either as cast gives null
      // otherwise, and the member accesses that follow would throw.
      DPSAMeasurement dpsaMeasurement = measurement as DPSAMeasurement;
      this.systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
      // systemParameters must already be set, because the Parameters setter passes it to the new
      // DPSAControlPanel.
      this.Parameters = dpsaMeasurement.Parameters;
      this.Results = dpsaMeasurement.Results;

      ILancerSystem system2 = this.RSASystem as ILancerSystem;
      IGlobalHIParameters globalHIParameters = system2.GlobalHIParameters;
      this.dpsaPlot.IntensityColor = globalHIParameters.IntensityColorGradient;

      this.dpsaPlot.PowerUnits = dpsaMeasurement.Parameters.PowerUnits;
      this.dpsaPlot.ResultsToSynchronize = this.GetResultsConsumedParameter(measurement);

      this.Markers = this.systemParameters.Markers;

      IFilteredStatusConditions filteredConditionsInterface = this.systemParameters.StatusManager.GetFilteredConditionsInterface();
      // The filtered interface is narrowed to this measurement's identifier before the plot
      // receives it.
      filteredConditionsInterface.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
      this.dpsaPlot.StatusConditions = filteredConditionsInterface;
    }

    /// <summary>
    /// The same static array instance is returned to every caller, so writing into it would change
    /// it for all views.
    /// </summary>
    public static IMeasurementViewInformation[] Information
    {
      get
      {
        return s_infos;
      }
    }

    protected override void Dispose(bool disposing)
    {
      // The helper and the designer components are released only on an explicit dispose; the base
      // call runs in both cases.
      if (disposing)
      {
        this.helper.Dispose();
        if (components != null)
        {
          components.Dispose();
        }
        this.helper.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.dpsaPlot = new DPSAPlot();
      this.traceReadoutControl = new TraceReadoutControl();
      this.spectrumPowerVerticalControl1 = new DPxPowerVerticalControl();
      this.buttonAutoscale = new AutoScaleButton();
      this.frequencyHorizontalControl1 = new FrequencyHorizontalControl();
      this.SuspendLayout();
      // 
      // optimizedIndicator
      // 
      this.optimizedIndicator.Name = "optimizedIndicator";
      this.optimizedIndicator.Size = new System.Drawing.Size(88, 24);
      // 
      // dpsaPlot
      // 
      this.dpsaPlot.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right)));
      this.dpsaPlot.ForeColor = Color.White;
      this.dpsaPlot.Location = new System.Drawing.Point(96, 26);
      this.dpsaPlot.Name = "dpsaPlot";
      this.dpsaPlot.Size = new System.Drawing.Size(280, 136);
      this.dpsaPlot.TabIndex = 3;
      this.dpsaPlot.TabStop = false;
      // 
      // traceReadoutControl
      // 
      this.traceReadoutControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                  | AnchorStyles.Right)));
      this.traceReadoutControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.traceReadoutControl.Location = new System.Drawing.Point(88, 0);
      this.traceReadoutControl.Name = "traceReadoutControl";
      this.traceReadoutControl.Size = new System.Drawing.Size(288, 24);
      this.traceReadoutControl.TabIndex = 1;
      this.traceReadoutControl.Click += new EventHandler(this.traceReadoutControl_Click);
      // 
      // spectrumPowerVerticalControl1
      // 
      this.spectrumPowerVerticalControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)));
      this.spectrumPowerVerticalControl1.Location = new System.Drawing.Point(0, 26);
      this.spectrumPowerVerticalControl1.Name = "spectrumPowerVerticalControl1";
      this.spectrumPowerVerticalControl1.Size = new System.Drawing.Size(96, 136);
      this.spectrumPowerVerticalControl1.TabIndex = 2;
      this.spectrumPowerVerticalControl1.TabStop = false;
      // 
      // buttonAutoscale
      // 
      this.buttonAutoscale.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
      this.buttonAutoscale.FlatStyle = FlatStyle.System;
      this.buttonAutoscale.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.buttonAutoscale.Location = new System.Drawing.Point(4, 162);
      this.buttonAutoscale.Name = "buttonAutoscale";
      this.buttonAutoscale.Size = new System.Drawing.Size(72, 22);
      this.buttonAutoscale.TabIndex = 4;
      this.buttonAutoscale.Text = "Autoscale";
      // 
      // frequencyHorizontalControl1
      // 
      this.frequencyHorizontalControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                  | AnchorStyles.Right)));
      this.frequencyHorizontalControl1.Location = new System.Drawing.Point(88, 162);
      this.frequencyHorizontalControl1.Name = "frequencyHorizontalControl1";
      this.frequencyHorizontalControl1.Size = new System.Drawing.Size(288, 24);
      this.frequencyHorizontalControl1.TabIndex = 5;
      this.frequencyHorizontalControl1.TabStop = false;
      // 
      // DPSAView
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
      this.ClientSize = new System.Drawing.Size(386, 186);
      this.Controls.Add(this.buttonAutoscale);
      this.Controls.Add(this.spectrumPowerVerticalControl1);
      this.Controls.Add(this.frequencyHorizontalControl1);
      this.Controls.Add(this.traceReadoutControl);
      this.Controls.Add(this.dpsaPlot);
      this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.Name = "DPSAView";
      this.Text = "DPX Spectrum";
      this.Controls.SetChildIndex(this.dpsaPlot, 0);
      this.Controls.SetChildIndex(this.traceReadoutControl, 0);
      this.Controls.SetChildIndex(this.frequencyHorizontalControl1, 0);
      this.Controls.SetChildIndex(this.spectrumPowerVerticalControl1, 0);
      this.Controls.SetChildIndex(this.buttonAutoscale, 0);
      this.Controls.SetChildIndex(this.optimizedIndicator, 0);
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// The field is stored first because every later line in this setter reads this.parameters.
    /// helper.Initialize is called only after all helper.Add registrations, and a new control panel
    /// replaces any earlier one on each assignment.
    /// </summary>
    private IDPSAParameters Parameters
    {
      set
      {
        this.parameters = value;

        this.dpsaPlot.Parameters = value;
        this.dpsaPlot.GraphParameters = this.parameters.Graph;
        this.traceReadoutControl.TraceCollection = this.parameters.GenericTraces;

        // The power axis takes its top, bottom, dB-per-division and units from the measurement.
        // DPxPowerVerticalControl then reinterprets the units.
        this.spectrumPowerVerticalControl1.SetParameters(
          this.parameters.TopOfGraph,
          this.parameters.BottomOfGraph,
          this.parameters.dBPerDiv,
          this.parameters.PowerUnits,
          true);

        // A null RBW parameter hides the RBW entry on the axis.
        this.spectrumPowerVerticalControl1.ResolutionBandwidth = this.parameters.ResolutionBandwidth;

        this.frequencyHorizontalControl1.SetParameters(
          this.parameters.CenterFrequency,
          this.parameters.FrequencyOffset,
          this.parameters.Span,
          this.parameters.FrequencyScale,
          this.parameters.FrequencyZoomed);

        this.buttonAutoscale.SetAutoScaleParameters(this.parameters.VerticalAutoScale, this.parameters.FrequencyAutoScale);

        this.helper.Add(this.parameters.PowerUnits, new EventHandler(this.OnPowerUnitsChanged), true);

        ILancerSystem lsys = this.RSASystem as ILancerSystem;
        // The panel combines system-wide parameters, these measurement parameters and the global
        // HI parameters.
        this.dpsaControlPanel = new DPSAControlPanel(systemParameters, this.parameters, lsys.GlobalHIParameters);

        this.helper.Initialize();
      }
    }

    private IDPSAResults Results
    {
      get
      {
        return this.results;
      }

      set
      {
        this.results = value;
        this.dpsaPlot.Results = value;
      }
    }

    public IMarkers Markers
    {
      set
      {
        this.markers = value;
        this.dpsaPlot.Markers = this.markers;
      }
    }

    #region ISupportTraces Members

    /// <summary>
    /// Reads through parameters, so it is valid only after the Parameters setter has run. The
    /// parameterless constructor never sets it.
    /// </summary>
    public override ITraceParametersCollection Traces
    {
      get
      {
        return this.parameters.GenericTraces;
      }
    }
    #endregion

    public override ControlPanel MeasurementControlPanel
    {
      get
      {
        return this.dpsaControlPanel;
      }
    }

    #region ISupportFrontPanelSAButtons Members

    /// <summary>
    /// A press moves focus to the span entry on the frequency axis of this view.
    /// </summary>
    void Zalrotor.RF.RSA.Shared.ISupportFrontPanelSAButtons.SpanPress()
    {
      this.frequencyHorizontalControl1.SpanFocus();
    }

    void Zalrotor.RF.RSA.Shared.ISupportFrontPanelSAButtons.SpanHold()
    {
      // One by one, open Frequency & Span tab, then focus the span control
      this.dpsaControlPanel.OpenFreqAndSpanTab();
      // The tab must be open before its span control can be selected.
      this.dpsaControlPanel.SelectSpanControl();
    }

    /// <summary>
    /// A press moves focus to the RBW entry on the power axis.
    /// </summary>
    void Zalrotor.RF.RSA.Shared.ISupportFrontPanelSAButtons.BWPress()
    {
      this.spectrumPowerVerticalControl1.ResolutionBandwidthFocus();
    }

    void Zalrotor.RF.RSA.Shared.ISupportFrontPanelSAButtons.BWHold()
    {
      // One by one, open RBW tab, then focus the RBW control
      this.dpsaControlPanel.OpenBWTab();
      // The tab is opened first so the bandwidth control is on screen when selected.
      this.dpsaControlPanel.SelectBWControl();
    }
    #endregion

    #region IProvideReferenceable Members

    public Plot ReferencePlot
    {
      get { return this.dpsaPlot; }
    }
    #endregion

    private void traceReadoutControl_Click(object sender, EventArgs e)
    {
      // Panels without a traces tab skip the tab switch and are shown as they are.
      IControlPanelWithTracesTab tabs = this.dpsaControlPanel as IControlPanelWithTracesTab;

      if (tabs != null)
      {
        tabs.ShowTraceTab();
      }

      this.ShowMeasurementControlPanel();
    }

    private void OnPowerUnitsChanged(object sender, System.EventArgs e)
    {
    }

    bool LogMode
    {
      get
      {
        // Valid only when parameters is a DPSAParameterCells; any other implementation makes the
        // cast null.
        return (this.parameters as DPSAParameterCells).LogMode;
      }
    }

    /// <summary>
    /// Keeps Density and FFTCounts as reported by the base class and maps every other unit to dBm.
    /// For example, if the base reports any third unit, the axis works in dBm.
    /// </summary>
    class DPxPowerVerticalControl : SpectrumPowerVerticalControl
    {
      protected override AnalysisPowerUnits CurrentPowerUnits
      {
        get
        {
          AnalysisPowerUnits units = base.CurrentPowerUnits;

          if (units == AnalysisPowerUnits.Density || units == AnalysisPowerUnits.FFTCounts)
          {
            return units;
          }
          return AnalysisPowerUnits.dBm;
        }
      }
    }
  }
}
