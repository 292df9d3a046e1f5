/*
 * Checks the cubic Hermite interpolator on data whose true curve is known exactly: a parabola in
 * one test and a straight line in the other. Interpolate takes known x and y, the x values to look
 * up and an output array, and returns how many results it wrote. The second call passes the same
 * array for y and for the output.
 */
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.DSP
{
    public class InterpolationTests
    {
        static FloatArray Floats(params float[] v)
        {
            return new FloatArray(v);
        }

        [Fact]
        public void CurvePassesThroughTheKnownPointsAndFollowsAParabolaBetweenThem()
        {
            using (CubicHermiteInterpolation interp = new CubicHermiteInterpolation())
            {
                FloatArray x = Floats(0, 1, 2, 3, 4, 5, 6);
                FloatArray y = Floats(0, 1, 4, 9, 16, 25, 36);
                FloatArray outY = new FloatArray();

                // Each expected value is x², for example 3.25² = 10.5625 and 4.75² = 22.5625. The
                // interpolant must therefore reproduce the parabola exactly between points as well
                // as pass through 2 → 4 and 5 → 25.
                int n = interp.Interpolate(x, y, Floats(2, 2.5f, 3.25f, 4.75f, 5), outY);

                Assert.Equal(5, n);
                Assert.Equal(new float[] { 4, 6.25f, 10.5625f, 22.5625f, 25 }, outY.ToArray());
            }
        }

        [Fact]
        public void ResamplingInPlaceDropsTheEndPoints()
        {
            using (CubicHermiteInterpolation interp = new CubicHermiteInterpolation())
            {
                // as the magnitude-vs-time trace is shifted onto the trigger: same array in and out
                FloatArray y = Floats(0, 2, 4, 6, 8);
                // On the line y = 2x, the queries 0.5 and 4.5 produce no output. The inner queries
                // 1.5, 2.5 and 3.5 give 3, 5 and 7, packed from index 0 of the same array that
                // supplied y.
                int n = interp.Interpolate(Floats(0, 1, 2, 3, 4), y, Floats(0.5f, 1.5f, 2.5f, 3.5f, 4.5f), y, true);

                Assert.Equal(3, n);
                Assert.Equal(new float[] { 3, 5, 7 }, y.ToArray());
            }
        }
    }
}
