/*
 * Keeps the current overview measurement id and a maximum-trace-points keyword map; the map adds
 * ONEM to the choices in the signal-versus-time maps.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

/// <summary> Overview globals. </summary>
public class OverviewGlobals
{
    /// <summary>
    /// Null until SetMeasId assigns it, so it must be set before it is read.
    /// </summary>
    public static string MeasurementId;
    public static EnumMappings MapMaxTracePoints = new EnumMappings
                                               {
                                                   {"ONEK", "OneK"},
                                                   {"TENK", "TenK"},
                                                   {"HUNDredk", "OneHundredK"},
                                                   {"ONEM", "OneM"},
                                                   {"NEVerdecimate", "NoLimit"}
                                               };

    static OverviewGlobals()
    {
        MapMaxTracePoints.FinishedAdds();
    }

    /// <summary> Sets a meas identifier. </summary>
    /// <param name="meas"> The meas. </param>
    public static void SetMeasId(OverviewType meas)
    {
        // Only the two listed overview types assign an id; any other value leaves the previous id,
        // or null, in place.
        switch (meas)
        {
            case OverviewType.TimeOverview:
                MeasurementId = "timeoverview";
                break;

            case OverviewType.FrequencyOverview:
                MeasurementId = "frequencyoverview";
                break;
        }
    }
}
