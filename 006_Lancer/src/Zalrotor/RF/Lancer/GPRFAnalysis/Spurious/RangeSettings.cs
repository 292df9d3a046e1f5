namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The settings of one frequency range of a spurious search, as SpuriousDSP copies them into
    /// the native range settings.
    /// </summary>
    public class RangeSettings
    {
        public double StartFrequency;
        public double StopFrequency;
        public double AcqSamplingFrequency;
        public double AcqSpan;
        public float ResolutionBandwidth;
        public double VideoBandwidth;
        public bool VideoBandwidthEnabled;
        public RangeType RangeType;
        public Filter FilterShape;
        public DetectorType Detector;
        public int TracePoints;
    }
}
