/*
 * Shows a tabbed panel for occupied-bandwidth settings. The Parameters setter binds each tab's
 * controls to members of an OBW parameter object, and frequency and power units come from a shared
 * analysis parameter object. The same OBW object is returned as the base panel's Defaultable.
 */
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
  public partial class OBWControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel
  {
    /// <summary>
    /// Null until the Parameters setter runs, so Defaultable also returns null until then.
    /// </summary>
    private IOBWParameters parameters;
    /// <summary>
    /// Must be assigned before Parameters is set, because the setter reads its members.
    /// </summary>
    private ILancerAnalysisParameters analysisParameters;

    /// <summary>
    /// Leaves both fields null, so no control is bound to any parameter.
    /// </summary>
    public OBWControlPanel()
      : base()
    {
      InitializeComponent();
    }

    public OBWControlPanel(ILancerAnalysisParameters systemParameters, IOBWParameters parameters)
      : base()
    {
      InitializeComponent();
      // This assignment has to come first because the Parameters setter below dereferences
      // analysisParameters.
      this.analysisParameters = systemParameters;
      this.Parameters = parameters;
    }

    #region UI Updates

    protected override IDefaultable Defaultable
    {
      get { return this.parameters; }
    }
    #endregion

    #region Public Interface

    /// <summary>
    /// Write-only, and each assignment rebinds every control to the new object's members.
    /// </summary>
    public IOBWParameters Parameters
    {
      set
      {
        this.parameters = value;

        // Center frequency and its step size come from the shared analysis parameters, not from
        // the OBW set.
        this.freqRBWControl1.CenterFreqParameter = analysisParameters.MeasurementFrequency;
        this.freqRBWControl1.CenterFreqStepParameter = analysisParameters.MeasurementFrequencyStepSize;
        this.freqRBWControl1.RBWParameter = this.parameters.RBW;
        this.freqRBWControl1.SetVideoBandwidthParameter(this.parameters.VideoBandwidthEnable, this.parameters.VideoBandwidth);

        this.necBWPercent.Parameter = this.parameters.PercentPower;
        this.necXdBLevel.Parameter = this.parameters.xDBLevel;
        this.necMeasurementBW.Parameter = this.parameters.MeasurementBandwidth;
        this.parameterCheckBoxMaxHold.Parameter = this.parameters.MaxHoldSpectralData;
        this.parameterCheckBoxAverageResults.Parameter = this.parameters.AverageResults;
        this.necAverages.Parameter = this.parameters.AverageCount;

        // The vertical scale is set up with the shared power units.
        this.powerVerticalScaleControl1.SetPowerVerticalScaling(this.parameters.Scale.TopOfGraph, this.parameters.Scale.BottomOfGraph,
          this.parameters.Scale.VerticalScale, this.parameters.Scale.VerticalAutoScale, this.analysisParameters.PowerUnits);
        this.powerVerticalScaleControl1.VerticalResetScaleParameter = this.parameters.Scale.VerticalResetScale;
        this.powerVerticalScaleControl1.SetHorizParameters(this.parameters.Scale.FrequencyOffset,
          this.parameters.Scale.FrequencyScale, this.parameters.Scale.FrequencyAutoScale);
        this.powerVerticalScaleControl1.HorizontalResetScaleParameter = this.parameters.Scale.FrequencyResetScale;

        this.displayUserControl1.GraphParameters = this.parameters.Graph;
      }
    }



    #endregion
  }
}
