/*
 * Drives a running analysis system that is fed a recorded tone, and checks that each measurement
 * view shows that tone where it should be and at the right level. Each test writes or reuses a
 * tone file and starts a RunningSystem on a persist file of its own. It waits for the analysis to
 * run, sets center frequency and span, then polls results until they match. Results are reached
 * through Read and Call, which walk dotted property paths by reflection. Wait turns a condition
 * that stays false or keeps throwing into a failed assertion that describes the current state. The
 * environment variable and temporary files are put back or deleted in finally blocks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Stinger.Tests.Start;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Chain
{
    /// <summary>
    /// The running system's analysis chain with the scope stand-in playing a tone: the views of
    /// the "General Signal Viewing" category are added as the remote interface adds them, and
    /// their results are read from the measurements.
    /// </summary>
    [Collection("Scope")]
    public class GeneralSignalViewsTests
    {
        /// <summary>
        /// Used both to write the tone file and in the span check, where SampleRate / 2.5 gives the
        /// 40 MHz upper limit.
        /// </summary>
        const double SampleRate = 100e6;
        /// <summary>
        /// At a 20 MHz center the tone sits 1 MHz above it, and at a 25 MHz center it sits 4 MHz
        /// below it; the frequency and phase checks rely on these offsets.
        /// </summary>
        const double Tone = 21e6;
        const double ToneLevel = -10.0;     // 0.1 V into 50 ohm

        /// <summary>
        /// Each id is added to the chain as "id|0" and later looked up by the bare id through
        /// GetMeasurement.
        /// </summary>
        static readonly string[] Views = { "spectrogram", "magVsTime", "frequencyVsTime", "phaseVsTime", "iqVsTime", "timeoverview", "frequencyoverview" };

        /// <summary>
        /// Polls condition through RunningSystem.WaitFor with a limit of 30. An exception counts as
        /// "not yet", so a missing trace dereferenced inside a condition just leads to another try.
        /// state is evaluated only when the wait fails.
        /// </summary>
        static void Wait(string what, Func<bool> condition, Func<string> state)
        {
            // Keeps the newest exception message so a timeout also shows why the condition threw;
            // it stays empty if the condition only returned false.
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
                Assert.True(false, what + ": " + state() + " " + last);
        }

        /// <summary>
        /// A property path of a measurement: the plug-in manager loads the measurements from the
        /// plug-in folder, apart from the copy this test assembly references, so their own
        /// interfaces are read by name; what they give is of the core's types.
        /// </summary>
        internal static object Read(object o, string path)
        {
            // Each dot-separated segment is resolved on the object the previous segment returned,
            // e.g. "Results.Trace1" reads Results and then Trace1 from that.
            foreach (string name in path.Split('.'))
            {
                PropertyInfo property = null;
                // The concrete type is searched before its interfaces, so a class property wins
                // over a same-named interface one; interfaces are needed because explicitly
                // implemented properties are not public on the class.
                foreach (Type type in new[] { o.GetType() }.Concat(o.GetType().GetInterfaces()))
                {
                    // Indexed properties such as Item are skipped, since they cannot be read
                    // without an index.
                    property = type.GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                    if (property != null)
                        break;
                }
                // Public fields are only looked up on the concrete type, and only when no property
                // matched.
                FieldInfo field = property == null ? o.GetType().GetField(name) : null;
                Assert.True(property != null || field != null, o.GetType().Name + " has no " + name);
                // A null intermediate value throws on the next segment's GetType; inside Wait this
                // just means the result is not ready yet.
                o = property != null ? property.GetValue(o, null) : field.GetValue(o);
            }
            return o;
        }

        internal static object Call(object o, string method, params object[] args)
        {
            // The method is looked up by name only, so argument types must match its parameters
            // exactly, which is why callers pass 0L rather than 0. An exception thrown inside it
            // arrives wrapped in TargetInvocationException.
            return o.GetType().GetMethod(method).Invoke(o, args);
        }

        static IWaveform Trace(object measurement, string path)
        {
            return Trace((IWaveformResult)Read(measurement, path));
        }

        static double Scalar(object measurement, string path)
        {
            return ((IScalarResult)Read(measurement, path)).Value;
        }

        static IWaveform Trace(IWaveformResult result)
        {
            // Any trace of ten points or fewer is treated as absent, so callers see null until a
            // real trace exists.
            IWaveform w = result.GetValue();
            return w != null && w.Count > 10 ? w : null;
        }

        static WaveformPoint Peak(IWaveform w)
        {
            // Returns the first point with the highest yMaximum, because later points only replace
            // it when strictly greater; w must not be empty.
            WaveformPoint peak = w[0];
            for (int i = 1; i < w.Count; i++)
                if (w[i].yMaximum > peak.yMaximum)
                    peak = w[i];
            return peak;
        }

        internal static string Describe(object measurement, string path)
        {
            // Used only in failure messages; unlike Trace it reports any non-empty trace, however
            // short.
            IWaveformResult result = (IWaveformResult)Read(measurement, path);
            IWaveform w = result.GetValue();
            if (w == null || w.Count == 0)
                return "no trace";
            WaveformPoint peak = Peak(w);
            return w.Count + " points " + w[0].x + ".." + w[w.Count - 1].x + ", peak " + peak.yMaximum + " at " + peak.x;
        }

        /// <summary>
        /// The spectrum's peak is the tone, at the trace point nearest its frequency and at its level,
        /// over the span around the center frequency.
        /// </summary>
        internal static bool SpectrumShowsTone(IMeasurement specan, double cf, double span, double tone = Tone)
        {
            IWaveform w = Trace(specan, "Results.Trace1");
            // The trace must span the requested band to within 1 % of the span: for cf 20 MHz and
            // span 10 MHz, the first x must lie within 100 kHz of 15 MHz and the last within 100
            // kHz of 25 MHz.
            if (w == null || Math.Abs(w[0].x - (cf - span / 2)) > span / 100 || Math.Abs(w[w.Count - 1].x - (cf + span / 2)) > span / 100)
                return false;
            WaveformPoint peak = Peak(w);
            // Average point spacing, e.g. 10 MHz over 1001 points gives 10 kHz, so the peak must
            // lie within 5 kHz of the tone.
            double spacing = (w[w.Count - 1].x - w[0].x) / (w.Count - 1);
            // The level is compared absolutely to ToneLevel within 0.5 dB, so a change of
            // reference level must not move it.
            return Math.Abs(peak.x - tone) <= spacing / 2 && Math.Abs(peak.yMaximum - ToneLevel) <= 0.5;
        }

        [Fact]
        public void TheViewsShowTheTonePlayedByTheScope()
        {
            // A fresh directory per run holds the tone file and the persist file, so no state
            // carries over from earlier runs.
            string dir = Path.Combine(Path.GetTempPath(), "chain-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            // Saved so the finally block can restore the variable for later tests, including null
            // when it was unset.
            string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE",
                RunningSystem.WriteTone(Path.Combine(dir, "tone.wfm"), SampleRate, Tone, 100000));
            try
            {
                // Disposing the system before the finally block runs lets the directory be deleted
                // afterwards.
                using (RunningSystem running = new RunningSystem(Path.Combine(dir, "persist.xml")))
                {
                    // Works on the first instantiated analysis and the first analysis chain only.
                    Identifier analysisId = running.System.Analyses.InstantiatedAnalyses[0];
                    IAnalysis analysis = running.System.Analyses.GetAnalysisInstance(analysisId);
                    ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
                    IAnalysisChainParameter chain = running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]);
                    // Returns null for a view not yet in the chain, which the wait for the views
                    // relies on.
                    Func<string, IMeasurement> measurement = id => running.System.Analyses.GetMeasurement(analysisId, id);

                    // Nothing is changed until the analysis reports it is running.
                    Wait("analysis running", () => analysis.SystemParameters.Run.Value, () => "stopped");
                    // the default span (200 MHz) is more than the 100 MS/s digitizer gives: the
                    // spectrum's span is limited with the analysis' span
                    IMeasurement specan = measurement("specan");
                    INumericParameter specanSpan = (INumericParameter)Read(specan, "Parameters.Span");
                    // The span must both follow the analysis bandwidth and stay at or below 40 MHz
                    // (100e6 / 2.5).
                    Wait("spectrum span limited", () => specanSpan.Value == parameters.MeasurementBandwidth.Value && specanSpan.Value <= SampleRate / 2.5,
                        () => specanSpan.Value + " against " + parameters.MeasurementBandwidth.Value);
                    // Center 20 MHz with a 10 MHz span covers 15 to 25 MHz, which contains the 21
                    // MHz tone.
                    parameters.MeasurementFrequency.Value = 20e6;
                    parameters.MeasurementBandwidth.Value = 10e6;
                    foreach (string view in Views)
                        Assert.Equal(SetVal.OK, chain.RequestAddMeasurementView(view + "|0", false));
                    // a view the analysis does not offer is refused and stays out of the chain
                    Assert.NotEqual(SetVal.OK, chain.RequestAddMeasurementView("nosuchview|0", false));
                    // Every view counts as added only once its measurement can be fetched by id.
                    Wait("views in the chain", () => Array.TrueForAll(Views, id => measurement(id) != null),
                        () => string.Join(",", chain.MeasurementViews));
                    Assert.DoesNotContain("nosuchview|0", chain.MeasurementViews);

                    Wait("spectrum", () => SpectrumShowsTone(specan, 20e6, 10e6), () => Describe(specan, "Results.Trace1"));

                    IMeasurement spectrogram = measurement("spectrogram");
                    Wait("spectrogram's newest line", delegate
                    {
                        object line = Call(Read(spectrogram, "Results.Trace"), "GetLine", 0L);
                        PropertyInfo value = line.GetType().GetProperty("Item");
                        int count = (int)Read(line, "Count"), peak = 0;
                        for (int k = 1; k < count; k++)
                            if ((float)value.GetValue(line, new object[] { k }) > (float)value.GetValue(line, new object[] { peak }))
                                peak = k;
                        // The raw line is checked more loosely than the traces: within 200 kHz and
                        // 1.5 dB of the tone.
                        return Math.Abs((double)Call(line, "XValue", peak) - Tone) < 200e3 &&
                            Math.Abs((float)value.GetValue(line, new object[] { peak }) - ToneLevel) <= 1.5;
                    }, () => Read(spectrogram, "Results.Trace.RangeOfLines.First") + ".." + Read(spectrogram, "Results.Trace.RangeOfLines.Last"));
                    Wait("spectrogram's selected line", delegate
                    {
                        // A missing selected-line trace makes Peak throw, which Wait treats as
                        // "try again".
                        WaveformPoint peak = Peak(Trace(spectrogram, "Results.SelectedLineResult"));
                        return Math.Abs(peak.x - Tone) < 200e3 && Math.Abs(peak.yMaximum - ToneLevel) <= 0.5;
                    }, () => Describe(spectrogram, "Results.SelectedLineResult"));
                    IMarkers markers = analysis.SystemParameters.Markers;
                    // A marker is enabled first, so the active marker exists before it is asked
                    // for its spectrogram marker.
                    markers.EnableNextMarker();
                    IMeasurementMarkerParameter marker = markers.ActiveMarker.GetMeasurementMarker("spectrogram");
                    Wait("a marker on the spectrogram's peak", delegate
                    {
                        // The peak search runs again on every poll, because the spectrogram keeps
                        // receiving new lines.
                        marker.SetXValues(SearchMode.Peak);
                        return Math.Abs(marker.X[MarkerX.Frequency].XValue - Tone) < 200e3 && Math.Abs(marker.YValue - ToneLevel) <= 0.5;
                    }, () => marker.X[MarkerX.Frequency].XValue + " Hz, " + marker.YValue);

                    IMeasurement magnitude = measurement("magVsTime");
                    // The magnitude trace must exist, and its average must be within 0.5 dB of
                    // ToneLevel.
                    Wait("amplitude vs time", () => Trace(magnitude, "Results.Trace1") != null && Math.Abs(Scalar(magnitude, "Results.Average") - ToneLevel) < 0.5,
                        () => Describe(magnitude, "Results.Trace1") + ", average " + Scalar(magnitude, "Results.Average"));

                    // the tone is 1 MHz above the center: the frequency stays there, the phase turns 360 degrees a microsecond
                    IMeasurement frequency = measurement("frequencyVsTime");
                    // Frequency is read relative to the center: 21 MHz minus 20 MHz gives +1 MHz.
                    // Max and Min must both lie within 20 kHz of that, so the trace is flat.
                    Wait("frequency vs time", () => Trace(frequency, "Results.ResultTrace") != null &&
                        Math.Abs(Scalar(frequency, "Results.Max") - 1e6) < 20e3 && Math.Abs(Scalar(frequency, "Results.Min") - 1e6) < 20e3,
                        () => Describe(frequency, "Results.ResultTrace"));
                    // a new view scales to its trace without Autoscale pressed
                    INumericParameter top = (INumericParameter)Read(frequency, "Parameters.TopOfGraph");
                    INumericParameter bottom = (INumericParameter)Read(frequency, "Parameters.BottomOfGraph");
                    // The scale must include the trace (bottom at or below Max, top at or above
                    // Min) and be narrower than 1 MHz, which shows it zoomed to the trace on its
                    // own.
                    Wait("frequency vs time's scale holds its trace", () => bottom.Value <= Scalar(frequency, "Results.Max") &&
                        top.Value >= Scalar(frequency, "Results.Min") && top.Value - bottom.Value < 1e6,
                        () => bottom.Value + ".." + top.Value);

                    IMeasurement phase = measurement("phaseVsTime");
                    Wait("phase vs time", delegate
                    {
                        IWaveform w = Trace(phase, "Results.ResultTrace");
                        double turn = 0;
                        // IEEERemainder maps each step into the range -180 to 180 degrees, so
                        // summing the steps unwraps the phase. This holds only while consecutive
                        // points differ by less than half a turn.
                        for (int i = 1; i < w.Count; i++)
                            turn += Math.IEEERemainder(w[i].yMaximum - w[i - 1].yMaximum, 360);
                        // Degrees per second: a 1 MHz offset turns 360e6 degrees per second, and
                        // 5e6 allows about 1.4 %.
                        return Math.Abs(turn / (w[w.Count - 1].x - w[0].x) - 360e6) < 5e6;
                    }, () => Describe(phase, "Results.ResultTrace"));

                    IMeasurement iq = measurement("iqVsTime");
                    Wait("I and Q vs time", () => Math.Abs(Peak(Trace(iq, "Results.ITrace")).yMaximum - 0.1) < 0.005 &&
                        Math.Abs(Peak(Trace(iq, "Results.QTrace")).yMaximum - 0.1) < 0.005,
                        () => Describe(iq, "Results.ITrace") + " / " + Describe(iq, "Results.QTrace"));

                    IMeasurement timeOverview = measurement("timeoverview");
                    Wait("time overview", delegate
                    {
                        IWaveform w = Trace(timeOverview, "Results.PowerTrace");
                        // Every point of the power trace, not just the peak, must lie within 0.5
                        // dB of ToneLevel.
                        for (int i = 0; i < w.Count; i++)
                            if (Math.Abs(w[i].yMaximum - ToneLevel) > 0.5)
                                return false;
                        return true;
                    }, () => Describe(timeOverview, "Results.PowerTrace"));

                    // the frequency overview reads the record and sets its time ranges
                    IMeasurement frequencyOverview = measurement("frequencyoverview");
                    // The range is read as a long, and any positive length passes.
                    Wait("frequency overview", () => (long)Read(frequencyOverview, "Results.AnalysisTimeRange.Range") > 0,
                        () => Read(frequencyOverview, "Results.AnalysisTimeRange.First") + ".." + Read(frequencyOverview, "Results.AnalysisTimeRange.Last"));

                    // another setting: the tone is now 4 MHz below the center, the reference level 7 dB lower
                    parameters.MeasurementFrequency.Value = 25e6;
                    // Center 25 MHz with a 20 MHz span covers 15 to 35 MHz, so the 21 MHz tone is
                    // 4 MHz below the center.
                    parameters.MeasurementBandwidth.Value = 20e6;
                    parameters.RFReferenceLevel.Value = -7;
                    // SpectrumShowsTone still expects -10 at the lower reference level, because it
                    // checks the absolute level.
                    Wait("spectrum at 25 MHz", () => SpectrumShowsTone(specan, 25e6, 20e6), () => Describe(specan, "Results.Trace1"));
                    // The reference level must keep the typed value after the frequency and span
                    // changes.
                    Assert.Equal(-7, parameters.RFReferenceLevel.Value);
                    // Max plus 4e6 near zero means Max is about -4 MHz, the tone's new offset.
                    Wait("frequency vs time at 25 MHz", () => Math.Abs(Scalar(frequency, "Results.Max") + 4e6) < 20e3,
                        () => Describe(frequency, "Results.ResultTrace"));

                    // a span the source can't give is limited, and the chain goes on (a fatal error
                    // would stop the analysis)
                    parameters.MeasurementBandwidth.Value = -5e6;
                    // The value read back is what the system made of the negative bandwidth; it
                    // must lie between 1 and 20 MHz, and it is then used as the expected span.
                    double limited = parameters.MeasurementBandwidth.Value;
                    Assert.InRange(limited, 1.0, 20e6);
                    Wait("spectrum at the limited span", delegate
                    {
                        IWaveform w = Trace(specan, "Results.Trace1");
                        // The spectrum's width from first to last x must equal the limited span
                        // within 1 %.
                        return Math.Abs(w[w.Count - 1].x - w[0].x - limited) < limited / 100;
                    }, () => Describe(specan, "Results.Trace1"));
                    // The analysis must still be running after the out-of-range span.
                    Assert.True(analysis.SystemParameters.Run.Value);
                }
            }
            finally
            {
                // Restored before the directory is deleted, so the variable never names a file
                // that is gone.
                Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// At 1 GS/s a span of 25 MHz, the rate decimated by 32 over 1.25, is taken as typed at
        /// 101 MHz: the CF stays and the spectrum spans CF +- 12.5 MHz with the tone at its level.
        /// </summary>
        [Fact]
        public void ASpanAtTheEdgeOfADecimatedRateIsTakenAsTyped()
        {
            string dir = Path.Combine(Path.GetTempPath(), "chain-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");
            // The tone file is written at 1 GS/s here, at RunningSystem.Tone rather than this
            // class's Tone.
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE",
                RunningSystem.WriteTone(Path.Combine(dir, "tone.wfm"), 1e9, RunningSystem.Tone, 100000));
            try
            {
                using (RunningSystem running = new RunningSystem(Path.Combine(dir, "persist.xml")))
                {
                    IAnalysis analysis = running.System.Analyses.GetAnalysisInstance(running.System.Analyses.InstantiatedAnalyses[0]);
                    ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
                    IMeasurement specan = running.System.Analyses.GetMeasurement(analysis.ID, "specan");
                    Wait("analysis running", () => analysis.SystemParameters.Run.Value, () => "stopped");
                    parameters.MeasurementFrequency.Value = RunningSystem.Tone;
                    parameters.MeasurementBandwidth.Value = 25e6;
                    // The spectrum is centered on the tone itself, so the peak must sit at the
                    // center point.
                    Wait("spectrum at 25 MHz", () => SpectrumShowsTone(specan, RunningSystem.Tone, 25e6, RunningSystem.Tone), () => Describe(specan, "Results.Trace1"));
                    // Both frequency and span must read back exactly as typed, not adjusted.
                    Assert.Equal(RunningSystem.Tone, parameters.MeasurementFrequency.Value);
                    Assert.Equal(25e6, parameters.MeasurementBandwidth.Value);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// On the "Minimize Noise" signal path the digitizer source gives the spectrum its RF path:
        /// the chain goes on and the spectrum follows a new span with the tone at its level.
        /// </summary>
        [Fact]
        public void TheSpectrumRunsOnTheMinimizeNoiseSignalPath()
        {
            // The signal path is changed through its enum value string before the center and span
            // are set.
            OnTheToneWith("Parameters.SignalPath", "MinimizeNoise", (running, analysis, specan) =>
            {
                Wait("spectrum at 10 MHz", () => SpectrumShowsTone(specan, RunningSystem.Tone, 10e6, RunningSystem.Tone), () => Describe(specan, "Results.Trace1"));
                Assert.True(analysis.SystemParameters.Run.Value);
            });
        }

        /// <summary>
        /// With 2401 spectrum trace points the spectrum has 2401 points and the spectrogram's
        /// lines, of 801 points, still show the tone at its level.
        /// </summary>
        [Fact]
        public void TheSpectrogramDrawsTheToneAt2401TracePoints()
        {
            // The trace-point setting is applied before the spectrogram view exists.
            OnTheToneWith("Parameters.Traces.NumberTracePoints", "Points2401", (running, analysis, specan) =>
            {
                // Only the spectrogram is added here; the spectrum is already present in the
                // chain.
                Assert.Equal(SetVal.OK, running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]).RequestAddMeasurementView("spectrogram|0", false));
                // The spectrum must show the tone and have exactly 2401 points.
                Wait("spectrum of 2401 points", () => SpectrumShowsTone(specan, RunningSystem.Tone, 10e6, RunningSystem.Tone) && Trace(specan, "Results.Trace1").Count == 2401, () => Describe(specan, "Results.Trace1"));
                Wait("spectrogram's selected line", delegate
                {
                    // Fetched inside the condition, because the view may not exist on the first
                    // polls.
                    IMeasurement spectrogram = running.System.Analyses.GetMeasurement(analysis.ID, "spectrogram");
                    WaveformPoint peak = Peak(Trace(spectrogram, "Results.SelectedLineResult"));
                    // The frequency tolerance here is 20 kHz, ten times tighter than in the first
                    // test.
                    return Math.Abs(peak.x - RunningSystem.Tone) < 20e3 && Math.Abs(peak.yMaximum - ToneLevel) <= 0.5;
                }, () => "no line");
            });
        }

        /// <summary>
        /// A video bandwidth below the RBW smooths the spectrum and leaves the tone: at RBW 300 kHz
        /// and VBW 3 kHz every spectrum shows it at its frequency and level with the same 3 dB width.
        /// </summary>
        [Fact]
        public void AVideoBandwidthBelowTheRBWKeepsTheTone()
        {
            OnTheToneWith(null, null, (running, analysis, specan) =>
            {
                // Measures the 3 dB width in Hz: it walks outward from the highest point while
                // neighbors stay above peak minus 3 dB. For example, with the peak at index 500
                // and neighbors above -13 dB from 481 to 519, the width is x[519] - x[481].
                Func<double> width = delegate
                {
                    IWaveform w = Trace(specan, "Results.Trace1");
                    // OrderByDescending is stable, so among equal maxima the lowest index is taken
                    // as the peak.
                    int peak = Enumerable.Range(0, w.Count).OrderByDescending(k => w[k].yMaximum).First(), a = peak, b = peak;
                    while (a > 0 && w[a - 1].yMaximum > w[peak].yMaximum - 3) a--;
                    while (b < w.Count - 1 && w[b + 1].yMaximum > w[peak].yMaximum - 3) b++;
                    return w[b].x - w[a].x;
                };
                ((IBooleanParameter)Read(specan, "Parameters.ResolutionBandwidthMode")).Value = false;
                ((INumericParameter)Read(specan, "Parameters.ResolutionBandwidth")).Value = 300e3;
                double without = 0;
                // without is assigned inside the condition, so the failure message shows the last
                // measured width; at RBW 300 kHz the width must lie between 250 and 400 kHz.
                Wait("spectrum at RBW 300 kHz", () => SpectrumShowsTone(specan, RunningSystem.Tone, 10e6, RunningSystem.Tone) && (without = width()) > 250e3 && without < 400e3,
                    () => Describe(specan, "Results.Trace1") + ", width " + without);
                ((INumericParameter)Read(specan, "Parameters.VideoBandwidth")).Value = 3e3;
                ((IBooleanParameter)Read(specan, "Parameters.VideoBandwidthEnable")).Value = true;
                // Forty checks, 100 ms apart (the sleep runs after each check), must all still
                // show the tone with a width within 25 kHz of the width before VBW was enabled.
                for (int i = 0; i < 40; i++, Thread.Sleep(100))
                    Assert.True(SpectrumShowsTone(specan, RunningSystem.Tone, 10e6, RunningSystem.Tone) && Math.Abs(width() - without) <= 25e3,
                        Describe(specan, "Results.Trace1") + ", width " + width() + " against " + without);
            });
        }

        /// <summary>
        /// In the spectrogram view's Settings, the Prefs boxes Show graticule and Show Marker readout
        /// show and set the spectrogram's graph settings, and its plot draws the graticule while Show
        /// graticule is checked and none while not.
        /// </summary>
        [Fact]
        public void TheSpectrogramPrefsBoxesSetItsGraph()
        {
            OnTheToneWith(null, null, (running, analysis, specan) =>
            {
                AnalysisWindow window = null;
                // The main window gets a longer limit of 60 than the other waits.
                Assert.True(RunningSystem.WaitFor(() => (window = HI.AnalysisWindowTests.FindWindow()) != null, 60), "no main window");
                Assert.Equal(SetVal.OK, running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]).RequestAddMeasurementView("spectrogram|0", false));
                Form view = null;
                Wait("spectrogram view", delegate
                {
                    // MdiChildren is read on the window's UI thread, and the view is matched by
                    // its type name.
                    window.Invoke((MethodInvoker)delegate { view = Array.Find(window.MdiChildren, f => f.GetType().Name == "SpectrogramView"); });
                    return view != null;
                }, () => "none");
                // The view is activated before Settings opens, so the panel found holds the
                // spectrogram's boxes.
                window.Invoke((MethodInvoker)delegate { view.Activate(); });
                ControlPanel panel = HI.AnalysisWindowTests.Open<ControlPanel>(window, "Settings");
                object graph = Read(running.System.Analyses.GetMeasurement(analysis.ID, "spectrogram"), "Parameters.Graph");
                Control plot = view.Controls.Find("plot", true)[0];
                // Graticule pixels are counted by exact ARGB match with the current color scheme's
                // palette.
                Color graticule = PlotPaletteManager.GetPalette(running.System.GlobalHIParameters.ColorScheme.Value).Graticule;
                int pixels = 0;
                Func<int> graticulePixels = delegate
                {
                    window.Invoke((MethodInvoker)delegate
                    {
                        // The plot is drawn into a bitmap on the UI thread, and every pixel is
                        // compared, so the count covers the whole plot area.
                        using (Bitmap b = new Bitmap(plot.Width, plot.Height))
                        {
                            plot.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
                            pixels = Enumerable.Range(0, b.Width * b.Height).Count(k => b.GetPixel(k % b.Width, k / b.Width).ToArgb() == graticule.ToArgb());
                        }
                    });
                    return pixels;
                };
                // Both boxes must start checked with their settings true; each ends checked again,
                // leaving the state as it was found.
                foreach (string name in new[] { "ShowGraticule", "ShowMarkerReadout" })
                {
                    CheckBox box = (CheckBox)panel.Controls.Find("pcb" + name, true)[0];
                    IBooleanParameter setting = (IBooleanParameter)Read(graph, name);
                    Assert.True(box.Checked && setting.Value, name + ": box " + box.Checked + ", setting " + setting.Value);
                    // at least the nine vertical division lines
                    Assert.True(RunningSystem.WaitFor(() => graticulePixels() > 9 * plot.Height, 30), pixels + " graticule pixels");
                    // The setting is asserted right after the box changes, without waiting, so the
                    // change must take effect at once.
                    window.Invoke((MethodInvoker)delegate { box.Checked = false; });
                    Assert.False(setting.Value, name + " unchecked");
                    // Only the graticule is checked in pixels; the marker readout is checked
                    // through its setting alone.
                    if (name == "ShowGraticule")
                        Assert.True(RunningSystem.WaitFor(() => graticulePixels() == 0, 30), pixels + " graticule pixels unchecked");
                    window.Invoke((MethodInvoker)delegate { box.Checked = true; });
                    Assert.True(setting.Value, name + " checked again");
                }
            });
        }

        /// <summary>
        /// A running system of its own persist file whose spectrum's enum setting, when one is named,
        /// is set to the value, at the tone's frequency with a 10 MHz span.
        /// </summary>
        private static void OnTheToneWith(string setting, string value, Action<RunningSystem, IAnalysis, IMeasurement> then)
        {
            // Only a persist file is created here. No tone file is written and SCOPE_WAVEFORM_FILE
            // is left as it is.
            string persist = Path.Combine(Path.GetTempPath(), "chain-" + Guid.NewGuid() + ".xml");
            try
            {
                using (RunningSystem running = new RunningSystem(persist))
                {
                    IAnalysis analysis = running.System.Analyses.GetAnalysisInstance(running.System.Analyses.InstantiatedAnalyses[0]);
                    ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
                    IMeasurement specan = running.System.Analyses.GetMeasurement(analysis.ID, "specan");
                    Wait("analysis running", () => analysis.SystemParameters.Run.Value, () => "stopped");
                    if (setting != null)
                        Assert.Equal(SetVal.OK, ((IEnumParameterBase)Read(specan, setting)).SetValueString(value));
                    parameters.MeasurementFrequency.Value = RunningSystem.Tone;
                    parameters.MeasurementBandwidth.Value = 10e6;
                    // then runs inside the using block, so the system is disposed after the test
                    // body, and the persist file is deleted in the finally block after that.
                    then(running, analysis, specan);
                }
            }
            finally
            {
                File.Delete(persist);
            }
        }
    }
}
