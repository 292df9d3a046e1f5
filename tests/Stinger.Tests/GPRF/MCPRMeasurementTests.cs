using System;
using Xunit;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// MCPR as the analysis runs it. Only its option registers it with the GPRF factory, so it is
    /// made directly (as the factory would) and readied on the RF source like the others; set up,
    /// acquired at each segment it tunes to, its channel powers read from its result cells.
    /// </summary>
    public class MCPRMeasurementTests
    {
        const double Center = 1e9;

        [Fact]
        public void OptionOnlyMeasurementsAreNotRegisteredWithoutTheirOptions()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                Assert.Null(rig.Factory.CreateMeasurement(rig.Chain, "mcpr"));
                Assert.Null(rig.Factory.CreateMeasurement(rig.Chain, "phaseNoise"));
                Assert.NotNull(rig.Factory.CreateMeasurement(rig.Chain, "acpr"));
            }
        }

        [Fact]
        public void CarriersSumToTheReferenceAndTheGapAndAdjacentChannelsReadRelativeToIt()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                Type type = typeof(MeasurementsFactory).Assembly.GetType("Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.MCPRMeasurement");
                IACPRMeasurement mcpr = (IACPRMeasurement)rig.Ready((MeasurementBase)Activator.CreateInstance(type, RSASystem.System));
                // the channel bandwidths are bounded by the source's real-time bandwidth, which the
                // cells learn at the first setup (a preset before it clamps them): preset, set up, preset
                ((MeasurementBase)mcpr).Default(SaveSubset.All);
                ((MeasurementBase)mcpr).Setup();
                ((MeasurementBase)mcpr).Default(SaveSubset.All);
                // the default plan: mains M1..M4 3.84 MHz wide every 5 MHz (-7.5 to +7.5 MHz),
                // adjacent pairs at 12.5 and 17.5 MHz; M3 (+2.5 MHz) is the gap between carriers
                IAdvancedACPRParameters p = (IAdvancedACPRParameters)mcpr.Parameters;
                p.InactiveMains[2] = 1;

                // carriers in M1, M2 and M4 (M4 twice as strong), a band 30 dB below M1 in UA1
                double[] freqs = new double[0], amps = new double[0], phases = new double[0];
                Random r = new Random(7);
                foreach (double[] band in new[] { new[] { -7.5e6, 0.01 }, new[] { -2.5e6, 0.01 }, new[] { 7.5e6, 0.01 * Math.Sqrt(2) }, new[] { 12.5e6, 0.01 / Math.Sqrt(1000) } })
                {
                    double[] f, a, ph;
                    Signals.Band(Center + band[0] - 1.5e6, Center + band[0] + 1.5e6, 50e3, band[1], r, out f, out a, out ph);
                    freqs = Concat(freqs, f);
                    amps = Concat(amps, a);
                    phases = Concat(phases, ph);
                }
                rig.Run((MeasurementBase)mcpr, (center, fs, n) => Signals.Tones(center, fs, n, freqs, amps, phases));

                // one carrier: 61 tones of 10 mV; the reference is the active mains: 4 carriers' worth
                double carrier = Signals.Watts(61, 0.01);
                Assert.Equal(Signals.dBm(4 * carrier), dBm(mcpr.Results.ReferencePower), 0.3);
                Assert.Equal(Signals.dBm(carrier), dBm(mcpr.Results.GetChannelPower("M1")), 0.3);
                Assert.Equal(Signals.dBm(2 * carrier), dBm(mcpr.Results.GetChannelPower("M4")), 0.3);
                // the gap and the channels beside the carriers relative to the reference
                Assert.Equal(-30 - 10 * Math.Log10(4), 10 * Math.Log10(mcpr.Results.GetChannelPower("UA1").Value), 0.3);
                Assert.True(10 * Math.Log10(mcpr.Results.GetChannelPower("M3").Value) < -60);
                Assert.True(10 * Math.Log10(mcpr.Results.GetChannelPower("LA1").Value) < -60);
            }
        }

        static double dBm(IScalarResult power)
        {
            return ((ScalarResultCell)power).GetValue(UnitsType.dBm);
        }

        static double[] Concat(double[] a, double[] b)
        {
            double[] c = new double[a.Length + b.Length];
            a.CopyTo(c, 0);
            b.CopyTo(c, a.Length);
            return c;
        }
    }
}
