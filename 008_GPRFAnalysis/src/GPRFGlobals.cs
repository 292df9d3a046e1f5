using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
#if USE_PLUGINS_SHARED
#else
#endif

public class GPRFGlobals
{

    public static string AnalysisID = "GPRF";
    public static string RFSourceType = "Zalrotor.RF.Lancer.Sources.RFInputSource";

    static public EnumMappings MapMeasurements;

    static GPRFGlobals()
    {
        #region GPRF Measurement Mappings
        MapMeasurements = new EnumMappings();
        MapMeasurements.Add("ACPower", "acpr|0");
        MapMeasurements.Add("MCPower", "mcpr|0");
        MapMeasurements.Add("CCDF", "ccdf|0");
        MapMeasurements.Add("OBW", "obw|0");
        MapMeasurements.Add("SPURious", "spurious|0");
        MapMeasurements.Add("PNOise", "phaseNoise|0");
        MapMeasurements.FinishedAdds();

        #endregion

    }
}
