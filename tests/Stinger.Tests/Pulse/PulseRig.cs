using Stinger.Tests.Rig;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// The pulse plug-in as an analysis holds it (AnalysisRig): measurements made by the factory
    /// (each a facade over the analysis' one PulseMeasurement), with the analysis' shared pulse
    /// cells, and each record handed to them through ProcessRecord in a new time context, as the
    /// analysis data state machine does.
    /// </summary>
    sealed class PulseRig : AnalysisRig<MeasurementsFactory>
    {
        public PulseRig()
            : base(false, false)
        {
        }

        /// <summary>The analysis' shared pulse settings.</summary>
        public IPulseParameters Pulse
        {
            get { return MeasurementsFactory.GetPulseParameters(Chain); }
        }
    }
}
