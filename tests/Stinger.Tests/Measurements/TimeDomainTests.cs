using System;
using Xunit;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The time-domain measurements as the analysis joins them (MeasurementsRig): a chirp or a
    /// burst at the RF input (around the analysis' 1.5 GHz centre), the traces and scalars read
    /// from the measurements' result cells.
    /// </summary>
    public class TimeDomainTests
    {
        const double Center = 1.5e9;

        /// <summary>A unit chirp from f0 Hz off the centre, rising by slope Hz/s.</summary>
        static MeasurementsRig.Signal Chirp(double f0, double slope)
        {
            return (center, fs, n) =>
            {
                IQ[] iq = new IQ[n];
                for (int i = 0; i < n; i++)
                {
                    double t = i / fs;
                    double ph = 2 * Math.PI * ((f0 + Center - center) * t + 0.5 * slope * t * t);
                    iq[i] = new IQ { I = (float)(0.1 * Math.Cos(ph)), Q = (float)(0.1 * Math.Sin(ph)) };
                }
                return new IQArray(iq);
            };
        }

        /// <summary>The trace point at the given fraction of the trace.</summary>
        static WaveformPoint At(IWaveformResult trace, double fraction)
        {
            IWaveform w = trace.GetValue();
            Assert.True(w.Count > 10, "points " + w.Count);
            return w[(int)(fraction * (w.Count - 1))];
        }

        /// <summary>The analysis length the user enters.</summary>
        static void Length(MeasurementsRig rig, double seconds)
        {
            using (rig.Db.BeginTransaction())
            {
                rig.Chain.Timing.LengthRequested.Value = seconds;
            }
        }

        /// <summary>A 0.1 V carrier (-10 dBm) on from 30 to 70 us, 0.001 V (-50 dBm) outside.</summary>
        static IQArray Burst(double center, double fs, int n)
        {
            IQ[] iq = new IQ[n];
            for (int i = 0; i < n; i++)
            {
                double t = i / fs;
                iq[i].I = (float)(t >= 30e-6 && t < 70e-6 ? 0.1 : 0.001);
            }
            return new IQArray(iq);
        }

        [Fact]
        public void BurstsOnAndOffLevelsAndTiming()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                IMagnitudeVsTimeMeasurement mag = (IMagnitudeVsTimeMeasurement)rig.Add<MeasurementBase>("magVsTime");
                Length(rig, 100e-6);
                rig.Run((MeasurementBase)mag, Burst);

                // the trace and scalars hold dBm (their base units)
                Assert.Equal(-50.0, At(mag.Results.Trace1, 0.1).yMaximum, 0.5);
                Assert.Equal(-10.0, At(mag.Results.Trace1, 0.5).yMaximum, 0.5);
                Assert.Equal(-50.0, At(mag.Results.Trace1, 0.9).yMaximum, 0.5);
                Assert.Equal(-10.0, mag.Results.Max.Value, 0.5);
                Assert.InRange(mag.Results.MaxLocation.Value, 30e-6, 70e-6);
                Assert.Equal(-50.0, mag.Results.Min.Value, 1.0);
            }
        }

        [Fact]
        public void MaxHoldTraceDetectsPeaksAndMinHoldTraceMinimums()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                IMagnitudeVsTimeMeasurement mag = (IMagnitudeVsTimeMeasurement)rig.Add<MeasurementBase>("magVsTime");

                Assert.Equal(TraceProcessing.MaxHold, mag.Parameters.Traces.Trace2.MultiTraceProcessing.Value);
                Assert.Equal(TraceDetection.PositivePeak, mag.Parameters.Traces.Trace2.Detection.Value);
                Assert.Equal(TraceProcessing.MinHold, mag.Parameters.Traces.Trace3.MultiTraceProcessing.Value);
                Assert.Equal(TraceDetection.NegativePeak, mag.Parameters.Traces.Trace3.Detection.Value);
            }
        }

        [Fact]
        public void FrequencyOverviewTunesAndSetsItsTimeRanges()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                IFrequencyOverviewMeasurement overview = (IFrequencyOverviewMeasurement)rig.Add<MeasurementBase>("frequencyoverview");
                Assert.Equal(ProcessDataResult.Success, rig.Run((MeasurementBase)overview, Chirp(1e6, 0)));

                // each setup tunes the RF input to 1 GHz and a 20 MHz span
                Assert.Equal(1e9, rig.Source.Settings.CenterFrequency.Value);
                Assert.Equal(20e6, rig.Source.Settings.Span.Value);
                Assert.Equal(new LineRange(50, 150), overview.Results.AnalysisTimeRange);
                Assert.Equal(new LineRange(100, 200), overview.Results.SpectrumTimeRange);
                Assert.Equal(new LineRange(50, 100), overview.Results.ResultsTimeRange);
            }
        }
    }
}
