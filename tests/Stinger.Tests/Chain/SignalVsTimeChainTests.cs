using System;
using System.IO;
using Stinger.Tests.Start;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Chain
{
    /// <summary>
    /// Frequency vs Time and the spectrum in the running system, the scope stand-in playing a tone
    /// at 101 MHz sampled at 1 GS/s.
    /// </summary>
    [Collection("Scope")]
    public class SignalVsTimeChainTests
    {
        static double Scalar(IMeasurement m, string path)
        {
            return ((IScalarResult)GeneralSignalViewsTests.Read(m, path)).Value;
        }

        /// <summary>True when the frequency vs time trace holds every point at offset Hz.</summary>
        static bool FrequencyAt(IMeasurement frequency, double offset)
        {
            IWaveform w = ((IWaveformResult)GeneralSignalViewsTests.Read(frequency, "Results.ResultTrace")).GetValue();
            for (int i = 0; w != null && i < w.Count; i++)
                if (!w[i].IsValid || Math.Abs(w[i].yMaximum - offset) > 20e3)
                    return false;
            return w != null && w.Count > 10;
        }

        static void Wait(string what, Func<bool> condition, Func<string> state)
        {
            Assert.True(RunningSystem.WaitFor(() => { try { return condition(); } catch { return false; } }, 30), what + ": " + state());
        }

        static void OnTheTone(Action<ILancerAnalysisParameters, IMeasurement, IMeasurement> then)
        {
            string dir = Path.Combine(Path.GetTempPath(), "svt-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", RunningSystem.WriteTone(Path.Combine(dir, "tone.wfm"), 1e9, RunningSystem.Tone, 100000));
            try
            {
                using (RunningSystem running = new RunningSystem(Path.Combine(dir, "persist.xml")))
                {
                    IAnalysis analysis = running.System.Analyses.GetAnalysisInstance(running.System.Analyses.InstantiatedAnalyses[0]);
                    Wait("analysis running", () => analysis.SystemParameters.Run.Value, () => "stopped");
                    Assert.Equal(SetVal.OK, running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]).RequestAddMeasurementView("frequencyVsTime|0", false));
                    Wait("frequency vs time in the chain", () => running.System.Analyses.GetMeasurement(analysis.ID, "frequencyVsTime") != null, () => "none");
                    then((ILancerAnalysisParameters)analysis.SystemParameters, running.System.Analyses.GetMeasurement(analysis.ID, "frequencyVsTime"),
                        running.System.Analyses.GetMeasurement(analysis.ID, "specan"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Each Function the trace offers gives its trace: Repetitive Avg averages the count of
        /// traces, then starts over ("3 of 3", then "1 of 3"); Hold keeps the trace it was chosen
        /// on when the center frequency moves.
        /// </summary>
        [Fact]
        public void EachFunctionOfTheTraceGivesItsTrace()
        {
            OnTheTone((parameters, frequency, specan) =>
            {
                parameters.MeasurementFrequency.Value = 100e6;
                parameters.MeasurementBandwidth.Value = 10e6;
                Wait("the tone 1 MHz above the center", () => FrequencyAt(frequency, 1e6), () => "max " + Scalar(frequency, "Results.Max"));
                object trace = GeneralSignalViewsTests.Read(frequency, "Parameters.TraceParams");
                ((IBooleanParameter)GeneralSignalViewsTests.Read(trace, "EnableCountedTraceProcessing")).Value = true;
                ((INumericParameter)GeneralSignalViewsTests.Read(trace, "NumberOfProcessedTraces")).Value = 3;
                INumericParameter current = (INumericParameter)GeneralSignalViewsTests.Read(trace, "CurrentProcessedTraceNumber");
                IEnumParameterBase function = (IEnumParameterBase)GeneralSignalViewsTests.Read(trace, "MultiTraceProcessing");
                Assert.Equal(SetVal.OK, function.SetValueString("fcAverageRepetitive"));
                Wait("the repetitive average of 3", () => current.Value == 3 && FrequencyAt(frequency, 1e6), () => current.Value + " of 3, max " + Scalar(frequency, "Results.Max"));
                Wait("the average started over", () => current.Value < 3, () => current.Value + " of 3");

                Assert.Equal(SetVal.OK, function.SetValueString("Hold"));
                parameters.MeasurementFrequency.Value = 101.5e6;
                System.Threading.Thread.Sleep(3000);
                Assert.True(FrequencyAt(frequency, 1e6), "held trace: max " + Scalar(frequency, "Results.Max") + " min " + Scalar(frequency, "Results.Min"));
                Assert.Equal(SetVal.OK, function.SetValueString("None"));
                Wait("the live trace after Hold", () => FrequencyAt(frequency, -0.5e6), () => "max " + Scalar(frequency, "Results.Max"));
            });
        }

        /// <summary>
        /// A span over 100 MHz whose center is below the acquired band's (the source takes a wider
        /// band from the same start) and the Max Realtime Span give the tone in the spectrum and
        /// its offset in Frequency vs Time, over the whole analysis length.
        /// </summary>
        [Fact]
        public void AWideSpanOffTheAcquiredBandsCenterGivesItsTraces()
        {
            OnTheTone((parameters, frequency, specan) =>
            {
                // an analysis of the whole record: the record holds nothing for a filter to settle on
                parameters.AnalysisTiming.LengthRequested.Value = 50e-6;
                parameters.MeasurementFrequency.Value = 52e6;
                parameters.MeasurementBandwidth.Value = 102e6;
                Wait("spectrum at 52 MHz / 102 MHz", () => GeneralSignalViewsTests.SpectrumShowsTone(specan, 52e6, 102e6, RunningSystem.Tone), () => "no tone");
                Wait("frequency vs time at 52 MHz", () => FrequencyAt(frequency, RunningSystem.Tone - 52e6), () => "max " + Scalar(frequency, "Results.Max"));

                parameters.MeasurementFrequency.Value = RunningSystem.Tone;
                parameters.SetMaximumRealtimeBandwidth.Value = true;
                double span = parameters.MeasurementBandwidth.Value;
                Assert.InRange(span, 100e6, 2 * RunningSystem.Tone);
                Wait("spectrum at the max realtime span", () => GeneralSignalViewsTests.SpectrumShowsTone(specan, RunningSystem.Tone, span, RunningSystem.Tone), () => "no tone");
                Wait("frequency vs time at the max realtime span", () => FrequencyAt(frequency, 0), () => "max " + Scalar(frequency, "Results.Max"));
            });
        }

        /// <summary>
        /// A center whose real-time span (2 x CF) is below the span asked for cuts the span: the
        /// analysis takes the cut span, and the spectrum and Frequency vs Time show the tone in it.
        /// </summary>
        [Fact]
        public void ACenterThatCutsTheSpanGivesTheViewsTheCutSpan()
        {
            OnTheTone((parameters, frequency, specan) =>
            {
                parameters.MeasurementFrequency.Value = RunningSystem.Tone;
                parameters.MeasurementBandwidth.Value = 200e6;
                Wait("spectrum at 101 MHz / 200 MHz", () => GeneralSignalViewsTests.SpectrumShowsTone(specan, RunningSystem.Tone, 200e6, RunningSystem.Tone), () => GeneralSignalViewsTests.Describe(specan, "Results.Trace1"));
                parameters.MeasurementFrequency.Value = 52e6;
                Wait("the span cut to 104 MHz", () => parameters.MeasurementBandwidth.Value == 104e6, () => "span " + parameters.MeasurementBandwidth.Value);
                Wait("spectrum at 52 MHz / 104 MHz", () => GeneralSignalViewsTests.SpectrumShowsTone(specan, 52e6, 104e6, RunningSystem.Tone), () => GeneralSignalViewsTests.Describe(specan, "Results.Trace1"));
                Wait("frequency vs time at 52 MHz", () => FrequencyAt(frequency, RunningSystem.Tone - 52e6), () => "max " + Scalar(frequency, "Results.Max"));
            });
        }

        /// <summary>
        /// A wide span whose band the source first refuses (CF 51.75 MHz with the 110 MHz span reaches
        /// below 0 Hz), then serves once the span narrows: the spectrum is computed at the rate of
        /// the records it gets and shows the tone at its own frequency.
        /// </summary>
        [Fact]
        public void TheSpectrumShowsTheToneAfterACenterTheSourceRefused()
        {
            OnTheTone((parameters, frequency, specan) =>
            {
                parameters.AnalysisTiming.LengthRequested.Value = 50e-6;
                parameters.MeasurementFrequency.Value = 60e6;
                parameters.MeasurementBandwidth.Value = 110e6;
                Wait("spectrum at 60 MHz / 110 MHz", () => GeneralSignalViewsTests.SpectrumShowsTone(specan, 60e6, 110e6, RunningSystem.Tone), () => GeneralSignalViewsTests.Describe(specan, "Results.Trace1"));
                parameters.MeasurementFrequency.Value = 51.75e6;
                System.Threading.Thread.Sleep(3000);
                parameters.MeasurementBandwidth.Value = 101.5e6;
                Wait("spectrum at 51.75 MHz / 101.5 MHz", () => GeneralSignalViewsTests.SpectrumShowsTone(specan, 51.75e6, 101.5e6, RunningSystem.Tone), () => GeneralSignalViewsTests.Describe(specan, "Results.Trace1"));
            });
        }
    }
}
