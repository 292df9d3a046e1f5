using System;
using Xunit;
using Zalrotor.RF.Lancer.GPRFAnalysis.CCDF;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// The CCDF measurement as the analysis runs it: made by the GPRF factory, set up on the RF
    /// source, fed acquisitions, its curves and scalars read from its result cells.
    /// </summary>
    public class CCDFTests
    {
        /// <summary>dB above average where a curve falls to the given percent.</summary>
        static double At(IWaveformResult curve, double percent)
        {
            for (int i = 1; i < curve.Count; i++)
            {
                WaveformPoint a = curve[i - 1], b = curve[i];
                if (a.yMaximum >= percent && b.yMaximum <= percent && a.yMaximum != b.yMaximum)
                {
                    return a.x + (b.x - a.x) * (a.yMaximum - percent) / (a.yMaximum - b.yMaximum);
                }
            }
            return double.NaN;
        }

        static ICCDFMeasurement Run(GPRFRig rig, GPRFRig.Signal signal)
        {
            MeasurementBase ccdf = rig.Add<MeasurementBase>("ccdf");
            ((ICCDFMeasurement)ccdf).Parameters.MeasurementBandwidth.Value = 10e6;
            rig.Run(ccdf, signal);
            return (ICCDFMeasurement)ccdf;
        }

        [Fact]
        public void GaussianNoiseFollowsTheGaussianReference()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                Random r = new Random(7);
                ICCDFMeasurement ccdf = Run(rig, (center, fs, n) =>
                {
                    IQ[] iq = new IQ[n];
                    for (int i = 0; i < n; i++)
                    {
                        double a = Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())), p = 2 * Math.PI * r.NextDouble();
                        iq[i].I = (float)(0.01 * a * Math.Cos(p));
                        iq[i].Q = (float)(0.01 * a * Math.Sin(p));
                    }
                    return new IQArray(iq);
                });

                // 0.01 V rms per component into 50 ohm: 2e-4/100 W = -27 dBm
                Assert.Equal(-27.0, ccdf.Results.AveragePower.Value, 0.2);
                foreach (double percent in new[] { 10.0, 1.0 })
                {
                    Assert.Equal(At(ccdf.Results.Trace3, percent), At(ccdf.Results.Trace1, percent), 0.2);
                }
            }
        }

        [Fact]
        public void BeatingTonePairPeakToAverageIs3dB()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                // two equal tones at +-1 MHz: an envelope of 2 cos, peak power twice the average
                ICCDFMeasurement ccdf = Run(rig, (center, fs, n) =>
                    Signals.Tones(center, fs, n, new[] { center - 1e6, center + 1e6 }, new[] { 0.05, 0.05 }, new[] { 0.0, 0.0 }));
                Assert.Equal(3.01, ccdf.Results.PeakToAverage.Value, 0.1);
            }
        }
    }
}
