/*
 * Holds one frequency span as decimal start and stop values with a range index; the parameterless
 * constructor leaves the index at -1.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public class FreqRange
    {
        public decimal StartF;
        public decimal StopF;
        public int RangeIndex = -1;

        public FreqRange(int rangeIndex, decimal start, decimal stop)
        {
            RangeIndex = rangeIndex;
            StartF = start;
            StopF = stop;
        }

        public FreqRange()
        {
        }
    }
}
