using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// How one range of a spurious search is measured: per tuning its frequency, span, samples,
    /// trace points and trace edges, plus the range's sampling rate, actual RBW, CISPR observation
    /// time and number of pieces.
    /// </summary>
    public class RangePlan
    {
        public DoubleArray TuningFrequency = new DoubleArray();
        public IntArray Points = new IntArray();
        public DoubleArray TuningSpan = new DoubleArray();
        public IntArray Samples = new IntArray();
        public DoubleArray TraceStartFrequency = new DoubleArray();
        public DoubleArray TraceStopFrequency = new DoubleArray();
        public double SamplingRate;
        public double ActualRBW;
        public double T2;
        public int NumberOfPieces;
    }
}
