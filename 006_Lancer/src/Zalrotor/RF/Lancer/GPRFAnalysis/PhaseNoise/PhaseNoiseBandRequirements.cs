namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// One offset band of a phase noise measurement as the signal path needs it acquired: offsets
    /// from Start to Stop (Hz from the carrier), the acquisition span and sampling frequency, and
    /// whether it is tuned at the carrier or at an offset from it.
    /// </summary>
    public class PhaseNoiseBandRequirements
    {
        public double Start;
        public double Stop;
        public double Span;
        public double SamplingFrequency;
        public bool TunedAtCarrier;

        public PhaseNoiseBandRequirements(double start, double stop, double span, double samplingFrequency, bool tunedAtCarrier)
        {
            Start = start;
            Stop = stop;
            Span = span;
            SamplingFrequency = samplingFrequency;
            TunedAtCarrier = tunedAtCarrier;
        }
    }
}
