/*
 * Checks the stepped spectrum engine with one complex tone 100 kHz above a 1 GHz center. The tone
 * must appear at the right point and at -10 dBm, within ±0.5 dB. A settings object is planned
 * first with InitializeEnquiryOnly and then handed to a second object's Initialize. After that,
 * each view is computed without a detector and then turned into trace points, either by the
 * partial and finalize calls for each detector or by a single call when the detector was planned
 * in advance. The tests also cover splitting a wide span into segments, accumulating max-hold
 * across views, the noise-marker correction, and use before initialization.
 */
using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.DSP
{
    public class SteppedSpectrumTests
    {
        // 1.024 MS/s, 1024 samples: 1 kHz bins; 401 points over 800 kHz: 2 kHz a point.
        const double Center = 1e9, Span = 800e3, Fs = 1.024e6;
        const int Samples = 1024, Points = 401;

        /// <summary>A 0.1 V tone (-10 dBm into 50 ohms) at 100 kHz above the center.</summary>
        static IQArray Tone(int n)
        {
            // The constructor argument only reserves room, so Count is set before filling.
            IQArray iq = new IQArray(n);
            iq.Count = n;
            for (int i = 0; i < n; i++)
            {
                double ph = 2 * Math.PI * 100e3 * i / Fs;
                iq[i] = new IQ { I = (float)(0.1 * Math.Cos(ph)), Q = (float)(0.1 * Math.Sin(ph)) };
            }
            return iq;
        }

        static SteppedSpectrumMCpp Plan()
        {
            SteppedSpectrumMCpp settings = new SteppedSpectrumMCpp();
            // The plan asks for 800 kHz with a 3 kHz RBW, a flat-top window and 401 points, while
            // one acquisition can hold 800 kHz. The whole span therefore fits in a single segment.
            StepSegment[] plan = settings.InitializeEnquiryOnly(Center, Span, 3e3, WindowType.Flattop, Points, Span, Fs);
            Assert.Single(plan);
            return settings;
        }

        static void AssertPeak(FloatArray spectrum)
        {
            float[] s = spectrum.ToArray();
            // The search starts at point 0. The strict comparison below keeps the first of any
            // equal maxima.
            int peak = Array.IndexOf(s, s[0]);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] > s[peak]) peak = i;
            }
            Assert.Equal(Points, s.Length);
            // point 250 is 100 kHz above the center
            Assert.Equal(250, peak);
            // 0.1 V peak into 50 ohms is 0.1²/(2·50) = 0.1 mW, or -10 dBm. The flat-top window
            // keeps a tone's level within this ±0.5 dB band.
            Assert.InRange(s[peak], -10.5, -9.5);
        }

        [Theory]
        [InlineData(DetectorType.Average)]
        [InlineData(DetectorType.Max)]
        [InlineData(DetectorType.Min)]
        [InlineData(DetectorType.MaxMin)]
        [InlineData(DetectorType.RMS)]
        [InlineData(DetectorType.Sample)]
        [InlineData(DetectorType.CISPRQPk)]
        [InlineData(DetectorType.CISPRAvg)]
        [InlineData(DetectorType.CISPRPk)]
        public void ToneIsFoundAtItsFrequencyAndPowerByEachDetector(DetectorType detector)
        {
            // as the spectrum measurement does it: one view without detector, each trace detected
            // from it, then finalized
            using (SteppedSpectrumMCpp settings = Plan())
            using (SteppedSpectrumMCpp dsp = new SteppedSpectrumMCpp())
            {
                // The detector is left out at initialization so that the single computed view can
                // be turned into a trace by any detector chosen afterwards.
                StepSegment[] segments = dsp.Initialize(settings, DetectorType.NoDetector, Samples, 1);
                double rbw;
                dsp.ComputeSpectrumSegmentNoDetector(0, 0, Tone(Samples), out rbw);
                FloatArray partial = new FloatArray(), final = new FloatArray();
                // A steady tone gives the same peak level under every detector, so all nine cases
                // share one expected result.
                dsp.ComputePartialSpectrumSegmentWithDetector(0, 0, 1, 0, partial, detector);
                dsp.FinalizeSpectrumSegmentWithDetector(0, 1, final, detector);

                Assert.Equal(segments[0].points, final.Count);
                AssertPeak(final);
                // The RBW returned with the view has to equal the object's ActualRBW to six
                // places.
                Assert.Equal(dsp.ActualRBW, rbw, 6);
            }
        }

        [Fact]
        public void PlannedDetectorGivesTheSpectrumInOneCall()
        {
            using (SteppedSpectrumMCpp settings = Plan())
            using (SteppedSpectrumMCpp dsp = new SteppedSpectrumMCpp())
            {
                dsp.Initialize(settings, DetectorType.Max, Samples, 1);
                FloatArray spectrum = new FloatArray();
                // When Initialize is given Max, ComputeSpectrumSegment produces the finished trace
                // in one call and returns true.
                Assert.True(dsp.ComputeSpectrumSegment(0, Tone(Samples), spectrum));
                AssertPeak(spectrum);
            }
        }

        [Fact]
        public void SpanWiderThanTheAcquisitionIsSteppedOverEveryPoint()
        {
            using (SteppedSpectrumMCpp dsp = new SteppedSpectrumMCpp())
            {
                // A span of 3.2 MHz with 800 kHz per acquisition must be split into four segments.
                StepSegment[] plan = dsp.InitializeEnquiryOnly(Center, 4 * Span, 3e3, WindowType.Flattop, Points, Span, Fs);
                Assert.Equal(4, plan.Length);
                int next = 0;
                foreach (StepSegment s in plan)
                {
                    Assert.Equal(next, s.offset);
                    // Each segment covers at most about one acquisition span, allowing 1 % for
                    // rounding to whole points.
                    Assert.True(s.span <= Span * 1.01);
                    next += s.points;
                }
                // The offsets follow on from one another and the point counts add up to 401, so no
                // trace point is missing or counted twice.
                Assert.Equal(Points, next);
            }
        }

        [Fact]
        public void TraceCombinesViewsUntilFinalized()
        {
            using (SteppedSpectrumMCpp settings = Plan())
            using (SteppedSpectrumMCpp dsp = new SteppedSpectrumMCpp())
            {
                dsp.Initialize(settings, DetectorType.NoDetector, Samples, 1);
                FloatArray spectrum = new FloatArray();
                double rbw;
                IQArray loud = Tone(Samples), quiet = Tone(Samples);
                for (int i = 0; i < quiet.Count; i++)
                {
                    // Dividing the amplitude by 10 lowers the power by 20 dB, so the quiet tone
                    // reads -30 dBm.
                    quiet[i] = new IQ { I = quiet[i].I / 10, Q = quiet[i].Q / 10 };
                }
                dsp.ComputeSpectrumSegmentNoDetector(0, 0, loud, out rbw);
                // Views 0 and 1 are merged into the same trace by max-hold, so the louder view
                // must set the peak.
                dsp.ComputePartialSpectrumSegmentWithDetector(0, 0, 0, 0, spectrum, DetectorType.MaxHold);
                dsp.ComputeSpectrumSegmentNoDetector(0, 1, quiet, out rbw);
                dsp.ComputePartialSpectrumSegmentWithDetector(0, 1, 0, 0, spectrum, DetectorType.MaxHold);
                // Finalizing closes this result and hands over the held trace.
                dsp.FinalizeSpectrumSegmentWithDetector(0, 0, spectrum, DetectorType.MaxHold);
                // the louder view holds the peak
                AssertPeak(spectrum);

                // after finalizing, the next view starts a new result
                dsp.ComputeSpectrumSegmentNoDetector(0, 2, quiet, out rbw);
                dsp.ComputePartialSpectrumSegmentWithDetector(0, 2, 0, 0, spectrum, DetectorType.MaxHold);
                // After finalizing, view 2 starts a fresh hold. It therefore shows only the quiet
                // tone at -30 dBm rather than the -10 dBm held before.
                Assert.InRange(spectrum[250], -30.5, -29.5);
            }
        }

        [Fact]
        public void NoiseMarkerCorrectionIsTheNoiseBandwidthInDecibels()
        {
            using (SteppedSpectrumMCpp settings = Plan())
            using (SteppedSpectrumMCpp dsp = new SteppedSpectrumMCpp())
            {
                dsp.Initialize(settings, DetectorType.NoDetector, Samples, 1);
                double rbw;
                // A noise bandwidth of about 3.8 kHz is 10·log10(3800) ≈ 35.8 dB, so the
                // correction should come out near -35.8.
                dsp.ComputeSpectrumSegmentNoDetector(0, 0, Tone(Samples), out rbw);
                // a flat-top window's noise bandwidth is about 3.8 bins of 1 kHz
                Assert.InRange(dsp.NoiseMarkerCorrection, -36.5, -35.0);
            }
        }

        [Fact]
        public void ComputingBeforeInitializeFails()
        {
            using (SteppedSpectrumMCpp dsp = new SteppedSpectrumMCpp())
            {
                double rbw;
                // Computing a view on an object that was never initialized must throw
                // InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => dsp.ComputeSpectrumSegmentNoDetector(0, 0, Tone(Samples), out rbw));
            }
        }
    }
}
