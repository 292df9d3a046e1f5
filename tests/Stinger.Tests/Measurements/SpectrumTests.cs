/*
 * Drives the spectrum measurement through MeasurementsRig with fixed-seed complex noise and checks
 * how its detector traces and math trace relate. Parameters are written inside a database
 * transaction, and the rig's Run then feeds the Noise generator to the measurement. Two smaller
 * checks follow. A numeric entry control parses a bandwidth typed with units. A spectrogram line
 * is saved to XML and restored.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Stinger.Tests.HI;
using Xunit;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The spectrum measurement as the analysis joins it (MeasurementsRig): noise at the RF input,
    /// the detectors' traces read from the measurement's result cells.
    /// </summary>
    public class SpectrumTests
    {
        /// <summary>Complex Gaussian noise, 1 mV rms per component (fixed seed).</summary>
        static IQArray Noise(double center, double fs, int n)
        {
            // Seed 5 makes every run draw the same samples, so the average-spread threshold below
            // stays repeatable.
            Random r = new Random(5);
            IQ[] iq = new IQ[n];
            for (int i = 0; i < n; i++)
            {
                double m = Math.Sqrt(-2 * Math.Log(1 - r.NextDouble())), p = 2 * Math.PI * r.NextDouble();
                // Scaling by 0.001 gives each component a 1 mV standard deviation; center and fs
                // are ignored, so the noise is the same at any tuning or rate.
                iq[i] = new IQ { I = (float)(0.001 * m * Math.Cos(p)), Q = (float)(0.001 * m * Math.Sin(p)) };
            }
            return new IQArray(iq);
        }

        [Fact]
        public void PeakDetectorIsAboveNegativePeakAndTheMathTraceIsTheirDifference()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                ISpectrumAnalyzerMeasurement specan = (ISpectrumAnalyzerMeasurement)rig.Add<MeasurementBase>("specan");
                // All trace settings are made inside one transaction on the rig's database, ahead
                // of Run.
                using (rig.Db.BeginTransaction())
                {
                    rig.Chain.MeasurementBandwidth.Value = 20e6;
                    specan.Parameters.Traces.Trace1.Detection.Value = TraceDetection.PositivePeak;
                    specan.Parameters.Traces.Trace2.Enable.Value = true;
                    specan.Parameters.Traces.Trace2.Detection.Value = TraceDetection.NegativePeak;
                    specan.Parameters.Traces.Trace4.Enable.Value = true;
                    // Trace4 takes Trace1 as its left operand and Trace2 as its right; the loop
                    // checks it against left minus right within 0.01.
                    specan.Parameters.Traces.Trace4.LeftOperand.Value = TraceSelection.Trace1;
                    specan.Parameters.Traces.Trace4.RightOperand.Value = TraceSelection.Trace2;
                }
                rig.Run((MeasurementBase)specan, Noise);

                // several FFT bins fall in each trace point: on noise their peak is above their
                // minimum, and the math trace holds the difference
                IWaveform peak = specan.Results.Trace1.GetValue(), negative = specan.Results.Trace2.GetValue(), math = specan.Results.Trace4.GetValue();
                Assert.Equal(peak.Count, negative.Count);
                Assert.Equal(peak.Count, math.Count);
                double spread = 0;
                for (int i = 0; i < peak.Count; i++)
                {
                    // The index is passed as the message so a failing point names itself.
                    Assert.True(peak[i].yMaximum >= negative[i].yMaximum, i.ToString());
                    Assert.Equal(peak[i].yMaximum - negative[i].yMaximum, math[i].yMaximum, 0.01);
                    spread += peak[i].yMaximum - negative[i].yMaximum;
                }
                // The mean gap over all points must exceed 3 dB; detectors that returned the same
                // value would pass the per-point checks but fail here.
                Assert.True(spread / peak.Count > 3, spread / peak.Count + " dB");
            }
        }

        /// <summary>An RBW typed with its units, as in the BW tab's entry, is taken in Hz.</summary>
        [Fact]
        public void TypedRBWWithUnitsIsTakenInHertz()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            using (NumericEntryControlTests.Entry entry = new NumericEntryControlTests.Entry())
            {
                ISpectrumAnalyzerMeasurement specan = (ISpectrumAnalyzerMeasurement)rig.Add<MeasurementBase>("specan");
                entry.Parameter = specan.Parameters.ResolutionBandwidth;
                // The text carries its units; pressing Return commits it to the parameter, which
                // must then read 30000 Hz.
                entry.Text = "30 kHz";
                entry.Press(Keys.Return);
                Assert.Equal(30e3, specan.Parameters.ResolutionBandwidth.Value);
            }
        }

        /// <summary>A spectrogram line kept in dBmV, as a saved spectrogram stores it, restores its levels.</summary>
        [Fact]
        public void ASpectrogramLineInDbmVRestoresTheLevelsItSaved()
        {
            SpectrogramLine line = new SpectrogramLine();
            line.Units = UnitsType.dBmV;
            for (int i = 0; i < SpectrogramLine.Length; i++)
                line.SetPoint(i, -30);
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Line");
                line.Save(writer);
                writer.WriteEndElement();
            }
            // ReadStartElement steps past the wrapper element, so Restore starts at the content
            // that Save wrote.
            XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
            reader.ReadStartElement("Line");
            SpectrogramLine restored = new SpectrogramLine();
            restored.Restore(reader);

            FloatArray points = new FloatArray(SpectrogramLine.Length);
            points.Count = SpectrogramLine.Length;
            // The restored line is read in dBm; point 400 is one of the Length points that were
            // all set to -30.
            restored.GetSpectrum(points, UnitsType.dBm);
            Assert.Equal(-30.0, points[400], 1);
        }
    }
}
