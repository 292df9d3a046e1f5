namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// ACPRSegment stores the frequency center, number of samples, number of points, and offset 
    /// values used when measuring a particular segment of the spectrum.
    /// </summary>
    public class ACPRSegment
    {
        /// <summary>
        /// The center of a particular channel or offset.
        /// </summary>
        public double center;

        /// <summary>
        /// The number of samples in the segment.
        /// </summary>
        public int samples;

        /// <summary>
        /// The number of points in the segment.
        /// </summary>
        public int points;

        /// <summary>
        /// The offset where the segment begins.
        /// </summary>
        public int offset;
    }
}
