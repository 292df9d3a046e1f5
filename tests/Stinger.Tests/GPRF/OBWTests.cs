using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// Occupied bandwidth through OBW_DSP as OBWMeasurement drives it (Init, AddData per window,
    /// AddDataEnd, GetOBWResults, GetXdBBWResults, GetFrequencyErrorResult, GetSpectrum); the
    /// measurement's base classes are not built yet.
    /// </summary>
    public class OBWTests
    {
        [Fact]
        public void FlatBandOf2MHzOccupies99PercentIn2MHz()
        {
            const double cf = 2.4e9, fs = 12.5e6;
            using (OBW_DSP dsp = new OBW_DSP())
            {
                int window;
                double rbw;
                dsp.Init(out window, out rbw, cf, fs, 8e6, 10e6, 10e3, false, 0, 99f, 26f, false, 1, false);
                Assert.Equal(10e3, rbw, 1e3);

                // a flat band from +0.2 to +2.2 MHz off the centre, two windows
                double[] f, a, p;
                Signals.Band(cf + 0.2e6, cf + 2.2e6, 10e3, 0.01, new Random(1), out f, out a, out p);
                IQArray iq = Signals.Tones(cf, fs, 2 * window, f, a, p);
                for (int w = 0; w < 2; w++)
                {
                    IQ[] part = new IQ[window];
                    for (int i = 0; i < window; i++) part[i] = iq[w * window + i];
                    dsp.AddData(new IQArray(part));
                }
                Assert.Equal(DSPLErrorCode.DSPLSuccess, dsp.AddDataEnd());

                float bw, power, left, leftPower, right, rightPower;
                dsp.GetOBWResults(out bw, out power, out left, out leftPower, out right, out rightPower);
                Assert.Equal(2e6, bw, 50e3);
                Assert.Equal(cf + 0.2e6, left, 50e3);
                Assert.Equal(cf + 2.2e6, right, 50e3);
                Assert.Equal(Signals.dBm(Signals.Watts(f.Length, 0.01)), power, 0.3);

                float error;
                dsp.GetFrequencyErrorResult(out error);
                Assert.Equal(1.2e6, error, 50e3);

                float xbw, peak, xleft, xright;
                dsp.GetXdBBWResults(out xbw, out peak, out xleft, out xright);
                Assert.Equal(2e6, xbw, 50e3);

                FloatArray spectrum = new FloatArray();
                dsp.GetSpectrum(spectrum);
                Assert.Equal(10e6, spectrum.Count * fs / window, 50e3);
            }
        }
    }
}
