/*
 * Holds the results table measurement ID, matching the RESult value in
 * PulseGlobals.MapMeasurements, and a constellation drawing keyword map.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class ResultTableGlobals
{
    public static string MeasurementId = "pulseresultstable";
    public static EnumMappings MapConstellationDrawing = new EnumMappings();

    static ResultTableGlobals()
    {
        MapConstellationDrawing.Add("VECTors", "Vectors");
        MapConstellationDrawing.Add("SYMBols", "Points");
        MapConstellationDrawing.FinishedAdds();
    }
}
