using System.Diagnostics;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
#if USE_PLUGINS_SHARED
#else
#endif
using Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise;

public partial class PhaseNoiseGlobals
{
    public static string AnalysisID = "GPRF";
    public static string MeasurementId = null;
    public static string MarkerType = null;

    static public EnumMappings MapDetection;
    static public EnumMappings MapTraceProcessing;
    static public EnumMappings MapOptimization;

    static PhaseNoiseGlobals()
    {

        #region Analysis Detection
        MapDetection = new EnumMappings();
        MapDetection.Add("AVERage", "Average");
        MapDetection.Add("POSNegative", "PositiveAndNegativePeak");
        MapDetection.FinishedAdds();
        #endregion
        #region Analysis OptimizedFor
        MapOptimization = new EnumMappings();
        MapOptimization.Add("DRANge", "DynamicRange");
        MapOptimization.Add("SPEed", "Speed");
        MapOptimization.FinishedAdds();
        #endregion
        #region Trace Mode
        MapTraceProcessing = new EnumMappings();
        MapTraceProcessing.Add("MAXHold", "MaxHold");
        MapTraceProcessing.Add("AVERage", "Average");
        MapTraceProcessing.Add("NONE", "None");
        
        MapTraceProcessing.FinishedAdds();
        #endregion
    }
    public static unsafe IPhaseNoiseTraceParameters GetTraceParameters(int index, ParseStatusSrun* status)
    {

        IPhaseNoiseTraceParameters PNTraceParam = null;
        IPhaseNoiseParameters phaseNoiseParameters = null;

        PNTraceParam = null;

        phaseNoiseParameters = GetParameters(status);
        
        PNTraceParam = null;

        if (phaseNoiseParameters != null)
        {

            if (index == 1)
            {
                PNTraceParam = phaseNoiseParameters.Traces.Trace1;
            }
            else
            {
                PNTraceParam = phaseNoiseParameters.Traces.Trace2;
            }
        }
        return PNTraceParam;
    }
}
