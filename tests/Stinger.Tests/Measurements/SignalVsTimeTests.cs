using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The frequency and phase versus time computations (010 FrequencyVsTimeMeasurement and
    /// PhaseVsTimeMeasurement call InstantaneousVectorMeasurements on the analysis window), driven
    /// directly because the measurements' base classes are not built yet.
    /// </summary>
    public class SignalVsTimeTests
    {
        const double Fs = 1e6;
        const int Samples = 1000;

        /// <summary>A unit chirp starting at f0 Hz and rising by slope Hz/s.</summary>
        static IQArray Chirp(double f0, double slope)
        {
            IQArray iq = new IQArray(Samples);
            iq.Count = Samples;
            for (int i = 0; i < Samples; i++)
            {
                double t = i / Fs;
                double ph = 2 * Math.PI * (f0 * t + 0.5 * slope * t * t);
                iq[i] = new IQ { I = (float)Math.Cos(ph), Q = (float)Math.Sin(ph) };
            }
            return iq;
        }

        [Fact]
        public void FrequencyOfChirpRisesAtItsSlope()
        {
            FloatArray result = new FloatArray();
            using (InstantaneousVectorMeasurements dsp = new InstantaneousVectorMeasurements())
            {
                dsp.Frequency(result, Chirp(50e3, 1e8), (float)Fs, 0, Samples);
            }
            Assert.Equal(Samples, result.Count);
            // 1e8 Hz/s: 100 kHz over the 1 ms record, from 50 kHz
            Assert.Equal(50e3 + 1e8 * 100 / Fs, result[100], 200.0);
            Assert.Equal(1e8, (result[900] - result[100]) / (800 / Fs), 1e5);
        }

        [Fact]
        public void PhaseOfToneWrapsAndUnwrapsFromTheReference()
        {
            // a 10 kHz tone turns 3.6 degrees a sample; the reference is the sample at 100 us
            IQArray tone = Chirp(10e3, 0);
            FloatArray wrapped = new FloatArray();
            FloatArray unwrapped = new FloatArray();
            using (InstantaneousVectorMeasurements dsp = new InstantaneousVectorMeasurements())
            {
                dsp.Phase(wrapped, tone, 0, Samples, 0, Samples / Fs, 100e-6);
                dsp.PhaseUnwrapped(unwrapped, tone, 0, Samples, 0, Samples / Fs, 100e-6);
            }
            Assert.Equal(0.0, wrapped[100], 3);
            Assert.Equal(0.0, unwrapped[100], 3);
            Assert.Equal(3.6 * 899, unwrapped[999], 1);
            for (int i = 0; i < Samples; i++)
            {
                Assert.InRange(wrapped[i], -180.001f, 180.001f);
                Assert.Equal(0.0, Math.Sin((wrapped[i] - unwrapped[i]) * Math.PI / 360), 3);
            }
        }
    }
}
