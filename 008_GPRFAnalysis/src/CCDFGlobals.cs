using System;
using System.Data;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
#if USE_PLUGINS_SHARED
#else
#endif
using Zalrotor.RF.Lancer.GPRFAnalysis.CCDF;

public class CCDFGlobals
{
    public static string MeasurementId = "ccdf";
    static public EnumMappings MapCCDFMeasTimeMethodType;

    static CCDFGlobals()
    {

        #region Analysis CCDF Meas Time Method Type
        MapCCDFMeasTimeMethodType = new EnumMappings();
        MapCCDFMeasTimeMethodType.Add("SINGLe", "Single");
        MapCCDFMeasTimeMethodType.Add("TOTal", "TotalTime");
        MapCCDFMeasTimeMethodType.Add("CONTinuous", "Continuous");
        MapCCDFMeasTimeMethodType.FinishedAdds();
        #endregion
    }
    
    public static ICCDFTraceParameters GetSpecTraceParameters(ICCDFMeasurement measurement, int index)
    {

        ICCDFTraceParameters CCDFTraceParams = null;
        ICCDFTraces CCDFTraces = null;

        CCDFTraceParams = null;
        CCDFTraces = measurement.Parameters.Traces;

        switch (index)
        {
            case 1:
                CCDFTraceParams = CCDFTraces.Trace1;
                break;
            case 2:
                CCDFTraceParams = CCDFTraces.Trace2;
                break;
            case 3:
                CCDFTraceParams = CCDFTraces.Trace3;
                break;
            default:
                break;
        }

        return CCDFTraceParams;
 
    }

    public static ITraceParameters GetTraceParameters(ICCDFMeasurement measurement, int index)
    {

        ITraceParameters traceParams = null;

        traceParams = null;

        traceParams = GetSpecTraceParameters(measurement, index);

        return traceParams;

    }



    public static IWaveformResult GetResult(ICCDFMeasurement measurement, int index)
    {

        IWaveformResult CCDFResult = null;
        IWaveformResult CCDFTracePercent = null;

        CCDFResult = null;
        CCDFTracePercent = null;


        switch (index)
        {
            case 1:
                CCDFResult = measurement.Results.Trace1;
                break;
            case 2:
                CCDFResult = measurement.Results.Trace2;
                break;
            case 3:
                CCDFResult = measurement.Results.Trace3;
                break;
        }

        if (CCDFResult != null)
        {
            CCDFTracePercent = measurement.Results.TracePercent;


            IWaveform plotpair = CCDFResult.GetValue();
            

            AcquisitionTimeSpan MeasTime = AcquisitionTimeSpan.InvalidTimeSpan;

            CCDFTracePercent.SetValue(plotpair, MeasTime);
        }

        return CCDFTracePercent;
  
    }

}
