using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// The pulse results table's per-pulse values, through Pls_Demodulation as PulseMeasurement
    /// drives it (SetupDSPL, fragment loop with GetNextParameters, FinishAnalysis, then
    /// GetSinglePulseResults per pulse); the measurement's base classes are not built yet.
    /// </summary>
    public class PulseResultsTableTests
    {
        internal static Pls_Demodulation Analyze(IQArray iq)
        {
            System.Collections.Generic.List<long> fragmentOffsets;
            return Analyze(iq, out fragmentOffsets);
        }

        /// <summary>Runs the analysis; gives each pulse's fragment start, as the results array stores it.</summary>
        internal static Pls_Demodulation Analyze(IQArray iq, out System.Collections.Generic.List<long> fragmentOffsets)
        {
            fragmentOffsets = new System.Collections.Generic.List<long>();
            Pls_Demodulation d = new Pls_Demodulation();
            d.SetSamplingRate(PulseTrainSignal.Fs);
            d.SetDetectionThresholdIndBc(-10f);
            d.SetMaxDipTimeInSec(1e-9f);
            d.SetMeasurementFilter(PulseFilterType.NoFilter, 20e6f);
            d.SetManualFrequencyErrorMode(false);
            d.SetCarrierType(PulseCarrierType.CwConstantPhase);
            d.Set50percentUnit(PulseIntensityMode.Voltage);
            d.SetHighLevelRatio(0.9f);
            d.SetLowLevelRatio(0.1f);
            d.SetMaxReferenceMode(PulseReferenceMode.Independent);
            d.SetRippleMeasurePortion(0.5f);
            d.SetMaxNofPulses(1000);
            d.NewAcquisition(TimeStamp.Invalid, true);

            // the first fragment is capped at 2000 samples, so the train is found over several
            int length = Math.Min(iq.Count, 2000);
            long index = 0;
            int winStart = d.MinOffset();
            int winLength = length - 2 * d.MinOffset();
            for (int guard = 0; guard < 100; guard++)
            {
                IQ[] part = new IQ[length];
                for (int i = 0; i < length; i++)
                {
                    part[i] = iq[(int)index + i];
                }
                IQArray frag = new IQArray(part);
                d.SetAnalysisWindow(winStart, winLength);
                Assert.Equal(DSPLErrorCode.OK, d.AnalyzeIQData(frag, index));
                for (int p = 0; p < d.NumberOfPulsesInFragment; p++)
                {
                    fragmentOffsets.Add(index);
                }
                Pls_Demodulation.NextFragmentStatus ns = d.GetNextParameters(out index, out length, out winStart, out winLength, iq.Count);
                if (ns != Pls_Demodulation.NextFragmentStatus.NormalNextFragment || index < 0)
                {
                    break;
                }
            }
            d.FinishAnalysis(0);
            return d;
        }

        [Fact]
        public void EveryPulseIsMeasured()
        {
            System.Collections.Generic.List<long> offsets;
            using (Pls_Demodulation d = Analyze(PulseTrainSignal.Make(10), out offsets))
            {
                Assert.Equal(10, d.CumulativeNumberOfPulses);
                for (int p = 0; p < 10; p++)
                {
                    PulseDetails details = new PulseDetails();
                    PulseScalars s = new PulseScalars();
                    d.GetSinglePulseResults(p, offsets[p], ref details, ref s);
                    Assert.Equal(PulseValueStatus.Valid, s.PulseWidthTime.Status);
                    Assert.Equal(PulseTrainSignal.Width, s.PulseWidthTime.Value, 9);
                    Assert.Equal(0.8 * PulseTrainSignal.Ramp, s.RiseTime.Value, 9);
                    Assert.Equal(0.8 * PulseTrainSignal.Ramp, s.FallTime.Value, 9);
                    double rise50 = PulseTrainSignal.Delay + p * PulseTrainSignal.Period + PulseTrainSignal.Ramp / 2;
                    Assert.InRange(details.Rise50percent, rise50 - 1e-9, rise50 + 1e-9);
                    Assert.Equal(0.01, s.PeakAmplitude.Value, 4);
                    Assert.InRange(s.OnAmplitude.Value, 0.0097, 0.0099);
                    Assert.InRange(Math.Abs(s.PulseToPulseCarrierPhase.Value), 0, 1.0);
                    Assert.InRange(Math.Abs(s.PulseToPulseCarrierFreq.Value), 0, 1e3);
                    if (p < 9)
                    {
                        Assert.Equal(PulseValueStatus.Valid, s.RepetitionInt.Status);
                        Assert.Equal(PulseTrainSignal.Period, s.RepetitionInt.Value, 9);
                        Assert.Equal(1 / PulseTrainSignal.Period, s.RepetitionRate.Value, 0);
                        Assert.Equal(20.0, s.DutyCyclePct.Value, 1);
                        Assert.Equal(0.2, s.DutyCycle.Value, 3);
                        // energy of the trapezoid over the period
                        Assert.InRange(s.AverageTXAmplitude.Value, 0.01 * 0.1967 * 0.98, 0.01 * 0.1967 * 1.02);
                    }
                    else
                    {
                        Assert.NotEqual(PulseValueStatus.Valid, s.RepetitionInt.Status);
                    }
                }
            }
        }
    }
}
