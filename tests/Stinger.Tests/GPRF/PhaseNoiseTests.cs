using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// Phase noise through PhaseNoiseWrapper as PhaseNoiseMeasurement drives it (settings,
    /// CreateMeasurementPlan, carrier search, BeginSweep, AddData and GetTuningTrace per segment,
    /// EndSweep and the results); the measurement's base classes are not built yet.
    /// </summary>
    public class PhaseNoiseTests
    {
        [Fact]
        public void CarrierWithWhitePhaseNoiseReadsItsNoiseDensityAndIntegratedPhaseNoise()
        {
            const double fs = 312.5e3, sigma = 0.01, carrier = 1e9;
            // a -10 dBm carrier whose phase carries white noise of sigma rad per sample:
            // L(f) = sigma^2 / fs, about -95 dBc/Hz
            Random r = new Random(11);
            IQ[] samples = new IQ[16 * 4096];
            for (int i = 0; i < samples.Length; i++)
            {
                double g = Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());
                samples[i].I = (float)(0.1 * Math.Cos(sigma * g));
                samples[i].Q = (float)(0.1 * Math.Sin(sigma * g));
            }
            IQArray iq = new IQArray(samples);
            double expected = 10 * Math.Log10(sigma * sigma / fs);

            using (PhaseNoiseWrapper dsp = new PhaseNoiseWrapper())
            {
                dsp.SetAverageCount(1);
                dsp.SetTraceBandwidth(1e3, 100e3);
                dsp.SetIntegrationBandwidth(1e3, 100e3);
                dsp.SetCarrierTracking(false);
                dsp.SetTracePointsPerDecade(10);
                TraceGroup[] groups = dsp.CreateMeasurementPlan(new[] { new PhaseNoiseBandRequirements(1e3, 100e3, 250e3, fs, true) }, null, carrier);
                TraceSegment segment = groups[0].Segments[0];
                Assert.Equal(0, segment.TraceOffset);

                int carrierSamples = dsp.SetCarrierMeasurementParameters(carrier, fs, -40f);
                double frequencyError;
                float carrierPower;
                Assert.True(dsp.MeasureCarrier(iq, fs, out frequencyError, out carrierPower));
                Assert.Equal(-10.0, 10 * Math.Log10(carrierPower * 1000), 0.2);
                Assert.Equal(0.0, frequencyError, 10.0);

                dsp.BeginSweep();
                dsp.AddData(iq, fs, segment.GroupIndex, 0);
                FloatArray trace = new FloatArray();
                dsp.GetTuningTrace(trace, segment.GroupIndex, 0, DetectorType.VideoAverage);
                Assert.Equal(21, trace.Count);
                foreach (int point in new[] { 2, 10, 18 })
                {
                    Assert.Equal(expected, trace[point], 1.5);
                }
                dsp.EndSweep();

                // integrated over 1 to 100 kHz: sqrt(2 L 99 kHz) rad
                double rad = Math.Sqrt(2 * sigma * sigma / fs * 99e3);
                Assert.Equal(rad * 180 / Math.PI, dsp.GetPhaseNoise(), rad * 180 / Math.PI * 0.1);
                Assert.Equal(rad / (2 * Math.PI * carrier), dsp.GetTotalJitter(), rad / (2 * Math.PI * carrier) * 0.1);
            }
        }
    }
}
