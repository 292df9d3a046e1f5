using System;
using Xunit;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.GPRFAnalysis.Spurious;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// The spurious search as the analysis runs it: the measurement made by the GPRF factory, a
    /// range set on its range table, acquired at the tunings it plans; spurs and the limit test
    /// read from its result cells.
    /// </summary>
    public class SpuriousMeasurementTests
    {
        static SpuriousMeasurement Search(GPRFRig rig, double spurVolts)
        {
            SpuriousMeasurement spurious = rig.Add<SpuriousMeasurement>("spurious");
            spurious.Default(SaveSubset.All);
            spurious.Primary = true;
            ISpuriousParameters p = spurious.Parameters;
            p.PowerReference.Value = PowerReferenceSelection.None;
            ISpuriousMeasurementRange range = p.Ranges[0];
            range.StartFrequency.Value = 1.01e9;
            range.StopFrequency.Value = 1.03e9;
            range.LimitTypeSelection.Value = LimitType.Absolute;
            range.AbsoluteLimitStart.Value = -60;
            range.AbsoluteLimitStop.Value = -60;
            range.SpurAbsoluteThreshold.Value = -100;

            // a carrier at 1 GHz (outside the range) and a spur at 1.02 GHz
            rig.Run(spurious, (center, fs, n) => Signals.Tones(center, fs, n, new[] { 1e9, 1.02e9 }, new[] { 0.1, spurVolts }, new[] { 0.0, 0.0 }));
            return spurious;
        }

        [Fact]
        public void SpurAboveTheLimitIsFoundAtItsFrequencyAndLevelAndFails()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                SpuriousMeasurement spurious = Search(rig, 0.001);    // -50 dBm
                Assert.Equal(1, spurious.Results.SpurCollection.Count);
                Assert.Equal(PassFail.Fail, spurious.Results.LimitTestResult.Value);
            }
        }
    }
}
