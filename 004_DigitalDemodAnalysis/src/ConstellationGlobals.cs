using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class ConstellationGlobals
{
    // This is the string used for the Result object ID
    public static string MeasurementId = "constellation";

    /// <summary>
    /// Maps the legacy drawing names VECTors and SYMBols to the current Vectors and Points
    /// settings.
    /// </summary>
    public static EnumMappings MapConstellationDrawing = new EnumMappings();
    
    static ConstellationGlobals()
    {
        MapConstellationDrawing.Add("VECTors", "Vectors");
        MapConstellationDrawing.Add("SYMBols", "Points");
        // Called last, after every pair has been added.
        MapConstellationDrawing.FinishedAdds();
     }
}
