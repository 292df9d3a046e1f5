using System;
using Xunit;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The spectrogram measurement as the analysis joins it (MeasurementsRig): records of a tone
    /// stepping in frequency (a chirp across records), the lines read from its result.
    /// </summary>
    public class SpectrogramMeasurementTests
    {
        [Fact]
        public void ChirpsLinesMoveInFrequency()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                ISpectrogramMeasurement ogram = (ISpectrogramMeasurement)rig.Add<MeasurementBase>("spectrogram");
                using (rig.Db.BeginTransaction())
                {
                    rig.Chain.MeasurementBandwidth.Value = 20e6;
                    // an RBW wider than the line's 25 kHz point spacing
                    SpectrumMeasurementsSharedParameterCells spectrum = MeasurementsFactory.GetSpecanSharedCells(rig.Chain).SpecanParameterCells;
                    spectrum.ResolutionBandwidthMode.Value = false;
                    spectrum.ResolutionBandwidth.Value = 100e3;
                    // the plot shows the newest ten lines
                    ogram.Parameters.VerticalRange.Value = 10;
                }
                for (int r = 0; r < 4; r++)
                {
                    double f = 1.5e9 - 6e6 + r * 4e6;
                    ProcessDataResult pr = rig.Run((MeasurementBase)ogram, SpectrumTests.Tone(f, 0.1));

                    // the newest line peaks at the tone
                    ISpectrogramResult result = ogram.Results.Trace;
                    SpectrogramLine line = result.GetLine(0);
                    Assert.True(line != null, pr + " " + result.RangeOfLines.First + " " + result.RangeOfLines.Last + " " + result.NumberOfLinesPerRecord);
                    int peak = 0;
                    for (int k = 1; k < line.Count; k++)
                        if (line[k] > line[peak]) peak = k;
                    Assert.Equal(f, line.XValue(peak), 50e3);
                    Assert.Equal(-10.0, line[peak], 1.0);
                }
            }
        }
    }
}
