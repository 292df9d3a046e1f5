using System;
using System.IO;
using Stinger.Tests.Start;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using static Stinger.Tests.Chain.GeneralSignalViewsTests;

namespace Stinger.Tests.Chain
{
    /// <summary>
    /// A spectrum trace saved to a file and recalled into another trace of the running analysis,
    /// as the remote trace save and recall do, while the scope stand-in plays a tone.
    /// </summary>
    [Collection("Scope")]
    public class TraceRecallTests
    {
        const double Tone = 101e6;

        static WaveformPoint[] Points(IWaveformResult trace)
        {
            IWaveform w = trace.GetValue();
            WaveformPoint[] points = new WaveformPoint[w == null ? 0 : w.Count];
            for (int i = 0; i < points.Length; i++)
                points[i] = w[i];
            return points;
        }

        static bool Same(WaveformPoint[] a, WaveformPoint[] b)
        {
            if (a.Length == 0 || a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
                if (Math.Abs(a[i].x - b[i].x) > 1e-3 || Math.Abs(a[i].yMaximum - b[i].yMaximum) > 1e-9)
                    return false;
            return true;
        }

        /// <summary>
        /// Runs the system on the tone, saves trace 1 at the tone's frequency as the remote trace
        /// save does, moves the frequency on, and hands the job the spectrum, the saved points and
        /// the file.
        /// </summary>
        static void WithSavedTrace(Action<LancerSystem, IAnalysis, object, WaveformPoint[], string> job)
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            string traceFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".Specan");
            string toneFile = RunningSystem.WriteTone(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wfm"), 1e9, Tone, 2000000);
            string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", toneFile);
            try
            {
                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    LancerSystem system = running.System;
                    IAnalysis analysis = system.Analyses.GetAnalysisInstance(system.Analyses.InstantiatedAnalyses[0]);
                    Assert.True(RunningSystem.WaitFor(() => analysis.SystemParameters.Run.Value, 60), "the analysis does not run");
                    ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;
                    parameters.MeasurementFrequency.Value = Tone;

                    object spectrum = system.Analyses.GetMeasurement(analysis.ID, "specan");
                    IWaveformResult trace1 = (IWaveformResult)Read(spectrum, "Results.Trace1");
                    ISavableTraceParameters trace1Parameters = (ISavableTraceParameters)Read(spectrum, "Parameters.Traces.Trace1");
                    // The first record after the start may still be the default frequency's, shown on
                    // the new frequencies by the pending trace reset: the test waits for the tone itself.
                    Assert.True(RunningSystem.WaitFor(() => SpectrumShowsTone((IMeasurement)spectrum, Tone, 200e6, Tone), 60), "trace 1 does not show the tone");

                    trace1Parameters.FreezeInView.Value = true;
                    WaveformPoint[] saved = Points(trace1);
                    system.Save(traceFile, SaveSubset.SelectedTrace, analysis.ID);
                    trace1Parameters.FreezeInView.Value = false;

                    parameters.MeasurementFrequency.Value = 150e6;
                    Assert.True(RunningSystem.WaitFor(() => Points(trace1)[0].x > saved[0].x + 40e6, 60), "trace 1 does not follow the frequency");
                    job(system, analysis, spectrum, saved, traceFile);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
                File.Delete(persistFile);
                File.Delete(traceFile);
                File.Delete(toneFile);
            }
        }

