/*
 * Describes the phase-error-versus-time measurement in degrees: its identifier, name, vertical
 * scale limits, and trace, peak and RMS result descriptors. All are held in static fields set once
 * by the static constructor and shared by every instance. ErrorVsTimeMeasBase reads Measurement to
 * choose the phase-error samples, peak phase, RMS phase and peak phase index, and to give its
 * waveform degree units.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using System.Drawing;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class PhaseErrorInformation : IErrorVsTimeMeasurementInformation
    {
        public static string MeasurementId = "phaseErrorVsTime";
        /// <summary>
        /// The indices double as array slots and as the result index stored in each descriptor, so
        /// they must stay distinct and within the array length of 3.
        /// </summary>
        private static int TraceIndex = 0;
        private static int PeakIndex = 1;
        private static int RMSIndex = 2;
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[3];

        private static MeasurementViewInformation s_info;

        static PhaseErrorInformation()
        {
            s_resultInfos[TraceIndex] = new ResultLimitInformation(
                MeasurementId,
                "Phase Error",
                TraceIndex,
                new DisplayAttributes("Phase Error", UnitsType.deg, MetricPrefix.None));

            s_resultInfos[PeakIndex] = new ResultLimitInformation(
                MeasurementId,
                "Peak Phase Error",
                PeakIndex,
                new DisplayAttributes("Peak Phase Error", UnitsType.deg, MetricPrefix.None));

            s_resultInfos[RMSIndex] = new ResultLimitInformation(
                MeasurementId,
                "RMS Phase Error",
                RMSIndex,
                new DisplayAttributes("RMS Phase Error", UnitsType.deg, MetricPrefix.None));

            Icon icon = MeasurementBase.GetIcon(typeof(PhaseErrorVsTimeView), @"Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.ErrorVsTime.HI.phaseError.ico"); 
            // Created after the icon, which the view information receives as its last argument.
            s_info = new MeasurementViewInformation(MeasurementId, 0, "Phase Error vs Time", icon);
        }

        /// <summary>
        /// Hands out the shared array, not a copy, so any change to it is seen by every instance.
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

        public ErrorVsTimeMeasurement Measurement
        {
            get { return ErrorVsTimeMeasurement.PhaseError; }
        }

        public string Name
        {
            get { return "Phase Error"; }
        }

        public string SaveTraceFileExtension
        {
            get { return null; }
        }

        /// <summary>
        /// Vertical start spans -360 to 360 degrees, one full turn either side of zero. Per
        /// division runs from 0.1 to 36 degrees, so at the maximum, ten divisions cover one full
        /// 360-degree turn.
        /// </summary>
        public decimal MinVerticalStart
        {
            get { return new decimal(-360); }
        }

        public decimal MaxVerticalStart
        {
            get { return new decimal(360); }
        }

        public decimal MinVerticalPerDiv
        {
            get { return new decimal(0.1); }
        }

        public decimal MaxVerticalPerDiv
        {
            get { return new decimal(36); }
        }

        public UnitsType VerticalUnits
        {
            get { return UnitsType.deg; }
        }

        /// <summary>
        /// TraceInfo, PeakInfo and RMSInfo read slots 0, 1 and 2 of the same array that ResultsInfo
        /// returns.
        /// </summary>
        public ResultLimitInformation TraceInfo
        {
            get { return s_resultInfos[TraceIndex]; }
        }

        public ResultLimitInformation PeakInfo
        {
            get { return s_resultInfos[PeakIndex]; }
        }

        public ResultLimitInformation RMSInfo
        {
            get { return s_resultInfos[RMSIndex]; }
        }

        /// <summary>
        /// Returns the same object as the static Information property.
        /// </summary>
        public MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }

        #endregion
    }
}
