/*
 * Holds the DPSA measurement id and the keyword maps that turn command keywords into the name
 * strings on the right. It also has lookups that turn a trace name or a one-based trace number
 * into the matching result or parameter object. Trace numbers run 1 to 5: GetTraceParameters
 * handles 4 (math) and 5 (bitmap) itself and hands 1 to 3 to GetDPSATraceParameters, which gives
 * max, min and average. Any other number yields null. The maps are filled by their field
 * initializers and then finished in the static constructor.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.Measurements;

/// <summary> DPSA Globals file. </summary>
public class DPSAGlobals
{
    /// <summary> The measurement id. </summary>
    public static string MeasurementId = "dpsa";
    /// <summary> The map dot persistence type. </summary>
    public static EnumMappings MapDotPersistenceType = new EnumMappings
                                                           {
                                                               {"VARiable", "Variable"},
                                                               {"INFinite", "Infinite"}
                                                           };
    /// <summary> Type of the map audio. </summary>
    public static EnumMappings MapAudioType = new EnumMappings
                                                  {
                                                      {"AM", "AM"},
                                                      {"FM", "FM"}
                                                  };
    /// <summary> The map audio tune. </summary>
    public static EnumMappings MapAudioTune = new EnumMappings
                                              {
                                                  {"MR", "Marker0"},
                                                  {"MARK1", "Marker1"},
                                                  {"MARK2", "Marker2"},
                                                  {"MARK3", "Marker3"},
                                                  {"MARK4", "Marker4"},
                                                  {"SMARker", "SelectedMarker"},
                                                  {"FREQcontrol", "MeasFreq"}
                                              };
    /// <summary> The map trace processing. </summary>
    public static EnumMappings MapTraceProcessing = new EnumMappings
                                                        {
                                                            {"HOLD", "Hold"},
                                                            {"AVERage", "Average"},
                                                            {"NORMal", "None"}
                                                        };
    /// <summary> The map math trace selection. </summary>
    public static EnumMappings MapMathTraceSelection = new EnumMappings
                                                       {
                                                           {"TRACE1", "Trace1"},
                                                           {"TRACE2", "Trace2"},
                                                           {"TRACE3", "Trace3"},
                                                       };
    /// <summary> The map trace selection. </summary>
    public static EnumMappings MapTraceSelection = new EnumMappings
                                                        {
                                                            {"TRACE1", "Trace1"},
                                                            {"TRACE2", "Trace2"},
                                                            {"TRACE3", "Trace3"},
                                                            {"TRACE4", "Trace4"},
                                                            {"BITMAP", "Trace5"}
                                                       };

    /// <summary>
    /// Static field initializers run before this body, so every map already holds its entries when
    /// FinishedAdds is called on it; a map added above needs its own call here, and all six current
    /// maps have one.
    /// </summary>
    static DPSAGlobals()
    {
        MapDotPersistenceType.FinishedAdds();
        MapAudioType.FinishedAdds();
        MapAudioTune.FinishedAdds();
        MapTraceProcessing.FinishedAdds();
        MapMathTraceSelection.FinishedAdds();
        MapTraceSelection.FinishedAdds();
    }

    /// <summary> Gets the result. </summary>
    /// <param name="results"> The results. </param>
    /// <param name="which">   Which. </param>
    /// <returns> The result. </returns>
    public static IWaveformResult GetResult(IDPSAResults results, string which)
    {
        IWaveformResult retVal = null;

        retVal = null;
        // The comparisons ignore case, so "MAX" or "Max" select the max trace. A name that matches
        // none of the four falls through every branch and returns null. That includes null, which
        // String.Compare orders before any string.
        if (String.Compare(which, "max", true) == 0)
        {
            retVal = results.MaxTrace;
        }
        else if (String.Compare(which, "min", true) == 0)
        {
            retVal = results.MinTrace;
        }
        else if (String.Compare(which, "avg", true) == 0)
        {
            retVal = results.AvgTrace;
        }
        else if (String.Compare(which, "math", true) == 0)
        {
            retVal = results.MathTrace;
        }
        return retVal;
    }

    /// <summary> Gets dpsa trace parameters. </summary>
    /// <param name="measurement"> The measurement. </param>
    /// <param name="which">       Which. </param>
    /// <returns> The dpsa trace parameters. </returns>
    public static IDPSATraceParameters GetDPSATraceParameters(
        IDPSAMeasurement measurement, int which)
    {
        IDPSATraceParameters retVal = null;
        IDPSATraces pTraces;
        retVal = null;
        pTraces = measurement.Parameters.Traces;
        // The numbering matches GetTraceParameters: 1 is max, 2 is min and 3 is average. Any other
        // value, such as 0 or 4, matches no case and leaves retVal null rather than throwing.
        switch (which)
        {
            case 1:
                retVal = pTraces.MaxTrace;
                break;
            case 2:
                retVal = pTraces.MinTrace;
                break;
            case 3:
                retVal = pTraces.AvgTrace;
                break;
        }
        return retVal;
    }

    /// <summary> Gets trace parameters. </summary>
    /// <param name="measurement"> The measurement. </param>
    /// <param name="which">       Which. </param>
    /// <returns> The trace parameters. </returns>
    public static ITraceParameters GetTraceParameters(IDPSAMeasurement measurement, int which)
    {
        ITraceParameters retVal = null;

        retVal = null;
        // Example: 5 returns BitmapTrace, which lines up with MapTraceSelection, where BITMAP maps
        // to Trace5. A value of 2 goes through GetDPSATraceParameters to MinTrace, and 7 reaches
        // the same call and comes back null.
        if (which == 4)
        {
            retVal = measurement.Parameters.Traces.MathTrace;
        }
        else if (which == 5)
        {
            retVal = measurement.Parameters.Traces.BitmapTrace;
        }
        else
        {
            // IDPSATraceParameters is assigned straight to the ITraceParameters result, so the
            // three DPSA traces are returned through the same base type as the math and bitmap
            // traces.
            retVal = GetDPSATraceParameters(measurement, which);
        }
        return retVal;
    }
}
