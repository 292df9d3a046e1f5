using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// MCPR through ACPRDSP as ACPRMeasurementBase drives it (Initialize, AddData per segment,
    /// GetSpectrum, GetPower, then the reference and dBc ratios).
    /// </summary>
    public class ACPRTests
    {
        const double Center = 1e9, Fs = 20e6;

        static ACPRSegment[] Initialize(ACPRDSP dsp, float[] offsets, float[] bws, short[] statuses, float maxSpan, out int samples)
        {
            int n = offsets.Length;
            FloatArray rbws = new FloatArray(n), vbws = new FloatArray(n), chips = new FloatArray(n), rolloffs = new FloatArray(n);
            rbws.Count = vbws.Count = chips.Count = rolloffs.Count = n;
            ACPRFilterType[] filters = new ACPRFilterType[n];
            for (int i = 0; i < n; i++)
            {
                rbws[i] = 30e3f;
                chips[i] = 3.84e6f;
                rolloffs[i] = 0.22f;
            }
            return dsp.Initialize(new FloatArray(offsets), new FloatArray(bws), rbws, vbws, filters, chips, rolloffs,
                new ShortArray(statuses), Center, (float)(1 / Fs), maxSpan, Center - 15e6, Center + 15e6, 801, 1, 50, out samples);
        }

        /// <summary>Feeds every segment its IQ (the given tones, tuned to the segment) and returns the channel powers.</summary>
        static FloatArray Measure(ACPRDSP dsp, ACPRSegment[] segments, int samples, double[] f, double[] a, double[] p, out FloatArray trace)
        {
            trace = new FloatArray(801);
            trace.Count = 801;
            FloatArray part = new FloatArray();
            foreach (ACPRSegment seg in segments)
            {
                int index = Array.IndexOf(segments, seg);
                Assert.True(dsp.AddData(index, Signals.Tones(seg.center, Fs, samples, f, a, p)));
                dsp.GetSpectrum(index, part);
                Assert.Equal(seg.points, part.Count);
                for (int i = 0; i < part.Count; i++)
                {
                    trace[seg.offset + i] = part[i];
                }
            }
            FloatArray power = new FloatArray(segments.Length);
            dsp.GetPower(power);
            return power;
        }

        [Fact]
        public void MultiCarrierPowersEachMainAndMeasuresTheInactiveMainAsQuiet()
        {
            using (ACPRDSP dsp = new ACPRDSP())
            {
                // two mains at -/+2.5 MHz (the second inactive), the gap at 0 and outer adjacents at -/+7.5 MHz,
                // acquired in 6 MHz segments
                int samples;
                ACPRSegment[] segments = Initialize(dsp, new[] { -2.5e6f, 2.5e6f, -7.5e6f, 7.5e6f }, new[] { 1e6f, 1e6f, 1e6f, 1e6f },
                    new short[] { 1, 0, 1, 1 }, 6e6f, out samples);
                Assert.Equal(5, segments.Length);

                double[] f, a, p;
                Signals.Band(Center - 2.9e6, Center - 2.1e6, 50e3, 0.02, new Random(5), out f, out a, out p);
                FloatArray trace;
                FloatArray power = Measure(dsp, segments, samples, f, a, p, out trace);

                Assert.Equal(Signals.dBm(Signals.Watts(f.Length, 0.02)), Signals.dBm(power[0]), 0.3);
                Assert.True(10 * Math.Log10(power[1] / power[0]) < -60);
                Assert.True(10 * Math.Log10(power[2] / power[0]) < -60);
                Assert.True(10 * Math.Log10(power[3] / power[0]) < -60);
            }
        }
    }
}
