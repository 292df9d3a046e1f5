using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// The settings of one wireless standard preset, as read from WirelessStandards.xml; the
    /// field names are the names in the file.
    /// </summary>
    public class GPDemodPresetSettings
    {
        public double SymbolRate;
        public GPModulationType ModType;
        public GPFilterType MeasurementFilter;
        public GPFilterType ReferenceFilter;
        public float FilterParameter;
        public bool DataDifferential;
        public GPBurstMode BurstMode;
        public float BurstDetectThreshold;
        public GPPointsPerSymbol PointsPerSymbol;
        public int AnalysisLengthSymbols;
    }
}
