using Stinger.Tests.Rig;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Stinger.Tests.Demod
{
    /// <summary>
    /// The digital demod plug-in as an analysis holds it (AnalysisRig): measurements made by the
    /// factory, with the analysis' shared demod cells, and each record handed to them through
    /// ProcessRecord in a new time context, as the analysis data state machine does.
    /// </summary>
    sealed class DemodRig : AnalysisRig<MeasurementsFactory>
    {
        public DemodRig()
            : base(false, false)
        {
        }

        public GPDemodCells Demod
        {
            get { return (GPDemodCells)MeasurementsFactory.GetGPDigitalDemodParameters(Chain); }
        }

        /// <summary>The measurement as AddMeasurement and the run transition make it ready.</summary>
        public MeasurementFacade Add(string measurementId)
        {
            return Add<MeasurementFacade>(measurementId);
        }
    }
}
