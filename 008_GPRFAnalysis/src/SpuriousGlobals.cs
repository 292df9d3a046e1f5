using System;
using System.IO;
using System.Diagnostics;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
#if USE_PLUGINS_SHARED
#else
#endif
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;


public partial class SpuriousGlobals
{
    static public EnumMappings MapWhichLimits;
    static public EnumMappings MapWhichRanges;
    static public EnumMappings MapRangeFilter;
    static public EnumMappings MapRangeDetection;
    static public EnumMappings MapRangeLimitType;
    static public EnumMappings MapWhichSpurs;
    static public EnumMappings MapPowerReference;
    static public EnumMappings MapCarrierDetection; 
    static public EnumMappings MapTracePoints;
    static public EnumMappings MapTraceProcessing;
    static public EnumMappings MapSignalPathOptimization;


    public static string AnalysisID = "GPRF";
    public static string MeasurementId = null;
    public static string MarkerType = null;

    static SpuriousGlobals()
    {
        #region Analysis Limits Mappings
        MapWhichLimits = new EnumMappings();
        MapWhichLimits.Add("SHADed", "Shaded");
        MapWhichLimits.Add("LINE", "Line");
        MapWhichLimits.Add("OFF", "Off");
        MapWhichLimits.FinishedAdds();
        #endregion

        #region Analysis Whichrange Mappings
        MapWhichRanges = new EnumMappings();
        MapWhichRanges.Add("MULTi", "Multi");
        MapWhichRanges.Add("SINGle", "Single");
        MapWhichRanges.FinishedAdds();
        #endregion

        #region Analysis RangeFilter Mappings
        MapRangeFilter = new EnumMappings();
        MapRangeFilter.Add("CISPr", "CISPR");
        MapRangeFilter.Add("MIL6db", "MIL6dB");
        MapRangeFilter.Add("RBW", "RBW");
        MapRangeFilter.FinishedAdds();
        #endregion

        #region Analysis RangeDetection Mappings
        MapRangeDetection = new EnumMappings();
        MapRangeDetection.Add("AVERage", "Average");
        MapRangeDetection.Add("PEAK", "PlusPeak");
        MapRangeDetection.Add("CPEak", "CISPRPeak");
        MapRangeDetection.Add("CAVerage", "CISPRAvg");
        MapRangeDetection.Add("QUASipeak", "QuasiPeak");
        MapRangeDetection.FinishedAdds();
        #endregion

        #region Analysis RangeLimitType Mappings
        MapRangeLimitType = new EnumMappings();
        MapRangeLimitType.Add("ABS", "Absolute");
        MapRangeLimitType.Add("REL", "Relative");
        MapRangeLimitType.Add("AND", "AbsAndRel");
        MapRangeLimitType.Add("OR", "AbsOrRel");
        MapRangeLimitType.Add("OFF", "Off");
        MapRangeLimitType.FinishedAdds();
        #endregion
        #region Analysis Which Spurs
        MapWhichSpurs = new EnumMappings();
        MapWhichSpurs.Add("ALL", "All");
        MapWhichSpurs.Add("OVERlimit", "OverLimitOnly");
        MapWhichSpurs.FinishedAdds();
        #endregion

        #region Analysis Power Ref Type
        MapPowerReference = new EnumMappings();
        MapPowerReference.Add("CARRier", "Carrier");
        MapPowerReference.Add("MANual", "Manual");
        MapPowerReference.Add("NONE", "None");
        MapPowerReference.FinishedAdds();
        #endregion

        #region Analysis Carrier Detecion
        MapCarrierDetection = new EnumMappings();
        MapCarrierDetection.Add("AVERage", "Average");
        MapCarrierDetection.Add("PEAK", "PlusPeak");
        MapCarrierDetection.FinishedAdds();
        #endregion

        #region Analysis Trace Point Count Mapping
        MapTracePoints = new EnumMappings();
        MapTracePoints.Add("P801", "Points801");
        MapTracePoints.Add("P2401", "Points2401");
        MapTracePoints.Add("P4001", "Points4001");
        MapTracePoints.Add("P8001", "Points8001");
        MapTracePoints.Add("P10401", "Points10401");
        MapTracePoints.FinishedAdds();
        #endregion

        #region Trace Mode
        MapTraceProcessing = new EnumMappings();
        MapTraceProcessing.Add("MAXHold", "MaxHold");
        MapTraceProcessing.Add("AVERage", "Average");
        MapTraceProcessing.Add("NONE", "None");
        MapTraceProcessing.FinishedAdds();
        #endregion

        #region Local mappings for Signal Path Optimization Type
        MapSignalPathOptimization = new EnumMappings();
        MapSignalPathOptimization.Add("AUTO", "Auto");
        MapSignalPathOptimization.Add("MAXDynrange", "MaximizeDynamicRange");
        MapSignalPathOptimization.Add("MINNoise", "MinimizeNoise");
        MapSignalPathOptimization.Add("MINTime", "MinimizeSweep");
        MapSignalPathOptimization.FinishedAdds();
        #endregion


    }

    public static unsafe ISpurious GetSpur(ParseStatusSrun* status, int spurNumber)
    {

        ISpuriousResults results = null;
        ISpurious spur = null;

        results = null;
        spur = null;

        results = GetResults(status);


        if (results != null)
        {
            if (spurNumber <= results.SpurCollection.Count)
            {

                spur = results.SpurCollection[spurNumber];
            }
        }

        return spur;
  
    }
}
