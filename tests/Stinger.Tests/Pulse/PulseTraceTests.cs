using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// The pulse trace's data as PulseMeasurement.ProcessFragmentResults collects it: the
    /// fragment's intensity vector (Pls_Demodulation.GetIntensityVector) and each new pulse's rise
    /// and fall indexes, from which SinglePulseResultsArrayCell cuts the selected pulse's trace (that
    /// cell waits for the core's result cells).
    /// </summary>
    public class PulseTraceTests
    {
        [Fact]
        public void IntensityVectorHoldsThePulsePower()
        {
            IQArray iq = PulseTrainSignal.Make(2);
            using (Pls_Demodulation d = PulseResultsTableTests.Analyze(iq))
            {
                FloatArray intensity = new FloatArray();
                UIntArray rows = new UIntArray();
                d.GetIntensityVector(intensity, rows);
                Assert.Equal(rows.Count, intensity.Count);
                Assert.Equal(2u, rows[2]);

                PulseDetails details = new PulseDetails();
                PulseScalars scalars = new PulseScalars();
                d.GetSinglePulseResults(d.CumulativeNumberOfPulses - 1, 0, ref details, ref scalars);
                int mid = (details.RiseIndex + details.FallIndex) / 2;
                Assert.Equal(0.01f, intensity[mid], 4);
                Assert.Equal(0f, intensity[details.RiseIndex - 10], 6);
                Assert.Equal(0f, intensity[details.FallIndex + 10], 6);
                // the rise index sits on the 10 % (voltage) crossing: 1 % of the top power
                Assert.InRange(intensity[details.RiseIndex], 0f, 0.0001f);
                Assert.InRange(intensity[details.RiseIndex + 1], 0.0001f, 0.01f);
            }
        }
    }
}
