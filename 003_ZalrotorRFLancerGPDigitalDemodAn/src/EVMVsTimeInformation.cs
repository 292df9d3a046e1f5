/*
 * Supplies the EVM-specific details for the shared error-vs-time view by overriding the
 * magnitude-error information members. Three result descriptions (trace, peak and RMS, each in
 * percent and rounded to three significant digits) are built once in static fields. So is one view
 * description with its embedded icon. Every instance and the static accessors therefore hand out
 * the same objects. The view reads these objects through the instance overrides, while
 * EVMVsTimeView reads the static Information property for its caption.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class EVMVsTimeInformation : MagnitudeErrorInformation
    {
        public static string MeasurementId = "evmVsTime"; //$NON-NLS

        /// <summary>
        /// Each index is both the entry's position in s_resultInfos and the index passed to that
        /// entry's ResultLimitInformation. TraceInfo, PeakInfo and RMSInfo stay aligned only while
        /// the two agree.
        /// </summary>
        private static int TraceIndex = 0;
        private static int PeakIndex = 1;
        private static int RMSIndex = 2;

        /// <summary>
        /// Static initializers run in declaration order, so MeasurementId and the three indices
        /// must stay declared above this array. If they were moved below it, the entries would be
        /// built with a null id and zero indices.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[3]
            {
                new ResultLimitInformation(MeasurementId, "EVM vs Time", TraceIndex,
                    new DisplayAttributes("EVM vs Time", UnitsType.Percent,
                                          MetricPrefix.None, RoundMode.Significant, 3)),

                new ResultLimitInformation(MeasurementId, "Peak EVM", PeakIndex,
                    new DisplayAttributes("Peak EVM", UnitsType.Percent,
                                          MetricPrefix.None, RoundMode.Significant, 3)),

                new ResultLimitInformation(MeasurementId, "RMS EVM", RMSIndex,
                    new DisplayAttributes("RMS EVM", UnitsType.Percent,
                                          MetricPrefix.None, RoundMode.Significant, 3)), 
            };

        public static ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return s_resultInfos;
            }
        }


        private static MeasurementViewInformation s_info = new MeasurementViewInformation(MeasurementId, 0,
            "EVM vs Time",
            Zalrotor.RF.Lancer.PluginsShared.MeasurementBase.GetIcon(typeof(EVMVsTimeView), 
                "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.ErrorVsTime.HI.evm.ico")); //$NON-NLS

        public static MeasurementViewInformation Information
        {
            get
            {
                return s_info;
            }
        }

        /// <summary>
        /// Selects EVM as the error kind; the rest of the inherited behaviour comes from
        /// MagnitudeErrorInformation.
        /// </summary>
        public override ErrorVsTimeMeasurement Measurement
        {
            get { return ErrorVsTimeMeasurement.EVM; }
        }

        public override string Name
        {
            get { return "EVM vs Time"; }
        }

        /// <summary>
        /// The file extension for saving the 'trace' data.
        /// </summary>
        public override string SaveTraceFileExtension
        {
            get { return null; }
        }

        /// <summary>
        /// ResultInfo that describes the trace
        /// </summary>
        public override ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        /// <summary>
        /// ResultInfo that describes the peak
        /// </summary>
        public override ResultLimitInformation PeakInfo
        {
            get { return s_resultInfos[PeakIndex]; }
        }

        /// <summary>
        /// ResultInfo that describes the rms.
        /// </summary>
        public override ResultLimitInformation RMSInfo
        {
            get { return s_resultInfos[RMSIndex]; }
        }


        /// <summary>
        /// Repurposed measurement view information that can be passed to different measurement instances.
        /// </summary>
        public override MeasurementViewInformation MeasViewInformation
        {
            // Returns the same static object as Information, so instance callers and static
            // callers see one description.
            get
            {
                return s_info;
            }
        }
    }
}
