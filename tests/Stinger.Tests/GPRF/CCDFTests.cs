using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// The CCDF measurement's DSP path (007 CCDFMeasurement: Init, Apply per record, GetCCDFResults,
    /// GetGaussianReference, GetGaussRefResults), driven through the wrapper because the
    /// measurement's base classes are not built yet.
    /// </summary>
    public class CCDFTests
    {
        const double Fs = 12.5e6;

        /// <summary>dB above average where the curve falls to the given percent.</summary>
        static double At(FloatArray x, FloatArray y, double percent)
        {
            for (int i = 1; i < y.Count; i++)
            {
                if (y[i - 1] >= percent && y[i] <= percent && y[i - 1] != y[i])
                {
                    return x[i - 1] + (x[i] - x[i - 1]) * (y[i - 1] - percent) / (y[i - 1] - y[i]);
                }
            }
            return double.NaN;
        }

        static CCDFAnalyzerDSP Setup()
        {
            CCDFAnalyzerDSP dsp = new CCDFAnalyzerDSP();
            int charge = 0;
            Assert.Equal(DSPLCcdfSetupReturn.Success, dsp.Init(1e9, Fs, 10e6, 10e6, ref charge));
            return dsp;
        }

        [Fact]
        public void GaussianNoiseFollowsTheGaussianReference()
        {
            using (CCDFAnalyzerDSP dsp = Setup())
            {
                Random r = new Random(7);
                // two records of complex Gaussian noise, accumulated
                for (int rec = 0; rec < 2; rec++)
                {
                    IQ[] iq = new IQ[200000];
                    for (int i = 0; i < iq.Length; i++)
                    {
                        double a = Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())), p = 2 * Math.PI * r.NextDouble();
                        iq[i].I = (float)(0.01 * a * Math.Cos(p));
                        iq[i].Q = (float)(0.01 * a * Math.Sin(p));
                    }
                    dsp.Apply(new IQArray(iq));
                }
                CCDFResultsBlk results = new CCDFResultsBlk();
                dsp.GetCCDFResults(results);
                dsp.GetGaussianReference();
                CCDFGaussRefBlk gauss = new CCDFGaussRefBlk();
                dsp.GetGaussRefResults(gauss);

                // average power of 0.01 V rms per component into 50 ohm: 2e-4/100 W = -27 dBm
                Assert.Equal(-27.0, results.avePwr, 0.1);
                Assert.Equal(100 / Math.E, results.avePwrProb, 0.5);
                foreach (double percent in new[] { 10.0, 1.0, 0.1 })
                {
                    Assert.Equal(At(gauss.xData, gauss.yData, percent), At(results.xData, results.yData, percent), 0.15);
                }
                Assert.Equal(10 * Math.Log10(Math.Log(100)), results.SixFactoryPointIndB(CCDFSixFactoryPointInPercent.CCDFSixFactoryPointAt1Percent), 0.15);
            }
        }

        [Fact]
        public void BeatingTonePairPeakToAverageIs3dB()
        {
            using (CCDFAnalyzerDSP dsp = Setup())
            {
                // two equal tones at +-1 MHz: an envelope of 2 cos, peak power twice the average
                IQ[] iq = new IQ[100000];
                for (int i = 0; i < iq.Length; i++)
                {
                    iq[i].I = (float)(0.1 * Math.Cos(2 * Math.PI * 1e6 * i / Fs));
                }
                dsp.Apply(new IQArray(iq));
                CCDFResultsBlk results = new CCDFResultsBlk();
                dsp.GetCCDFResults(results);
                Assert.Equal(3.01, results.peak2AveRatio, 0.05);
                Assert.Equal(DspPower(0.1 / Math.Sqrt(2)), results.avePwr, 0.1);

                // Reset starts a new accumulation: a constant envelope then has no peak above average
                dsp.Reset();
                for (int i = 0; i < iq.Length; i++)
                {
                    iq[i].I = (float)(0.1 * Math.Cos(2 * Math.PI * 1e6 * i / Fs));
                    iq[i].Q = (float)(0.1 * Math.Sin(2 * Math.PI * 1e6 * i / Fs));
                }
                dsp.Apply(new IQArray(iq));
                dsp.GetCCDFResults(results);
                Assert.Equal(0.0, results.peak2AveRatio, 0.01);
            }
        }

        [Fact]
        public void BandwidthWiderThanTheSpanIsOutOfRange()
        {
            using (CCDFAnalyzerDSP dsp = new CCDFAnalyzerDSP())
            {
                int charge = 0;
                Assert.Equal(DSPLCcdfSetupReturn.OutOfRange, dsp.Init(1e9, Fs, 5e6, 10e6, ref charge));
            }
        }

        /// <summary>dBm of a complex tone of amplitude a (volts) into 50 ohm.</summary>
        static double DspPower(double a)
        {
            return 10 * Math.Log10(a * a / 100 * 1000);
        }
    }
}
