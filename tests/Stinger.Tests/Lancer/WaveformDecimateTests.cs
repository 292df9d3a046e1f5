/*
 * Checks WaveformDecimate.Decimate on ten points reduced to at most three with max, min and
 * average. It also checks that dB values are averaged as power.
 */
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Stinger.Tests.Lancer
{
    public class WaveformDecimateTests
    {
        static readonly float[] Input = { 1, 5, 3, 2, 8, 4, 7, 0, 6, 9 };

        static float[] Decimate(WaveformDecimate.DecimationMethod method, UnitsType units)
        {
            FloatArray output = new FloatArray();
            int factor = WaveformDecimate.Decimate(new FloatArray(Input), output, 3, method, units, null);
            // Ten points into at most three: blocks of four, the last partial block dropped.
            Assert.Equal(4, factor);
            return output.ToArray();
        }

        [Fact]
        public void BlocksAreDecimatedToTheirPeakMinimumOrAverage()
        {
            // The blocks are {1,5,3,2} and {8,4,7,0}, and {6,9} is dropped. Max gives 5 and 8, min
            // gives 1 and 0, and the means are 11/4 = 2.75 and 19/4 = 4.75.
            Assert.Equal(new float[] { 5, 8 }, Decimate(WaveformDecimate.DecimationMethod.Max, UnitsType.V));
            Assert.Equal(new float[] { 1, 0 }, Decimate(WaveformDecimate.DecimationMethod.Min, UnitsType.V));
            Assert.Equal(new float[] { 2.75f, 4.75f }, Decimate(WaveformDecimate.DecimationMethod.Average, UnitsType.V));
        }

        [Fact]
        public void LogValuesAreAveragedAsPower()
        {
            FloatArray output = new FloatArray();
            // With at most one point out, the two samples form a single block.
            WaveformDecimate.Decimate(new FloatArray(new float[] { -10, -20 }), output, 1,
                WaveformDecimate.DecimationMethod.Average, UnitsType.dBm, null);
            // 0.1 mW and 0.01 mW average to 0.055 mW, about -12.6 dBm rather than -15 dBm.
            Assert.Equal(-12.596, output[0], 2);
        }
    }
}
