using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Beltara.Scope.WaveformIO;
using Stinger.Tests.Start;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using static Stinger.Tests.Chain.GeneralSignalViewsTests;

namespace Stinger.Tests.Chain
{
    /// <summary>
    /// The RF power, pulse and digital demod views in the running system's analysis chain, on
    /// files the scope stand-in plays: a QPSK carrier, a pulsed carrier and a tone. The views of a
    /// plug-in are added as the remote interface adds them, set as a user sets them (a setting
    /// each panel refuses included), and their results are read from the measurements.
    /// </summary>
    [Collection("Scope")]
    public class RFViewsTests
    {
        const double SampleRate = 100e6;
        const double Carrier = 20e6;
        const double SymbolRate = 1e6;
        const double Rolloff = 0.35;
        const double PulseWidth = 10e-6;
        const double PulsePeriod = 50e-6;

        /// <summary>The running system playing the file; the test gets the chain and a measurement lookup.</summary>
        sealed class Chain : IDisposable
        {
            readonly string dir = Path.Combine(Path.GetTempPath(), "rfviews-" + Guid.NewGuid());
            readonly string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");
            readonly RunningSystem running;
            public readonly IAnalysis Analysis;
            public readonly ILancerAnalysisParameters Parameters;
            public readonly IAnalysisChainParameter Views;

            public Chain(string file, double[] samples, double sampleRate)
            {
                Directory.CreateDirectory(dir);
                NormalizedVector v = new NormalizedVector(samples);
                v.Horizontal.Spacing = 1 / sampleRate;
                v.Horizontal.Units = "s";
                v.Vertical.Units = "V";
                Writer.Write(v, Path.Combine(dir, file));
                Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", Path.Combine(dir, file));
                running = new RunningSystem(Path.Combine(dir, "persist.xml"));
                Analysis = running.System.Analyses.GetAnalysisInstance(running.System.Analyses.InstantiatedAnalyses[0]);
                Parameters = (ILancerAnalysisParameters)Analysis.SystemParameters;
                Views = running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]);
                Wait("analysis running", () => Analysis.SystemParameters.Run.Value, () => "stopped");
            }

            public IMeasurement this[string id]
            {
                get { return running.System.Analyses.GetMeasurement(Analysis.ID, id); }
            }

            /// <summary>Adds the views, as the remote interface does, once the center frequency is set.</summary>
            public void Add(double frequency, params string[] views)
            {
                Parameters.MeasurementFrequency.Value = frequency;
                foreach (string view in views)
                    Assert.Equal(SetVal.OK, Views.RequestAddMeasurementView(view + "|0", false));
                Wait("views in the chain", () => views.All(id => this[id] != null), () => string.Join(",", Views.MeasurementViews));
            }

            /// <summary>Saves the setup as the File menu does, makes the change, then recalls the setup.</summary>
            public void Recall(Action change)
            {
                SaveSubset setup = SaveSubset.SavedSetup | SaveSubset.SavedSetupActiveWindow;
                running.System.Save(Path.Combine(dir, "views.Setup"), setup, running.System.AnalysisChains.ActiveAnalysis);
                change();
                running.System.Restore(Path.Combine(dir, "views.Setup"), setup, running.System.AnalysisChains.ActiveAnalysis);
            }

