using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The phase computation's wrapping rule (PhaseVsTimeMeasurement calls Phase or PhaseUnwrapped
    /// of InstantaneousVectorMeasurements as its Y axis behaviour says), driven directly for both
    /// branches; the measurement itself is run in TimeDomainTests.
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
