using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;

/// <summary> Globals for magnitude versus time. </summary>
public class AmpVsTimeGlobals
{
    /// <summary> The measurement id. </summary>
    public static string MeasurementId = "magVsTime";
    /// <summary> The map trace processing. </summary>
    public static EnumMappings MapTraceProcessing = new EnumMappings
                                                    {
                                                        {"NORMal"  , "None"},
                                                        {"AVERage" , "Average"},
                                                        {"MAXHold" , "MaxHold"},
                                                        {"MINHold" , "MinHold"}
                                                    };
    /// <summary> The map trace detection. </summary>
    public static EnumMappings MapTraceDetection = new EnumMappings
                                                   {
                                                       {"AVERage", "Average"},
                                                       {"POSitive", "PositivePeak"},
                                                       {"NEGative", "NegativePeak"},
                                                       {"POSNEGative", "PositiveAndNegativePeak"}
                                                   };

    /// <summary>
    /// Measurement bandwidth method type.
    /// </summary>
    public static EnumMappings MapMeasBWMethodType = new EnumMappings
                                                   {
                                                       { "SPAN", "Span" },
                                                       { "TDBW", "TimeDomainBW" }
                                                   };

    ///<summary>
    ///Math trace selection.
    ///</summary>
    public static EnumMappings MapMathTraceSelection = new EnumMappings
                                                   {
                                                       { "TRACE1", "Trace1" },
                                                       { "TRACE2", "Trace2" },
                                                       { "TRACE3", "Trace3" },
                                                       { "TRACE4", "Trace4" },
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
    /// Each map must be sealed with FinishedAdds before lookups; a map added here without this call
    /// stays unsealed.
    /// </summary>
    static AmpVsTimeGlobals()
    {
        MapTraceProcessing.FinishedAdds();
        MapTraceDetection.FinishedAdds();
        MapMeasBWMethodType.FinishedAdds();
        MapMathTraceSelection.FinishedAdds();
        MapMaxTracePoints.FinishedAdds();
    }

    /// <summary> Gets the trace number 1,2, or 3 </summary>
    /// <returns> The trace 123 ptr. </returns>
    /// <param name="measurement"> The measurement interface </param>
    /// <param name="index"> One-based index of the trace. </param>
    public static ISignalVsTimeTraceParameters GetTraceParameters123(
        IMagnitudeVsTimeMeasurement measurement, int index)
    {
        // Stays null for any index other than 1, 2 or 3, including 4 and 0, so callers must check
        // before dereferencing.
        ISignalVsTimeTraceParameters retVal = null;

        retVal = null;
        IMagnitudeVsTimeTraces pTraces;
        // Reads the trace set on every call, so the result follows the measurement's current
        // parameters.
        pTraces = measurement.Parameters.Traces;
        switch (index)
        {
            case 1:
                retVal = pTraces.Trace1;

                break;
            case 2:
                retVal = pTraces.Trace2;

                break;
            case 3:
                retVal = pTraces.Trace3;

                break;
        }
        return retVal;
    }

    /// <summary> Gets a trace parameters 4. </summary>
    /// <param name="measurement"> The measurement. </param>
    /// <param name="index"> One-based index of the trace. </param>
    /// <returns> The trace parameters 4. </returns>
    public static IMathTraceParameters GetTraceParameters4(
        IMagnitudeVsTimeMeasurement measurement, int index)
    {
        // Only index 4 yields the math trace; every other index returns null.
        IMathTraceParameters retVal = null;

        retVal = null;
        if (index == 4)
        {
            retVal = measurement.Parameters.Traces.Trace4;
        }
        return retVal;
    }

    /// <summary> Gets trace enable pointer 1234. </summary>
    /// <param name="pMeasurement"> The magnitude versus time measurement. </param>
    /// <param name="suffix"> The suffix. </param>
    /// <returns> The trace enable pointer 1234. </returns>
    public static IBooleanParameter getTraceEnablePtr1234(
        IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IBooleanParameter retVal;
        ISignalVsTimeTraceParameters pTrace;
        IMathTraceParameters pTrace4;
        retVal = null;
        pTrace = null;
        // Suffix 4 takes the math trace; any other suffix is routed to traces 1 to 3.
        if (suffix == 4)
        {
            pTrace4 = GetTraceParameters4(pMeasurement, suffix);
            retVal = pTrace4.Enable;
        }
        else
        {
            // A suffix outside 1 to 4 gets null back here, so reading Enable then throws a
            // NullReferenceException.
            pTrace = GetTraceParameters123(pMeasurement, suffix);
            retVal = pTrace.Enable;
        }
        return retVal;
    }

    /// <summary> Gets trace average counter pointer 123. </summary>
    /// <param name="pMeasurement"> The magnitude versus time measurement. </param>
    /// <param name="suffix"> The suffix. </param>
    /// <returns> The trace average counter pointer 123. </returns>
    public static INumericParameter getTraceAverageCounterPtr123(
        IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        INumericParameter retVal;
        ISignalVsTimeTraceParameters pTrace;
        retVal = null;
        // The range check keeps suffix 4 and out-of-range values from reaching a null trace; they
        // return null instead.
        if (suffix <= 3 && suffix >= 1)
        {
            pTrace = GetTraceParameters123(pMeasurement, suffix);
            retVal = pTrace.NumberOfProcessedTraces;
        }
        return retVal;
    }

    /// <summary> Gets trace enable count pointer 123. </summary>
    /// <param name="pMeasurement"> The magnitude versus time measurement. </param>
    /// <param name="suffix"> The suffix. </param>
    /// <returns> The trace enable count pointer 123. </returns>
    public static IBooleanParameter getTraceEnableCountPtr123(
        IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IBooleanParameter retVal;
        ISignalVsTimeTraceParameters pTrace;
        retVal = null;
        // Only traces 1 to 3 carry counted processing; suffix 4 returns null.
        if (suffix <= 3 && suffix >= 1)
        {
            pTrace = GetTraceParameters123(pMeasurement, suffix);
            retVal = pTrace.EnableCountedTraceProcessing;
        }
        return retVal;
    }

    /// <summary> Gets trace average reset processing 123. </summary>
    /// <param name="pMeasurement"> The magnitude versus time measurement. </param>
    /// <param name="suffix"> The suffix. </param>
    /// <returns> The trace average reset processing 123. </returns>
    public static IBooleanParameter getTraceAverageResetProcessing123(
        IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        // Held as the processed-trace interface so ResetProcessing can be read from it.
        IProcessedTraceParameters retVal;
        ISignalVsTimeTraceParameters pTrace;
        retVal = null;
        if (suffix <= 3 && suffix >= 1)
        {
            pTrace = GetTraceParameters123(pMeasurement, suffix);
            retVal = pTrace;
        }
        // Null for suffixes outside 1 to 3 rather than throwing.
        return retVal == null ? null : retVal.ResetProcessing;
    }

    /// <summary> Gets trace detection pointer 123. </summary>
    /// <param name="pMeasurement"> The magnitude versus time measurement. </param>
    /// <param name="suffix"> The suffix. </param>
    /// <returns> The trace detection pointer 123. </returns>
    public static IEnumParameterBase getTraceDetectionPtr123(
        IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IEnumParameterBase retVal = null;
        IEnumParameter<TraceDetection> data;
        ISignalVsTimeTraceParameters pTrace;
        data = null;
        retVal = null;
        // Detection exists only on traces 1 to 3; the math trace has none, so suffix 4 yields
        // null.
        if (suffix <= 3 && suffix >= 1)
        {
            pTrace = GetTraceParameters123(pMeasurement, suffix);
            data = pTrace.Detection;
            retVal = data;
        }
        return retVal;
    }

    /// <summary> Gets trace function pointer 123. </summary>
    /// <param name="pMeasurement"> The magnitude versus time measurement. </param>
    /// <param name="suffix"> The suffix. </param>
    /// <returns> The trace function pointer 123. </returns>
    public static IEnumParameterBase getTraceFunctionPtr123(
        IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IEnumParameterBase retVal = null;
        IEnumParameter<TraceProcessing> data;
        ISignalVsTimeTraceParameters pTrace;
        data = null;
        retVal = null;
        // Multi-trace processing is read from traces 1 to 3 only; other suffixes yield null.
        if (suffix <= 3 && suffix >= 1)
        {
            pTrace = GetTraceParameters123(pMeasurement, suffix);
            data = pTrace.MultiTraceProcessing;
            retVal = data;
        }

        return retVal;
    }

    /// <summary> Gets trace freeze pointer 1234. </summary>
    /// <param name="pMeasurement"> The magnitude versus time measurement. </param>
    /// <param name="suffix"> The suffix. </param>
    /// <returns> The trace freeze pointer 1234. </returns>
    public static IBooleanParameter getTraceFreezePtr1234(
        IMagnitudeVsTimeMeasurement pMeasurement, int suffix)
    {
        IBooleanParameter retVal;
        ISignalVsTimeTraceParameters pTrace;
        IMathTraceParameters pTrace4;
        retVal = null;
        pTrace = null;
        // Same routing as the enable lookup: 4 is the math trace, others go to traces 1 to 3.
        if (suffix == 4)
        {
            pTrace4 = GetTraceParameters4(pMeasurement, suffix);
            retVal = pTrace4.FreezeInView;
        }
        else
        {
            // An out-of-range suffix makes pTrace null and reading FreezeInView throws.
            pTrace = GetTraceParameters123(pMeasurement, suffix);
            retVal = pTrace.FreezeInView;
        }
        return retVal;
    }
}
