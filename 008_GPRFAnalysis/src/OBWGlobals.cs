using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.GPRFAnalysis.OBW;
#if USE_PLUGINS_SHARED
#else
#endif


/// <summary>
/// Summary description for OBWGlobals.
/// </summary>
public class OBWGlobals

{

    public static string AnalysisID = "GPRF";
    public static string MeasurementId = null;
    public static string MarkerType = null;

    static public EnumMappings MapSelectedBWResult;
    static OBWGlobals()
    {
        #region Selected BW Result
        MapSelectedBWResult = new EnumMappings();
        MapSelectedBWResult.Add("OBWidth", "OBW");
        MapSelectedBWResult.Add("XDBbandwidth", "xdBBW");
        MapSelectedBWResult.FinishedAdds();
        #endregion

    }
}
