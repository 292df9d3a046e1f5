/*
 * Holds the spectrogram id, its marker type and the keyword maps for detection, processing, trace
 * points, optimization and window. It also has a static flag raised by an event handler.
 * OnYChangedEvent has the (object, EventArgs) shape of an EventHandler, so it can be attached to
 * an event, and each time that event fires it sets m_yDone.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

/// <summary> Spectrogram globals. </summary>
public class SpectrogramGlobals
{
    /// <summary>
    /// MarkerType below is built from this id, so the id must stay declared first. "spectrogram"
    /// gives "MKRSP", the same marker type that the spectrum analyzer's "specan" produces.
    /// </summary>
    public static string MeasurementId = "spectrogram";
    /// <summary> Type of the marker. </summary>
    public static string MarkerType = "MKR" + MeasurementId.Substring(0, 2).ToUpper();

    /// <summary>
    /// Uses the same six detector keywords as the spectrum analyzer, including the CISPR ones.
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
    /// Values come from the EnumStrings.SpectrumTracePoints constants rather than literals. The
    /// choices run from 401 to 4001 points and include P401, which the spectrum analyzer's point
    /// map lacks.
    /// </summary>
    public static EnumMappings MapSGRAMTracePoints = new EnumMappings
                                                         {
                                                             {"P401", EnumStrings.SpectrumTracePoints.P401},
                                                             {"P801", EnumStrings.SpectrumTracePoints.P801},
                                                             {"P2401", EnumStrings.SpectrumTracePoints.P2401},
                                                             {"P4001", EnumStrings.SpectrumTracePoints.P4001}
                                                         };
    public static EnumMappings MapSGRAMOptimization = new EnumMappings
                                                          {
                                                              {"AUTO", "Auto"},
                                                              {"MAXDynrange", "MaximizeDynamicRange"},
                                                              {"MINNoise", "MinimizeNoise"},
                                                              {"MINTime", "MinimizeSweep"}
                                                          };
    public static EnumMappings MapSGRAMWindow = new EnumMappings
                                                    {
                                                        {"UNIForm", "Uniform"},
                                                        {"BH4B", "BlackmanHarris_4B"},
                                                        {"FLATtop", "Flattop"},
                                                        {"HANNing", "Hanning"},
                                                        {"KAISer", "Kaiser"},
                                                        {"CISPr", "CISPR"},
                                                        {"MIL6db", "MIL6dB"}
                                                    };
    /// <summary> The m y done. </summary>
    public static bool m_yDone = false;

    /// <summary>
    /// Runs after the five map initializers and the flag's false initializer, so each map is
    /// complete when FinishedAdds is called on it.
    /// </summary>
    static SpectrogramGlobals()
    {
        MapTraceDetection.FinishedAdds();
        MapTraceProcessing.FinishedAdds();
        MapSGRAMTracePoints.FinishedAdds();
        MapSGRAMOptimization.FinishedAdds();
        MapSGRAMWindow.FinishedAdds();
    }

    /// <summary> Executes the y changed event action. </summary>
    /// <param name="sender"> Source of the event. </param>
    /// <param name="e">      Event information. </param>
    public static void OnYChangedEvent(object sender, EventArgs e)
    {
        // The handler ignores sender and e and only ever sets the flag to true, so a single raised
        // event from any source leaves it true until something else assigns false.
        m_yDone = true;
    }
}
