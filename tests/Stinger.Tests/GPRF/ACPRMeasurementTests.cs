using System;
using Xunit;
using Zalrotor.RF.Lancer.GPRFAnalysis.ACPR;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// Channel power and ACPR as the analysis runs it: the measurement made by the GPRF factory and
    /// defaulted, set up on the RF source, acquiring each segment it tunes to, its channel powers
    /// read from its result cells.
    /// </summary>
    public class ACPRMeasurementTests
    {
        const double Center = 1e9;

        [Fact]
        public void NoiseLikeMainChannelGivesItsPowerAndQuietAdjacentChannelsAreFarBelow()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                IACPRMeasurement acpr = (IACPRMeasurement)rig.Add<MeasurementBase>("acpr");
                ((MeasurementBase)acpr).Default(SaveSubset.All);
                IBasicACPRParameters p = (IBasicACPRParameters)acpr.Parameters;
                p.ChannelSpacing.Value = 5e6;
                p.ChannelBandwidth.Value = 3.84e6;
                p.RBW.Value = 30e3;

                double[] f, a, ph;
                Signals.Band(Center - 1.5e6, Center + 1.5e6, 50e3, 0.01, new Random(3), out f, out a, out ph);
                rig.Run((MeasurementBase)acpr, (center, fs, n) => Signals.Tones(center, fs, n, f, a, ph));

                // the main channel is the reference: the band's power; adjacent channels more than 60 dB below it
                Assert.Equal(Signals.dBm(Signals.Watts(f.Length, 0.01)), acpr.Results.ReferencePower.Value, 0.3);
                double main = acpr.Results.GetChannelPower("M").Value;
                Assert.True(10 * Math.Log10(acpr.Results.GetChannelPower("LA1").Value / main) < -60);
                Assert.True(10 * Math.Log10(acpr.Results.GetChannelPower("UA1").Value / main) < -60);
            }
        }
    }
}
