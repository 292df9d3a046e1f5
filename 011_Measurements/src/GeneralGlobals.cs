/*
 * Maps each top-level measurement keyword to a value made of a measurement id, a bar and 0. The
 * ids before the bar match the MeasurementId values used by the per-measurement Globals classes,
 * such as "specan", "dpsa" and "magVsTime".
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class GeneralGlobals
{
    public static EnumMappings MapGeneralMeasurements = new EnumMappings
                                                            {
                                                                {"SPECtrum",  "specan|0"},
                                                                {"DPSA",      "dpsa|0"},
                                                                {"PHVTime",   "phaseVsTime|0"},
                                                                {"FVTime",    "frequencyVsTime|0"},
                                                                {"IQVTime",   "iqVsTime|0"},
                                                                {"AVTime",    "magVsTime|0"},
                                                                {"TOVerview", "timeoverview|0"},
                                                                {"SGRam",     "spectrogram|0"}
                                                            };

    /// <summary>
    /// Runs after the field initializer has added all eight entries, so FinishedAdds sees the
    /// complete map.
    /// </summary>
    static GeneralGlobals()
    {
        MapGeneralMeasurements.FinishedAdds();
    }
}
