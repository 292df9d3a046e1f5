/*
 * Builds the keyword maps that the general-purpose digital demod analysis uses to turn settings
 * read from old state files into PI value names, along with shared constants such as the analysis
 * ID and the RF source type name. The static constructor fills each map that has a field
 * initializer, and it closes each one with FinishedAdds after that map's last Add. PI.AddPIGrammar
 * forces this constructor to run, so the maps are filled before the grammar is used.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class GPDemodGlobals
{
    public static string AnalysisID = "GPDD";
    public static string RFSourceType = "Zalrotor.RF.Lancer.Sources.RFInputSource";
    public static EnumMappings MapTimeUnits = new EnumMappings();    
    public static EnumMappings MapMeasurements = new EnumMappings();    
    public static EnumMappings MapGPEVMNormalization = new EnumMappings();    
    public static EnumMappings MapGPFrequencyErrorType = new EnumMappings();    
    public static EnumMappings MapGPFilterType = new EnumMappings();    
    public static EnumMappings MapGPModulationType = new EnumMappings();
    public static EnumMappings MapGPSymbolCoding = new EnumMappings();
    public static EnumMappings MapBurstDetect = new EnumMappings();    
    public static EnumMappings MapGPSymbolReadout = new EnumMappings();    
    public static EnumMappings MapTraceMode;

    public static EnumMappings MapPointsPerSymbol = new EnumMappings();    

    public static int MaxSyncWordLength = 1056;

    /// <summary>
    /// Field initializers run before this body, so every map already exists when its entries are
    /// added. In each entry, the left side is the state-file keyword and the right side is the PI
    /// name.
    /// </summary>
    static GPDemodGlobals()
    {
        // Note: The maps are for reverse engineering from old state files to PI files
        MapTimeUnits.Add("SEConds", "Seconds");
        MapTimeUnits.Add("SYMBols", "Symbols");
        MapTimeUnits.FinishedAdds();
        
        // This is for backwards compatibility with state files generated on the DDT RSPs.
        MapMeasurements.Add("CONSte", "constellation|0");
        // The part before "|0" matches the IDs that ErrorVsTimeGlobals.SetMeasId returns; for
        // example, Phase gives phaseErrorVsTime. Likewise, CONSte and SIGNalqual match the
        // MeasurementId of ConstellationGlobals and SignalQualityGlobals.
        MapMeasurements.Add("PERRor", "phaseErrorVsTime|0");
        MapMeasurements.Add("MERRor", "magnitudeErrorVsTime|0");
        MapMeasurements.Add("EVM", "evmVsTime|0");
        MapMeasurements.Add("SIGNalqual", "signalquality|0");
        MapMeasurements.Add("STABle", "symboltable|0");
        MapMeasurements.FinishedAdds();
        
        MapGPEVMNormalization.Add("RSYMbol", "RMSSymbolMagnitude");
        MapGPEVMNormalization.Add("MSYMbol", "MaxSymbolMagnitude");
        MapGPEVMNormalization.FinishedAdds();

        MapGPFrequencyErrorType.Add("AUTO", "Auto");
        MapGPFrequencyErrorType.Add("MANual", "Manual");
        MapGPFrequencyErrorType.Add("NONE", "None");
        MapGPFrequencyErrorType.FinishedAdds();

        // OFF maps to None here, but in MapBurstDetect OFF maps to Off, so the same keyword can
        // need a different PI name in each map.
        MapGPFilterType.Add("OFF", "None");
        MapGPFilterType.Add("RRCosine", "RootRaisedCosine");
        MapGPFilterType.Add("RCOSine", "RaisedCosine");
        MapGPFilterType.Add("GAUSsian", "Gaussian");
        MapGPFilterType.Add("RECTangular", "Rectangular");
        MapGPFilterType.Add("IS95TXEQ_MEA", "IS95TXEQ_MEA");
        MapGPFilterType.Add("IS95TX_MEA", "IS95TX_MEA");
        MapGPFilterType.Add("IS95REF", "IS95Ref");
        MapGPFilterType.FinishedAdds();

        MapGPModulationType.Add("QPSK", "QPSK");
        MapGPModulationType.Add("PSK8", "EightPSK");
        MapGPModulationType.Add("D8PSK", "D8PSK");
        MapGPModulationType.Add("PIOVER4DQPSK", "PIOverFourDQPSK");
        MapGPModulationType.Add("BPSK", "BPSK");
        MapGPModulationType.Add("QAM16", "QAM16");
        MapGPModulationType.Add("QAM32", "QAM32");
        MapGPModulationType.Add("QAM64", "QAM64");
        MapGPModulationType.Add("QAM128", "QAM128");
        MapGPModulationType.Add("QAM256", "QAM256");
        // Keyword and PI name differ for some entries, such as MSK giving MSK_HP and PSK8 giving
        // EightPSK, so the two sides are not always the same word.
        MapGPModulationType.Add("MSK", "MSK_HP");
        MapGPModulationType.Add("DQPSK", "DQPSK");
        MapGPModulationType.FinishedAdds();

        MapGPSymbolCoding.Add("NONE", "None");
        MapGPSymbolCoding.Add("DIFFerential", "Differential");
        MapGPSymbolCoding.FinishedAdds();


        MapPointsPerSymbol.Add("ONE", "One");
        MapPointsPerSymbol.Add("TWO", "Two");
        MapPointsPerSymbol.Add("FOUR", "Four");
        MapPointsPerSymbol.Add("EIGHt", "Eight");
        MapPointsPerSymbol.FinishedAdds();

        MapBurstDetect.Add("ON", "On");
        MapBurstDetect.Add("OFF", "Off");
        MapBurstDetect.FinishedAdds();

        MapGPSymbolReadout.Add("BINary", "Binary");
        MapGPSymbolReadout.Add("HEXadecimal", "Hex");
        MapGPSymbolReadout.FinishedAdds();

       
    }
}
