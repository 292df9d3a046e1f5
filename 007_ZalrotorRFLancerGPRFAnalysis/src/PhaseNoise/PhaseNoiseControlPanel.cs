/*
 * Binds a phase-noise parameter set to the panel's tabbed editors. The setter passes each
 * parameter to its entry control, the trace list to the trace tab and the whole set to the scale
 * control, and the base panel uses the same object as its defaultable source.
 */
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public partial class PhaseNoiseControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        /// <summary>
        /// Stays null when only the parameterless constructor runs, so Defaultable then returns
        /// null.
        /// </summary>
        private IPhaseNoiseParameters parameters;
        private ILancerAnalysisParameters analysisParameters;

        public PhaseNoiseControlPanel() : base()
        {
            InitializeComponent();
        }

        public PhaseNoiseControlPanel(ILancerAnalysisParameters
        systemParameters,
        IPhaseNoiseParameters parameters)
        : this()
        {
            this.analysisParameters = systemParameters;
            // Uses the setter rather than the field so every control is bound; this() has already
            // run InitializeComponent, so those controls exist.
            this.Parameters = parameters;
        }

        protected override IDefaultable Defaultable { get { return parameters; } }

        public IPhaseNoiseParameters Parameters
        {
            // Set-only. Assigning null replaces the field, then throws at the first member access.
            set
            {
                this.parameters = value;

                this.necMeasurementStart.Parameter = this.parameters.MeasurementFrequencyStart;
                this.necMeasurementStop.Parameter = this.parameters.MeasurementFrequencyStop;
                this.necIntegrationStart.Parameter = this.parameters.IntegrationFrequencyStart;
                this.necIntegrationStop.Parameter = this.parameters.IntegrationFrequencyStop;
                this.necCarrierThreshold.Parameter = this.parameters.CarrierThreshold;
                this.pcbTrackCarrierFrequency.Parameter = this.parameters.TrackCarrierFrequency;
                this.eecOptimization.Parameter = this.parameters.Optimization;
                this.necSpurExcursion.Parameter = this.parameters.SpurExcursion;
                this.pcbAveragingEnable.Parameter = this.parameters.AveragingEnable;
                this.necAveragingCount.Parameter = this.parameters.AveragingCount;

                this.traceControl.Traces = this.parameters.Traces;

                this.scaleControl.Parameters = this.parameters;
                this.displayUserControl1.GraphParameters = this.parameters.Graph;
            }
        }

        #region IControlPanelWithTracesTab Members

        /// <summary>
        /// Explicit implementation, reachable only through the interface.
        /// </summary>
        void IControlPanelWithTracesTab.ShowTraceTab()
        {
            tabControl1.SelectedTab = tabPageTraces;
        }

        #endregion
    }
}
