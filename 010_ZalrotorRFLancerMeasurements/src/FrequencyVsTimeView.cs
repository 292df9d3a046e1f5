/*
 * Displays a frequency-versus-time measurement by specializing the shared signal-versus-time view.
 * The constructor takes the measurement's parameters and results and passes them through two
 * write-only properties. Those properties forward them to the base view's Parameters setter and
 * SetResults. The parameters must be stored before the results, because the results setter reads
 * the trace settings from the stored parameters to build one yellow trace.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;
using System.Drawing;

namespace Zalrotor.RF.Lancer.Measurements
{
    class FrequencyVsTimeView : SignalVsTimeView 
    {
        ISignalVsTimeParameters m_freqParameters;

        public FrequencyVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new FrequencyVsTimeInformation())
        {
            this.Text = FrequencyVsTimeInformation.Information.DisplayName;
            // The measurement must be a FrequencyVsTimeMeasurement; with any other type the
            // as-cast gives null and the next line throws.
            var realMeasurement = measurement as FrequencyVsTimeMeasurement;
            FrequencyParameters = realMeasurement.Parameters;
            FrequencyResults = realMeasurement.Results;
        }

        public ISignalVsTimeParameters FrequencyParameters
        {
            set
            {
                m_freqParameters = value;
                Parameters = value;
            }
        }
        public ISignalVsTimeResults FrequencyResults
        {
            set
            {
                var results = value;
                SetResults(results, new TimePlot.TraceInformation(m_freqParameters.TraceParams, value.ResultTrace, Color.Yellow));
            }
        }

        protected override ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return new SignalVsTimeControlPanel(parameters, systemParameters, "Frequency vs Time Settings");
        }

        static readonly MeasurementViewInformation[] s_infos = new MeasurementViewInformation[]{
            FrequencyVsTimeInformation.Information
        };
        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }

    }
}
