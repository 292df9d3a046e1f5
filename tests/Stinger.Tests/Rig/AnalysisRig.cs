/*
 * Builds a self-contained host in which a measurement plug-in's measurements run outside a live
 * instrument. The constructor builds a system with a state database, sources, global display
 * settings and one analysis, installs that system as the process-wide RSASystem.System, and
 * prepares the factory's state for the analysis. Add or Ready then initialize each measurement,
 * attach its sources and register it. Records come either from Process, which builds one and
 * drives every measurement through it, or from RFSource.Acquire, which makes one at the RF
 * settings for a subclass to deliver. The nested classes answer the analysis, source, settings and
 * record interfaces with database cells where measurements write and fixed values elsewhere.
 * Dispose must follow, because it disposes the measurements and the factory and puts back the
 * system that was global before.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Xml;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Rig
{
    /// <summary>
    /// A measurement plug-in as an analysis holds it: a system with its database, sources and
    /// global display settings, the plug-in's MeasurementsFactory with the analysis' share of it
    /// (CreateState), and measurements made by the factory, initialized, given the RF input source
    /// (AddSource) where the rig has one, and completed as AddMeasurement and the run transition
    /// make them ready. Each plug-in's rig says how records reach its measurements.
    /// </summary>
    abstract class AnalysisRig<TFactory> : IDisposable where TFactory : MeasurementFactoryBase, new()
    {
        /// <summary>The signal at the RF input: IQ of n samples at fs, tuned to a centre frequency.</summary>
        public delegate IQArray Signal(double center, double fs, int n);

        /// <summary>Widest span of one acquisition; sampling runs at 1.25 times the span.</summary>
        public const double MaxSpan = 40e6;

        /// <summary>
        /// Field initializers run before the constructor body, so this holds the global system from
        /// before the constructor replaces it. Dispose restores it, so rigs disposed in reverse
        /// order of creation each put back their predecessor.
        /// </summary>
        readonly IRSASystem previousSystem = RSASystem.System;
        public readonly InstrumentStateDatabase Db;
        public readonly Analysis Chain;
        /// <summary>The RF input source; null where the measurements are handed their records (Process).</summary>
        public readonly RFSource Source;
        /// <summary>
        /// Created through the new() constraint before the constructor body runs; its Initialize
        /// and CreateState calls must complete before any Add.
        /// </summary>
        public readonly TFactory Factory = new TFactory();
        /// <summary>
        /// Every measurement readied by this rig, in the order it was readied. Process sets up and
        /// feeds each one in this order, and Dispose disposes each.
        /// </summary>
        readonly List<MeasurementBase> measurements = new List<MeasurementBase>();

        /// <param name="rfInput">The measurements read the RF input source and join the analysis timing.</param>
        /// <param name="spanControls">The analysis' frequency settings are the measurements plug-in's (see Analysis).</param>
        protected AnalysisRig(bool rfInput, bool spanControls)
        {
            // Runs first, before any system, database or cell exists.
            ClientContext.Initialize();
            LancerSystem system = new LancerSystem();
            // The database is initialized against the system, and the system is then handed the
            // database, so each side refers to the other before any cell is created.
            Db = new InstrumentStateDatabase("RSA");
            Db.Initialize(system);
            system.SetISDB(Db);
            system.SetSources(new AcquisitionSourcePlugins(system));
            // From here until Dispose, any code that reads RSASystem.System sees this rig's
            // system.
            RSASystem.System = system;
            // The global display settings the ISDB factory gives the system at start.
            using (Db.BeginTransaction())
            {
                // Created inside a transaction, like every other group of cells the rig builds.
                system.GlobalHIParameters = new GlobalHICells(Db, "globalHI");
            }
            // The analysis must exist before SetAnalyses, so that RunningAnalyses can answer
            // lookups by its ID.
            Chain = new Analysis(Db, spanControls);
            system.SetAnalyses(new RunningAnalyses(Chain));
            // Without rfInput, Source stays null; Ready then attaches no RF input and leaves the
            // measurement out of the analysis timing.
            if (rfInput)
            {
                Source = new RFSource(Db);
            }
            // The factory is initialized only after the system has its database, sources, global
            // display settings and analyses.
            Factory.Initialize(system);
            // the analysis' share of the factory
            Factory.CreateState(Chain.ID);
        }

        /// <summary>A measurement the factory registers, as AddMeasurement and the run transition make it ready.</summary>
        public T Add<T>(string measurementId) where T : MeasurementBase
        {
            // The cast throws InvalidCastException if the measurement the factory makes for this
            // id is not a T.
            return Ready((T)Factory.CreateMeasurement(Chain, measurementId));
        }

        /// <summary>
        /// A measurement only an option registers, made directly and readied the same way; it is
        /// given the RF input (if any) and any further sources it takes.
        /// </summary>
        public T Ready<T>(T measurement, params SourceBase[] others) where T : MeasurementBase
        {
            // The order is fixed: Initialize against the analysis, then the sources, then
            // CreationComplete, then the timing registration.
            measurement.Initialize(Chain);
            if (Source != null)
            {
                // The RF input is always attached before any extra sources, and its concrete
                // RFSettings object serves as the settings.
                measurement.AddSource(Source, Source.Settings);
            }
            foreach (SourceBase other in others)
            {
                // Each extra source is attached with the settings it reports itself. When no extra
                // sources are given, the params array is empty and this loop does nothing.
                measurement.AddSource(other, other.SourceSettings);
            }
            measurement.CreationComplete();
            // Every measurement reads data stream 0, which is the stream index Process passes to
            // ProcessRecord.
            measurement.DataStreamIndex = 0;
            if (Source != null)
            {
                // Only measurements fed from the RF input join the analysis timing. Measurements
                // that are handed their records stay out of it.
                Chain.Timing.AddMeasurement(measurement);
            }
            measurements.Add(measurement);
            return measurement;
        }

        /// <summary>One record through every measurement, each set up first, in a new time context.</summary>
        public void Process(IQArray iq, double samplingFrequency)
        {
            // Each record gets a new ContextId, so two calls to Process never share a time
            // context.
            Chain.NextContext();
            // The span is derived from the sampling frequency. With samplingFrequency 50e6 the
            // span is 40e6 (MaxSpan), and the centre is always 1e9 Hz. The four-argument
            // constructor leaves ID and RecordSetID at 0.
            Record record = new Record(iq, samplingFrequency, samplingFrequency / 1.25, 1e9);
            // The timing learns the record's length and trigger position before any measurement is
            // set up.
            Chain.DataReady(record);
            foreach (MeasurementBase measurement in measurements)
            {
                // Every measurement finishes Setup before any of them processes the record.
                measurement.Setup();
            }
            foreach (MeasurementBase measurement in measurements)
            {
                bool last;
                // The record serves as both arguments, under the "IQ" type on stream 0. The last
                // flag the measurement reports is read but not used.
                measurement.ProcessRecord("IQ", 0, record, record, false, out last);
            }
        }

        public void Dispose()
        {
            // The measurements are disposed before the factory that made them, and the global
            // system is restored only after both.
            foreach (MeasurementBase measurement in measurements)
            {
                measurement.Dispose();
            }
            Factory.Dispose();
            RSASystem.System = previousSystem;
        }

        /// <summary>The system's analyses: the one running analysis.</summary>
        sealed class RunningAnalyses : IAnalysisPlugins
        {
            readonly IAnalysis m_analysis;

            public RunningAnalyses(IAnalysis analysis) { m_analysis = analysis; }

            /// <summary>
            /// A lookup by identifier finds only the rig's analysis; any other identifier yields
            /// null.
            /// </summary>
            public IAnalysis GetAnalysisInstance(Identifier identifier) { return identifier == m_analysis.ID ? m_analysis : null; }
            /// <summary>
            /// The analysis type is ignored; index 0 returns the one analysis and any other index
            /// returns null.
            /// </summary>
            public IAnalysis GetAnalysisInstance(string analysisType, int indexInType) { return indexInType == 0 ? m_analysis : null; }
            /// <summary>
            /// Views, measurement lookups and trace file extensions all return null, and save,
            /// restore, default and export do nothing. Code that reaches measurements through the
            /// system therefore finds none.
            /// </summary>
            public RSAView CreateMeasurementView(Identifier analysisIdentifier, string measurementIdentifier, int viewIdentifier) { return null; }
            public IMeasurement GetMeasurement(Identifier analysisId, string measurementId) { return null; }
            public IMeasurement GetMeasurement(string analysisType, int indexInType, string measurementId) { return null; }
            public string GetSaveTraceFileExtension(Identifier analysisId, string measurementId) { return null; }
            public string GetRecallTraceFileExtension(Identifier analysisId) { return null; }
            public void Save(XmlWriter writer, SaveSubset saveWhat) { }
            public void Restore(XmlReader reader, SaveSubset restoreWhat) { }
            public void Default(SaveSubset defaultWhat) { }
            public IAnalysisMeasurementsInformation[] AvailableAnalyses { get { return new IAnalysisMeasurementsInformation[0]; } }
            /// <summary>
            /// The instantiated list and the active analysis always name the one analysis; setting
            /// ActiveAnalysis has no effect.
            /// </summary>
            public Identifier[] InstantiatedAnalyses { get { return new[] { m_analysis.ID }; } }
            public Identifier ActiveAnalysis { get { return m_analysis.ID; } set { } }
            public void Export(string fileName, SaveSubset exportWhat, ExportFormat format) { }
            /// <summary>
            /// The power-on self test reports success for any analysis type.
            /// </summary>
            public bool RunPOST(string analysisType) { return true; }
            public IAnalysisMeasurementsInformation GetAnalysisInformation(string analysisType) { return null; }
        }

        /// <summary>
        /// The analysis the measurements belong to, with the analysis settings they read. With span
        /// controls (the measurements plug-in's) centre, span, start and stop frequency keep each
        /// other in step and the time scale and phase units are there; otherwise the centre
        /// frequency, measurement bandwidth and step are plain cells.
        /// </summary>
        public class Analysis : IAnalysis, ILancerAnalysisParameters, IProvideTimeContext, ITimeContext
        {
            /// <summary>
            /// The handler is non-public and is resolved once per closed generic type, because a
            /// static field in a generic class exists separately for each TFactory.
            /// </summary>
            static readonly MethodInfo s_dataReady = typeof(AnalysisTimingCells).GetMethod("OnDataReadyHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            /// <summary>
            /// m_maxRealtimeSpan stays null without span controls, so SetMaximumRealtimeBandwidth
            /// returns null in that case.
            /// </summary>
            readonly BooleanCell m_run, m_dump, m_autoSave, m_maxRealtimeSpan;
            readonly NumericCell m_frequency, m_bandwidth, m_start, m_stop, m_step, m_refLevel;
            readonly EnumCell<AnalysisPowerUnits> m_powerUnits;
            readonly EnumCell<AnalysisPhaseUnits> m_phaseUnits;
            readonly AnalysisTimingCells m_timing;
            readonly TimeScaleCells m_timeScale;
            readonly MarkersCell m_markers;
            readonly StatusConditionsManager m_status;
            /// <summary>
            /// The context counter starts at 0, and NextContext adds one for each record.
            /// </summary>
            int m_context;

            public Analysis(InstrumentStateDatabase db, bool spanControls)
            {
                // All analysis cells are made in one transaction. The status manager is created
                // after the transaction ends.
                using (db.BeginTransaction())
                {
                    m_run = new BooleanCell(db, "run", false, false);
                    m_dump = new BooleanCell(db, "dump", false, false);
                    m_autoSave = new BooleanCell(db, "autoSave", false, false);
                    if (spanControls)
                    {
                        m_maxRealtimeSpan = new BooleanCell(db, "SetMaxRealtimeBandwidth", false, false);
                        // These cells hold centre, span, start and stop together, and
                        // CreateDependencies wires them so that a change to one keeps the others
                        // in step.
                        FrequencyControlCells freqCells = new FrequencyControlCells(db, 40e6m, false, "global", true);
                        freqCells.CreateDependencies();
                        m_frequency = freqCells.CenterCell;
                        m_bandwidth = freqCells.RangeCell;
                        m_start = freqCells.StartCell;
                        m_stop = freqCells.StopCell;
                        m_step = freqCells.StepSize;
                        // Phase units exist only with span controls; otherwise PhaseUnits returns
                        // null.
                        m_phaseUnits = new EnumCell<AnalysisPhaseUnits>(db, "phaseUnits", AnalysisPhaseUnits.Degrees, AnalysisPhaseUnits.Degrees);
                    }
                    else
                    {
                        // In the plain branch the centre is limited to 0 to 10e9 Hz, the bandwidth
                        // to 100 Hz to 40e6 Hz and the step to 1 Hz to 1e9 Hz. m_start and m_stop
                        // stay null, so the start and stop frequency properties return null.
                        m_frequency = new NumericCell(db, "freq", 1e9m, 1e9m, 0);
                        m_frequency.InitRange(0, 10e9m);
                        m_bandwidth = new NumericCell(db, "measBW", 40e6m, 40e6m, 0);
                        m_bandwidth.InitRange(100, 40e6m);
                        m_step = new NumericCell(db, "step", 1e6m, 1e6m, 0);
                        m_step.InitRange(1, 1e9m);
                    }
                    // The reference level and power units exist in both branches.
                    m_refLevel = new NumericCell(db, "refLvl", 0m, 0m);
                    m_powerUnits = new EnumCell<AnalysisPowerUnits>(db, "powerUnits", AnalysisPowerUnits.dBm, AnalysisPowerUnits.dBm);
                    // The timing is given this analysis and the run cell. CreateDependencies then
                    // wires its cells before the time scale reads them.
                    m_timing = new AnalysisTimingCells(db, this, 0.001m, null, null, m_run, null);
                    m_timing.CreateDependencies();
                    if (spanControls)
                    {
                        // The time scale is built on the timing's requested length and offset, so
                        // the time axis follows the timing. It exists only with span controls, and
                        // the time-axis properties use ?. so they return null without it.
                        m_timeScale = new TimeScaleCells(db, "glblTimeScale", m_timing.LengthRequested, m_timing.Offset, 9);
                        m_timeScale.CreateDependencies();
                    }
                    // Markers can be placed on the frequency and time domains.
                    m_markers = new MarkersCell(db, new IXDomainDescription[] { MarkerX.Frequency, MarkerX.Time });
                }
                m_status = new StatusConditionsManager(db, null);
            }

            /// <summary>
            /// Each call advances ContextId by one.
            /// </summary>
            public void NextContext() { m_context++; }

            /// <summary>
            /// A live record's length and trigger position reach the analysis timing, as its
            /// DataReady handler hands them on (on the client thread) for a live acquisition.
            /// </summary>
            public void DataReady(IRecord record)
            {
                // The handler is invoked synchronously on the caller's thread with the record
                // length in seconds and the trigger position, which is always 0 for the rig's
                // records. An exception from the handler surfaces wrapped in
                // TargetInvocationException.
                s_dataReady.Invoke(m_timing, new object[] { record.Length, record.TriggerPosition });
            }
            public int ContextId { get { return m_context; } }
            /// <summary>
            /// Every id maps to this analysis, so the time context is always the current one
            /// whatever id a measurement asks for.
            /// </summary>
            public ITimeContext GetTimeContext(int id) { return this; }

            public AnalysisTimingCells Timing { get { return m_timing; } }
            /// <summary>
            /// Each Analysis instance gets its own new identifier, and the factory state and the
            /// analysis lookups are keyed by it.
            /// </summary>
            public Identifier ID { get; } = Identifier.NewIdentifier();
            public IAnalysisInformation Info { get { return null; } }
            public int Index { get { return 0; } }
            public IAnalysisParameters SystemParameters { get { return this; } }
            public IBooleanParameter Run { get { return m_run; } }
            /// <summary>
            /// Suspend, Resume, Abort, hardware refresh and free run are absent; callers receive
            /// null.
            /// </summary>
            public IBooleanParameter Suspend { get { return null; } }
            public IBooleanParameter Resume { get { return null; } }
            public IBooleanParameter Abort { get { return null; } }
            public IBooleanParameter RefreshHardwareSettings { get { return null; } }
            /// <summary>
            /// Reanalysis requests are ignored, and Reanalysing returns null.
            /// </summary>
            public void ReAnalyze(ReanalysisSelection which) { }
            public void ReAnalyze(ReanalysisSelection which, string measurementId) { }
            public IReadOnlyBooleanSetting Reanalysing { get { return null; } }
            public IBooleanParameter FreeRun { get { return null; } }
            public IResultsCollectionParameter[] ResultsConsumedParameters { get { return null; } }
            public IMarkers Markers { get { return m_markers; } }
            public IStatusConditionsManager StatusManager { get { return m_status; } }
            public INumericParameter MeasurementFrequency { get { return m_frequency; } }
            /// <summary>
            /// A plain property, not backed by a database cell.
            /// </summary>
            public bool EnableMeasurementFrequenciesStepsize { get; set; }
            public INumericParameterEx MeasurementBandwidth { get { return m_bandwidth; } }
            public IBooleanParameter SetMaximumRealtimeBandwidth { get { return m_maxRealtimeSpan; } }
            public INumericParameter MeasurementStartFrequency { get { return m_start; } }
            public INumericParameter MeasurementStopFrequency { get { return m_stop; } }
            public INumericParameter MeasurementFrequencyStepSize { get { return m_step; } }
            public INumericParameter RFReferenceLevel { get { return m_refLevel; } }
            public INumericParameter TimeAxisOffset { get { return m_timeScale?.StartCell; } }
            public INumericParameter TimeAxisScale { get { return m_timeScale?.ScaleCell; } }
            public IBooleanParameter ResetTimeScale { get { return m_timeScale?.ResetScaleCell; } }
            public IAxisWindow TimeAxisWindow { get { return m_timeScale?.TimeAxisWindow; } }
            public IEnumParameter<AnalysisPowerUnits> PowerUnits { get { return m_powerUnits; } }
            public IEnumParameter<AnalysisPhaseUnits> PhaseUnits { get { return m_phaseUnits; } }
            public IAnalysisTimingParameters AnalysisTiming { get { return m_timing; } }
            /// <summary>
            /// No analysis display parameters or search system exist; both return null.
            /// </summary>
            public IAnalysisHIParameters AnalysisHIParameters { get { return null; } }
            public IBooleanParameter IQAutoSave { get { return m_autoSave; } }
            public IBooleanParameter DumpParametersAndData { get { return m_dump; } }
            public ISearchSystem SearchSystem { get { return null; } }
        }

        /// <summary>
        /// The RF input source: its settings (cells the measurement writes) and its acquisitions,
        /// made at the centre frequency and span the settings hold.
        /// </summary>
        public sealed class RFSource : SourceBase
        {
            /// <summary>
            /// Exposed as the concrete type so that Ready can pass it to AddSource and callers can
            /// read its cells directly.
            /// </summary>
            public readonly RFSettings Settings;

            /// <summary>
            /// The base records the settings interface, so SettingsInterfaces reports
            /// IRFInputSourceSettings.
            /// </summary>
            public RFSource(InstrumentStateDatabase db)
                : base("RFInputSource", typeof(IRFInputSourceSettings))
            {
                Settings = new RFSettings(db);
            }

            public override ISourceSettings SourceSettings { get { return Settings; } }

            public Record Acquire(Signal signal, double seconds, int id)
            {
                double fs, span, board;
                // The span and rate come from the settings' clamp: a span cell of 10e6 gives fs
                // 12.5e6 and span 10e6. The board value is not used.
                Settings.GetSampleFreqAndSpanLimit(Settings.Span.Value, Settings.CenterFrequency.Value, out fs, out span, out board);
                // The sample count covers the requested time plus 16 samples, with a floor of
                // 4096. At fs 12.5e6, 1e-3 s gives 12500 + 16 = 12516, while 1e-4 s gives 1266,
                // which is raised to 4096.
                int n = Math.Max(4096, (int)Math.Ceiling(seconds * fs) + 16);
                double center = Settings.CenterFrequency.Value;
                // The signal is asked for n samples at the tuned centre and rate. The id numbers
                // the record and sets its timestamp.
                return new Record(signal(center, fs, n), fs, span, center, id);
            }
        }

        /// <summary>An acquisition source as the analysis holds it: its type, settings and information.</summary>
        public abstract class SourceBase : IAcquisitionSourceInternal, IAcquisitionSourceInformation
        {
            readonly Type m_settingsInterface;

            protected SourceBase(string sourceType, Type settingsInterface)
            {
                SourceType = sourceType;
                m_settingsInterface = settingsInterface;
            }

            public abstract ISourceSettings SourceSettings { get; }

            /// <summary>
            /// Each source instance gets its own identifier; SetIdentifier does not change it.
            /// </summary>
            public Identifier ID { get; } = Identifier.NewIdentifier();
            /// <summary>
            /// The source serves as its own information object.
            /// </summary>
            public IAcquisitionSourceInformation Info { get { return this; } }
            public void SetIdentifier(Identifier sourceId) { }
            public void Initialize() { }
            public void SetControlHardware(bool control) { }
            public void RegisterAnalysis(IAnalysisInternal analysis) { }
            public void UnRegisterAnalysis(Identifier analysisId) { }
            public IDataSource GetDataSourceObject(string type, int index) { return null; }
            /// <summary>
            /// Every analysis receives the same settings object.
            /// </summary>
            public ISourceSettings GetSourceSettingsObject(Identifier analysisId) { return SourceSettings; }
            public bool GetControlHardware() { return true; }
            public void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat) { }
            public void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat) { }
            public void Default(Identifier analysisId) { }
            /// <summary>
            /// Run and Stop report success without acting, and Running is always false.
            /// </summary>
            public bool Run(Identifier ID, bool resume) { return true; }
            public bool Stop(Identifier analysisId, bool abort) { return true; }
            public bool Running { get { return false; } }
            public string HardwareIdentifier { get { return "test"; } }
            public event EventHandler RunStarted { add { } remove { } }
            public event EventHandler RunStopped { add { } remove { } }
            public void Dispose() { }

            public string SourceType { get; }
            public string DisplayName { get { return SourceType; } }
            public Icon DisplayIcon { get { return null; } }
            /// <summary>
            /// Only the simple name of the settings interface is reported, without its namespace.
            /// </summary>
            public string[] SettingsInterfaces { get { return new[] { m_settingsInterface.Name }; } }
            public bool SupportsDataSharing { get { return false; } }
            public string SavedDataFileExtension { get { return null; } }
            public string SavedDataFileDescription { get { return null; } }
            public string ExportDataFileExtension { get { return null; } }
            public string RestoreDataFileDescription { get { return null; } }
            public string RestoreDataFileExtension { get { return null; } }
            public string ExportDataFileDescription { get { return null; } }
            public IDataSourceInformation[] SupportedDataSources { get { return new IDataSourceInformation[0]; } }
        }

        /// <summary>The RF input settings: centre, span, dither and the signal path the measurement chooses.</summary>
        public sealed class RFSettings : IRFInputSourceSettings
        {
            readonly NumericCell m_cf, m_nextCf, m_refLevel, m_span;
            readonly EnumCell<DitherControl> m_dither;
            readonly BooleanCell m_multipleAcqs;
            /// <summary>
            /// The path starts as a plain "Default" path and changes only through
            /// SetSignalPathObject.
            /// </summary>
            IRFInputSourceSignalPath m_path = new SignalPath("Default");
            readonly Trigger m_trigger;
            readonly AudioDemod m_audio;

            /// <summary>The rig's own signal path for a type, or null for the plain one.</summary>
            public Func<SignalPathType, IRFInputSourceSignalPath> SignalPaths;

            public RFSettings(InstrumentStateDatabase db)
            {
                using (db.BeginTransaction())
                {
                    // The centre frequency defaults to 1e9 Hz and is limited to 10e3 Hz to 10e9
                    // Hz.
                    m_cf = new NumericCell(db, "cf", 1e9m, 1e9m);
                    m_cf.InitRange(10e3m, 10e9m);
                    m_nextCf = new NumericCell(db, "ncf", 0m, 0m);
                    m_refLevel = new NumericCell(db, "rl", 0m, 0m);
                    // The span defaults to MaxSpan and is limited to 100e3 Hz to MaxSpan, the same
                    // bounds GetSampleFreqAndSpanLimit clamps to.
                    m_span = new NumericCell(db, "span", (decimal)MaxSpan, (decimal)MaxSpan);
                    m_span.InitRange(100e3m, (decimal)MaxSpan);
                    m_dither = new EnumCell<DitherControl>(db, "dither", Zalrotor.RF.Lancer.Sources.DitherControl.Off, Zalrotor.RF.Lancer.Sources.DitherControl.Off);
                    m_multipleAcqs = new BooleanCell(db, "multipleAcq", false, false);
                    // The trigger and audio cells are created inside this same transaction,
                    // because their constructors open none of their own.
                    m_trigger = new Trigger(db);
                    m_audio = new AudioDemod(db);
                }
            }

            public INumericSetting CenterFrequency { get { return m_cf; } }
            public INumericSetting NextCenterFrequencyHint { get { return m_nextCf; } }
            public IEnumSetting<DitherControl> DitherControl { get { return m_dither; } }
            public INumericSetting ReferenceLevel { get { return m_refLevel; } }
            public INumericSetting Span { get { return m_span; } }
            public IRFInputSourceSignalPath SignalPathObject { get { return m_path; } }
            public ITriggerSettings TriggerSettings { get { return m_trigger; } }
            public IAudioDemodSettings AudioDemodSettings { get { return m_audio; } }
            /// <summary>
            /// Always MaxSpan, whatever the current span.
            /// </summary>
            public double MaximumRealtimeSpan { get { return MaxSpan; } }
            public event EventHandler AlignmentCompleted { add { } remove { } }

            public void GetBoardSamplingInfo(double span, out double maxBoardSampleFreq, out double maxBoardSpan)
            {
                // The span argument is ignored; the answer is always 50e6 Hz and 40e6 Hz.
                maxBoardSampleFreq = 1.25 * MaxSpan;
                maxBoardSpan = MaxSpan;
            }

            public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan)
            {
                // Clamps the span into 100e3 Hz to MaxSpan and samples at 1.25 times the result. A
                // desired span of 20e3 gives span 100e3 and rate 125e3; 60e6 gives span 40e6 and
                // rate 50e6. The centre frequency is ignored.
                maxSpan = Math.Min(Math.Max(desiredSpan, 100e3), MaxSpan);
                sampleFreq = 1.25 * maxSpan;
                maxBoardSpan = MaxSpan;
            }

            /// <summary>
            /// Replaces the path that SignalPathObject returns.
            /// </summary>
            public void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj) { m_path = sigPathObj; }
            /// <summary>
            /// The rig's delegate is tried first. A null delegate or a null result falls back to a
            /// plain SignalPath named after the enum value. The new path does not become current
            /// until SetSignalPathObject is called.
            /// </summary>
            public IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type) { return SignalPaths?.Invoke(type) ?? new SignalPath(type.ToString()); }

            public IBooleanSetting MultipleAcquisitions { get { return m_multipleAcqs; } }
            /// <summary>
            /// These acquisition lengths are plain properties. Acquire takes its duration as an
            /// argument and does not read them.
            /// </summary>
            public double AcquisitionLength { get; set; }
            public double PreAcquisitionLength { get; set; }
            public double PostAcquisitionLength { get; set; }
            /// <summary>
            /// MaxAcquisitionLength is a constant 1, and TriggerPosition is always 0.
            /// </summary>
            public double MaxAcquisitionLength { get { return 1; } }
            public ReanalysisState Reanalysis { get; set; }
            public double TriggerPosition { get { return 0; } }
            public event EventHandler InternalSettingsChanged { add { } remove { } }
            public event EventHandler MaxAcquisitionLengthChanged { add { } remove { } }
            public event EventHandler TriggerPositionChanged { add { } remove { } }
            public string Type { get { return typeof(IRFInputSourceSettings).Name; } }
            /// <summary>
            /// The settings events never fire, and UpdateSettings does nothing and returns 0.
            /// </summary>
            public int UpdateSettings() { return 0; }
        }

        /// <summary>The trigger settings: free run, no mask.</summary>
        sealed class Trigger : ITriggerSettings
        {
            readonly EnumCell<TriggerSource> m_source;
            readonly EnumCell<TriggerType> m_type;
            readonly BooleanCell m_freeRun;
            readonly NumericCell m_maskMin, m_level, m_tdbw;

            public Trigger(InstrumentStateDatabase db)
            {
                m_source = new EnumCell<TriggerSource>(db, "trigSource", TriggerSource.RFInput, TriggerSource.RFInput);
                m_type = new EnumCell<TriggerType>(db, "trigType", TriggerType.Power, TriggerType.Power);
                // Free run is on by default, so FreeRunModeSetting starts true.
                m_freeRun = new BooleanCell(db, "freeRun", true, true);
                m_maskMin = new NumericCell(db, "maskMin", -100m, -100m);
                m_level = new NumericCell(db, "trigLevel", -20m, -20m);
                m_tdbw = new NumericCell(db, "trigTDBW", 1e6m, 1e6m);
            }

            public IEnumReadOnlySetting<TriggerSource> Source { get { return m_source; } }
            public IBooleanSetting FreeRunModeSetting { get { return m_freeRun; } }
            public IEnumReadOnlySetting<TriggerType> SelectionSetting { get { return m_type; } }
            /// <summary>
            /// No frequency mask exists; only its minimum level is a cell.
            /// </summary>
            public IMask FrequencyViolationMaskInput { get { return null; } }
            public INumericSetting FrequencyMaskMinLevelSetting { get { return m_maskMin; } }
            public IReadOnlyNumericSetting PowerLevelSetting { get { return m_level; } }
            public INumericSetting PowerRequestedTDBWSetting { get { return m_tdbw; } }
        }

        /// <summary>The audio demodulation settings: off.</summary>
        sealed class AudioDemod : IAudioDemodSettings
        {
            readonly EnumCell<AudioDemodulationMode> m_mode;
            readonly EnumCell<AudioDemodulationStatus> m_status;
            readonly BooleanCell m_enable;
            readonly NumericCell m_ifBandwidth, m_offset, m_gain;

            public AudioDemod(InstrumentStateDatabase db)
            {
                // Audio demodulation defaults to AM with status disabled and enable false.
                m_mode = new EnumCell<AudioDemodulationMode>(db, "audioMode", Zalrotor.RF.Lancer.Sources.AudioDemodulationMode.AM, Zalrotor.RF.Lancer.Sources.AudioDemodulationMode.AM);
                m_status = new EnumCell<AudioDemodulationStatus>(db, "audioStatus", Zalrotor.RF.Lancer.Sources.AudioDemodulationStatus.Disabled, Zalrotor.RF.Lancer.Sources.AudioDemodulationStatus.Disabled);
                m_enable = new BooleanCell(db, "audioEnable", false, false);
                m_ifBandwidth = new NumericCell(db, "audioIFBW", 100e3m, 100e3m);
                // The IF bandwidth is limited to 1e3 Hz to 10e6 Hz, and the gain to -100 to 100.
                // The tuning offset has no range.
                m_ifBandwidth.InitRange(1e3m, 10e6m);
                m_offset = new NumericCell(db, "audioOffset", 0m, 0m);
                m_gain = new NumericCell(db, "audioGain", 0m, 0m);
                m_gain.InitRange(-100m, 100m);
            }

            public IEnumSetting<AudioDemodulationMode> AudioDemodulationMode { get { return m_mode; } }
            public IEnumReadOnlySetting<AudioDemodulationStatus> AudioDemodulationStatus { get { return m_status; } }
            public IBooleanSetting Enable { get { return m_enable; } }
            public INumericSetting RequestedIFBandwidth { get { return m_ifBandwidth; } }
            public INumericSetting TuningOffsetFrequency { get { return m_offset; } }
            public INumericSetting AudioGain { get { return m_gain; } }
        }

        /// <summary>A signal path: the settings a measurement gives the acquisition.</summary>
        sealed class SignalPath : IACPRSignalPath
        {
            /// <summary>
            /// The type is the name given by the creator: "Default" for the initial path, otherwise
            /// the name of a SignalPathType value.
            /// </summary>
            public SignalPath(string type) { Type = type; }
            public SignalPathAlgorithm SignalPathAlgorithm { get; set; }
            public double MeasurementBandwidth { get; set; }
            public string Type { get; }
            public double MaximumRealtimeSpan { get { return MaxSpan; } }
            /// <summary>
            /// These setters discard their values, so a measurement's choices here have no effect
            /// on acquisitions.
            /// </summary>
            public bool UseNoiseCorrection { set { } }
            public bool ConfigureToAcquireNoise { set { } }
            public bool OptimizeDynamicRange { set { } }
            public bool NeedsWidebandAcq { set { } }
        }

        /// <summary>
        /// One acquired IQ record as the RF input source hands it on: its own record set,
        /// collection and record information, with the data settings of its acquisition.
        /// </summary>
        public sealed class Record : IIQData, IRFInputDataSettings, IRecordSet, IRecordSetCollection, IRecordInformation
        {
            readonly IQArray m_iq;
            readonly double m_fs, m_span, m_center;

            /// <summary>
            /// Without an id, ID and RecordSetID stay 0 and Timestamp is never assigned.
            /// </summary>
            public Record(IQArray iq, double fs, double span, double center)
            {
                m_iq = iq;
                m_fs = fs;
                m_span = span;
                m_center = center;
            }

            /// <summary>The id-th acquisition, stamped 10 ms after the one before.</summary>
            public Record(IQArray iq, double fs, double span, double center, int id)
                : this(iq, fs, span, center)
            {
                // The record id and record-set id always match.
                ID = RecordSetID = id;
                // Each id is offset id times 0.01 s from a fixed base, so id 3 is stamped 30 ms
                // after id 0.
                Timestamp = new TimeStamp(new TimeStamp(new DateTime(2026, 1, 1), 0), id * 0.01m);
            }

            public bool GetData(int start, int count, IQArray array)
            {
                // The read fails when it would run past the data: with 4096 samples, start 4000
                // and count 100 returns false and leaves the array untouched.
                if (start < 0 || start + count > m_iq.Count)
                    return false;
                // The caller's array is resized to count and overwritten from index 0.
                array.Count = count;
                for (int i = 0; i < count; i++)
                    array[i] = m_iq[start + i];
                return true;
            }
            /// <summary>
            /// Reads into a fresh array, which is returned even when the read fails.
            /// </summary>
            public bool GetData2(int start, int count, out IQArray array) { array = new IQArray(); return GetData(start, count, array); }
            /// <summary>
            /// Double-precision reads are not supported and always return false.
            /// </summary>
            public bool GetDoubleData(int start, int count, IQDoubleArray array) { return false; }
            public bool GetDoubleData2(int start, int count, out IQDoubleArray array) { array = null; return false; }
            public int ID { get; set; }
            public int RecordSetID { get; set; }
            public IStatusCondition[] StatusConditions { get { return new IStatusCondition[0]; } }
            public object GetDataSettingsObject() { return this; }
            /// <summary>
            /// The length in seconds: 4096 samples at 50e6 Hz gives 81.92 µs.
            /// </summary>
            public double Length { get { return m_iq.Count / m_fs; } }
            public double PreAcquisitionLength { get { return 0; } }
            public double PostAcquisitionLength { get { return 0; } }
            /// <summary>
            /// The trigger is always at 0, with no pre- or post-acquisition time.
            /// </summary>
            public decimal TriggerPosition { get { return 0; } }
            public TimeStamp Timestamp { get; private set; }
            public int RecordGroup { get { return 0; } }
            public int FastFrameID { get { return 0; } }
            public int NumberRecordsInFastFrame { get { return 1; } }
            public int FastFrameRecordID { get { return 0; } }
            public bool RealTime { get { return true; } }

            public bool ValidSettings { get { return true; } }
            /// <summary>
            /// The sample count is reported through an unsigned cast of the IQ array's Count.
            /// </summary>
            public uint AcquisitionSamples { get { return (uint)m_iq.Count; } }
            public uint PreAcquisitionSamples { get { return 0; } }
            public uint PostAcquisitionSamples { get { return 0; } }
            public double Attenuation { get { return 0; } }
            public double CenterFrequency { get { return m_center; } }
            public double AcquisitionCenterFrequency { get { return m_center; } }
            public bool DitherOn { get { return false; } }
            public bool Preamp { get { return false; } }
            public double ReferenceLevel { get { return 0; } }
            public double Span { get { return m_span; } }
            public double SamplingFrequency { get { return m_fs; } }
            public double AcquisitionBandwidth { get { return m_span; } }
            /// <summary>
            /// MaxBoardSamplingFrequency is 1.25 times the board span. A 10e6 span gives a board
            /// span of 40e6 and a board rate of 50e6.
            /// </summary>
            public double MaxBoardSamplingFrequency { get { return 1.25 * MaxBoardSpan; } }
            /// <summary>
            /// The board span never drops below MaxSpan but grows with a wider record. Process at
            /// fs 62.5e6 gives a span of 50e6, so the board span is 50e6.
            /// </summary>
            public double MaxBoardSpan { get { return Math.Max(MaxSpan, m_span); } }
            public bool MultipleAcquisitions { get { return false; } }

            /// <summary>
            /// The record is a set of one and a collection of one set. Every lookup by number
            /// returns the record itself, whatever the number.
            /// </summary>
            public int Size { get { return 1; } }
            public int NumRecords { get { return 1; } }
            public string MeasurementId { get { return null; } }
            public IRecord GetRecord(int recordNumber) { return this; }
            public IRecord GetLatestRecord() { return this; }

            public int NumRecordSets { get { return 1; } }
            public int FirstRecordSet { get { return 0; } }
            public int LastRecordSet { get { return 0; } }
            public IRecordSet GetRecordSet(int recordSetNumber) { return this; }
            public IRecordSet GetLatestRecordSet() { return this; }
            /// <summary>
            /// Restore, Save and Export do nothing and always return false.
            /// </summary>
            public bool Restore(string fileName) { return false; }
            public bool Save(string fileName, int start, int end) { return false; }
            public bool Export(string fileName, int start, int end) { return false; }

            public bool GetRecordInformation(out int recordSetId, out int recordId, out bool reanalysisMultiAcq,
                out bool cantGetRecordset, out bool firstOfAnalysisSet, out bool lastOfAnalysisSet)
            {
                // Every record counts as both the first and the last of its analysis set, and both
                // of its ids come from ID.
                recordSetId = recordId = ID;
                reanalysisMultiAcq = cantGetRecordset = false;
                firstOfAnalysisSet = lastOfAnalysisSet = true;
                return true;
            }
            public bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, out bool cantGetRecordset)
            {
                // The record-set id is taken from ID, the same as the record id.
                recordSetId = ID;
                reanalysisMultiAcq = cantGetRecordset = false;
                return true;
            }

            public void Dispose() { }
        }
    }
}
