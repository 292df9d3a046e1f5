/*
 * Describes the magnitude-error-versus-time measurement: its identifier, display name, vertical
 * scale limits in percent, and three result descriptors for trace, peak and RMS. The descriptors
 * are built once by the static constructor and shared by every instance. The static constructor
 * also loads the embedded icon and builds the view information. ErrorVsTimeMeasBase reads
 * Measurement to pick magnitude-error samples and percent units.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using System.Drawing;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class MagnitudeErrorInformation : IErrorVsTimeMeasurementInformation
    {
        public static string MeasurementId = "magnitudeErrorVsTime";
        /// <summary>
        /// Each index is both a slot in s_resultInfos and the result index given to its descriptor,
        /// so the three must stay distinct and below the array length of 3.
        /// </summary>
        private static int TraceIndex = 0;
        private static int PeakIndex = 1;
        private static int RMSIndex = 2;
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[3];

        private static MeasurementViewInformation s_info;

        static MagnitudeErrorInformation()
        {
            s_resultInfos[TraceIndex] = new ResultLimitInformation(
                MeasurementId,
                "Magnitude Error",
                TraceIndex,
                new DisplayAttributes("Magnitude Error", UnitsType.Percent, MetricPrefix.None));

            s_resultInfos[PeakIndex] = new ResultLimitInformation(
                MeasurementId,
                "Peak Magnitude Error",
                PeakIndex,
                new DisplayAttributes("Peak Magnitude Error", UnitsType.Percent, MetricPrefix.None));

            s_resultInfos[RMSIndex] = new ResultLimitInformation(
                MeasurementId,
                "RMS Magnitude Error",
                RMSIndex,
                new DisplayAttributes("RMS Magnitude Error", UnitsType.Percent, MetricPrefix.None));

            Icon icon = MeasurementBase.GetIcon(typeof(MagnitudeErrorVsTimeView), @"Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.ErrorVsTime.HI.magnitudeError.ico");
            // Built after the icon, which it takes as its last argument.
            s_info = new MeasurementViewInformation(MeasurementId, 0, "Mag Error vs Time", icon);
        }

        /// <summary>
        /// Returns the shared array itself, so writing into it changes the descriptors seen by
        /// every instance.
        /// </summary>
        public static ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return s_resultInfos;
            }
        }

        public static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        #region IErrorVsTimeMeasurementInformation Members

        /// <summary>
        /// ErrorVsTimeMeasBase switches on this value to select magnitude-error samples, peak, RMS,
        /// peak index and percent units.
        /// </summary>
        public virtual ErrorVsTimeMeasurement Measurement
        {
            get { return ErrorVsTimeMeasurement.MagnitudeError; }
        }

        public virtual string Name
        {
            get { return "Magnitude Error"; }
        }

        public virtual string SaveTraceFileExtension
        {
            get { return null; }
        }

        /// <summary>
        /// Vertical start may range from -100 to 100 percent, and the scale per division from 0.1
        /// to 10 percent.
        /// </summary>
        public decimal MinVerticalStart
        {
            get { return new decimal(-100); }
        }

        public decimal MaxVerticalStart
        {
            get { return new decimal(100); }
        }

        public decimal MinVerticalPerDiv
        {
            get { return new decimal(0.1); }
        }

        public decimal MaxVerticalPerDiv
        {
            get { return new decimal(10); }
        }

        public UnitsType VerticalUnits
        {
            get { return UnitsType.Percent; }
        }

        /// <summary>
        /// The three descriptor getters return fixed slots, so TraceInfo, PeakInfo and RMSInfo are
        /// ResultsInfo[0], [1] and [2].
        /// </summary>
        public virtual ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        public virtual ResultLimitInformation PeakInfo
        {
            get { return s_resultInfos[PeakIndex]; }
        }

        public virtual ResultLimitInformation RMSInfo
        {
            get { return s_resultInfos[RMSIndex]; }
        }

        /// <summary>
        /// Returns the same object as the static Information property.
        /// </summary>
        public virtual MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }

        #endregion
    }
}
