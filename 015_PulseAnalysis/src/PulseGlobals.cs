/*
 * Holds the string constants and keyword maps for pulse analysis as static state shared by the
 * whole program. Each EnumMappings map is filled in the static constructor by a run of Add calls,
 * each pairing a keyword with a value, and is then closed with FinishedAdds. The runtime runs that
 * constructor once, before the first use of any static member, and PI.AddPIGrammar forces it to
 * run early through RuntimeHelpers.RunClassConstructor.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

/// <summary>
/// PulseGlobals contains variables used throughout the Pulse namespace
/// </summary>
public class PulseGlobals
{
    public static string AnalysisID = "Pulse";
    public static string RFSourceType = "Zalrotor.RF.Lancer.Sources.RFInputSource";
    public static string FrequencyMarkerType = "Frequency";
    public static string TimeMarkerType = "Time";
    public static int MaxSyncWordLength = 256;
    /// <summary>
    /// Each value in this map is a measurement name, then a '|' and a suffix; the part before the
    /// '|' matches the MeasurementId of ResultTableGlobals, PulseTraceGlobals or StatisticsGlobals.
    /// </summary>
    public static EnumMappings MapMeasurements = new EnumMappings();
    public static EnumMappings MapGPFilterType = new EnumMappings();
    public static EnumMappings MapGPSymbolCoding = new EnumMappings();
    public static EnumMappings MapPLSSignalType = new EnumMappings();
    public static EnumMappings MapPLSFrequencyOffsetType = new EnumMappings();
    public static EnumMappings MapPLSFiftyPercentLevel = new EnumMappings();
    public static EnumMappings MapPLSPulseRiseFall = new EnumMappings();
    public static EnumMappings MapPLSPulsePointLocationMethod = new EnumMappings();
    public static EnumMappings MapPLSPulseResultType = new EnumMappings();
    public static EnumMappings MapPLSMeasurementFilter = new EnumMappings();

    /// <summary>
    /// Field initializers run before this body, so every map already exists when Add is called on
    /// it.
    /// </summary>
    static PulseGlobals()
    {
        MapMeasurements.Add("RESult", "pulseresultstable|0");
        MapMeasurements.Add("TRACe", "pulsetrace|0");
        MapMeasurements.Add("STATistics", "pulsestatistics|0");
        // Each block adds all of its map's pairs before that map's FinishedAdds call, and every
        // block below keeps the same order.
        MapMeasurements.FinishedAdds();

        MapPLSSignalType.Add("LCHirp", "LinearChirp");
        MapPLSSignalType.Add("CWConst", "CWConstantPhase");
        MapPLSSignalType.Add("CWCHange", "CWChangingPhase");
        MapPLSSignalType.FinishedAdds();

        MapPLSFrequencyOffsetType.Add("AUTO", "Auto");
        MapPLSFrequencyOffsetType.Add("MANual", "Manual");
        MapPLSFrequencyOffsetType.FinishedAdds();

        MapPLSFiftyPercentLevel.Add("VOLTage", "Voltage");
        MapPLSFiftyPercentLevel.Add("POWer", "Power");
        MapPLSFiftyPercentLevel.FinishedAdds();

        MapPLSPulseRiseFall.Add("WIDE", "TenNinety");
        MapPLSPulseRiseFall.Add("NARRow", "TwentyEighty");
        MapPLSPulseRiseFall.FinishedAdds();

        MapPLSPulsePointLocationMethod.Add("AVERage", "PulseAverageAmplitude");
        MapPLSPulsePointLocationMethod.Add("INDependent", "Independent");
        MapPLSPulsePointLocationMethod.FinishedAdds();

        MapPLSMeasurementFilter.Add("GAUSsian", "Gaussian");
        MapPLSMeasurementFilter.Add("MAXRtbw", "NoFilterMaxBW");
        MapPLSMeasurementFilter.Add("NONE", "NoFilter");
        MapPLSMeasurementFilter.FinishedAdds();

        // AVERage is also a key in MapPLSPulsePointLocationMethod, where it maps to
        // PulseAverageAmplitude; the two maps are separate objects, so here the same keyword maps
        // to AvgON.
        MapPLSPulseResultType.Add("AVERage", "AvgON");
        MapPLSPulseResultType.Add("PPOWer", "PkPower");
        MapPLSPulseResultType.Add("ATX", "AvgTx");
        MapPLSPulseResultType.Add("WIDTh", "Width");
        MapPLSPulseResultType.Add("RISE", "Rise");
        MapPLSPulseResultType.Add("FALL", "Fall");
        MapPLSPulseResultType.Add("RINTerval", "RepInt");
        MapPLSPulseResultType.Add("RRATe", "RepRate");
        MapPLSPulseResultType.Add("DUTPct", "DutyPct");
        MapPLSPulseResultType.Add("DUTRatio", "DutyRatio");
        MapPLSPulseResultType.Add("RIPPle", "Ripple");
        MapPLSPulseResultType.Add("DROop", "Droop");
        MapPLSPulseResultType.Add("PPPHase", "PpPhase");
        MapPLSPulseResultType.Add("PPFRequency", "PpFreq");
        MapPLSPulseResultType.Add("RMSFreqerror", "RMSFreqErr");
        MapPLSPulseResultType.Add("MFReqerror", "PkFreqErr");
        MapPLSPulseResultType.Add("RMSPherror", "RMSPhaseErr");
        MapPLSPulseResultType.Add("MPHerror", "PkPhaseErr");
        MapPLSPulseResultType.Add("FRDeviation", "FreqDev");
        MapPLSPulseResultType.Add("PHDeviation", "PhaseDev");
        MapPLSPulseResultType.Add("TIME", "Time");
        MapPLSPulseResultType.FinishedAdds();
    }
}
