/*
 * Describes each signal-versus-time measurement: its name, trace names, file extensions, vertical
 * offset and scale limits, units, per-trace limit information and view information.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISignalVsTimeMeasurementInformation
    {
        WhichSignalVsTimeMeasurement Measurement { get; }
        string Name { get; }
        string Trace1Name { get; }
        string Trace2Name { get; }
        string Trace3Name { get; }
        string Trace4Name { get; }
        string SaveTraceFileExtension { get; }
        string MathSaveTraceFileExtension { get; }
        /// <summary>
        /// The vertical limits are decimals, giving bounds for offset and scale.
        /// </summary>
        decimal MinVerticalOffset { get; }
        decimal MaxVerticalOffset { get; }
        decimal MinVerticalScale { get; }
        decimal MaxVerticalScale { get; }
        UnitsType VerticalUnits { get; }
        /// <summary>
        /// There are limit records for four traces plus max, min and average.
        /// </summary>
        ResultLimitInformation TraceInfo { get; }
        ResultLimitInformation Trace2Info { get; }
        ResultLimitInformation Trace3Info { get; }
        ResultLimitInformation Trace4Info { get; }
        ResultLimitInformation MaxInfo { get; }
        ResultLimitInformation MinInfo { get; }
        ResultLimitInformation AverageInfo { get; }
        MeasurementViewInformation MeasViewInformation { get; }

    }
}
