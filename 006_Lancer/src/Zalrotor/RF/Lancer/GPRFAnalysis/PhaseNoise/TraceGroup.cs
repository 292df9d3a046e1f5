namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>The acquisitions (segments) of one band of a phase noise plan.</summary>
    public class TraceGroup
    {
        public TraceSegment[] Segments;

        public TraceGroup(TraceSegment[] segments)
        {
            Segments = segments;
        }
    }
}
