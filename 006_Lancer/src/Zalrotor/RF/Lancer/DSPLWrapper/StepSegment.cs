/*
 * Plain record for one tuning segment of a stepped spectrum.
 */
namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public class StepSegment
    {
        public double center;
        public double span;
        public int samples;
        public int points;
        public int offset;
    }
}
