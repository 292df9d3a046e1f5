/*
 * Holds a mutable point of two doubles, copied by value when assigned.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public struct MaskPoint
    {
        public double x;
        public double y;

        public MaskPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
