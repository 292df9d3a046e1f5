namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// One acquisition of a phase noise plan: tuned Offset Hz from the carrier over Span with
    /// Samples IQ samples, for the band GroupIndex, whose trace points start at TraceOffset and run
    /// from the offset TraceStart to TraceStop.
    /// </summary>
    public class TraceSegment
    {
        public double Offset;
        public double Span;
        public int Samples;
        public int GroupIndex;
        public int TraceOffset;
        public double TraceStart;
        public double TraceStop;
    }
}
