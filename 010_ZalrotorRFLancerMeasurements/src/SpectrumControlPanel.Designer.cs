using System;
using System.Windows.Forms;
using System.Xml.Serialization;

using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Class definition for SpectrumControlPanel. This is the control panel for the settings
    /// tab when Spectrum Analysis is the active measurement
    /// </summary>
    public partial class SpectrumControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
    	#region Private Data

        private ISpectrumAnalyzerParameters saParams;
        private ILancerAnalysisParameters m_systemParameters;
    	#endregion


    	/// <summary>
    	/// Default constructor for the control panel.  Used if t
    	/// displaying the subpanel that does not require
    	/// the Spectrum Analyzer Parameter set
    	/// </summary>
        public SpectrumControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor that accepts the Spectrum Analyzer Parameter set
        /// </summary>
        /// <param name="saParams">Spectrum Analyzer Parameter set</param>
        /// <param name="systemParameters">System Parameter set</param>
        public SpectrumControlPanel(ISpectrumAnalyzerParameters saParams, ILancerAnalysisParameters systemParameters)
        {
            InitializeComponent();

            this.saParams = saParams;
            this.m_systemParameters = systemParameters;

            this.traceParametersControl.Traces = saParams.Traces;
            this.traceParametersControl.Parameters = saParams;

            this.displayUserControl2.GraphParameters = saParams.Graph;
            this.displayUserControl2.Parameters = saParams;

            this.frequencySpanControl1.SetParameters(       saParams.CenterFrequency,
                                                            saParams.StartFrequency,
                                                            saParams.StopFrequency,
                                                            saParams.Span,
                                                            saParams.StepSize,
                                                            saParams.SetMaxSpan);

            this.frequencySpanControl1.MaxSpanMode = MaxSpanType.Invisible;

            this.spectrumBWControl1.SetParameters(saParams.ResolutionBandwidth,
                                                saParams.ResolutionBandwidthMode,
                                                saParams.SpanToRBWRatio,
                                                saParams.ResolutionBandwidthWindowType,
                                                saParams.SignalPath,
                                                saParams.CISPRMode,
                                                saParams.VideoBandwidthEnable,
                                                saParams.VideoBandwidth);
            spectrumScaleControl.Parameters = saParams;
        }

        /// <summary>
        /// Gets the system defaultable data item
        /// this control communnicates with
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get { return saParams; }
        }
    }
}
