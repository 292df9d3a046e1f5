using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Xml;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// The GPRF plug-in as an analysis holds it: a system with its database, the plug-in's
    /// MeasurementsFactory, measurements initialized with the analysis and given the RF input
    /// source (AddSource), set up as the analysis does, and fed acquisitions: each record is
    /// acquired at the centre frequency and span the measurement set on the source settings,
    /// handed over through ProcessRecord in a new time context, and followed by
    /// SetupForNextMultiAcquisition while the measurement asks for more acquisitions.
    /// </summary>
    sealed class GPRFRig : IDisposable
    {
        /// <summary>The signal at the RF input: IQ of n samples at fs, tuned to a centre frequency.</summary>
        public delegate IQArray Signal(double center, double fs, int n);

        /// <summary>Widest span of one acquisition; sampling runs at 1.25 times the span.</summary>
        public const double MaxSpan = 40e6;

        readonly IRSASystem previousSystem = RSASystem.System;
        public readonly InstrumentStateDatabase Db;
        public readonly Analysis Chain;
        public readonly RFSource Source;
        readonly MeasurementsFactory factory = new MeasurementsFactory();
        readonly List<MeasurementBase> measurements = new List<MeasurementBase>();
        static readonly MethodInfo dataReady = typeof(AnalysisTimingCells).GetMethod("OnDataReadyHandler", BindingFlags.NonPublic | BindingFlags.Instance);

        public GPRFRig()
        {
            ClientContext.Initialize();
            LancerSystem system = new LancerSystem();
            Db = new InstrumentStateDatabase("RSA");
            Db.Initialize(system);
            system.SetISDB(Db);
            system.SetSources(new AcquisitionSourcePlugins(system));
            RSASystem.System = system;
            // The global display settings the ISDB factory gives the system at start.
            using (Db.BeginTransaction())
            {
                system.GlobalHIParameters = new GlobalHICells(Db, "globalHI");
            }
            Chain = new Analysis(Db);
            system.SetAnalyses(new RunningAnalyses(Chain));
            Source = new RFSource(Db);
            factory.Initialize(system);
        }

        /// <summary>A measurement the factory registers, as AddMeasurement and the run transition make it ready.</summary>
        public T Add<T>(string measurementId) where T : MeasurementBase
        {
            return Ready((T)factory.CreateMeasurement(Chain, measurementId));
        }

        /// <summary>A measurement only an option registers, made directly and readied the same way.</summary>
        public T Ready<T>(T measurement) where T : MeasurementBase
        {
            measurement.Initialize(Chain);
            measurement.AddSource(Source, Source.Settings);
            measurement.CreationComplete();
            Chain.Timing.AddMeasurement(measurement);
            measurements.Add(measurement);
            return measurement;
        }

        /// <summary>
        /// Sets the measurement up and acquires until it has all the acquisitions it asked for
        /// (at least 'acquisitions'); returns the last result.
        /// </summary>
        public ProcessDataResult Run(MeasurementBase measurement, Signal signal, int acquisitions = 1)
        {
            measurement.Setup();
            measurement.SetupComplete();
            ProcessDataResult result = ProcessDataResult.NoResults;
            int count = Math.Max(acquisitions, measurement.NumberAcquisitionsNeeded);
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    measurement.SetupForNextMultiAcquisition();
                }
                Chain.NextContext();
                Record record = Source.Acquire(signal, measurement.AnalysisLength + measurement.MinimumAnalysisOffset);
                // The record's length reaches the analysis timing as the source's data-ready event does.
                dataReady.Invoke(Chain.Timing, new object[] { record.Length, 0m });
                bool last;
                result = measurement.ProcessRecord("RF", 0, record, record, false, out last);
            }
            return result;
        }

        public void Dispose()
        {
            foreach (MeasurementBase measurement in measurements)
            {
                measurement.Dispose();
            }
            factory.Dispose();
            RSASystem.System = previousSystem;
        }

        /// <summary>The system's analyses: the one running analysis.</summary>
        sealed class RunningAnalyses : IAnalysisPlugins
        {
            readonly IAnalysis m_analysis;

            public RunningAnalyses(IAnalysis analysis) { m_analysis = analysis; }

            public IAnalysis GetAnalysisInstance(Identifier identifier) { return identifier == m_analysis.ID ? m_analysis : null; }
            public IAnalysis GetAnalysisInstance(string analysisType, int indexInType) { return indexInType == 0 ? m_analysis : null; }
            public RSAView CreateMeasurementView(Identifier analysisIdentifier, string measurementIdentifier, int viewIdentifier) { return null; }
            public IMeasurement GetMeasurement(Identifier analysisId, string measurementId) { return null; }
            public IMeasurement GetMeasurement(string analysisType, int indexInType, string measurementId) { return null; }
            public string GetSaveTraceFileExtension(Identifier analysisId, string measurementId) { return null; }
            public string GetRecallTraceFileExtension(Identifier analysisId) { return null; }
            public void Save(XmlWriter writer, SaveSubset saveWhat) { }
            public void Restore(XmlReader reader, SaveSubset restoreWhat) { }
            public void Default(SaveSubset defaultWhat) { }
            public IAnalysisMeasurementsInformation[] AvailableAnalyses { get { return new IAnalysisMeasurementsInformation[0]; } }
            public Identifier[] InstantiatedAnalyses { get { return new[] { m_analysis.ID }; } }
            public Identifier ActiveAnalysis { get { return m_analysis.ID; } set { } }
            public void Export(string fileName, SaveSubset exportWhat, ExportFormat format) { }
            public bool RunPOST(string analysisType) { return true; }
            public IAnalysisMeasurementsInformation GetAnalysisInformation(string analysisType) { return null; }
        }

        /// <summary>
        /// The analysis the measurements belong to, with the analysis settings they read.
        /// </summary>
        public class Analysis : IAnalysis, ILancerAnalysisParameters, IProvideTimeContext, ITimeContext
        {
            readonly BooleanCell m_run, m_dump, m_autoSave;
            readonly NumericCell m_frequency, m_bandwidth, m_step, m_refLevel;
            readonly EnumCell<AnalysisPowerUnits> m_powerUnits;
            readonly AnalysisTimingCells m_timing;
            readonly MarkersCell m_markers;
            readonly StatusConditionsManager m_status;
            int m_context;

            public Analysis(InstrumentStateDatabase db)
            {
                using (db.BeginTransaction())
                {
                    m_run = new BooleanCell(db, "run", false, false);
                    m_dump = new BooleanCell(db, "dump", false, false);
                    m_autoSave = new BooleanCell(db, "autoSave", false, false);
                    m_frequency = new NumericCell(db, "freq", 1e9m, 1e9m, 0);
                    m_frequency.InitRange(0, 10e9m);
                    m_bandwidth = new NumericCell(db, "measBW", 40e6m, 40e6m, 0);
                    m_bandwidth.InitRange(100, 40e6m);
                    m_step = new NumericCell(db, "step", 1e6m, 1e6m, 0);
                    m_step.InitRange(1, 1e9m);
                    m_refLevel = new NumericCell(db, "refLvl", 0m, 0m, 0);
                    m_powerUnits = new EnumCell<AnalysisPowerUnits>(db, "powerUnits", AnalysisPowerUnits.dBm, AnalysisPowerUnits.dBm);
                    m_timing = new AnalysisTimingCells(db, this, 0.001m, null, null, m_run, null);
                    m_timing.CreateDependencies();
                    m_markers = new MarkersCell(db, new IXDomainDescription[] { MarkerX.Frequency, MarkerX.Time });
                }
                m_status = new StatusConditionsManager(db, null);
            }

            public void NextContext() { m_context++; }
            public int ContextId { get { return m_context; } }
            public ITimeContext GetTimeContext(int id) { return this; }
            public AnalysisTimingCells Timing { get { return m_timing; } }

            public Identifier ID { get; } = Identifier.NewIdentifier();
            public IAnalysisInformation Info { get { return null; } }
            public int Index { get { return 0; } }
            public IAnalysisParameters SystemParameters { get { return this; } }
            public IBooleanParameter Run { get { return m_run; } }
            public IBooleanParameter Suspend { get { return null; } }
            public IBooleanParameter Resume { get { return null; } }
            public IBooleanParameter Abort { get { return null; } }
            public IBooleanParameter RefreshHardwareSettings { get { return null; } }
            public void ReAnalyze(ReanalysisSelection which) { }
            public void ReAnalyze(ReanalysisSelection which, string measurementId) { }
            public IReadOnlyBooleanSetting Reanalysing { get { return null; } }
            public IBooleanParameter FreeRun { get { return null; } }
            public IResultsCollectionParameter[] ResultsConsumedParameters { get { return null; } }
            public IMarkers Markers { get { return m_markers; } }
            public IStatusConditionsManager StatusManager { get { return m_status; } }
            public INumericParameter MeasurementFrequency { get { return m_frequency; } }
            public bool EnableMeasurementFrequenciesStepsize { get; set; }
            public INumericParameterEx MeasurementBandwidth { get { return m_bandwidth; } }
            public IBooleanParameter SetMaximumRealtimeBandwidth { get { return null; } }
            public INumericParameter MeasurementStartFrequency { get { return null; } }
            public INumericParameter MeasurementStopFrequency { get { return null; } }
            public INumericParameter MeasurementFrequencyStepSize { get { return m_step; } }
            public INumericParameter RFReferenceLevel { get { return m_refLevel; } }
            public INumericParameter TimeAxisOffset { get { return null; } }
            public INumericParameter TimeAxisScale { get { return null; } }
            public IBooleanParameter ResetTimeScale { get { return null; } }
            public IAxisWindow TimeAxisWindow { get { return null; } }
            public IEnumParameter<AnalysisPowerUnits> PowerUnits { get { return m_powerUnits; } }
            public IEnumParameter<AnalysisPhaseUnits> PhaseUnits { get { return null; } }
            public IAnalysisTimingParameters AnalysisTiming { get { return m_timing; } }
            public IAnalysisHIParameters AnalysisHIParameters { get { return null; } }
            public IBooleanParameter IQAutoSave { get { return m_autoSave; } }
            public IBooleanParameter DumpParametersAndData { get { return m_dump; } }
            public ISearchSystem SearchSystem { get { return null; } }
        }

        /// <summary>
        /// The RF input source: its settings (cells the measurement writes) and its acquisitions,
        /// made at the centre frequency and span the settings hold.
        /// </summary>
        public sealed class RFSource : IAcquisitionSourceInternal, IAcquisitionSourceInformation
        {
            public readonly RFSettings Settings;

            public RFSource(InstrumentStateDatabase db)
            {
                Settings = new RFSettings(db);
            }

            public Record Acquire(Signal signal, double seconds)
            {
                double fs, span, board;
                Settings.GetSampleFreqAndSpanLimit(Settings.Span.Value, Settings.CenterFrequency.Value, out fs, out span, out board);
                int n = Math.Max(4096, (int)Math.Ceiling(seconds * fs) + 16);
                double center = Settings.CenterFrequency.Value;
                return new Record(signal(center, fs, n), fs, span, center);
            }

            public Identifier ID { get; } = Identifier.NewIdentifier();
            public IAcquisitionSourceInformation Info { get { return this; } }
            public void SetIdentifier(Identifier sourceId) { }
            public void Initialize() { }
            public void SetControlHardware(bool control) { }
            public void RegisterAnalysis(IAnalysisInternal analysis) { }
            public void UnRegisterAnalysis(Identifier analysisId) { }
            public IDataSource GetDataSourceObject(string type, int index) { return null; }
            public ISourceSettings GetSourceSettingsObject(Identifier analysisId) { return Settings; }
            public bool GetControlHardware() { return true; }
            public void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat) { }
            public void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat) { }
            public void Default(Identifier analysisId) { }
            public bool Run(Identifier ID, bool resume) { return true; }
            public bool Stop(Identifier analysisId, bool abort) { return true; }
            public bool Running { get { return false; } }
            public string HardwareIdentifier { get { return "test"; } }
            public event EventHandler RunStarted { add { } remove { } }
            public event EventHandler RunStopped { add { } remove { } }
            public void Dispose() { }

            public string SourceType { get { return "RFInputSource"; } }
            public string DisplayName { get { return "RF"; } }
            public Icon DisplayIcon { get { return null; } }
            public string[] SettingsInterfaces { get { return new[] { typeof(IRFInputSourceSettings).Name }; } }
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
            IRFInputSourceSignalPath m_path = new SignalPath("Default");

            public RFSettings(InstrumentStateDatabase db)
            {
                using (db.BeginTransaction())
                {
                    m_cf = new NumericCell(db, "cf", 1e9m, 1e9m);
                    m_cf.InitRange(10e3m, 10e9m);
                    m_nextCf = new NumericCell(db, "ncf", 0m, 0m);
                    m_refLevel = new NumericCell(db, "rl", 0m, 0m);
                    m_span = new NumericCell(db, "span", (decimal)MaxSpan, (decimal)MaxSpan);
                    m_span.InitRange(100e3m, (decimal)MaxSpan);
                    m_dither = new EnumCell<DitherControl>(db, "dither", Zalrotor.RF.Lancer.Sources.DitherControl.Off, Zalrotor.RF.Lancer.Sources.DitherControl.Off);
                    m_multipleAcqs = new BooleanCell(db, "multipleAcq", false, false);
                }
            }

            public INumericSetting CenterFrequency { get { return m_cf; } }
            public INumericSetting NextCenterFrequencyHint { get { return m_nextCf; } }
            public IEnumSetting<DitherControl> DitherControl { get { return m_dither; } }
            public INumericSetting ReferenceLevel { get { return m_refLevel; } }
            public INumericSetting Span { get { return m_span; } }
            public IRFInputSourceSignalPath SignalPathObject { get { return m_path; } }
            public ITriggerSettings TriggerSettings { get { return null; } }
            public IAudioDemodSettings AudioDemodSettings { get { return null; } }
            public double MaximumRealtimeSpan { get { return MaxSpan; } }
            public event EventHandler AlignmentCompleted { add { } remove { } }

            public void GetBoardSamplingInfo(double span, out double maxBoardSampleFreq, out double maxBoardSpan)
            {
                maxBoardSampleFreq = 1.25 * MaxSpan;
                maxBoardSpan = MaxSpan;
            }

            public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan)
            {
                maxSpan = Math.Min(Math.Max(desiredSpan, 100e3), MaxSpan);
                sampleFreq = 1.25 * maxSpan;
                maxBoardSpan = MaxSpan;
            }

            public void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj) { m_path = sigPathObj; }
            public IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type) { return new SignalPath(type.ToString()); }

            public IBooleanSetting MultipleAcquisitions { get { return m_multipleAcqs; } }
            public double AcquisitionLength { get; set; }
            public double PreAcquisitionLength { get; set; }
            public double PostAcquisitionLength { get; set; }
            public double MaxAcquisitionLength { get { return 1; } }
            public ReanalysisState Reanalysis { get; set; }
            public double TriggerPosition { get { return 0; } }
            public event EventHandler InternalSettingsChanged { add { } remove { } }
            public event EventHandler MaxAcquisitionLengthChanged { add { } remove { } }
            public event EventHandler TriggerPositionChanged { add { } remove { } }
            public string Type { get { return typeof(IRFInputSourceSettings).Name; } }
            public int UpdateSettings() { return 0; }
        }

        /// <summary>A signal path: the settings a measurement gives the acquisition.</summary>
        sealed class SignalPath : IACPRSignalPath
        {
            public SignalPath(string type) { Type = type; }
            public SignalPathAlgorithm SignalPathAlgorithm { get; set; }
            public double MeasurementBandwidth { get; set; }
            public string Type { get; }
            public double MaximumRealtimeSpan { get { return MaxSpan; } }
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

            public Record(IQArray iq, double fs, double span, double center)
            {
                m_iq = iq;
                m_fs = fs;
                m_span = span;
                m_center = center;
            }

            public bool GetData(int start, int count, IQArray array)
            {
                if (start < 0 || start + count > m_iq.Count)
                    return false;
                array.Count = count;
                for (int i = 0; i < count; i++)
                    array[i] = m_iq[start + i];
                return true;
            }
            public bool GetData2(int start, int count, out IQArray array) { array = new IQArray(); return GetData(start, count, array); }
            public bool GetDoubleData(int start, int count, IQDoubleArray array) { return false; }
            public bool GetDoubleData2(int start, int count, out IQDoubleArray array) { array = null; return false; }
            public int ID { get; set; }
            public int RecordSetID { get; set; }
            public IStatusCondition[] StatusConditions { get { return new IStatusCondition[0]; } }
            public object GetDataSettingsObject() { return this; }
            public double Length { get { return m_iq.Count / m_fs; } }
            public double PreAcquisitionLength { get { return 0; } }
            public double PostAcquisitionLength { get { return 0; } }
            public decimal TriggerPosition { get { return 0; } }
            public TimeStamp Timestamp { get { return new TimeStamp(); } }
            public int RecordGroup { get { return 0; } }
            public int FastFrameID { get { return 0; } }
            public int NumberRecordsInFastFrame { get { return 1; } }
            public int FastFrameRecordID { get { return 0; } }
            public bool RealTime { get { return true; } }

            public bool ValidSettings { get { return true; } }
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
            public double MaxBoardSamplingFrequency { get { return 1.25 * MaxSpan; } }
            public double MaxBoardSpan { get { return MaxSpan; } }
            public bool MultipleAcquisitions { get { return false; } }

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
            public bool Restore(string fileName) { return false; }
            public bool Save(string fileName, int start, int end) { return false; }
            public bool Export(string fileName, int start, int end) { return false; }

            public bool GetRecordInformation(out int recordSetId, out int recordId, out bool reanalysisMultiAcq,
                out bool cantGetRecordset, out bool firstOfAnalysisSet, out bool lastOfAnalysisSet)
            {
                recordSetId = recordId = 0;
                reanalysisMultiAcq = cantGetRecordset = false;
                firstOfAnalysisSet = lastOfAnalysisSet = true;
                return true;
            }
            public bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, out bool cantGetRecordset)
            {
                recordSetId = 0;
                reanalysisMultiAcq = cantGetRecordset = false;
                return true;
            }

            public void Dispose() { }
        }
    }
}
