using System;
using Xunit;
using Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// Phase noise as the analysis runs it. Only its option registers it with the GPRF factory, so
    /// it is made directly and readied on the RF source like the others: it takes the source's
    /// phase noise signal path, plans its acquisitions from the path's tuning requirements,
    /// searches the carrier, then acquires the offset band; trace and results read from its cells.
    /// </summary>
    public class PhaseNoiseMeasurementTests
    {
        const double Carrier = 1e9, Volts = 0.1;    // -10 dBm

        /// <summary>
        /// The carrier with white phase noise of density l (dBc/Hz): at sampling rate fs the
        /// phase takes independent Gaussian steps of variance 10^(l/10) fs.
        /// </summary>
        static IQArray NoisyCarrier(double center, double fs, int n, double l)
        {
            Random r = new Random(11);
            double sigma = Math.Sqrt(Math.Pow(10, l / 10) * fs);
            IQ[] iq = new IQ[n];
            for (int i = 0; i < n; i++)
            {
                double g = Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());
                double phase = 2 * Math.PI * (Carrier - center) * i / fs + sigma * g;
                iq[i].I = (float)(Volts * Math.Cos(phase));
                iq[i].Q = (float)(Volts * Math.Sin(phase));
            }
            return new IQArray(iq);
        }

        /// <summary>
        /// The mean noise density (dBc/Hz) of the trace points first to last; the points run in
        /// log steps of the offset, 200 a decade from the measurement's start.
        /// </summary>
        static double Density(IWaveform trace, int first, int last)
        {
            double sum = 0;
            for (int i = first; i <= last; i++)
            {
                sum += Math.Pow(10, trace[i].yMaximum / 10);
            }
            return 10 * Math.Log10(sum / (last - first + 1));
        }

        /// <summary>
        /// The phase noise measurement made primary, and the analysis timing told so, as the analysis
        /// control does, measuring offsets of 1 kHz to 100 kHz at the carrier, integrated from 1 kHz
        /// up to integrationStop.
        /// </summary>
        static PhaseNoiseMeasurement PrimaryPhaseNoise(GPRFRig rig, double integrationStop)
        {
            PhaseNoiseMeasurement pn = rig.Ready(new PhaseNoiseMeasurement(RSASystem.System));
            pn.Default(SaveSubset.All);
            pn.Primary = true;
            rig.Chain.Timing.PrimaryMeasurementChanged(pn);
            IPhaseNoiseParameters p = pn.Parameters;
            p.MeasurementFrequency.Value = Carrier;
            p.MeasurementFrequencyStop.Value = 100e3;
            p.MeasurementFrequencyStart.Value = 1e3;
            p.IntegrationFrequencyStop.Value = integrationStop;
            p.IntegrationFrequencyStart.Value = 1e3;
            return pn;
        }

        [Fact]
        public void CarrierWithWhitePhaseNoiseReadsItsDensityAtEachOffsetAndItsIntegratedPhaseNoise()
        {
            const double L = -100;
            using (GPRFRig rig = new GPRFRig())
            {
                // offsets of 1 kHz to 100 kHz, measured and integrated
                PhaseNoiseMeasurement pn = PrimaryPhaseNoise(rig, 100e3);

                // a carrier search, then the one band the signal path asks for
                ProcessDataResult result = rig.Run(pn, (center, fs, n) => NoisyCarrier(center, fs, n, L));
                Assert.Equal(2, pn.NumberAcquisitionsNeeded);
                Assert.Equal(ProcessDataResult.MeasCompleted, result);

                Assert.Equal(-10.0, pn.Results.CarrierPower.Value, 0.2);
                // each point averages the noise bins between its neighbours (one or two a side near
                // 1 kHz, some thirty near 100 kHz); a decade's mean rests on hundreds: within 0.5 dB
                IWaveform trace = pn.Results.Trace1.GetValue();
                Assert.Equal(401, trace.Count);
                Assert.Equal(L, Density(trace, 0, 200), 0.5);
                Assert.Equal(L, Density(trace, 200, 400), 0.5);

                // integrated over 1 to 100 kHz: sqrt(2 L 99 kHz) rad, from thousands of bins: within 5 %
                double rad = Math.Sqrt(2 * Math.Pow(10, L / 10) * 99e3);
                Assert.Equal(rad * 180 / Math.PI, pn.Results.PhaseNoise.Value, rad * 180 / Math.PI * 0.05);
                Assert.Equal(rad / (2 * Math.PI * Carrier), pn.Results.TotalJitter.Value, rad / (2 * Math.PI * Carrier) * 0.05);
            }
        }

        [Fact]
        public void IntegrationBandBeyondTheMeasurementBandKeepsTheDefaultTuningOverTheNextAcquisitions()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                // integrated up to 200 kHz, beyond the measured 100 kHz: no plan, the default tuning at the carrier
                PhaseNoiseMeasurement pn = PrimaryPhaseNoise(rig, 200e3);

                rig.Run(pn, (center, fs, n) => NoisyCarrier(center, fs, n, -100), 2);
                Assert.Equal(Carrier, rig.Source.Settings.CenterFrequency.Value);
            }
        }

        [Fact]
        public void SmoothedTraceIsTheMovingAverageOfTheTrace()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                PhaseNoiseMeasurement pn = PrimaryPhaseNoise(rig, 100e3);
                IPhaseNoiseParameters p = pn.Parameters;
                rig.Run(pn, (center, fs, n) => NoisyCarrier(center, fs, n, -100));
                IWaveform trace = pn.Results.Trace1.GetValue();

                // a smoothing count of 3: each point the mean of the seven trace points around it
                p.Traces.Trace1.SmoothingEnable.Value = true;
                p.Traces.Trace1.SmoothingCount.Value = 3;
                IWaveform smoothed = pn.Results.Trace1.GetValue();
                for (int i = 3; i < trace.Count - 3; i += 50)
                {
                    double sum = 0;
                    for (int j = i - 3; j <= i + 3; j++)
                    {
                        sum += trace[j].yMaximum;
                    }
                    Assert.Equal(sum / 7, smoothed[i].yMaximum, 3);
                }
            }
        }
    }
}
