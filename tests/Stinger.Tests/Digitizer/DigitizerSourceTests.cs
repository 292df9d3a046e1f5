/*
 * Checks that an acquisition source, fed by a scope that plays back the waveform file named in
 * SCOPE_WAVEFORM_FILE, hands its analysis the written tone down-converted to the expected offset.
 * Each test writes a 21 MHz cosine sampled at 100 MHz to a scratch folder. It then builds a Rig: a
 * LancerSystem, its state database, the source and a minimal Analysis. The test runs, stops,
 * exports or recalls, and reads the records reported through the DataReady handler. Rig.Frequency
 * turns a record into a measured frequency, and AssertTone requires it to be about 1 MHz. The
 * environment variable, RSASystem.System and, in the export test, a machine registry value are
 * process-wide, so each is captured first and put back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Beltara.Scope.WaveformIO;
using Microsoft.Win32;
using Xunit;
using Zalrotor.Data;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.DigitizerSource;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Lancer;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Digitizer
{
    /// <summary>
    /// The scope stand-in is one per process and plays the file the environment names, so these
    /// tests run one at a time.
    /// </summary>
    [CollectionDefinition("Scope", DisableParallelization = true)]
    public class ScopeCollection
    {
    }

    [Collection("Scope")]
    public class DigitizerSourceTests : IDisposable
    {
        /// <summary>
        /// Sample rate of the written waveform. Tone uses it both for the phase step and for the
        /// horizontal spacing, so one sample is 10 ns.
        /// </summary>
        const double SampleRate = 100e6;
        /// <summary>
        /// The tone is 1 MHz above CenterFrequency, so a correct down-conversion measures +1 MHz.
        /// The cosine's other component, at -21 MHz, lies 41 MHz below center and so outside the 5
        /// MHz span the Rig sets.
        /// </summary>
        const double ToneFrequency = 21e6;
        const double CenterFrequency = 20e6;

        /// <summary>
        /// A fresh GUID per test instance keeps the files of different tests apart; Dispose deletes
        /// the folder with everything in it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "digitizer-" + Guid.NewGuid());
        /// <summary>
        /// Field initializers run before the constructor and any test body, so this holds the
        /// global system as it was before the test.
        /// </summary>
        readonly IRSASystem previousSystem = RSASystem.System;
        /// <summary>
        /// This is null when the variable is unset; passing null back in Dispose removes the
        /// variable, so the unset state is restored too.
        /// </summary>
        readonly string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");

        public DigitizerSourceTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Both process-wide values go back before the folder is deleted, so a failure to
            // delete cannot leave them changed for the next test.
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
            RSASystem.System = previousSystem;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The system as RunApplication makes it (the test host is given the program's own
        /// application information, as the executable would supply it).
        /// </summary>
        static LancerSystem NewSystem()
        {
            // The client context is initialized before the system is built, for every Rig and for
            // the factory test alike.
            ClientContext.Initialize();
            // The private static field is written by reflection only while ProductName is null, so
            // the first call in the process installs StingerAppInformation and later calls keep
            // it.
            if (ApplicationInformation.Info.ProductName == null)
                typeof(ApplicationInformation).GetField("s_info", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, new StingerAppInformation());
            return new LancerSystem();
        }

        /// <summary>
        /// The analysis a source serves: its run switch and status conditions.
        /// </summary>
        class Analysis : IAnalysisInternal, IAnalysisParameters
        {
            /// <summary>
            /// Of all the members, only Run, RefreshHardwareSettings, StatusManager and ID carry
            /// state; every other member returns null, zero or an empty array, or does nothing.
            /// </summary>
            readonly BooleanCell m_run;
            readonly BooleanCell m_refresh;
            readonly StatusConditionsManager m_status;
            public Analysis(InstrumentStateDatabase db)
            {
                // Both cells are created in one database transaction; the status manager is
                // created after the transaction ends.
                using (db.BeginTransaction())
                {
                    m_run = new BooleanCell(db, "run", false, false);
                    m_refresh = new BooleanCell(db, "refresh", false, false);
                }
                m_status = new StatusConditionsManager(db, null);
            }
            /// <summary>
            /// A new identifier for each Analysis. Rig passes it to Default, Run, Stop and
            /// FinishedWithData, so each call addresses this analysis's registration.
            /// </summary>
            public Identifier ID { get; } = Identifier.NewIdentifier();
            public IAnalysisInformation Info { get { return null; } }
            public int Index { get { return 0; } }
            public IAnalysisParameters SystemParameters { get { return this; } }
            public IBooleanParameter Run { get { return m_run; } }
            public IBooleanParameter Suspend { get { return null; } }
            public IBooleanParameter Resume { get { return null; } }
            public IBooleanParameter Abort { get { return null; } }
            public IBooleanParameter RefreshHardwareSettings { get { return m_refresh; } }
            public void ReAnalyze(ReanalysisSelection which) { }
            public void ReAnalyze(ReanalysisSelection which, string measurementId) { }
            public IReadOnlyBooleanSetting Reanalysing { get { return null; } }
            public IBooleanParameter FreeRun { get { return null; } }
            public IResultsCollectionParameter[] ResultsConsumedParameters { get { return null; } }
            public IMarkers Markers { get { return null; } }
            public IStatusConditionsManager StatusManager { get { return m_status; } }
            public bool PrimaryAnalysis { get; set; }
            /// <summary>
            /// This returns an empty array rather than null, so code that enumerates the
            /// measurements finds none.
            /// </summary>
            public IMeasurementInternal[] Measurements { get { return new IMeasurementInternal[0]; } }
            public string PrimaryMeasurement { get { return null; } }
            public bool Disposing { get; set; }
            public void SetIdentifier(Identifier id) { }
            public void SetIndex(int index) { }
            public void SetSystemParameters(IAnalysisParameters sysParameters) { }
            public void Initialize() { }
            public void CreationComplete() { }
            public void ConnectAcquisitionSource(IAcquisitionSourceInternal src) { }
            public void DisconnectAcquisitionSource(IAcquisitionSourceInternal src) { }
            public void AddMeasurement(IMeasurementInternal measurement, AddRemoveMeasurement finishCreateDelegate, bool makePrimary, bool defaulting) { }
            public void RemoveMeasurement(MeasurementAddRemoveRequest request, AddRemoveMeasurement finishRemoveDelegate) { }
            public void SetPrimaryMeasurement(string measurementIdentifier) { }
            public IMeasurementInternal GetMeasurement(string measurementIdentifier) { return null; }
            public void Save(System.Xml.XmlWriter writer, SaveSubset saveWhat) { }
            public void Restore(System.Xml.XmlReader reader, SaveSubset restoreWhat) { }
            public void Default(SaveSubset defaultWhat) { }
            public event EventHandler PrimaryAnalysisChanged { add { } remove { } }
            public void Dispose() { }
        }

        /// <summary>
        /// The digitizer source of a system with its database, registered to one analysis and
        /// set to a span around the center frequency, playing back the given file.
        /// </summary>
        class Rig : IDisposable
        {
            public readonly InstrumentStateDatabase Db;
            public readonly AcqSource Source;
            public readonly Analysis Analysis;
            public readonly IDataSource Data;
            /// <summary>
            /// The DataReady handler appends to this list. Count reads it under the same lock, and
            /// tests index into it only after a wait has shown that the entry exists.
            /// </summary>
            public readonly List<SrcDataReadyEventArgs> Ready = new List<SrcDataReadyEventArgs>();
            /// <summary>
            /// Each Set lets exactly one WaitOne through, and several Sets before a wait count as
            /// one. The running test therefore waits once per record and reads the latest entry.
            /// </summary>
            public readonly AutoResetEvent ReadyEvent = new AutoResetEvent(false);
            /// <summary>
            /// Stays null for a bare Rig, which is why Dispose checks it.
            /// </summary>
            public readonly AcquisitionSourcePlugins Sources;

            /// <summary>
            /// With plugIns the source comes as the system's plug-in manager finds and creates it
            /// (the factory initialized, the system's configuration read from it); else bare.
            /// </summary>
            public Rig(string waveformFile, bool plugIns)
            {
                // This is set before the system and the source are created, so the scope plays
                // this file from the start.
                Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", waveformFile);
                LancerSystem system = NewSystem();
                Db = new InstrumentStateDatabase("RSA");
                // The database is initialized against the system and then attached to it, before
                // any source or analysis creates cells in it.
                Db.Initialize(system);
                system.SetISDB(Db);

                if (!plugIns)
                {
                    // Bare path: the source is constructed, given an identifier and initialized
                    // directly, without a factory or plug-in manager.
                    Source = new AcqSource(String.Empty);
                    Source.SetIdentifier(Identifier.NewIdentifier());
                    Source.Initialize();
                }
                else
                {
                    Sources = new AcquisitionSourcePlugins(system);
                    system.SetSources(Sources);
                    // Discovery is given only the Factory type, so it is the one factory the
                    // manager knows when CreateSource looks up the source type.
                    Sources.DoDiscovery(new[] { typeof(Factory) });
                    Source = (AcqSource)Sources.CreateSource(AcqSource.infotype.SourceType, Identifier.NewIdentifier(), String.Empty);
                }
                Analysis = new Analysis(Db);
                // The source must know the analysis before Default and Run can be called with the
                // analysis's ID.
                Source.RegisterAnalysis(Analysis);
                // As the system does for a new analysis chain: the source's settings take their defaults.
                Source.Default(Analysis.ID);
                // Data source index 0 of the source's data-source type; both Frequency and
                // FinishedWithData go through this object.
                Data = Source.GetDataSourceObject(DataSource.s_dataInfoType.SourceType, 0);
                // The handler is attached before any setting changes or runs, so the first record
                // cannot be missed. The cast to SrcDataReadyEventArgs yields the record-set ID
                // that Frequency needs.
                Data.Register(Analysis).DataReady += delegate(object sender, EventArgs e)
                {
                    lock (Ready)
                        Ready.Add((SrcDataReadyEventArgs)e);
                    ReadyEvent.Set();
                };
                // Center frequency, span and acquisition length are written in one transaction
                // after Default, so the defaults cannot overwrite them.
                using (Db.BeginTransaction())
                {
                    Source.Settings.CenterFrequency.Value = CenterFrequency;
                    // What the analysis asks of its source: span and acquisition length.
                    Source.Settings.Span.Value = 5e6;
                    Source.Settings.AcqLength.Value = 100e-6;
                }
            }

            public int Count
            {
                get { lock (Ready) return Ready.Count; }
            }

            /// <summary>
            /// The frequency of the record's IQ, relative to the center frequency: the mean phase
            /// step between samples.
            /// </summary>
            public double Frequency(int recordSetId)
            {
                // Only the latest record of the set is read, so the test measures the most recent
                // acquisition in that record set.
                IIQData record = (IIQData)Data.GetDataSetObject().GetRecordSet(recordSetId).GetLatestRecord();
                IRFInputDataSettings settings = (IRFInputDataSettings)((IQRecord)record).GetDataSettingsObject();
                IQArray iq = new IQArray();
                // This reads AcquisitionSamples samples from index 0 of the record's own settings.
                // At least 101 samples are required, so the averaged phase step is meaningful.
                Assert.True(record.GetData(0, (int)settings.AcquisitionSamples, iq));
                Assert.True(iq.Count > 100);
                // The sum of x[i]·conj(x[i-1]) is accumulated, with re as its real part and im as
                // its imaginary part. Summing the products before taking one angle weights each
                // step by amplitude and avoids wrapping at ±π on single steps.
                double re = 0, im = 0;
                for (int i = 1; i < iq.Count; i++)
                {
                    re += iq[i].I * iq[i - 1].I + iq[i].Q * iq[i - 1].Q;
                    im += iq[i].Q * iq[i - 1].I - iq[i].I * iq[i - 1].Q;
                }
                // The angle per sample over 2π, times the sample rate, gives hertz. For example,
                // at a SamplingFrequency of 10 MHz a 1 MHz tone advances 0.2π rad per sample, and
                // 0.2π / 2π × 10e6 = 1e6. Atan2 limits the result to ±SamplingFrequency/2.
                return Math.Atan2(im, re) / (2 * Math.PI) * settings.SamplingFrequency;
            }

            public void Dispose()
            {
                // The source is disposed before the plug-in manager that created it.
                Source.Dispose();
                if (Sources != null)
                    Sources.Dispose();
            }
        }

        static void AssertTone(double frequency)
        {
            // Accepts 990 kHz to 1.01 MHz, that is, 21e6 − 20e6 = 1e6 with a 10 kHz allowance
            // either side.
            Assert.InRange(frequency, ToneFrequency - CenterFrequency - 10e3, ToneFrequency - CenterFrequency + 10e3);
        }

        static T Tone<T>(T tone) where T : NormalizedVector
        {
            // Cosine of amplitude 0.1 at 21 MHz: the phase advances 2π·21/100 per sample, so one
            // period is about 4.76 samples.
            for (int i = 0; i < tone.Count; i++)
                tone[i] = 0.1 * Math.Cos(2 * Math.PI * ToneFrequency * i / SampleRate);
            // Spacing 1e-8 s gives the file its 100 MHz rate; the units mark the axes as seconds
            // and volts.
            tone.Horizontal.Spacing = 1 / SampleRate;
            tone.Horizontal.Units = "s";
            tone.Vertical.Units = "V";
            return tone;
        }

        string WriteTone()
        {
            string path = Path.Combine(dir, "tone.wfm");
            // 200000 samples at 10 ns make a 2 ms record, much longer than the 100 µs acquisition
            // length the Rig asks for.
            Writer.Write(Tone(new NormalizedVector(new double[200000])), path);
            return path;
        }

        /// <summary>
        /// A waveform that, the first time the source reads a sample of it to convert, has the
        /// source queried as the analysis does while setting up its next range.
        /// </summary>
        class QueryingTone : NormalizedVector, INormalizedVector
        {
            /// <summary>
            /// Runs once, on the first sample read through INormalizedVector, and is then cleared.
            /// </summary>
            public Action Query;
            public QueryingTone() : base(new double[200000]) { }
            /// <summary>
            /// An explicit interface implementation: only reads made through INormalizedVector run
            /// the query, and the class's own indexer stays a plain sample access.
            /// </summary>
            double INormalizedVector.this[long index]
            {
                get
                {
                    // The action is taken and cleared before it is called. Samples read during the
                    // query therefore do not run it again, and every later read is a plain read.
                    Action query = Query;
                    Query = null;
                    if (query != null)
                        query();
                    // Inside the class this resolves to NormalizedVector's own indexer, not to the
                    // interface one, so there is no recursion.
                    return this[index];
                }
                set { this[index] = value; }
            }
        }

        /// <summary>
        /// A query for another band between the set-up of a record's conversion and the
        /// conversion leaves the record as without the query.
        /// </summary>
        [Fact]
        public void AQueryForAnotherBandLeavesTheConversionOfTheRecordInHand()
        {
            // A bare Rig. The file it plays is not used here, because the record comes from
            // restoring the tone below.
            using (Rig rig = new Rig(WriteTone(), false))
            {
                QueryingTone tone = Tone(new QueryingTone());
                tone.Query = delegate
                {
                    double fs, span, board;
                    // The outputs are discarded; only the fact that the settings are queried in
                    // the middle of the conversion matters.
                    rig.Source.Settings.GetSampleFreqAndSpanLimit(2e6, 30e6, out fs, out span, out board);
                };
                ((DataSource)rig.Data).Restore(tone, null);
                // A null Query proves that the conversion read a sample through the interface, so
                // the query did happen between set-up and conversion.
                Assert.Null(tone.Query);
                // Waits up to 20 s for the recalled record. The test then requires it to still
                // show the 1 MHz offset of the configured band.
                Assert.True(SpinWait.SpinUntil(() => rig.Count > 0, 20000), "no recalled record");
                AssertTone(rig.Frequency(rig.Ready[0].RecordSetId));
            }
        }

        [Fact]
        public void TheSourceAcquiresTheTonePlayedBackByTheScopeRunningAndSingle()
        {
            using (Rig rig = new Rig(WriteTone(), false))
            {
                // Run: records follow one another while the analysis takes each.
                rig.Analysis.Run.Value = true;
                // Run's result is asserted, so a source that refuses to start fails here and not
                // at the wait.
                Assert.True(rig.Source.Run(rig.Analysis.ID, false));
                for (int n = 1; n <= 2; n++)
                {
                    // Each pass waits for one more record and then checks the latest one,
                    // Ready[Count − 1].
                    Assert.True(rig.ReadyEvent.WaitOne(20000), "no record " + n);
                    AssertTone(rig.Frequency(rig.Ready[rig.Count - 1].RecordSetId));
                    // Telling the data source that the analysis is done with the record is what
                    // the running loop waits for before it delivers the next one.
                    rig.Data.FinishedWithData(rig.Analysis.ID);
                }
                // Stop: the source stops and no record follows.
                rig.Analysis.Run.Value = false;
                Assert.True(rig.Source.Stop(rig.Analysis.ID, false));
                // Stop returning true is not enough: the test also waits until Running clears,
                // since the count taken next must be final.
                Assert.True(SpinWait.SpinUntil(() => !rig.Source.Running, 20000), "the source did not stop");
                int stopped = rig.Count;
                // If no record arrives within half a second of stopping, the run has really ended.
                Thread.Sleep(500);
                Assert.Equal(stopped, rig.Count);

                // Single: one record, then the analysis stops the run.
                rig.Analysis.Run.Value = true;
                Assert.True(rig.Source.Run(rig.Analysis.ID, false));
                // The run is restarted, and the test waits until the count passes its value at the
                // stop.
                Assert.True(SpinWait.SpinUntil(() => rig.Count > stopped, 20000), "no single record");
                // The run switch is cleared and Stop is called before FinishedWithData, so
                // releasing the record cannot start a second acquisition; exactly one new record
                // follows.
                rig.Analysis.Run.Value = false;
                Assert.True(rig.Source.Stop(rig.Analysis.ID, false));
                rig.Data.FinishedWithData(rig.Analysis.ID);
                Assert.True(SpinWait.SpinUntil(() => !rig.Source.Running, 20000), "the single run did not stop");
                Assert.Equal(stopped + 1, rig.Count);
                // Ready[stopped] is the first entry after the stop, which is the single record.
                AssertTone(rig.Frequency(rig.Ready[stopped].RecordSetId));
            }
        }

        [Fact]
        public void WithTheStandInScopeTheDigitizerFactoryLeavesTheApplicationNotEnabled()
        {
            // With the variable removed, no waveform file is named when the factory initializes.
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", null);
            LancerSystem system = NewSystem();
            // The application starts out enabled, so the false results after Initialize are caused
            // by the factory.
            Assert.True(system.Options.EnabledOptions.ApplicationEnabled);

            Factory factory = new Factory();
            try
            {
                factory.Initialize(system);

                object mask;
                // The factory reports its option mask as an object; it is cast to
                // OptionMaskWrapper to read one option, and the system's own flag must agree.
                factory.GetOptionMask(out mask);
                Assert.False(((OptionMaskWrapper)mask).Get(80));
                Assert.False(system.Options.EnabledOptions.ApplicationEnabled);
            }
            finally
            {
                // The factory is disposed even when an assertion fails.
                factory.Dispose();
            }
        }

        // DataFile validates headers against the schemas in the folder named by this registry value.
        const string SchemaKey = @"Software\Zalrotor\RSA";
        /// <summary>
        /// Name of the value under HKLM\Software\Zalrotor\RSA that the test points at the schema
        /// folder.
        /// </summary>
        const string SchemaValue = "DataFileSchemaLocation";

        /// <summary>
        /// CallerFilePath supplies, at compile time, the path of this source file. A schemas folder
        /// next to the test output is preferred; otherwise the source tree is used.
        /// </summary>
        static string SchemaFolder([CallerFilePath] string thisFile = "")
        {
            string output = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schemas");
            if (Directory.Exists(output))
                return output;
            // Three levels up from this file's folder: Digitizer, then Stinger.Tests, then tests,
            // leaving the repository root that holds 002_ZalrotorData.
            string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", ".."));
            return Path.Combine(root, "002_ZalrotorData", "src", "schemas");
        }

        /// <summary>
        /// The formats of the source's factory that the chain test of acquisition files
        /// (Setups/AcquisitionFileTests: .tiq with and without setup, CSV) leaves: export as MAT,
        /// and recall of a scope waveform (.wfm), down-converted as an acquisition.
        /// </summary>
        [Fact]
        public void AnAcquisitionExportsAsMatAndAScopeWaveformIsRecalledAsAnAcquisition()
        {
            object previousSchemaLocation;
            // CreateSubKey opens the key, or creates it if missing, under HKLM, so the test needs
            // write access to the local machine hive.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SchemaKey))
            {
                // The previous value is kept so that the finally block can restore it, or remove
                // the value if there was none.
                previousSchemaLocation = key.GetValue(SchemaValue);
                key.SetValue(SchemaValue, SchemaFolder());
            }
            try
            {
                string wfm = WriteTone();
                using (Rig rig = new Rig(wfm, true))
                {
                    // One acquisition, taken and stopped.
                    rig.Analysis.Run.Value = true;
                    Assert.True(rig.Source.Run(rig.Analysis.ID, false));
                    // The plug-in rig must also deliver one record before the test stops it and
                    // exports.
                    Assert.True(rig.ReadyEvent.WaitOne(20000), "no record");
                    rig.Analysis.Run.Value = false;
                    // Stop's result is not asserted here; the wait on Running below decides
                    // whether the run ended.
                    rig.Source.Stop(rig.Analysis.ID, false);
                    rig.Data.FinishedWithData(rig.Analysis.ID);
                    Assert.True(SpinWait.SpinUntil(() => !rig.Source.Running, 20000), "the run did not stop");
                    // A record-set range built from the source's ID, used both to export and to
                    // recall.
                    SourceRecordsetRange latest = new SourceRecordsetRange(rig.Source.ID);

                    string mat = Path.Combine(dir, "acq.mat");
                    // Export format with a .mat path. The test requires only a non-empty file, not
                    // particular contents.
                    rig.Sources.SaveData(mat, null, DataFormat.Export, latest);
                    Assert.True(new FileInfo(mat).Length > 0);

                    // Recalled, the waveform is the record the analysis is handed.
                    int before = rig.Count;
                    // Restoring the written waveform in the internal format must make the source
                    // deliver a new record to the analysis.
                    rig.Sources.RestoreData(wfm, null, DataFormat.Internal, latest);
                    Assert.True(SpinWait.SpinUntil(() => rig.Count > before, 20000), "no recalled record");
                    // Ready[before] is the first record after the recall, and it must show the 1
                    // MHz offset.
                    AssertTone(rig.Frequency(rig.Ready[before].RecordSetId));
                    rig.Data.FinishedWithData(rig.Analysis.ID);
                }
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SchemaKey))
                {
                    // DeleteValue with false does not throw if the value is absent, so the cleanup
                    // works whether or not it was there.
                    if (previousSchemaLocation == null)
                        key.DeleteValue(SchemaValue, false);
                    else
                        key.SetValue(SchemaValue, previousSchemaLocation);
                }
            }
        }
    }
}
