using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
#if USE_PLUGINS_SHARED
#else
#endif

/// <summary>
/// Summary description for ACPRGlobals.
/// </summary>
public class ACPRGlobals

{

    public static string AnalysisID = "GPRF";
    public static string MeasurementId = null;
    public static string MarkerType = null;

    static public EnumMappings MapChannelFilter;
    static public EnumMappings MapAverageType;
    static public EnumMappings MapOptimization;

    static ACPRGlobals()
    {
        #region Channel Filter Mappings
        MapChannelFilter = new EnumMappings();
        MapChannelFilter.Add("RRCosine", "RootRaisedCosine");
        MapChannelFilter.Add("NONE", "None");
        MapChannelFilter.FinishedAdds();
        #endregion
        #region Average Type Mappings 

        MapAverageType = new EnumMappings();
        MapAverageType.Add("OFF", "Off");
        MapAverageType.Add("TIME", "TimeDomain");
        MapAverageType.Add("FREQuency", "FreqDomain");
        MapAverageType.FinishedAdds();
        #endregion
        #region Optimization Mappings 

        MapOptimization = new EnumMappings();
        MapOptimization.Add("RTBandwidth", "OptimizeForRealtimeBW");
        MapOptimization.Add("DRANge", "OptimizeForDynamicRange");
      
        MapOptimization.FinishedAdds();
        #endregion

    }
}