            public void Dispose()
            {
                try
                {
                    running.Dispose();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
                    Directory.Delete(dir, true);
                }
            }
        }

        static void Wait(string what, Func<bool> condition, Func<string> state)
        {
            string last = "";
            if (!RunningSystem.WaitFor(delegate
            {
                try
                {
                    return condition();
                }
                catch (Exception e)
                {
                    last = e.Message;
                    return false;
                }
            }, 30))
                Assert.Fail(what + ": " + Safe(state) + " " + last);
        }

        static string Safe(Func<string> state)
        {
            try
            {
                return state();
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        static double Value(object o, string path)
        {
            object v = Read(o, path);
            return v is IScalarResult ? ((IScalarResult)v).Value : ((INumericParameter)v).Value;
        }

        static INumericParameter Setting(object o, string path)
        {
            return (INumericParameter)Read(o, path);
        }

        static void Choose(object o, string path, string member)
        {
            object cell = Read(o, path);
            PropertyInfo value = cell.GetType().GetProperty("Value");
            value.SetValue(cell, Enum.Parse(value.PropertyType, member), null);
        }

        /// <summary>The settings a plug-in's views share (its factory's GetXxxParameters).</summary>
        static object Shared(IMeasurement measurement, IAnalysis analysis, string factory, string method)
        {
            return measurement.GetType().Assembly.GetType(factory).GetMethod(method).Invoke(null, new object[] { analysis });
        }

        /// <summary>dB above the average power where the curve (its probability in dB against dB) falls to the percent.</summary>
        static double At(IWaveformResult curve, double percent)
        {
            double level = dB(percent / 100);
            for (int i = 1; i < curve.Count; i++)
            {
                WaveformPoint a = curve[i - 1], b = curve[i];
                if (a.yMaximum >= level && b.yMaximum <= level && a.yMaximum != b.yMaximum)
                    return a.x + (b.x - a.x) * (a.yMaximum - level) / (a.yMaximum - b.yMaximum);
            }
            return double.NaN;
        }

        static string Describe(IWaveformResult w)
        {
            if (w.Count == 0)
                return "none";
            WaveformPoint peak = w[0];
            for (int i = 1; i < w.Count; i++)
                if (w[i].yMaximum > peak.yMaximum)
                    peak = w[i];
            return peak.yMaximum + " at " + peak.x;
        }

        static double dB(double ratio)
        {
            return 10 * Math.Log10(ratio);
        }

        // 0.1 V at the carrier, 200,000 samples
        static double[] CarrierTone()
        {
            double[] tone = new double[200000];
            for (int i = 0; i < tone.Length; i++)
                tone[i] = 0.1 * Math.Cos(2 * Math.PI * Carrier * i / SampleRate);
            return tone;
        }

        /// <summary>
        /// A QPSK carrier at 20 MHz, 1 Msym/s, raised-cosine shaped (roll-off 0.35), sampled at
        /// 100 MS/s, -10 dBm: its symbols repeat, so the scope's playback wraps without a seam.
        /// envelope gets the power of each sample relative to the average. A symbol may be sent
        /// 10 % too strong, the pulses may be root raised-cosine, and sent gets the symbols.
        /// </summary>
        static double[] Qpsk(int symbols, out double[] envelope, int strong = -1, bool root = false, int[] sent = null)
        {
            int perSymbol = (int)(SampleRate / SymbolRate);
            Random r = new Random(7);
            double[] si = new double[symbols], sq = new double[symbols];
            for (int k = 0; k < symbols; k++)
            {
                int b = r.Next(4);
                if (sent != null)
                    sent[k] = b;
                si[k] = ((b & 1) == 0 ? 1 : -1) * (k == strong ? 1.1 : 1);
                sq[k] = ((b & 2) == 0 ? 1 : -1) * (k == strong ? 1.1 : 1);
            }
            int n = symbols * perSymbol;
            double[] i = new double[n], q = new double[n];
            double power = 0;
            for (int m = 0; m < n; m++)
            {
                for (int k = m / perSymbol - 16; k <= m / perSymbol + 16; k++)
                {
                    double t = (double)m / perSymbol - k, h;
                    if (root)
                        h = RootRaisedCosine(t);
                    else if (Math.Abs(t) < 1e-12)
                        h = 1;
                    else if (Math.Abs(Math.Abs(2 * Rolloff * t) - 1) < 1e-9)
                        h = Math.PI / 4 * Math.Sin(Math.PI * t) / (Math.PI * t);
                    else
                        h = Math.Sin(Math.PI * t) / (Math.PI * t) * Math.Cos(Math.PI * Rolloff * t) / (1 - 4 * Rolloff * Rolloff * t * t);
                    int s = (k % symbols + symbols) % symbols;
                    i[m] += si[s] * h;
                    q[m] += sq[s] * h;
                }
                power += i[m] * i[m] + q[m] * q[m];
            }
            // a real carrier of amplitude A holds A^2/100 W: -10 dBm on average
            double gain = Math.Sqrt(1e-4 * 100 / (power / n));
            double[] x = new double[n];
            envelope = new double[n];
            for (int m = 0; m < n; m++)
            {
                double a = 2 * Math.PI * Carrier * m / SampleRate;
                x[m] = gain * (i[m] * Math.Cos(a) - q[m] * Math.Sin(a));
                envelope[m] = (i[m] * i[m] + q[m] * q[m]) / (power / n);
            }
            return x;
        }

        /// <summary>The root raised-cosine pulse t symbols from its middle.</summary>
        internal static double RootRaisedCosine(double t)
        {
            double a = Rolloff;
            if (Math.Abs(t) < 1e-12)
                return 1 - a + 4 * a / Math.PI;
            if (Math.Abs(Math.Abs(4 * a * t) - 1) < 1e-9)
                return a / Math.Sqrt(2) * ((1 + 2 / Math.PI) * Math.Sin(Math.PI / (4 * a)) + (1 - 2 / Math.PI) * Math.Cos(Math.PI / (4 * a)));
            return (Math.Sin(Math.PI * t * (1 - a)) + 4 * a * t * Math.Cos(Math.PI * t * (1 + a))) / (Math.PI * t * (1 - 16 * a * a * t * t));
        }

        [Fact]
        public void RFPowerViewsMeasureTheQpskCarrier()
        {
            double[] envelope;
            double[] file = Qpsk(1500, out envelope);
            // the envelope's CCDF: dB above average exceeded by 1 % and 0.1 % of the samples
            double[] sorted = envelope.OrderByDescending(p => p).ToArray();
            double at1 = dB(sorted[sorted.Length / 100]), at01 = dB(sorted[sorted.Length / 1000]), peak = dB(sorted[0]);

            using (Chain chain = new Chain("qpsk.wfm", file, SampleRate))
            {
                chain.Add(Carrier, "acpr", "mcpr", "ccdf", "obw");
                IMeasurement acpr = chain["acpr"], mcpr = chain["mcpr"], ccdf = chain["ccdf"], obw = chain["obw"];
                // a channel's power: in the analysis's power units (dBm) for the reference channels
                // (the main ones), in dB below them for the others
                Func<IMeasurement, string, double> power = (m, channel) => ((IScalarResult)Call(Read(m, "Results"), "GetChannelPower", channel)).Value;

                // the 3.84 MHz main channel holds the carrier; the channels 5 MHz off are empty
                Wait("ACPR", () => Math.Abs(Value(acpr, "Results.ReferencePower") + 10) < 0.5 && Math.Abs(power(acpr, "M") + 10) < 0.5 &&
                    power(acpr, "UA1") < -50 && power(acpr, "LA1") < -50,
                    () => Value(acpr, "Results.ReferencePower") + " dBm, " + power(acpr, "LA1") + " / " + power(acpr, "UA1"));

                Wait("CCDF", () => Math.Abs(Value(ccdf, "Results.AveragePower") + 10) < 0.3 && Math.Abs(Value(ccdf, "Results.Tabular1Percent") - at1) < 0.3 &&
                    Math.Abs(Value(ccdf, "Results.Tabular0Point1Percent") - at01) < 0.3 && Math.Abs(Value(ccdf, "Results.PeakToAverage") - peak) < 0.5 &&
                    Math.Abs(At((IWaveformResult)Read(ccdf, "Results.Trace1"), 1) - at1) < 0.3,
                    () => Value(ccdf, "Results.AveragePower") + " dBm, 1 % " + Value(ccdf, "Results.Tabular1Percent") + " (" + at1 + "), 0.1 % " +
                        Value(ccdf, "Results.Tabular0Point1Percent") + " (" + at01 + "), peak " + Value(ccdf, "Results.PeakToAverage") + " (" + peak + ")");
                // trace 3 is the CCDF of Gaussian noise
                IWaveformResult gaussian = (IWaveformResult)Read(ccdf, "Results.Trace3");
                Assert.Equal(dB(Math.Log(10)), At(gaussian, 10), 1);
                // the CCDF plot's fixed range (0..20 dB, 100 % .. 0.0001 % as 0..-60 dB) holds the curve it draws
                using (Zalrotor.RF.RSA.HI.Plot plot = (Zalrotor.RF.RSA.HI.Plot)Activator.CreateInstance(ccdf.GetType().Assembly.GetType("Zalrotor.RF.Lancer.GPRFAnalysis.CCDF.CCDFPlot")))
                {
                    plot.GetType().GetProperty("Parameters").SetValue(plot, Read(ccdf, "Parameters"), null);
                    IWaveform curve = ((IWaveformResult)Read(ccdf, "Results.Trace1")).GetValue();
                    Assert.True(Enumerable.Range(0, curve.Count).All(k => plot.XMin <= curve[k].x && curve[k].x <= plot.XMax && plot.YMin <= curve[k].yMaximum && curve[k].yMaximum <= plot.YMax),
                        "plot " + plot.YMin + ".." + plot.YMax + "; curve " + Describe((IWaveformResult)Read(ccdf, "Results.Trace1")));
                }

                // 99 % of a raised-cosine spectrum (roll-off 0.35) lies within 1.055 times the symbol rate
                Wait("OBW", () => Math.Abs(Value(obw, "Results.OBW.Bandwidth") - 1.055e6) < 0.08e6 &&
                    Math.Abs(Value(obw, "Results.OBW.LeftFrequency") - (Carrier - 0.528e6)) < 0.06e6 && Math.Abs(Value(obw, "Results.OBW.ReferencePower") + 10) < 0.5,
                    () => Value(obw, "Results.OBW.Bandwidth") + " from " + Value(obw, "Results.OBW.LeftFrequency") + ", " + Value(obw, "Results.OBW.ReferencePower") + " dBm");

                // the ACPR view's plot takes its coordinate range from the measurement's scale: it
                // holds the spectrum trace, at this setting and the next
                Action plotHoldsTrace = delegate
                {
                    using (Zalrotor.RF.RSA.HI.Plot plot = (Zalrotor.RF.RSA.HI.Plot)Activator.CreateInstance(acpr.GetType().Assembly.GetType("Zalrotor.RF.Lancer.GPRFAnalysis.ACPR.ACPRPlot")))
                    {
                        plot.GetType().GetProperty("Parameters").SetValue(plot, Read(acpr, "Parameters"), null);
                        plot.GetType().GetProperty("Results").SetValue(plot, Read(acpr, "Results"), null);
                        IWaveform trace = ((IWaveformResult)Read(acpr, "Results.SpectrumTrace")).GetValue();
                        double first, last;
                        trace.GetXRange(out first, out last);
                        double peak = Enumerable.Range(0, trace.Count).Max(k => trace[k].yMaximum);
                        Assert.True(plot.XMin <= first + 1 && last - 1 <= plot.XMax && plot.YMin < peak && peak < plot.YMax,
                            "plot " + plot.XMin + ".." + plot.XMax + " Hz, " + plot.YMin + ".." + plot.YMax + " dBm; trace " + first + ".." + last + " Hz, peak " + peak + " dBm");
                    }
                };
                plotHoldsTrace();

                // another setting: 1 MHz channels 1 MHz apart, averaged over 50 spectra (a few dozen
                // symbols' spectrum scatters by some dB); 97.8 % of the carrier's power lies in the
                // main channel, 1.1 % in each channel beside it
                Setting(acpr, "Parameters.ChannelBandwidth").Value = 1e6;
                Setting(acpr, "Parameters.ChannelSpacing").Value = 1e6;
                Setting(acpr, "Parameters.Averages").Value = 50;
                Choose(acpr, "Parameters.AverageMode", "FreqDomain");
                Wait("ACPR at 1 MHz", () => Math.Abs(Value(acpr, "Results.ReferencePower") + 10.1) < 0.5 &&
                    Math.Abs(power(acpr, "UA1") + 19.6) < 1 && Math.Abs(power(acpr, "LA1") + 19.6) < 1,
                    () => Value(acpr, "Results.ReferencePower") + " dBm, " + power(acpr, "LA1") + " / " + power(acpr, "UA1") + " dB");
                plotHoldsTrace();
                // a channel wider than the acquisition is refused: the bandwidth stops at what the
                // acquisition holds
                INumericParameter bandwidth = Setting(acpr, "Parameters.ChannelBandwidth");
                bandwidth.Value = 100e6;
                Assert.InRange(bandwidth.Value, 1e6, 40e6);
                bandwidth.Value = 1e6;

                Setting(obw, "Parameters.PercentPower").Value = 150;
                Assert.Equal(99.9, Setting(obw, "Parameters.PercentPower").Value);
                // a 500 kHz measurement bandwidth holds the flat middle of the carrier's spectrum,
                // 55 % of its power
                Setting(ccdf, "Parameters.MeasurementBandwidth").Value = 0.5e6;
                Wait("CCDF at 500 kHz", () => Math.Abs(Value(ccdf, "Results.AveragePower") - (-10 + dB(0.548))) < 0.4, () => Value(ccdf, "Results.AveragePower") + " dBm");
                Setting(ccdf, "Parameters.MeasurementBandwidth").Value = -1;
                Assert.InRange(Setting(ccdf, "Parameters.MeasurementBandwidth").Value, 1.0, 10e6);
                Setting(ccdf, "Parameters.MeasurementBandwidth").Value = 10e6;

                // another setting: 22.5 MHz, so that the second of the four MCPR carriers is the QPSK
                // carrier, and the OBW finds it 2.5 MHz below the center, 99.9 % of it within 1.17 MHz
                chain.Parameters.MeasurementFrequency.Value = 22.5e6;
                Wait("MCPR", () => Math.Abs(power(mcpr, "M2") + 10) < 0.5 && Math.Abs(Value(mcpr, "Results.ReferencePower") + 10) < 0.5 &&
                    new[] { "M1", "M3", "M4" }.All(c => power(mcpr, c) < -50) && power(mcpr, "LA1") < -40 && power(mcpr, "UA1") < -40,
                    () => "reference " + Value(mcpr, "Results.ReferencePower") + " dBm; M1..M4 " + string.Join(" ", new[] { "M1", "M2", "M3", "M4" }.Select(c => power(mcpr, c))));
                Wait("OBW at 22.5 MHz", () => Math.Abs(Value(obw, "Results.FrequencyError") + 2.5e6) < 0.06e6 &&
                    Math.Abs(Value(obw, "Results.OBW.Bandwidth") - 1.17e6) < 0.08e6,
                    () => Value(obw, "Results.FrequencyError") + " Hz, " + Value(obw, "Results.OBW.Bandwidth") + " Hz");
                Wait("CCDF at 22.5 MHz", () => Math.Abs(Value(ccdf, "Results.AveragePower") + 10) < 0.3, () => Value(ccdf, "Results.AveragePower") + " dBm");
                Assert.True(chain.Analysis.SystemParameters.Run.Value);
            }
        }

        [Fact]
        public void SpuriousSearchFindsTheToneAndTestsItsLimit()
        {
            // a 0.1 V tone at 101 MHz (-10 dBm), sampled at 1 GS/s
            double[] tone = new double[200000];
            for (int i = 0; i < tone.Length; i++)
                tone[i] = 0.1 * Math.Cos(2 * Math.PI * 101e6 * i / 1e9);
            using (Chain chain = new Chain("tone.wfm", tone, 1e9))
            {
                chain.Add(100e6, "spurious");
                IMeasurement spurious = chain["spurious"];
                object range = Call(Read(spurious, "Parameters.Ranges"), "GetRange", "A");
                Setting(range, "StartFrequency").Value = 90e6;
                Setting(range, "StopFrequency").Value = 110e6;
                object spurs = Read(spurious, "Results.SpurCollection");
                Func<string> state = () => Read(spurs, "Count") + " spurs, limit " + Read(spurious, "Results.LimitTestResult.Value") +
                    ", trace peak " + Describe((IWaveformResult)Read(spurious, "Results.Waveform"));

                // the tone is a spur above the -50 dBm limit of the range
                Wait("spur", () => (int)Read(spurs, "Count") == 1 && (PassFail)Read(spurious, "Results.LimitTestResult.Value") == PassFail.Fail, state);
                object spur = spurs.GetType().GetProperty("Item").GetValue(spurs, new object[] { 1 });
                Assert.InRange(Value(spur, "Frequency"), 101e6 - 25e3, 101e6 + 25e3);
                Assert.Equal(-10.0, Value(spur, "PeakAbsoluteAmplitude"), 0);

                // another setting: a limit of 0 dBm passes it
                Setting(range, "AbsoluteLimitStart").Value = 0;
                Setting(range, "AbsoluteLimitStop").Value = 0;
                Wait("limit of 0 dBm", () => (int)Read(spurs, "Count") == 0 && (PassFail)Read(spurious, "Results.LimitTestResult.Value") == PassFail.Pass, state);

                // a stop below the start is refused: the range stays above its lowest frequency
                Setting(range, "StopFrequency").Value = -1;
                Assert.True(Setting(range, "StopFrequency").Value > 0);
                Assert.True(chain.Analysis.SystemParameters.Run.Value);
            }
        }

        [Fact]
        public void SpuriousRangeNarrowedFromTheTopWhileRunningFindsItsSpurs()
        {
            // tones at 21 MHz (-10 dBm) and 24 MHz (-40 dBm), sampled at 1 GS/s
            double[] tones = new double[200000];
            for (int i = 0; i < tones.Length; i++)
                tones[i] = 0.1 * Math.Cos(2 * Math.PI * 21e6 * i / 1e9) + 0.1 * Math.Pow(10, -1.5) * Math.Cos(2 * Math.PI * 24e6 * i / 1e9);
            using (Chain chain = new Chain("tones.wfm", tones, 1e9))
            {
                chain.Add(Carrier, "spurious");
                IMeasurement spurious = chain["spurious"];
                object range = Call(Read(spurious, "Parameters.Ranges"), "GetRange", "A");
                Func<string> state = () => Read(spurious, "Results.SpurCollection.Count") + " spurs, views " + string.Join(",", chain.Views.MeasurementViews) +
                    ", acquisition span " + chain.Parameters.MeasurementBandwidth.Value;

                // A 15-310 MHz, then its stop typed down to 25 MHz with the run going: the acquisition narrows to the range
                Setting(range, "StartFrequency").Value = 15e6;
                Wait("the spur of 15-310 MHz", () => (int)Read(spurious, "Results.SpurCollection.Count") >= 1, state);
                Setting(range, "StopFrequency").Value = 25e6;
                Wait("two spurs in 15-25 MHz", () => (int)Read(spurious, "Results.SpurCollection.Count") == 2, state);
                Assert.True(chain.Analysis.SystemParameters.Run.Value);
            }
        }

        [Fact]
        public void SpuriousTableListsTheSpursFoundAndARowPicksItsSpur()
        {
            // tones at 21 MHz (-10 dBm) and 24 MHz (-40 dBm), sampled at 100 MS/s
            double[] tones = new double[200000];
            for (int i = 0; i < tones.Length; i++)
                tones[i] = 0.1 * Math.Cos(2 * Math.PI * 21e6 * i / SampleRate) + 0.1 * Math.Pow(10, -1.5) * Math.Cos(2 * Math.PI * 24e6 * i / SampleRate);
            using (Chain chain = new Chain("tones.wfm", tones, SampleRate))
            {
                chain.Add(Carrier, "spurious");
                IMeasurement spurious = chain["spurious"];
                object range = Call(Read(spurious, "Parameters.Ranges"), "GetRange", "A");
                Setting(range, "StartFrequency").Value = 15e6;
                Setting(range, "StopFrequency").Value = 25e6;
                Setting(range, "SpurAbsoluteThreshold").Value = -70;
                Setting(range, "AbsoluteLimitStart").Value = -50;
                Setting(range, "AbsoluteLimitStop").Value = -50;
                Wait("two spurs", () => (int)Read(spurious, "Results.SpurCollection.Count") == 2, () => Read(spurious, "Results.SpurCollection.Count") + " spurs");

                // the view's table, on the window's thread: a row a spur, from spur 1
                System.Windows.Forms.Form window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = Stinger.Tests.HI.AnalysisWindowTests.FindWindow()) != null, 60), "no main window");
                Func<Func<object>, object> ui = f => { object r = null; window.Invoke((System.Windows.Forms.MethodInvoker)delegate { r = f(); }); return r; };
                var table = (System.Windows.Forms.DataGridView)ui(() => window.MdiChildren.First(f => f.GetType().Name == "SpuriousView").Controls.Find("spuriiGrid1", true)[0]);
                Wait("two rows", () => (int)ui(() => table.Rows.Count) == 2, () => ui(() => table.Rows.Count) + " rows");
                string[] first = (string[])ui(() => table.Rows[0].Cells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => "" + c.Value).ToArray());
                string[] second = (string[])ui(() => table.Rows[1].Cells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => "" + c.Value).ToArray());
                Assert.Equal(new[] { "1", "A" }, first.Take(2));
                Assert.InRange(double.Parse(first[2].Split(' ')[0]), 21e6 - 25e3, 21e6 + 25e3);
                Assert.Equal(-10.0, double.Parse(first[3].Split(' ')[0]), 0);
                Assert.Equal("Fail", first[7]);
                Assert.InRange(double.Parse(second[2].Split(' ')[0]), 24e6 - 25e3, 24e6 + 25e3);
                Assert.Equal(-40.0, double.Parse(second[3].Split(' ')[0]), 0);

                // a row clicked (made current) picks its spur, and stays selected while the next acquisitions refill the rows
                object shown = ui(() => (table.CurrentCell = table.Rows[1].Cells[0]).OwningRow.Cells[3].Value);
                Assert.Equal(2, Setting(spurious, "Parameters.SpurNumber").Value);
                Wait("the rows refilled", () => !ReferenceEquals(ui(() => table.Rows[1].Cells[3].Value), shown), () => ui(() => table.Rows.Count) + " rows");
                Assert.Equal("1", ui(() => string.Join(",", table.SelectedRows.Cast<System.Windows.Forms.DataGridViewRow>().Select(r => r.Index))));
                Assert.Equal(2, Setting(spurious, "Parameters.SpurNumber").Value);
                ui(() => table.CurrentCell = table.Rows[0].Cells[0]);
                Assert.Equal(1, Setting(spurious, "Parameters.SpurNumber").Value);
            }
        }

        [Fact]
        public void SpuriousTwoRangesInMultiListEachRangesSpursAndNoFilterSkirt()
        {
            // tones at 21 MHz (-10 dBm), 24 MHz (-40 dBm), 147 MHz (-25 dBm) and 150 MHz (-5 dBm), sampled at 1 GS/s
            double[] tones = new double[200000];
            for (int i = 0; i < tones.Length; i++)
                foreach (double[] t in new[] { new[] { 21e6, -10 }, new[] { 24e6, -40 }, new[] { 147e6, -25 }, new[] { 150e6, -5 } })
                    tones[i] += 0.1 * Math.Pow(10, (t[1] + 10) / 20) * Math.Cos(2 * Math.PI * t[0] * i / 1e9);
            using (Chain chain = new Chain("tones.wfm", tones, 1e9))
            {
                chain.Add(Carrier, "spurious");
                IMeasurement spurious = chain["spurious"];
                object a = Call(Read(spurious, "Parameters.Ranges"), "GetRange", "A"), b = Call(Read(spurious, "Parameters.Ranges"), "GetRange", "B");
                Setting(a, "StartFrequency").Value = 15e6;
                Setting(a, "StopFrequency").Value = 30e6;
                Setting(b, "StopFrequency").Value = 160e6;
                Setting(b, "StartFrequency").Value = 140e6;
                ((IBooleanParameter)Read(b, "Enabled")).Value = true;

                // A and B in Multi: each range's two spurs with its letter, no skirt of the 150 MHz tone, over the next acquisitions too
                object spurs = Read(spurious, "Results.SpurCollection");
                Func<string> found = () => string.Join(",", Enumerable.Range(1, (int)Read(spurs, "Count")).Select(i => spurs.GetType().GetProperty("Item").GetValue(spurs, new object[] { i }))
                    .Select(s => Read(s, "Range") + "" + Math.Round(Value(s, "Frequency") / 1e6)).OrderBy(s => s));
                Wait("each range's spurs", () => found() == "A21,A24,B147,B150", found);
                for (int k = 0; k < 20; k++, System.Threading.Thread.Sleep(100))
                    Assert.Equal("A21,A24,B147,B150", found());
            }
        }

        [Fact]
        public void AcprChipRateTypedInMegahertzIsTaken()
        {
            double[] tone = new double[200000];
            for (int i = 0; i < tone.Length; i++)
                tone[i] = 0.1 * Math.Cos(2 * Math.PI * 21e6 * i / SampleRate);
            using (Chain chain = new Chain("tone.wfm", tone, SampleRate))
            {
                chain.Add(Carrier, "acpr");
                // the text is read as the panel's entry box reads it, in the setting's units
                INumericParameter chipRate = Setting(chain["acpr"], "Parameters.ChipRate");
                Zalrotor.RF.RSA.HI.ParameterParser parser = new Zalrotor.RF.RSA.HI.ParameterParser();
                parser.SetUnits(chipRate.BaseUnits);
                chipRate.Value = parser.ParseValue("1 MHz");
                Assert.Equal(1e6, chipRate.Value);
                Assert.Throws<FormatException>(() => parser.ParseValue("abc"));
            }
        }

        [Fact]
        public void ObwOfASteadyToneHoldsWithVbwBelowTheRbw()
        {
            using (Chain chain = new Chain("tone.wfm", CarrierTone(), SampleRate))
            {
                chain.Add(Carrier, "obw");
                IMeasurement obw = chain["obw"];
                Func<string> state = () => Value(obw, "Results.OBW.Bandwidth") + " Hz, trace peak " + Describe((IWaveformResult)Read(obw, "Results.Trace"));
                // VBW 2 kHz at RBW 20 kHz: the tone keeps the OBW it has with VBW off, 90 % within 28.7 kHz and 99 % within 47.2 kHz
                Setting(obw, "Parameters.RBW").Value = 20e3;
                ((IBooleanParameter)Read(obw, "Parameters.VideoBandwidthEnable")).Value = true;
                Setting(obw, "Parameters.VideoBandwidth").Value = 2e3;
                Setting(obw, "Parameters.PercentPower").Value = 90;
                Wait("90 %", () => Math.Abs(Value(obw, "Results.OBW.Bandwidth") - 28.7e3) < 0.29e3, state);
                Setting(obw, "Parameters.PercentPower").Value = 99;
                Wait("99 %", () => Math.Abs(Value(obw, "Results.OBW.Bandwidth") - 47.2e3) < 0.47e3, state);
            }
        }

        [Fact]
        public void ObwOfASteadyToneFollowsAWiderMeasurementBandwidth()
        {
            using (Chain chain = new Chain("tone.wfm", CarrierTone(), SampleRate))
            {
                chain.Add(Carrier, "obw");
                IMeasurement obw = chain["obw"];
                // 20 MHz: the span widens to 22 MHz and the auto RBW goes to 50 kHz (20 MHz / 300 in 1-2-5
                // steps), the VBW's range with it; 99 % of the tone lies within 118 kHz
                Setting(obw, "Parameters.MeasurementBandwidth").Value = 20e6;
                Wait("OBW at 20 MHz", () => Value(obw, "Parameters.Span") == 22e6 && Math.Abs(Value(obw, "Results.OBW.Bandwidth") - 118e3) < 1.2e3,
                    () => "span " + Value(obw, "Parameters.Span") + " Hz, RBW " + Value(obw, "Parameters.RBW") + " Hz, OBW " + Value(obw, "Results.OBW.Bandwidth") + " Hz");
                Assert.Equal(50e3, Setting(obw, "Parameters.VideoBandwidth").Maximum);
            }
        }

        [Fact]
        public void ObwResultsEachHaveTheirOwnResultId()
        {
            using (Chain chain = new Chain("tone.wfm", CarrierTone(), SampleRate))
            {
                chain.Add(Carrier, "obw");
                string[] results = { "Bandwidth", "ReferencePower", "LeftFrequency", "RightFrequency", "LeftLevelRelative", "RightLevelRelative", "LeftLevelAbsolute", "RightLevelAbsolute" };
                int[] ids = new[] { "OBW", "xDBBW" }.SelectMany(g => results.Select(r => ((IResult)Read(chain["obw"], "Results." + g + "." + r)).ResultInformation.Id)).ToArray();
                Assert.Equal(ids.Length, ids.Distinct().Count());
            }
        }

        [Fact]
        public void AcprOfTheQpskCarrierSettlesWithItsDefaultVbw()
        {
            double[] envelope;
            using (Chain chain = new Chain("qpsk.wfm", Qpsk(1500, out envelope), SampleRate))
            {
                chain.Add(Carrier, "acpr");
                IMeasurement acpr = chain["acpr"];
                Func<string, double> power = channel => ((IScalarResult)Call(Read(acpr, "Results"), "GetChannelPower", channel)).Value;
                // 1 MHz channels 1 MHz apart, VBW on at its default (RBW/10000): the video filter starts as the
                // average of the spectra since its start, so each channel beside the carrier settles near the
                // averaged spectrum's -19.2 dB (the 30 kHz RBW spreads the carrier's edges, -19.8 dB in the file)
                Setting(acpr, "Parameters.ChannelBandwidth").Value = 1e6;
                Setting(acpr, "Parameters.ChannelSpacing").Value = 1e6;
                ((IBooleanParameter)Read(acpr, "Parameters.VideoBandwidthEnable")).Value = true;
                Wait("ACPR at VBW " + Value(acpr, "Parameters.VideoBandwidth") + " Hz", () => Math.Abs(power("LA1") + 19.2) < 0.5 && Math.Abs(power("UA1") + 19.2) < 0.5,
                    () => power("LA1") + " / " + power("UA1") + " dB");
            }
        }

        [Fact]
        public void PulseViewsMeasureThePulsedCarrier()
        {
            // the 20 MHz carrier at 0.1 V (-10 dBm) on for 10 us every 50 us, 20 periods
            int period = (int)(PulsePeriod * SampleRate), width = (int)(PulseWidth * SampleRate);
            double[] pulses = new double[20 * period];
            for (int i = 0; i < pulses.Length; i++)
                pulses[i] = i % period < width ? 0.1 * Math.Cos(2 * Math.PI * Carrier * i / SampleRate) : 0;
            using (Chain chain = new Chain("pulses.wfm", pulses, SampleRate))
            {
                chain.Add(Carrier, "pulsetrace", "pulsestatistics", "pulseresultstable");
                IMeasurement trace = chain["pulsetrace"], statistics = chain["pulsestatistics"], table = chain["pulseresultstable"];
                object settings = Shared(trace, chain.Analysis, "Zalrotor.RF.Lancer.PulseAnalysis.MeasurementsFactory", "GetPulseParameters");
                object found = Read(table, "Results.SinglePulseResultsArray");
                Type resultType = found.GetType().Assembly.GetType("Zalrotor.RF.Lancer.PulseAnalysis.PulseResultType");
                Func<string, int, double> result = (type, p) => ((IScalarResult)Call(found, "GetResult", Enum.Parse(resultType, type), p)).Value;
                Func<string> state = () => Read(found, "Count") + " pulses: width " + result("Width", 0) + ", period " + result("RepInt", 0) + ", peak " + result("PkPower", 0);
                Func<int, bool> measured = count => (int)Read(found, "Count") == count && Enumerable.Range(0, count).All(p =>
                    Math.Abs(result("Width", p) - PulseWidth) < 50e-9 && Math.Abs(result("PkPower", p) + 10) < 0.2 &&
                    (p == count - 1 || Math.Abs(result("RepInt", p) - PulsePeriod) < 50e-9 && Math.Abs(result("DutyPct", p) - 20) < 0.1));

                // the default analysis length holds two pulses, each 10 us wide and 50 us from the
                // next (20 % duty), -10 dBm at its peak; the statistics trend them, the trace shows
                // the first one, flat at -10 dBm between its edges
                Wait("two pulses", () => measured(2), state);
                Wait("statistics", () => ((IWaveformResult)Read(statistics, "Results.Trace")).Count == 2, () => "" + ((IWaveformResult)Read(statistics, "Results.Trace")).Count);
                Wait("trace", delegate
                {
                    IWaveformResult w = (IWaveformResult)Read(trace, "Results.Trace");
                    double start, stop;
                    w.GetXRange(out start, out stop);
                    double middle = w.GetClosestPoint((start + stop) / 2).yMaximum;
                    return stop - start > PulseWidth && stop - start < 2 * PulseWidth && Math.Abs(middle + 10) < 0.2;
                }, () => ((IWaveformResult)Read(trace, "Results.Trace")).Count + " points");

                // another setting: 500 us hold ten pulses
                chain.Parameters.AnalysisTiming.LengthRequested.Value = 500e-6;
                Wait("ten pulses", () => measured(10) && ((IWaveformResult)Read(statistics, "Results.Trace")).Count == 10,
                    () => state() + " in " + chain.Parameters.AnalysisTiming.LengthActual.Value + " s");

                // the last pulse has no next rise to measure its period to
                Assert.NotEqual(ResultStatus.Normal, ((IScalarResult)Call(found, "GetResult", Enum.Parse(resultType, "RepInt"), 9)).Status);

                // a pulse beyond the last is refused: the number stops at the last whole pulse of
                // the record (nine or ten, as the record falls on the played file)
                Setting(settings, "PulseNumber").Value = 100;
                Assert.InRange(Setting(settings, "PulseNumber").Value, 9, 10);
                Assert.True(chain.Analysis.SystemParameters.Run.Value);
            }
        }

        [Fact]
        public void DemodViewsDemodulateTheQpskCarrier()
        {
            double[] envelope;
            int[] sent = new int[1500];
            // root raised-cosine pulses, one symbol 10 % too strong
            using (Chain chain = new Chain("qpsk.wfm", Qpsk(1500, out envelope, 700, true, sent), SampleRate))
            {
                string[] views = { "constellation", "evmVsTime", "magnitudeErrorVsTime", "phaseErrorVsTime", "signalquality" };
                chain.Add(Carrier, views);
                IMeasurement constellation = chain["constellation"], quality = chain["signalquality"];
                object demod = Shared(constellation, chain.Analysis, "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.MeasurementsFactory", "GetGPDigitalDemodParameters");
                // the views come up with their default settings (BPSK at 3.84 Msym/s) and show what
                // they make of the carrier; then the user sets the signal's
                Wait("first results", () => Value(quality, "Results.RMSEVM") < 1000, () => "EVM " + Value(quality, "Results.RMSEVM"));
                Setting(demod, "SymbolRate").Value = SymbolRate;
                Choose(demod, "ModulationType", "QPSK");
                Choose(demod, "MeasurementFilter", "RootRaisedCosine");
                Setting(demod, "FilterParameter").Value = Rolloff;

                // the symbols lie on the four QPSK points: EVM, magnitude and phase errors near
                // nothing but at the strong symbol, whose error is 10 %
                Wait("constellation", delegate
                {
                    IWaveformResult points = (IWaveformResult)Read(constellation, "Results.Constellation");
                    for (int k = 16; k < points.Count; k += 4)
                        if (Math.Abs(Math.Abs(points[k].yMaximum) - Math.Sqrt(0.5)) > 0.03 || Math.Abs(Math.Abs(points[k].yMinimum) - Math.Sqrt(0.5)) > 0.03)
                            return false;
                    return points.Count > 3900 && Value(constellation, "Results.RMS") < 1;
                }, () => "EVM " + Value(constellation, "Results.RMS") + " % at " + Value(demod, "SymbolRate") + " sym/s, " + Read(demod, "ModulationType.Value"));
                // the EVM in percent; the strong symbol's place in symbols, as the signal quality gives it
                Assert.Equal(UnitsType.Percent, ((IScalarResult)Read(constellation, "Results.RMS")).BaseUnits);
                Wait("strong symbol", () => Math.Abs(Value(constellation, "Results.Peak") - 10) < 1 && Math.Abs(Value(quality, "Results.PeakEVM") - 10) < 1 &&
                    Value(quality, "Results.PeakEVMLocation") > 0 && Math.Abs(Value(constellation, "Results.PeakLocation") - Value(quality, "Results.PeakEVMLocation")) < 0.5,
                    () => "peak " + Value(constellation, "Results.Peak") + " % at " + Value(constellation, "Results.PeakLocation") + " / " +
                        Value(quality, "Results.PeakEVM") + " % at " + Value(quality, "Results.PeakEVMLocation"));
                Wait("errors vs time", () => Value(chain["evmVsTime"], "Results.RMS") < 1 && Value(chain["magnitudeErrorVsTime"], "Results.RMS") < 1 &&
                    Value(chain["phaseErrorVsTime"], "Results.RMS") < 0.5,
                    () => "EVM " + Value(chain["evmVsTime"], "Results.RMS") + " %, magnitude " + Value(chain["magnitudeErrorVsTime"], "Results.RMS") +
                        " %, phase " + Value(chain["phaseErrorVsTime"], "Results.RMS") + " deg");
                Wait("signal quality", () => Value(quality, "Results.RMSEVM") < 1 && Math.Abs(Value(quality, "Results.FrequencyError")) < 50 &&
                    Value(quality, "Results.RHO") > 0.999,
                    () => "EVM " + Value(quality, "Results.RMSEVM") + " %, " + Value(quality, "Results.FrequencyError") + " Hz, rho " + Value(quality, "Results.RHO"));

                // drawn as points, the constellation's trace (what its renderer connects the points
                // with) is off; vectors turn it on, and a setup recall brings the points back
                Func<ITraceParameters> trace = () => (ITraceParameters)Read(chain["constellation"], "Parameters.TraceSettings.ConstellationTrace");
                Choose(trace(), "ConstellationDrawing", "Points");
                Assert.False(trace().Enable.Value);
                chain.Recall(delegate
                {
                    Choose(trace(), "ConstellationDrawing", "Vectors");
                    Assert.True(trace().Enable.Value);
                });
                Assert.Equal("Points", Read(trace(), "ConstellationDrawing.Value").ToString());
                Assert.False(trace().Enable.Value);

                // another setting: tuned 10 kHz above the carrier, which is then 10 kHz low
                chain.Parameters.MeasurementFrequency.Value = Carrier + 10e3;
                Wait("frequency error", () => Math.Abs(Value(quality, "Results.FrequencyError") + 10e3) < 50 && Value(quality, "Results.RMSEVM") < 1,
                    () => "EVM " + Value(quality, "Results.RMSEVM") + " %, " + Value(quality, "Results.FrequencyError") + " Hz");

                // the symbol table, opened once the settings are made, begins with the file's symbols
                // from where the analysis begins, turned by the quarter turns the carrier phase leaves
                // open (labels 0, 1, 3, 2 go round)
                chain.Add(Carrier + 10e3, "symboltable");
                int[] position = { 0, 1, 3, 2 };
                IWaveformResult table = null;
                Func<int, int, int> quarters = (first, k) => (position[(int)table[k].yMaximum] - position[sent[(first + k) % sent.Length]] + 4) % 4;
                Wait("symbol table", delegate
                {
                    table = (IWaveformResult)Read(chain["symboltable"], "Results.Symbols");
                    for (int first = 0; first < sent.Length; first++)
                    {
                        int k = 1;
                        while (k < 32 && quarters(first, k) == quarters(first, 0))
                            k++;
                        if (k == 32)
                            return true;
                    }
                    return false;
                }, () => string.Join(" ", Enumerable.Range(0, Math.Min(16, table.Count)).Select(k => table[k].yMaximum)));

                // without the measurement filter the pulses overlap at the symbols
                Choose(demod, "MeasurementFilter", "None");
                Wait("no measurement filter", () => Value(quality, "Results.RMSEVM") > 5, () => "EVM " + Value(quality, "Results.RMSEVM") + " %");

                // a roll-off above 1 is refused: it stops at 1
                Setting(demod, "FilterParameter").Value = 5;
                Assert.Equal(1.0, Setting(demod, "FilterParameter").Value);
                Assert.True(chain.Analysis.SystemParameters.Run.Value);
            }
        }
    }
}
