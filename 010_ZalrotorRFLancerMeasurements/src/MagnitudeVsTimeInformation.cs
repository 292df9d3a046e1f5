/*
 * Describes the amplitude versus time measurement for the shared signal-versus-time code: its
 * identifier, display name, trace names, file extensions, vertical offset and scale limits in dBm,
 * and one result limit entry for each of seven results. The static constructor fills the
 * seven-entry array and builds the view information with the icon. Every instance property returns
 * either a constant or one of these static entries, so all instances describe the same
 * measurement.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.PluginsShared;

    internal class MagnitudeVsTimeInformation : ISignalVsTimeMeasurementInformation
    {
        #region Private fields

        /// <summary>
        /// Used as the measurement identifier in every result limit entry and in the view
        /// information built by the static constructor.
        /// </summary>
        public static string MeasurementId = "magVsTime";
        /// <summary>
        /// The seven indices run from 0 to 6 and match the seven-element s_resultInfos array.
        /// Adding a result means growing the array and adding an index.
        /// </summary>
        static private int TraceIndex = 0;
        static private int Trace2Index = 1;
        static private int Trace3Index = 2;
        static private int Trace4Index = 3;
        static private int MaxIndex = 4;
        static private int MinIndex = 5;
        static private int AverageIndex = 6;
        /// <summary>
        /// Static field initializers run before the static constructor body, so the array already
        /// exists when its slots are filled.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos = new ResultLimitInformation[7];
        private static MeasurementViewInformation s_info;
        #endregion

        #region Public properties

        public static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        public WhichSignalVsTimeMeasurement Measurement
        {
            [System.Diagnostics.DebuggerHidden]
            get { return WhichSignalVsTimeMeasurement.Magnitude; }
        }

        public string Name
        {
            [System.Diagnostics.DebuggerHidden]
            get { return "Amplitude vs Time"; }
        }

        public string Trace1Name
        {
            get { return "Trace 1"; }
        }

        public string Trace2Name
        {
            get { return "Trace 2"; }
        }

        public string Trace3Name
        {
            get { return "Trace 3"; }
        }

        /// <summary>
        /// The fourth trace is shown as "Math". Its result limit entry is created with dB units,
        /// while all other entries use dBm.
        /// </summary>
        public string Trace4Name
        {
            get { return "Math"; }
        }

        public string SaveTraceFileExtension
        {
            get { return "AmplVsTime"; }
        }

        public string MathSaveTraceFileExtension
        {
            get { return "AVTMath"; }
        }

        /// <summary>
        /// The vertical offset is limited to the range -70 to -20, and the scale to 10 to 100, all
        /// in VerticalUnits (dBm).
        /// </summary>
        public decimal MinVerticalOffset
        {
            [System.Diagnostics.DebuggerHidden]
            get { return new decimal(-70); }
        }

        public decimal MaxVerticalOffset
        {
            [System.Diagnostics.DebuggerHidden]
            get { return new decimal(-20); }
        }

        public decimal MinVerticalScale
        {
            [System.Diagnostics.DebuggerHidden]
            get { return new decimal(10); }
        }

        public decimal MaxVerticalScale
        {
            [System.Diagnostics.DebuggerHidden]
            get { return new decimal(100); }
        }

        public UnitsType VerticalUnits
        {
            [System.Diagnostics.DebuggerHidden]
            get { return UnitsType.dBm; }
        }

        public ResultLimitInformation TraceInfo
        {
            get
            {
                // Each Info property returns the entry stored at its index by the static
                // constructor.
                return s_resultInfos[TraceIndex];
            }
        }

        public ResultLimitInformation Trace2Info
        {
            get
            {
                return s_resultInfos[Trace2Index];
            }
        }

        public ResultLimitInformation Trace3Info
        {
            get
            {
                return s_resultInfos[Trace3Index];
            }
        }

        public ResultLimitInformation Trace4Info
        {
            get
            {
                return s_resultInfos[Trace4Index];
            }
        }

        public ResultLimitInformation MaxInfo
        {
            get
            {
                return s_resultInfos[MaxIndex];
            }
        }

        public ResultLimitInformation MinInfo
        {
            get
            {
                return s_resultInfos[MinIndex];
            }
        }

        public ResultLimitInformation AverageInfo
        {
            get
            {
                return s_resultInfos[AverageIndex];
            }
        }

        /// <summary>
        /// Returns the same object as the static Information property, so instance and static
        /// access agree.
        /// </summary>
        public MeasurementViewInformation MeasViewInformation
        {
            get { return s_info; }
        }

        #endregion

        #region General Methods

        static MagnitudeVsTimeInformation()
        {
            s_resultInfos[TraceIndex] = new ResultLimitInformation(MeasurementId, "Trace 1", TraceIndex, new DisplayAttributes("Trace 1", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 2));
            s_resultInfos[Trace2Index] = new ResultLimitInformation(MeasurementId, "Trace 2", Trace2Index, new DisplayAttributes("Trace 2", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 2));
            s_resultInfos[Trace3Index] = new ResultLimitInformation(MeasurementId, "Trace 3", Trace3Index, new DisplayAttributes("Trace 3", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 2));
            // The Math trace uses dB instead of dBm because its label is "Math" and it does not
            // share the absolute power unit of the other traces.
            s_resultInfos[Trace4Index] = new ResultLimitInformation(MeasurementId, "Trace 4", Trace4Index, new DisplayAttributes("Trace 4", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 2));
            // The Max, Min and Average entries round to 4 significant digits. The trace entries
            // above round to 2 decimal places.
            s_resultInfos[MaxIndex] = new ResultLimitInformation(MeasurementId, "Max", MaxIndex, new DisplayAttributes("Max", UnitsType.dBm, MetricPrefix.None, RoundMode.Significant, 4));
            s_resultInfos[MinIndex] = new ResultLimitInformation(MeasurementId, "Min", MinIndex, new DisplayAttributes("Min", UnitsType.dBm, MetricPrefix.None, RoundMode.Significant, 4));
            s_resultInfos[AverageIndex] = new ResultLimitInformation(MeasurementId, "Average", AverageIndex, new DisplayAttributes("Average", UnitsType.dBm, MetricPrefix.None, RoundMode.Significant, 4));

            // The icon is loaded by resource name, using MagnitudeVsTimeView as the type passed to
            // GetIcon.
            System.Drawing.Icon icon = MeasurementBase.GetIcon(typeof(MagnitudeVsTimeView), "Zalrotor.RF.Lancer.Measurements.Measurements.SignalVsTime.HI.mag.ico");
            s_info = new MeasurementViewInformation(MeasurementId, 0, "Amplitude vs Time", icon, true);
        }
        #endregion
    }
}
