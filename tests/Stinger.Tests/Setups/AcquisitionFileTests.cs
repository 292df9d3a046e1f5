using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using Stinger.Tests.Start;

namespace Stinger.Tests.Setups
{
    /// <summary>
    /// Acquisition data files of the running system, as the remote commands call them
    /// (LancerSystem.SaveData and RestoreData, no source named: the active chain's): an
    /// acquisition of the tone the scope plays is saved as .tiq with and without its setup and
    /// exported as CSV, and recalled into the chain of the next system.
    /// </summary>
    [Collection("Scope")]
    public class AcquisitionFileTests : IDisposable
    {
        const double Tone = 101e6;

        // DataFile validates headers against the schemas in the folder named by this registry
        // value, which an installation sets.
        const string SchemaKey = @"Software\Zalrotor\RSA";
        const string SchemaValue = "DataFileSchemaLocation";
        readonly object previousSchemaLocation;
        readonly string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");
        readonly string dir = Path.Combine(Path.GetTempPath(), "acquisition-" + Guid.NewGuid());

        public AcquisitionFileTests()
        {
            Directory.CreateDirectory(dir);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SchemaKey))
            {
                previousSchemaLocation = key.GetValue(SchemaValue);
                key.SetValue(SchemaValue, SchemaFolder());
            }
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE",
                RunningSystem.WriteTone(Path.Combine(dir, "tone.wfm"), 1e9, Tone, 100000));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SchemaKey))
            {
                if (previousSchemaLocation == null)
                    key.DeleteValue(SchemaValue, false);
                else
                    key.SetValue(SchemaValue, previousSchemaLocation);
            }
            Directory.Delete(dir, true);
        }

        static string SchemaFolder([CallerFilePath] string thisFile = "")
        {
            string output = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schemas");
            if (Directory.Exists(output))
                return output;
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "..", "002_ZalrotorData", "src", "schemas"));
        }

        /// <summary>The spectrum spans cf +- span/2 and its peak is the tone, at about -10 dBm.</summary>
        static bool SpectrumShowsTone(LancerSystem system, double cf, double span)
        {
            IWaveform w = SetupFileTests.SpectrumTrace(system);
            if (w == null || Math.Abs(w[0].x - (cf - span / 2)) > span / 100 || Math.Abs(w[w.Count - 1].x - (cf + span / 2)) > span / 100)
                return false;
            WaveformPoint peak = w[0];
            for (int i = 1; i < w.Count; i++)
                if (w[i].yMaximum > peak.yMaximum)
                    peak = w[i];
            return Math.Abs(peak.x - Tone) <= 200e3 && Math.Abs(peak.yMaximum + 10) <= 1.5;
        }

        /// <summary>Stops the analysis and waits until it has stopped, as a client does before it saves.</summary>
        static void Stop(LancerSystem system)
        {
            SetupFileTests.Analysis(system).Run.Value = false;
            Assert.True(new StopWaiter().WaitForStop(SetupFileTests.Analysis(system), 60000), "the analysis did not stop");
        }

        [Fact]
        public void AnAcquisitionSavedAsTiqAndCsvIsRecalledIntoTheNextSystemsChain()
        {
            string tiq = Path.Combine(dir, "acq.tiq"), bare = Path.Combine(dir, "bare.tiq"), csv = Path.Combine(dir, "acq.csv");
            using (RunningSystem running = new RunningSystem(Path.Combine(dir, "persist1.xml")))
            {
                LancerSystem system = running.System;
                Assert.True(RunningSystem.WaitFor(() => SetupFileTests.SpectrumTrace(system) != null, 60), "no spectrum: " + SetupFileTests.State(system));
                SetupFileTests.Set(system, Tone, 10e6, 100e3);
                Assert.True(RunningSystem.WaitFor(() => SpectrumShowsTone(system, Tone, 10e6), 60), "no tone: " + SetupFileTests.State(system));
                Stop(system);
                Identifier chain = system.AnalysisChains.ActiveAnalysis;
                system.SaveData(tiq, true, DataFormat.Internal, chain);
                system.SaveData(bare, false, DataFormat.Internal, chain);
                system.SaveData(csv, false, DataFormat.Export, chain);
                string[] lines = File.ReadAllLines(csv);
                Assert.StartsWith("SamplingFrequency,", lines[0]);
                Assert.True(lines.Length > 100, lines.Length + " lines");
                // Only a .tiq holds a setup.
                Assert.Throws<ArgumentException>(() => system.SaveData(Path.Combine(dir, "setup.csv"), true, DataFormat.Export, chain));
            }

            // Another persist file: the next system's chain has an identifier of its own.
            using (RunningSystem running = new RunningSystem(Path.Combine(dir, "persist2.xml")))
            {
                LancerSystem system = running.System;
                Assert.True(RunningSystem.WaitFor(() => SetupFileTests.SpectrumTrace(system) != null, 60), "no spectrum: " + SetupFileTests.State(system));
                SetupFileTests.Set(system, 150e6, 2e6, 10e3);
                Stop(system);

                // With its setup: the values and the tone of the saving system, in the one chain.
                system.RestoreData(tiq, true, true, DataFormat.Internal, system.AnalysisChains.ActiveAnalysis);
                Assert.Equal("101000000 10000000 100000", SetupFileTests.Values(system));
                Assert.True(RunningSystem.WaitFor(() => SpectrumShowsTone(system, Tone, 10e6), 30), "no recalled tone: " + SetupFileTests.State(system));
                Assert.Equal(1, system.AnalysisChains.AnalysisIdentifiers.Length);

                // Without: the recalled acquisition analysed at the settings of the moment.
                SetupFileTests.Set(system, 102e6, 8e6, 20e3);
                system.RestoreData(bare, false, true, DataFormat.Internal, system.AnalysisChains.ActiveAnalysis);
                Assert.True(RunningSystem.WaitFor(() => SpectrumShowsTone(system, 102e6, 8e6), 30), "no tone recalled without setup: " + SetupFileTests.State(system));

                // A file without a setup gives none, and a CSV none or no data.
                system.RestoreData(bare, true, true, DataFormat.Internal, system.AnalysisChains.ActiveAnalysis);
                Assert.Equal("102000000 8000000 20000", SetupFileTests.Values(system));
                Assert.Throws<ArgumentException>(() => system.RestoreData(csv, true, true, DataFormat.Internal, system.AnalysisChains.ActiveAnalysis));
                Assert.Throws<ArgumentException>(() => system.RestoreData(csv, false, true, DataFormat.Export, system.AnalysisChains.ActiveAnalysis));
            }
        }
    }
}
