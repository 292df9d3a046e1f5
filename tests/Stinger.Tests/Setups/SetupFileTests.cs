/*
 * Drives setup save and restore and results export on a running system, through helpers that reach
 * the active chain's analysis parameters and the "specan" measurement's interfaces, looked up by
 * name by reflection. Set and Values write and read centre frequency, span and resolution
 * bandwidth, the latter as one string, so a whole setup is compared at once. SpectrumTrace and
 * State let waits and failure messages see what the chain shows. Files go to the temp folder and
 * are deleted in finally blocks.
 */
using System;
using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using Stinger.Tests.Start;

namespace Stinger.Tests.Setups
{
    /// <summary>
    /// Setup files and results export of the running system, as the File menu and the remote
    /// commands call them (LancerSystem.Save, Restore and Export).
    /// </summary>
    [Collection("Scope")]
    public class SetupFileTests
    {
        /// <summary>The subset the File menu's Save Setup As and Recall Setup pass.</summary>
        const SaveSubset MenuSetup = SaveSubset.SavedSetup | SaveSubset.SavedSetupActiveWindow;

        internal static ILancerAnalysisParameters Analysis(LancerSystem system)
        {
            // Looks up ActiveAnalysis on every call, so after a chain changes the helpers follow
            // the current one.
            return (ILancerAnalysisParameters)system.Analyses.GetAnalysisInstance(system.AnalysisChains.ActiveAnalysis).SystemParameters;
        }

        /// <summary>
        /// The spectrum view's parameter of that name. The plug-in manager loads the measurement
        /// plug-in from its own folder, apart from the copy this test assembly references, so the
        /// measurement's interface is read by name.
        /// </summary>
        static object Spectrum(LancerSystem system, string parameter)
        {
            object specan = system.Analyses.GetMeasurement(system.AnalysisChains.ActiveAnalysis, "specan");
            // Each step finds the interface by its name on the runtime type and reads the property
            // from it.
            object parameters = specan.GetType().GetInterface("ISpectrumAnalyzerMeasurement").GetProperty("Parameters").GetValue(specan, null);
            return parameters.GetType().GetInterface("ISpectrumAnalyzerParameters").GetProperty(parameter).GetValue(parameters, null);
        }

        /// <summary>The spectrum view's trace, null until it has one.</summary>
        internal static IWaveform SpectrumTrace(LancerSystem system)
        {
            object specan = system.Analyses.GetMeasurement(system.AnalysisChains.ActiveAnalysis, "specan");
            if (specan == null)
                return null;
            object results = specan.GetType().GetInterface("ISpectrumAnalyzerMeasurement").GetProperty("Results").GetValue(specan, null);
            IWaveform trace = ((IWaveformResult)results.GetType().GetInterface("ISpectrumAnalyzerResults").GetProperty("Trace1").GetValue(results, null)).GetValue();
            // An empty trace is returned as null, so waits treat it the same as no trace yet.
            return trace != null && trace.Count > 0 ? trace : null;
        }

        /// <summary>What the chain shows, for a failure's message.</summary>
        internal static string State(LancerSystem system)
        {
            IWaveform trace = SpectrumTrace(system);
            // Joins the three values, the run flag, the chain count and the trace's point count
            // and x range into one message.
            return Values(system) + ", run " + Analysis(system).Run.Value + ", " + system.AnalysisChains.AnalysisIdentifiers.Length + " chain(s), spectrum " +
                (trace == null ? "empty" : trace.Count + " points " + trace[0].x + ".." + trace[trace.Count - 1].x);
        }

        internal static void Set(LancerSystem system, double cf, double span, double rbw)
        {
            Analysis(system).MeasurementFrequency.Value = cf;
            Analysis(system).MeasurementBandwidth.Value = span;
            ((IBooleanParameter)Spectrum(system, "ResolutionBandwidthMode")).Value = false;
            ((INumericParameter)Spectrum(system, "ResolutionBandwidth")).Value = rbw;
        }

        internal static string Values(LancerSystem system)
        {
            // For example, Set with 123.4e6, 20e6 and 100e3 reads back as "123400000 20000000
            // 100000", the form the tests compare.
            return Analysis(system).MeasurementFrequency.Value + " " + Analysis(system).MeasurementBandwidth.Value + " " +
                ((INumericParameter)Spectrum(system, "ResolutionBandwidth")).Value;
        }

        static string NewFile(string extension)
        {
            // A GUID name keeps the files of separate runs apart.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        [Fact]
        public void ASetupSavedByOneSystemIsRecalledByTheNext()
        {
            string setup = NewFile(".Setup"), persist1 = NewFile(".xml"), persist2 = NewFile(".xml");
            try
            {
                Identifier saved;
                using (RunningSystem running = new RunningSystem(persist1))
                {
                    Set(running.System, 123.4e6, 20e6, 100e3);
                    // The identifier is kept so the next system can be shown to have a different
                    // one, which means the restore must work across chains.
                    saved = running.System.AnalysisChains.ActiveAnalysis;
                    running.System.Save(setup, MenuSetup, saved);
                }

                // Another persist file: the next system's chain has an identifier of its own.
                using (RunningSystem running = new RunningSystem(persist2))
                {
                    LancerSystem system = running.System;
                    Assert.NotEqual(saved, system.AnalysisChains.ActiveAnalysis);
                    Set(system, 77e6, 1e6, 10e3);
                    // As a user, who sees the spectrum at those values before recalling.
                    Assert.True(RunningSystem.WaitFor(delegate
                    {
                        IWaveform trace = SpectrumTrace(system);
                        // First plus last x is twice the centre, so the spectrum counts as at 77
                        // MHz when its centre lies within 50 kHz of it.
                        return trace != null && Math.Abs(trace[0].x + trace[trace.Count - 1].x - 2 * 77e6) < 1e5;
                    }, 60), "not at 77 MHz: " + State(system));
                    system.Restore(setup, MenuSetup, system.AnalysisChains.ActiveAnalysis);
                    Assert.Equal("123400000 20000000 100000", Values(system));
                }
            }
            finally
            {
                // File.Delete does not throw for a file that is missing, so cleanup still works if
                // a step failed before a file was written.
                File.Delete(setup);
                File.Delete(persist1);
                File.Delete(persist2);
            }
        }

        [Fact]
        public void AResultsExportWritesTheSelectedMeasurementsSetupAndResultsAsCsv()
        {
            string csv = NewFile(".csv"), persist = NewFile(".xml");
            try
            {
                using (RunningSystem running = new RunningSystem(persist))
                {
                    LancerSystem system = running.System;
                    Set(system, 101e6, 10e6, 20e3);
                    // The CSV lines are checked in this order: a "Spectrum," header, then "[Global
                    // Parameters]", then a Resolution Bandwidth row with the 20000 from Set, then
                    // a "[Results]" section.
                    system.Export(csv, SaveSubset.SelectedResults, ExportFormat.CSV, system.AnalysisChains.ActiveAnalysis);
                    string[] lines = File.ReadAllLines(csv);
                    Assert.StartsWith("Spectrum,", lines[0]);
                    Assert.Equal("[Global Parameters]", lines[1]);
                    Assert.Contains(lines, line => line.StartsWith("Resolution Bandwidth,20000,"));
                    Assert.Contains("[Results]", lines);
                }
            }
            finally
            {
                File.Delete(csv);
                File.Delete(persist);
            }
        }
    }
}