        /// <summary>
        /// Trace 1 saved at 101 MHz and recalled into trace 2 after the frequency moved: trace 2
        /// holds the saved points, its peak the tone's, while trace 1 follows the new frequency; a
        /// delta marker on trace 2 reads its difference to the reference marker on the peak. Set
        /// back to the current acquisition, trace 2 follows it again.
        /// </summary>
        [Fact]
        public void ATraceRecalledIntoTrace2HoldsTheSavedPeakForDeltaMarkersUntilItIsSetBackToTheAcquisition()
        {
            WithSavedTrace(delegate (LancerSystem system, IAnalysis analysis, object spectrum, WaveformPoint[] saved, string traceFile)
            {
                IWaveformResult trace1 = (IWaveformResult)Read(spectrum, "Results.Trace1");
                IWaveformResult trace2 = (IWaveformResult)Read(spectrum, "Results.Trace2");
                IProcessedTraceParameters trace2Parameters = (IProcessedTraceParameters)Read(spectrum, "Parameters.Traces.Trace2");
                trace2Parameters.Enable.Value = true;
                // Its max hold has no count to complete, so it follows every acquisition once live again.
                trace2Parameters.EnableCountedTraceProcessing.Value = false;
                trace2Parameters.Active.Value = true;
                system.Restore(traceFile, SaveSubset.SelectedTrace, analysis.ID);
                Assert.Equal(TraceDataSource.File, trace2Parameters.TraceContent.Value);
                Assert.True(Same(saved, Points(trace2)), "trace 2 does not hold the saved points");
                // The acquisitions go on: trace 1 is computed anew, trace 2 keeps the file's points.
                TimeStamp recalledAt = trace1.TimeSpan.TimeReference;
                Assert.True(RunningSystem.WaitFor(() => !Equals(trace1.TimeSpan.TimeReference, recalledAt) && trace1.Status == ResultStatus.Valid, 30), "trace 1 stopped");
                Assert.True(Same(saved, Points(trace2)), "trace 2 lost the saved points");

                IMarkers markers = analysis.SystemParameters.Markers;
                markers.Mode.Value = MarkerMode.Delta;
                markers.EnableNextMarker();
                markers.EnableNextMarker();
                IMeasurementMarkerParameter reference = markers.ReferenceMarker.GetMeasurementMarker("specan");
                IMeasurementMarkerParameter delta = markers.GetMarker(1).GetMeasurementMarker("specan");
                reference.TraceConnection = TraceSelection.Trace2;
                delta.TraceConnection = TraceSelection.Trace2;
                // As a user who presses Peak once the marker shows on trace 2.
                Assert.True(RunningSystem.WaitFor(delegate
                {
                    reference.SetXValues(SearchMode.Peak);
                    return Math.Abs(reference.X[MarkerX.Frequency].XValue - Tone) < 200e3;
                }, 10), "the reference marker's peak is at " + reference.X[MarkerX.Frequency].XValue);
                Assert.InRange(reference.YValue, -11, -9);
                delta.X[MarkerX.Frequency].SetValue(Tone + 20e6);
                Assert.Equal(20e6, delta.X[MarkerX.Frequency].DeltaXValue, 200e3);
                Assert.True(delta.YValue < -40, "the delta marker reads " + delta.YValue);
                Assert.Equal(delta.YValue - reference.YValue, delta.DeltaYValue, 3);

                trace2Parameters.TraceContent.Value = TraceDataSource.CurrentAcquisition;
                Assert.True(RunningSystem.WaitFor(() => Points(trace2).Length > 0 && Points(trace2)[0].x > saved[0].x + 40e6, 60), "trace 2 does not follow the acquisition again");
                Assert.Equal(TraceDataSource.CurrentAcquisition, trace2Parameters.TraceContent.Value);
            });
        }

        /// <summary>
        /// Trace 1 saved as "Save Trace As..." saves it and recalled into trace 2 as the Traces
        /// tab's controls set trace 2's parameters: the file's name typed, then "Show recalled
        /// trace" ticked. The name of a file that does not exist is refused: trace 2 stays with
        /// the acquisition.
        /// </summary>
        [Fact]
        public void ATraceRecalledAsTheTracesTabSetsTheTraceParametersHoldsTheSavedPoints()
        {
            WithSavedTrace(delegate (LancerSystem system, IAnalysis analysis, object spectrum, WaveformPoint[] saved, string traceFile)
            {
                IWaveformResult trace2 = (IWaveformResult)Read(spectrum, "Results.Trace2");
                ISavableTraceParameters trace2Parameters = (ISavableTraceParameters)Read(spectrum, "Parameters.Traces.Trace2");
                trace2Parameters.SourceFilename.Value = traceFile + ".missing";
                trace2Parameters.TraceContent.Value = TraceDataSource.RestoreFromFile;
                Assert.Equal(TraceDataSource.CurrentAcquisition, trace2Parameters.TraceContent.Value);

                trace2Parameters.SourceFilename.Value = traceFile;
                trace2Parameters.TraceContent.Value = TraceDataSource.RestoreFromFile;
                Assert.Equal(TraceDataSource.File, trace2Parameters.TraceContent.Value);
                Assert.True(Same(saved, Points(trace2)), "trace 2 does not hold the saved points");
            });
        }
    }
}
