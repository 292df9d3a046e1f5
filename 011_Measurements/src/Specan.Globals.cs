/*
 * Holds the spectrum analyzer id, its marker type and the keyword maps for detection, processing,
 * math trace choice, trace points, optimization, window and x-axis labelling. The results and
 * parameter lookups take a one-based trace number. GetResult maps 1 to 5 straight to Trace1 to
 * Trace5. GetTraceParameters serves 4 and 5 itself and hands 1 to 3 to GetSpecTraceParameters,
 * which returns the spectrum-specific trace parameters. Numbers outside those ranges give null.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.Lancer.Measurements;

/// <summary> Specan globals. </summary>
public class SpecanGlobals
{
    public static string MeasurementId = "specan";
    /// <summary>
    /// This field is derived from MeasurementId, so it must stay declared below it: static
    /// initializers run in text order, and reversing them would call Substring on null. Example:
    /// "specan" gives the prefix "sp", uppercased to "SP", so MarkerType is "MKRSP". The id needs
    /// at least two characters for Substring(0, 2) to succeed.
    /// </summary>
    public static string MarkerType = "MKR" + MeasurementId.Substring(0, 2).ToUpper();

    /// <summary>
    /// CPEak, CAVerage and QUASipeak add the CISPR detectors to the average and peak choices.
    /// </summary>
    public static EnumMappings MapTraceDetection = new EnumMappings
                                                   {
                                                       {"AVERage", "Average"},
                                                       {"POSitive", "PositivePeak"},
                                                       {"NEGative", "NegativePeak"},
                                                       {"CPEak", "CISPRPk"},
                                                       {"CAVerage", "CISPRAvg"},
                                                       {"QUASipeak", "CISPRQuasiPeak"}
                                                   };
    public static EnumMappings MapTraceProcessing = new EnumMappings
                                                        {
                                                            {"MAXHold", "MaxHold"},
                                                            {"MINHold", "MinHold"},
                                                            {"AVERage", "Average"},
                                                            {"NONE", "None"}
                                                        };
    /// <summary>
    /// Offers traces 1, 2, 3 and 5 as sources; TRACE4 is not among the keys.
    /// </summary>
    public static EnumMappings MapMathTraceSelection = new EnumMappings()
                                                   {

                                                       { "TRACE1", "Trace1" },
                                                       { "TRACE2", "Trace2" },
                                                       { "TRACE3", "Trace3" },
                                                       { "TRACE5", "Trace5" }
                                                   };
    /// <summary>
    /// Each keyword names a point count: P801 maps to Points801, and so on up to P10401.
    /// </summary>
    public static EnumMappings MapSpectrumTracePoints = new EnumMappings
                                                            {
                                                                {"P801", "Points801"},
                                                                {"P2401", "Points2401"},
                                                                {"P4001", "Points4001"},
                                                                {"P8001", "Points8001"},
                                                                {"P10401", "Points10401"}
                                                            };
    /// <summary>
    /// The four optimization keywords and their values are the same as those in the spectrogram's
    /// optimization map.
    /// </summary>
    public static EnumMappings MapSpectrumOptimization = new EnumMappings
                                                             {
                                                                 {"AUTO", "Auto"},
                                                                 {"MAXDynrange", "MaximizeDynamicRange"},
                                                                 {"MINNoise", "MinimizeNoise"},
                                                                 {"MINTime", "MinimizeSweep"}
                                                             };
    public static EnumMappings MapSpectrumWindow = new EnumMappings
                                                       {
                                                           {"UNIForm", "Uniform"},
                                                           {"BH4B", "BlackmanHarris_4B"},
                                                           {"FLATtop", "Flattop"},
                                                           {"HANNing", "Hanning"},
                                                           {"KAISer", "Kaiser"},
                                                           {"CISPr", "CISPR"},
                                                           {"MIL6db", "MIL6dB"}
                                                       };

    /// <summary>
    /// SSFReq selects start/stop labelling and CFSPan selects center/span labelling.
    /// </summary>
    public static EnumMappings MapSpectrumXLabel = new EnumMappings()
                                                       {
                                                           {"SSFReq", "StartStop"},
                                                           {"CFSPan", "CenterSpan"}
                                                       };

    /// <summary>
    /// All seven maps already hold their entries from the initializers when this runs. FinishedAdds
    /// is called once per map, and a new map needs its own call here.
    /// </summary>
    static SpecanGlobals()
    {
        MapSpectrumXLabel.FinishedAdds();
        MapTraceDetection.FinishedAdds();
        MapTraceProcessing.FinishedAdds();
        MapMathTraceSelection.FinishedAdds();
        MapSpectrumTracePoints.FinishedAdds();
        MapSpectrumOptimization.FinishedAdds();
        MapSpectrumWindow.FinishedAdds();
    }

    /// <summary> Gets the result for the chosen trace </summary>
    /// <param name="results"> The results. </param>
    /// <param name="index">   One-based index of the trace. </param>
    /// <returns> The result. </returns>
    public static IWaveformResult GetResult(ISpectrumAnalyzerResults results, int index)
    {
        IWaveformResult retVal = null;

        retVal = null;
        // Example: index 5 returns results.Trace5, while 0 or 6 match no case and return null.
        switch (index)
        {
            case 1:
                retVal = results.Trace1;
                break;
            case 2:
                retVal = results.Trace2;
                break;
            case 3:
                retVal = results.Trace3;
                break;
            case 4:
                retVal = results.Trace4;
                break;
            case 5:
                retVal = results.Trace5;
                break;
        }
        return retVal;
    }

    /// <summary> Gets the trace parameters 123. </summary>
    /// <param name="measurement"> The measurement. </param>
    /// <param name="index">       One-based index of the trace. </param>
    /// <returns> The specan trace parameters. </returns>
    public static ISpectrumAnalyzerTraceParameters GetSpecTraceParameters(
        ISpectrumAnalyzerMeasurement measurement, int index)
    {
        ISpectrumAnalyzerTraceParameters retVal = null;
        ISpectrumAnalyzerTraces pTraces;
        retVal = null;
        pTraces = measurement.Parameters.Traces;
        // Only traces 1 to 3 carry spectrum-specific parameters; any other index returns null.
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

    /// <summary> Gets the pointer to the trace parameters</summary>
    /// <param name="measurement"> The measurement. </param>
    /// <param name="index">       One-based index of the trace. </param>
    /// <returns> The trace parameters. </returns>
    public static ITraceParameters GetTraceParameters(
        ISpectrumAnalyzerMeasurement measurement, int index)
    {
        ITraceParameters retVal = null;

        retVal = null;
        // Traces 4 and 5 are read directly as ITraceParameters, so they expose only the base trace
        // settings. Traces 1 to 3 go through GetSpecTraceParameters and are returned as the same
        // base type. Example: index 2 yields Trace2, while index 9 falls to the else branch and
        // comes back null.
        if (index == 4)
        {
            retVal = measurement.Parameters.Traces.Trace4;
        }
        else if (index == 5)
        {
            retVal = measurement.Parameters.Traces.Trace5;
        }
        else
        {
            retVal = GetSpecTraceParameters(measurement, index);
        }
        return retVal;
    }
}
