/*
 * Displays a phase-versus-time measurement on the shared signal-versus-time view. Its constructor
 * feeds the measurement's phase parameters and then its results into the base view, in that order.
 * The order matters because the results setter builds a yellow trace from the trace settings kept
 * by the parameters setter. A phase-specific control panel replaces the generic one.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;
using System.Drawing;

namespace Zalrotor.RF.Lancer.Measurements
{
    class PhaseVsTimeView : SignalVsTimeView 
    {
        IPhaseVsTimeParameters m_phaseParameters;

        public PhaseVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new PhaseVsTimeInformation())
        {
            this.Text = PhaseVsTimeInformation.Information.DisplayName;
            var realMeasurement = measurement as PhaseVsTimeMeasurement;
            PhaseParameters = realMeasurement.Parameters;
            PhaseResults = realMeasurement.Results;
        }

        public IPhaseVsTimeParameters PhaseParameters
        {
            set
            {
                m_phaseParameters = value;
                Parameters = value;
            }
        }
        public ISignalVsTimeResults PhaseResults
        {
            set
            {
                var results = value;
                SetResults(results, new TimePlot.TraceInformation(m_phaseParameters.TraceParams, value.ResultTrace, Color.Yellow));
            }
        }

        protected override ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // The parameters arrive typed as the base interface; the as-cast passes null to the
            // panel unless the object also implements IPhaseVsTimeParameters.
            return new PhaseVsTimeControlPanel(parameters as IPhaseVsTimeParameters, systemParameters);
        }

        /// <summary>
        /// This single-entry table is exposed through Information as the interface array type.
        /// </summary>
        static readonly MeasurementViewInformation[] s_infos = new MeasurementViewInformation[]{
            PhaseVsTimeInformation.Information
        };
        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }

    }
}
