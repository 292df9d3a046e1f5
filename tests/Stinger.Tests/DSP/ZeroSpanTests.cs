/*
 * Checks zero-span amplitude against time. Tones and bursts of known power at a known offset go
 * through the RBW filter or the full span and come out as power for each sample, in dBm or watts.
 * createSWZeroSpan sets the filter and the decimated rate, Apply fills a reusable output array,
 * and two static helpers predict the decimation and the largest RBW for a given rate.
 */
using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.DSP
{
    public class ZeroSpanTests
    {
        const double Fs = 10e6;

        /// <summary>0.1 V (-10 dBm, 0.1 mW) at offset Hz from the center, on from sample on to off.</summary>
        static IQArray Burst(int n, int on, int off, double offset)
        {
            IQArray iq = new IQArray(n);
            iq.Count = n;
            for (int i = 0; i < n; i++)
            {
                // The amplitude is 0.1 only for samples on through off-1 and zero everywhere else,
                // so each burst edge falls exactly between two samples.
                double a = (i >= on && i < off) ? 0.1 : 0.0;
                double ph = 2 * Math.PI * offset * i / Fs;
                iq[i] = new IQ { I = (float)(a * Math.Cos(ph)), Q = (float)(a * Math.Sin(ph)) };
            }
            return iq;
        }

        [Fact]
        public void ToneThroughTheRBWFilterReadsItsPower()
        {
            using (AmpVsTime avt = new AmpVsTime())
            {
                double sampleRate;
                int preCharge;
                // At 10 MS/s with a 1 MHz RBW, halving once gives 5 MS/s, which is still at least
                // 4 samples per RBW. Halving again to 2.5 MS/s would not be.
                avt.createSWZeroSpan(8e6, Fs, 1e6, 1, out sampleRate, out preCharge);
                // decimated by a power of two while keeping four samples per RBW
                Assert.Equal(Fs / 2, sampleRate);

                FloatArray power = new FloatArray();
                // The output array is refilled on each call, so the second Apply below overwrites
                // this result.
                avt.Apply(SpanSelectMode.Swept, power, Burst(4000, 0, 4000, 0), PowerUnit.PowerUnitIndBm);

                // Decimating by 2 turns the 4000 input samples into 2000 power points.
                Assert.Equal(2000, power.Count);
                for (int i = 0; i < power.Count; i++)
                {
                    Assert.InRange(power[i], -10.05, -9.95);
                }

                // 1.5 RBW away the Gaussian filter's amplitude is exp(-2·ln 2·1.5²): 27.1 dB down
                avt.Apply(SpanSelectMode.Swept, power, Burst(4000, 0, 4000, 1.5e6), PowerUnit.PowerUnitIndBm);
                // The 27.1 dB drop put on top of -10 dBm gives about -37.1 dBm. Sample 1000 is
                // checked because it is well past the filter's start.
                Assert.InRange(power[1000], -37.4, -36.8);
            }
        }

        [Fact]
        public void BurstShowsOnlyWhileItIsOn()
        {
            using (AmpVsTime avt = new AmpVsTime())
            {
                avt.createSWZeroSpan();
                FloatArray power = new FloatArray();
                // With default settings and the entire span, there is no filter or decimation in
                // the way. The output keeps all 3000 samples and the burst edges stay sharp.
                avt.Apply(SpanSelectMode.EntireSpan, power, Burst(3000, 1000, 2000, 200e3), PowerUnit.Watts);

                Assert.Equal(3000, power.Count);
                // The checks on the last off sample and the first on sample, on each side, show
                // that power does not spread across either edge.
                Assert.Equal(0.0, power[999], 9);
                Assert.Equal(1e-4, power[1000], 7);
                Assert.Equal(1e-4, power[1999], 7);
                Assert.Equal(0.0, power[2000], 9);
            }
        }

        [Fact]
        public void DecimationKeepsFourSamplesPerRBW()
        {
            int decimation;
            double sampleRate, span;
            // 100 MS/s divided by 16 is 6.25 MS/s, which is still at least 4 MHz for a 1 MHz RBW,
            // whereas dividing by 32 would not be. The span scales in the same way: 80 MHz ×
            // 6.25/100 = 5 MHz.
            AmpVsTime.GetDecimationRate(100e6, 80e6, 1e6, out decimation, out sampleRate, out span);
            Assert.Equal(16, decimation);
            Assert.Equal(6.25e6, sampleRate);
            Assert.Equal(5e6, span);
            // 25 MHz is 100 MS/s divided by the four samples kept per RBW.
            Assert.Equal(25e6, AmpVsTime.GetMaxRBW(100e6, 200e6));
        }
    }
}
