/*
 * Checks SpuriousDSP end to end on synthesized tones. GetRanges turns range settings into plans.
 * Each plan's tuning frequency, sampling rate and sample count feed Signals.Tones, and its point
 * count and trace limits check the trace that comes back. Each range index is set up with Init,
 * fed IQ through SetData and read with GetTrace. The carrier power is read last, for the reference
 * range only. All calls sit inside the using block, because the DSP object is disposed at its end.
 */
using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;
using DetectorType = Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.DetectorType;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// The spurious search's DSP path as SpuriousMeasurement drives it (GetRanges, then per tuning
    /// Init, SetData, GetTrace, and GetCarrierPower for the reference range).
    /// </summary>
    public class SpuriousTests
    {
        /// <summary>
        /// Every range shares the same acquisition settings: 25 MHz sampling, 20 MHz span, 10 kHz
        /// RBW, plus-peak detection and 801 points. Only the edges and the role (reference or
        /// spurious) differ.
        /// </summary>
        static RangeSettings Range(double start, double stop, RangeType type)
        {
            return new RangeSettings
            {
                StartFrequency = start, StopFrequency = stop, AcqSamplingFrequency = 25e6, AcqSpan = 20e6,
                ResolutionBandwidth = 10e3f, RangeType = type, FilterShape = Filter.RBW, Detector = DetectorType.PlusPeak,
                TracePoints = 801
            };
        }

        [Fact]
        public void SpurIsFoundAtItsFrequencyAndLevelAndTheCarrierGivesTheReference()
        {
            // carrier at 1 GHz, -10 dBm; spur at 1.02 GHz, -50 dBm
            double[] f = { 1e9, 1.02e9 }, a = { 0.1, 0.001 }, p = { 0, 0 };
            using (SpuriousDSP dsp = new SpuriousDSP())
            {
                RangePlan[] plans = dsp.GetRanges(new[] { Range(0.995e9, 1.005e9, RangeType.Reference), Range(1.01e9, 1.03e9, RangeType.Spurious) },
                    true, 0f, -30f, 1e9, 2e6);
                Assert.Equal(2, plans.Length);

                // One trace object is reused for both ranges, so after the loop it holds the last
                // range's trace, the spurious one. The peak search below depends on that.
                FloatArray trace = new FloatArray();
                for (int r = 0; r < 2; r++)
                {
                    RangePlan plan = plans[r];
                    Assert.Equal(1, plan.TuningFrequency.Count);
                    // Init comes before SetData for the same range index, and its count of 1
                    // matches the single tuning asserted just above.
                    dsp.Init(r, 1);
                    // Both tones are generated for every range. The tuning frequency and sample
                    // count decide which tone falls inside each range's band.
                    IQArray iq = Signals.Tones(plan.TuningFrequency[0], plan.SamplingRate, plan.Samples[0], f, a, p);
                    // For the reference range, kOk here means the carrier was accepted. The second
                    // test shows the error code returned when it is not.
                    Assert.Equal(DSPLErrorCode.kOk, dsp.SetData(iq, 0, 0, r));
                    dsp.GetTrace(trace, r, 0, 0, DetectorType.PlusPeak);
                    Assert.Equal(plan.Points[0], trace.Count);
                }

                // the spur range's trace: its peak at 1.02 GHz and -50 dBm
                int peak = 0;
                for (int i = 1; i < trace.Count; i++) if (trace[i] > trace[peak]) peak = i;
                // Hz per trace point, assuming the points spread evenly from start to stop. For
                // example, 1.01 to 1.03 GHz over 801 points gives 20 MHz / 800 = 25 kHz, inside
                // the 30 kHz tolerance below.
                double step = (plans[1].TraceStopFrequency[0] - plans[1].TraceStartFrequency[0]) / (trace.Count - 1);
                Assert.Equal(1.02e9, plans[1].TraceStartFrequency[0] + peak * step, 30e3);
                Assert.InRange(trace[peak], -51.0, -49.0);

                // Index 0 is the reference range. Its power is converted to dBm and must come
                // within 0.5 dB of the -10 dBm carrier.
                Assert.Equal(-10.0, Signals.dBm(dsp.GetCarrierPower(0)), 0.5);
            }
        }

        [Fact]
        public void ReferenceRangeWithoutCarrierAboveThresholdReportsNoCarrier()
        {
            using (SpuriousDSP dsp = new SpuriousDSP())
            {
                // A single reference range with the same -30 dBm threshold as the first test.
                RangePlan[] plans = dsp.GetRanges(new[] { Range(0.995e9, 1.005e9, RangeType.Reference) }, true, 0f, -30f, 1e9, 2e6);
                dsp.Init(0, 1);
                // a -50 dBm carrier is below the -30 dBm threshold
                IQArray iq = Signals.Tones(plans[0].TuningFrequency[0], plans[0].SamplingRate, plans[0].Samples[0], new[] { 1e9 }, new[] { 0.001 }, new[] { 0.0 });
                // SetData itself rejects the data, so no trace is read in this case.
                Assert.Equal(DSPLErrorCode.kInvalidCarrierFromSmartToneCarrierFrequency, dsp.SetData(iq, 0, 0, 0));
            }
        }
    }
}
