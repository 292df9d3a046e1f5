using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;

/// <summary> Globals for signal versus time. </summary>
public partial class SignalVsTimeGlobals
{
    public static string MeasurementId;
    public static EnumMappings MapTraceProcessing = new EnumMappings
                                                        {
                                                            {"NORMal", "None"},
                                                            {"AVERage", "Average"},
                                                            {"MAXHold", "MaxHold"},
                                                            {"MINHold", "MinHold"}
                                                        };
    public static EnumMappings MapTraceDetection = new EnumMappings
                                                   {
                                                       {"AVERage", "Average"},
                                                       {"POSitive", "PositivePeak"},
                                                       {"NEGative", "NegativePeak"},
                                                       {"POSNegative", "PositiveAndNegativePeak"}
                                                   };

    /// <summary>
    /// Represents a phaseWrap.
    /// </summary>
    public static EnumMappings MapPhaseWrap = new EnumMappings
                                                       {
                                                           {"MODulopi", "ModuloPi"},
                                                           {"CONTinuous", "Continuous"},
                                                       };

    /// <summary>
    /// Represents a trace.
    /// </summary>
    public static EnumMappings MapTrace = new EnumMappings
                                                       {
                                                           {"ILIN", EnumStrings.TraceSelection.Trace1},
                                                           {"QUAD", EnumStrings.TraceSelection.Trace2},
                                                       };

    /// <summary>
    /// Max trace points.
    /// </summary>
    public static EnumMappings MapMaxTracePoints = new EnumMappings
                                                       {
                                                           {"ONEK", "OneK"},
                                                           {"TENK", "TenK"},
                                                           {"HUNDredk", "OneHundredK"},
                                                           {"NEVerdecimate", "NoLimit"}
                                                       };

    /// <summary>
    /// Field initializers have filled all five maps before this body runs, so each FinishedAdds
    /// call sees a complete map; a new map needs its own call here.
    /// </summary>
    static SignalVsTimeGlobals()
    {
        MapPhaseWrap.FinishedAdds();
        MapTraceProcessing.FinishedAdds();
        MapTraceDetection.FinishedAdds();
        MapTrace.FinishedAdds();
        MapMaxTracePoints.FinishedAdds();
    }

    /// <summary> Sets a meas identifier. </summary>
    /// <param name="meas"> The meas. </param>
    public static void SetMeasId(SignalVsTimeMeas meas)
    {
        // Each of the three measurement kinds gets its own id. Any other enum value leaves
        // MeasurementId unchanged, and before the first call it is null.
        switch (meas)
        {
            case SignalVsTimeMeas.phaseMeas:
                MeasurementId = "phaseVsTime";
                break;

            case SignalVsTimeMeas.freqMeas:
                MeasurementId = "frequencyVsTime";
                break;

            case SignalVsTimeMeas.iqMeas:
                MeasurementId = "iqVsTime";
                break;
        }
    }

    /// <summary> Gets the trace detection. </summary>
    /// <param name="meas">   The meas. </param>
    /// <param name="printf"> The printf. </param>
    /// <param name="status"> The status. </param>
    /// <returns> The trace detection. </returns>
    public static unsafe IEnumParameter<TraceDetection> GetTraceDetection(SignalVsTimeMeas meas, TraceType printf, ParseStatusSrun* status)
    {
        IEnumParameter<TraceDetection> retVal = null;

        ISignalVsTimeParameters parameters = null;
        IIQVsTimeMeasurement data2 = null;
        retVal = null;
        // Phase and frequency share one trace layout, so a single TraceParams.Detection serves
        // both, and printf is ignored for them.
        if (meas == SignalVsTimeMeas.phaseMeas || meas == SignalVsTimeMeas.freqMeas)
        {
            // A null result from this lookup is passed on as a null return rather than
            // dereferenced.
            parameters = GetMeasurementParameters(meas, status);
            if (null != parameters)
            {
                retVal = parameters.TraceParams.Detection;
            }
        }
        else if (meas == SignalVsTimeMeas.iqMeas)
        {
            data2 = GetIQmeas(status, meas);
            if (null != data2)
            {
                switch (printf)
                {
                    case TraceType.ITrace:
                        retVal = data2.Parameters.ITrace.Detection;
                        break;
                    case TraceType.QTrace:
                        retVal = data2.Parameters.QTrace.Detection;
                        break;
                }
            }
        }
        // Null whenever the measurement kind is none of the three, the lookup found nothing, or
        // the trace type did not match.
        return retVal;
    }
}
