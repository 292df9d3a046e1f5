using System;
using Xunit;
using Zalrotor.RF.Lancer.GPRFAnalysis.OBW;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// Occupied bandwidth as the analysis runs it: the OBW measurement made by the GPRF factory,
    /// set up on the RF source, fed an acquisition, its results read from its result cells.
    /// </summary>
    public class OBWTests
    {
        [Fact]
        public void FlatBandOf2MHzOccupies99PercentIn2MHz()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                OBWMeasurement obw = rig.Add<OBWMeasurement>("obw");
                double cf = rig.Chain.MeasurementFrequency.Value;
                obw.Parameters.Span.Value = 10e6;
                obw.Parameters.MeasurementBandwidth.Value = 8e6;
                obw.Parameters.RBW.Value = 10e3;

                // a flat band from +0.2 to +2.2 MHz off the centre
                double[] f, a, p;
                Signals.Band(cf + 0.2e6, cf + 2.2e6, 10e3, 0.01, new Random(1), out f, out a, out p);
                rig.Run(obw, (center, fs, n) => Signals.Tones(center, fs, n, f, a, p));

                Assert.Equal(2e6, obw.Results.OBW.Bandwidth.Value, 50e3);
                Assert.Equal(cf + 0.2e6, obw.Results.OBW.LeftFrequency.Value, 50e3);
                Assert.Equal(cf + 2.2e6, obw.Results.OBW.RightFrequency.Value, 50e3);
                Assert.Equal(Signals.dBm(Signals.Watts(f.Length, 0.01)), obw.Results.OBW.ReferencePower.Value, 0.5);
                Assert.Equal(1.2e6, obw.Results.FrequencyError.Value, 50e3);
            }
        }
    }
}
