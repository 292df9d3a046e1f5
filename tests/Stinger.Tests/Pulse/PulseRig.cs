using System;
using System.Collections.Generic;
using System.Reflection;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// The pulse plug-in as an analysis holds it: a system with its database, the plug-in's
    /// MeasurementsFactory with the analysis' shared pulse cells, measurements made by the factory
    /// (each a facade over the analysis' one PulseMeasurement), initialized, set up and completed
    /// as the analysis does, and each record handed to them through ProcessRecord in a new time
    /// context, as the analysis data state machine does.
    /// </summary>
    sealed class PulseRig : IDisposable
    {
        readonly IRSASystem previousSystem = RSASystem.System;
        public readonly InstrumentStateDatabase Db;
        public readonly Analysis Chain;
        readonly MeasurementsFactory factory = new MeasurementsFactory();
        readonly List<MeasurementFacade> measurements = new List<MeasurementFacade>();

        public PulseRig()
        {
            ClientContext.Initialize();
            LancerSystem system = new LancerSystem();
            Db = new InstrumentStateDatabase("RSA");
            Db.Initialize(system);
            system.SetISDB(Db);
            RSASystem.System = system;
            Chain = new Analysis(Db);
            system.SetAnalyses(new RunningAnalyses(Chain));

            factory.Initialize(system);
            // The analysis' share of the factory (CreateState, which finds the analysis among the
            // system's running ones).
            using (Db.BeginTransaction())
            {
                Cell state = (Cell)typeof(MeasurementsFactory).GetMethod("CreateCells", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(factory, new object[] { Chain });
                state.CreateDependencies();
                ((Dictionary<Identifier, Cell>)typeof(MeasurementFactoryBase).GetField("m_analysisStates", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(factory))[Chain.ID] = state;
            }
        }

        /// <summary>The analysis' shared pulse settings.</summary>
        public IPulseParameters Pulse
        {
            get { return MeasurementsFactory.GetPulseParameters(Chain); }
        }

        /// <summary>The measurement as AddMeasurement and the run transition make it ready.</summary>
        public T Add<T>(string measurementId) where T : MeasurementFacade
        {
            T measurement = (T)factory.CreateMeasurement(Chain, measurementId);
            measurement.Initialize(Chain);
            measurement.CreationComplete();
            measurement.DataStreamIndex = 0;
            measurements.Add(measurement);
            return measurement;
        }

        /// <summary>One record through every measurement, in a new time context.</summary>
        public void Process(IQArray iq, double samplingFrequency)
        {
            Chain.NextContext();
            Record record = new Record(iq, samplingFrequency);
            // The source's data-ready announcement, from which the analysis timing takes the
            // record length and the actual analysis length.
            typeof(AnalysisTimingCells).GetMethod("OnDataReadyHandler", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Chain.Timing, new object[] { record.Length, 0m });
            foreach (MeasurementFacade measurement in measurements)
            {
                measurement.Setup();
            }
            foreach (MeasurementFacade measurement in measurements)
            {
                bool last;
                measurement.ProcessRecord("IQ", 0, record, record, false, out last);
            }
        }

        public void Dispose()
        {
            foreach (MeasurementFacade measurement in measurements)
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
            public void Save(System.Xml.XmlWriter writer, SaveSubset saveWhat) { }
            public void Restore(System.Xml.XmlReader reader, SaveSubset restoreWhat) { }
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
            readonly EnumCell<AnalysisPowerUnits> m_powerUnits;
            readonly NumericCell m_frequency, m_refLevel;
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
            public INumericParameterEx MeasurementBandwidth { get { return null; } }
            public IBooleanParameter SetMaximumRealtimeBandwidth { get { return null; } }
            public INumericParameter MeasurementStartFrequency { get { return null; } }
            public INumericParameter MeasurementStopFrequency { get { return null; } }
            public INumericParameter MeasurementFrequencyStepSize { get { return null; } }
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
        /// One real-time IQ record as the RF input source hands it on: its own record set,
        /// collection and record information, with the data settings of its acquisition.
        /// </summary>
        sealed class Record : IIQData, IRFInputDataSettings, IRecordSet, IRecordSetCollection, IRecordInformation
        {
            readonly IQArray m_iq;
            readonly double m_fs;

            public Record(IQArray iq, double fs)
            {
                m_iq = iq;
                m_fs = fs;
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
            public double CenterFrequency { get { return 1e9; } }
            public double AcquisitionCenterFrequency { get { return 1e9; } }
            public bool DitherOn { get { return false; } }
            public bool Preamp { get { return false; } }
            public double ReferenceLevel { get { return 0; } }
            public double Span { get { return m_fs / 1.25; } }
            public double SamplingFrequency { get { return m_fs; } }
            public double AcquisitionBandwidth { get { return m_fs / 1.25; } }
            public double MaxBoardSamplingFrequency { get { return m_fs; } }
            public double MaxBoardSpan { get { return m_fs / 1.25; } }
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
