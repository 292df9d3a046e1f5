using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract class MeasurementBase : RemotableObject, IMeasurementInternal, ISearchSources, IProvideMaskReferenceWaveforms
    {
        private CellArchive m_cellArchive = new CellArchive();
        private MeasurementCompositeCell m_cells;
        private ParameterCellsBase m_parameters;
        private ResultCellsBase m_results;
        private List<IMarkerTrace> m_markerTraces = new List<IMarkerTrace>();
        private Dictionary<int, object> m_availableMeasurementStatusConditions = new Dictionary<int, object>();
        private Dictionary<object, SourceInterfaces> m_sources = new Dictionary<object, SourceInterfaces>();
        private IWaveformResult[] m_maskReferenceWaveforms;
        private IRSASystem m_system;
        private IAnalysis m_analysis;
        private Identifier m_id;
        private ILancerAnalysisParameters m_systemParameters;
        private bool m_primary;
        private int m_optimized;
        private EventHandler m_disposedEvent;
        private DataSourceInstance[] m_dataSourcesUsed = new DataSourceInstance[0];
        private int m_dataIndex;
        private double m_analysisLength = -1;
        private EventHandler m_analysisLengthChangedEvent;
        private int m_numAcqsNeeded = 1;
        private EventHandler m_numAcqsNeededChangedEvent;
        private double m_minAnalysisOffset;
        private EventHandler m_minimumAnalysisOffsetChangedEvent;
        private EventHandler m_dataSourcesUsedChangedEvent;
        private IStatusConditions m_dataStatusConditions;
        private IStatusConditions m_measurementStatusConditions;
        private IResult[] m_resultsWithLimits;
        private List<IResult> m_dynamicResultsWithLimits;
        private DisposableContainer m_disposables = new DisposableContainer();
        private bool m_disposed = false;
        private IsdbNotifyHelper m_notifyHelper;
        private bool m_scheduleResetTraces = true;
        private bool m_stopped;
        private TimeStamp m_latestRecordTime = new TimeStamp(false);
        private bool m_resetTracesPending;
        private bool m_deferResetTraces = true;
        private int m_aborting;
        private bool m_parametersForSetupChanged;
        private bool m_reanalyzing;
        private IQAcquisitionRecordInformation m_acqRecordInfo = new IQAcquisitionRecordInformation();
        protected DataSourceInstance RFDataSourceInstance = new DataSourceInstance("RFInputSource.RF", 0);
        protected DataSourceInstance DPXDataSourceInstance = new DataSourceInstance("ContinuousTimeSource.DPX", 0);
        private EventHandler m_sourcesChangedEvent;

        #region Public methods
        public MeasurementBase(IRSASystem system)
        {
            m_system = system;
            m_id = Identifier.NewIdentifier();
        }

        protected abstract void CreateCells(InstrumentStateDatabase db, CompositeCell collection);

        public abstract IMeasurementViewInformation Type { get; }

        public abstract Type[] SupportedSourcesSettings { get; }
        #endregion

        #region IMeasurementInternal Members

        public virtual int DataStreamIndex
        {
            get
            {
                return m_dataIndex;
            }

            set
            {
                m_dataIndex = value;
            }
        }

        public virtual IMarkerTrace[] Traces
        {
            get
            {
                if (m_markerTraces.Count > 0)
                {
                    return m_markerTraces.ToArray();
                }

                return null;
            }
        }
        
        public virtual int NumberAcquisitionsNeeded
        {
            get
            {
                lock (this)
                {
                    return m_numAcqsNeeded;
                }
            }
        }

        /// <summary>
        /// Returns the analysis length; or -1.0, if the desired time has not been set.
        /// </summary>
        public virtual double AnalysisLength
        {
            get
            {
                lock (this)
                {
                    return m_analysisLength;
                }
            }
        }


        /// <summary>
        /// Returns the minimum offset from the trigger; or 0.0, if the desired time is undefined.
        /// </summary>
        public virtual double MinimumAnalysisOffset
        {
            get
            {
                lock (this)
                {
                    return m_minAnalysisOffset;
                }
            }
        }

        /// <summary>
        /// Sets up status condition interfaces, creates the cell tree inside one database
        /// transaction, and then registers the RF data source. The step order is fixed: the
        /// parameters, results and marker traces are found by walking the cells that the subclass's
        /// CreateCells has just added, so that walk must come after CreateCells.
        /// </summary>
        public virtual void Initialize(IAnalysis analysis)
        {
            // Create and initialize cells
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());

            m_analysis = analysis;

            // Get status condition interfaces for data and measurement
            if (analysis != null)
            {
                IStatusConditionsManager scm = analysis.SystemParameters.StatusManager;
                // why wouldn't this be set?
                if (null != scm && null != Type)
                {
                    string id = Type.MeasurementIdentifier;
                    m_dataStatusConditions = scm.GetInterfaceForDataConditions(id);
                    m_measurementStatusConditions = scm.GetInterfaceForMeasurementConditions(id);
                }
                // Store pointer to sys parameters
                m_systemParameters = m_analysis.SystemParameters as ILancerAnalysisParameters;
            }

            InstrumentStateDatabase db = (InstrumentStateDatabase)Sys.ISDB;
            using (db.BeginTransaction())
            {
                MakeDisposable(m_cells = new MeasurementCompositeCell(db, this));
                // Now derived class creates cells
                CreateCells(db, m_cells);

                GetParametersResults(m_cells);
                GetResultsWithLimits();
                GetMarkerTraces(m_results);

                // Exclude cells that can't have dependencies
                m_cells.CreateDependencies();
            }

            // Add the RF Source if we are not already using it
            AddDataSourceUsed(RFDataSourceInstance);
        }

        /// <summary>
        /// A source is kept only if its settings match one of SupportedSourcesSettings. The first
        /// matching type is recorded with it, and GetSource later matches on that exact type.
        /// Adding the same source twice does nothing.
        /// </summary>
        public virtual void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            if (m_sources.ContainsKey(source)) return;
            if (SupportedSourcesSettings != null)
            {
                foreach (Type settingsType in SupportedSourcesSettings)
                {
                    if (settingsType.IsInstanceOfType(sourceSettings))
                    {
                        m_sources.Add(source, new SourceInterfaces(source, sourceSettings, settingsType));

                        if (null != Type && null != Type.MeasurementIdentifier)
                        {
                            // Add the Meas/Source association to the status manager at this point becauses the
                            // due to the sequence in which the system object creates the measurement and adds
                            // the source, attempting to add the association at any point before this will
                            // potentially fail because a measurement type does not exist in the status manager with
                            // a matching key. The other part of the "base case" happens somewhere in this Initialize(?)
                            foreach (DataSourceInstance dsInstance in DataSourcesUsed)
                            {
                                IDataSource ds = GetDataSource(source, dsInstance);
                                if (null != ds)
                                {
                                    SystemParameters.StatusManager.AddSourceForMeasurement(Type.MeasurementIdentifier,
                                                                                           ds.ID);
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        public virtual void RemoveSource(IAcquisitionSourceInternal source)
        {
            if (m_sources.ContainsKey(source))
            {
                m_sources.Remove(source);

                // Remove the Meas/Source from the status manager, loop to get all possible instances for the
                // given source type and try a REMOVE. Doing it here because the status manager manages the
                // entire application, whereas the measurement manages only its generic instance.
                // Sequence in which the system tells the meas to remove the source should occur before the
                // source gets cleared out down below...
                if (null != Type && null != Type.MeasurementIdentifier)
                {
                    // All instance slots of every supported data source type are tried, because
                    // the status manager may hold associations this measurement did not register
                    // itself.
                    foreach (IDataSourceInformation dsInfo in source.Info.SupportedDataSources)
                    {
                        for (int i = 0; i < dsInfo.MaxInstances; ++i)
                        {
                            IDataSource ds = source.GetDataSourceObject(dsInfo.SourceType, i);
                            if (null != ds)
                            {
                                SystemParameters.StatusManager.RemoveSourceForMeasurement(Type.MeasurementIdentifier, ds.ID);
                            }
                        }
                    }
                }
            }
        }

        public virtual void CreationComplete()
        {
            SetMarkerSearchSupport(MarkerSearchSupport);
        }

        /// <summary>
        /// This method will modify the acquisition/analysis parameters to values to be used for determining
        /// if a new RecordSet is needed (either during 'MultiAcquisition' mode or because settings have changed).
        /// </summary>
        public virtual void SetupForNextMultiAcquisition()
        {
            // default to do absolutly nothing unless overriden to change analysis/acq parameters
        }

        /// <summary>
        /// Entry point for retrieving and processing IQ data from a record
        /// </summary>
        /// <param name="dataSourceType"></param>
        /// <param name="dataSourceIndex"></param>
        /// <param name="recordSets"></param>
        /// <param name="recordInfo"></param>
        /// <param name="singleShotMode"></param>
        /// <param name="lastInRecordSet"></param>
        /// <returns></returns>
        public virtual ProcessDataResult ProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet)
        {
            // Any earlier abort is cleared, and the MultiAcquisition condition is always removed,
            // because single records are never multi-acquisition.
            ResetAborting();
            MeasurementStatusCondition((int)StatusConditionMessage.MultiAcquisition, false);
            DoPendingResetTraces();
            return InternalProcessRecord(dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, false, out lastInRecordSet);
        }

        /// <summary>
        /// Record sets are ignored while more than one acquisition is needed. In that case the
        /// MultiAcquisition condition is raised and no pending reset or processing happens.
        /// </summary>
        public virtual ProcessDataResult ProcessRecordSet(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            ResetAborting();
            bool multiAcquisitionProcessing = (NumberAcquisitionsNeeded > 1);
            MeasurementStatusCondition((int)StatusConditionMessage.MultiAcquisition, multiAcquisitionProcessing);
            if (multiAcquisitionProcessing)
                return ProcessDataResult.MultiBehavior; // multi behavior, just ignore

            DoPendingResetTraces();

            bool dummyLastInRecordSet;
            return InternalProcessRecord(dataSourceType, dataSourceIndex, recordSets, recordSetInfo, false, true, out dummyLastInRecordSet);
        }        
        
        /// <summary>
        /// True if the measurement is primary, false otherwise.
        /// </summary>
        public virtual bool Primary
        {
            get
            {
                return m_primary;
            }

            set
            {
                m_primary = value;
                if (null != ParameterCells)
                    ParameterCells.SetPrimaryMeasurement(m_primary);
                SetOptimized(value);
            }
        }
        #endregion

        #region IMeasurementControl Members
        /// <summary>
        /// Called from the measurment thread to abort its processing
        /// </summary>
        public virtual void Abort()
        {
            Interlocked.Exchange(ref m_aborting, 1);
        }

        /// <summary>
        /// This measurement is about to enter the Stopped Acquisition Control state.  Any Measurement-specific
        /// shutdown operations can happen here.  Called from the Main UI Thread or the measurement control
        /// thread.
        /// </summary>
        public virtual void EnteringStoppedState()
        {
            m_stopped = true;
        }

        /// <summary>
        /// This measurement is about to leave the Stopped Acquisition Control state.  Any measurement-specific
        /// start up operations can happen here.  Called from the Main UI Thread or the measurement control thread.
        /// </summary>
        /// <param name="resuming">
        /// True if the acquisition is "resuming" after having previously been stopped - as opposed to a
        /// transition into Start immediatly following a Reset.
        /// </param>
        public virtual void LeavingStoppedState(bool resuming)
        {
            if (!resuming)
            {
                // Clear (reset) the status conditions when the acquisition has been reset
                // (i.e. not resuming from a stop)
                StoreDataStatusConditions(null);
                m_scheduleResetTraces = true;
            }
            m_stopped = false;
        }
        #endregion
        
        #region IRemotable Members
        public virtual DataSourceInstance[] DataSourcesUsed { get { return m_dataSourcesUsed; } }

        /// <summary>
        /// Transforms the current state to a representation - dependent on the save/restore subset model.
        /// </summary>
        /// <param name="writer">The writer receiving the configuration of this IRemotableObject.</param>
        /// <param name="saveWhat"></param>
        public virtual void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            using (Sys.ISDB.BeginTransaction())
            {
                m_cellArchive.SaveCells(writer, m_cells, saveWhat);
            }
        }

        /// <summary>
        /// Transforms the complex data structure into a configuration of this IRemotableObject.
        /// </summary>
        /// <param name="reader">The reader providing the configuration of this IRemotableObject</param>
        /// <param name="restoreWhat"></param>
        public virtual void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            FindSpec spec = new FindSpec(FindSpec.PathSeparator, m_cells.Name);
            using (ITransaction tr = Sys.ISDB.BeginTransaction())
            {
                InstrumentStateDatabase isdb = Sys.ISDB as InstrumentStateDatabase;
                if (null != isdb)
                {
                    isdb.SuspendConstraintResolution = true;
                }
                m_cellArchive.RestoreCell(reader, m_cells, spec, restoreWhat);
                FinishRestore(reader, restoreWhat);
            }
        }

        /// <summary>
        /// Puts this IRemotableObject into a default configuration.
        /// </summary>
        public virtual void Default(SaveSubset defaultWhat)
        {
            Restore(null, defaultWhat);
        }
        #endregion

        #region IMeasurement Members

        public void InitializeStopState(bool stop)
        {
            m_stopped = stop;
        }

        public string SaveTraceFileExtension
        {
            get
            {
                if (this.ParameterCells != null)
                    return this.ParameterCells.SaveTraceFileExtension;

                return String.Empty;
            }
        }

        public string RecallTraceFileExtension
        {
            get
            {
                if (this.ParameterCells != null)
                    return this.ParameterCells.RecallTraceFileExtension;

                return String.Empty;
            }
        }

        public event EventHandler SetupChanged { add { SubscribeSetupChangedEvent(value); } remove { UnsubscribeSetupChangedEvent(value); } }

        /// <summary>
        /// Only Results as CSV and Setup as TXT are transformed. Any other combination returns true
        /// with export and title left null. A failed XML save returns false and leaves the stream
        /// unset, so xmlStream.Close is only reached after a successful save.
        /// </summary>
        public bool Export(ExportWhat what, ExportFormat format, out string title, out Byte[] export)
        {
            export = null;
            title = null;
            bool result = false;

            // First create XML
            Stream xmlStream = null;
            if (SaveXml(what, ref xmlStream))
            {
                ExportResultsTransform transform = null;
                XmlTextReader reader = null;

                // Determine which CSV converter to use
                if (what == ExportWhat.Results && format == ExportFormat.CSV)
                {
                    reader = new XmlTextReader(xmlStream);
                    transform = new ExportResultsCSV(reader);
                    // The CSV title uses the time of the latest processed record; the TXT title
                    // uses the current clock.
                    title = Type.DisplayName + "," + LatestRecordProcessed.Time.ToString();
                }
                else if (what == ExportWhat.Setup && format == ExportFormat.TXT)
                {
                    reader = new XmlTextReader(xmlStream);
                    transform = new ExportSetupTXT(reader);
                    title = Type.DisplayName + "\t" + DateTime.Now.ToString();
                }

                if (transform != null && reader != null)
                {
                    if (transform.Transform())
                    {
                        export = transform.Exported;
                        result = true;
                    }
                    else
                    {
                        new Error(118).Fire(null);
                    }
                    reader.Close();
                }
                else
                {
                    result = true;
                }

                xmlStream.Close();
            }
            return result;
        }

        public event EventHandler SetupChangedSetupAndReanalysis { add { SubscribeSetupChangedSetupAndReanalysisEvent(value); } remove { UnsubscribeSetupChangedSetupAndReanlysisEvent(value); } }
        #endregion

        #region IDisposable Members
        public event EventHandler Disposed { add { m_disposedEvent = (EventHandler)Delegate.Combine(m_disposedEvent, value); } remove { m_disposedEvent = (EventHandler)Delegate.Remove(m_disposedEvent, value); } }

        /// <summary>
        /// The base class is disposed first, every time. The owned objects and the Disposed event
        /// run only on the first call.
        /// </summary>
        public override void Dispose()
        {
            // Avoid a 'multiple-dispose cycle'.  This won't prevent it, but it may help.
            base.Dispose();

            if (!m_disposed)
            {
                m_disposed = true;
                m_disposables.Dispose();
                if (m_disposedEvent != null)
                {
                    m_disposedEvent(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region IDataSource Members
        public virtual event EventHandler DataSourcesUsedChanged { add { SubscribeDataSourcesUsedChangedEvent(value); } remove { UnsubscribeDataSourcesUsedChangedEvent(value); } }
        #endregion

        #region IAnalysis Members

        public virtual event EventHandler AnalysisLengthChanged { add { SubscribeAnalysisLengthChangedEvent(value); } remove { UnsubscribeAnalysisLengthChangedEvent(value); } }
        public virtual event EventHandler MinimumAnalysisOffsetChanged { add { SubscribeMinimumAnalysisOffsetChangedEvent(value); } remove { UnsubscribeMinimumAnalysisOffsetChangedEvent(value); } }
        public virtual event EventHandler NumberAcquisitionsNeededChanged { add { SubscribeNumberAcquisitionsNeededChangedEvent(value); } remove { UnsubscribeNumberAcquisitionsNeededChangedEvent(value); } }
        
        #endregion

        #region IMeasurement Members

        public IAnalysis Analysis { get { return m_analysis; } }
        public virtual bool IsOverview { get { return false; } }
        public Identifier ID { get { return m_id; } }
        public virtual bool Optimized { get { return GetOptimizedInternal(); } }

        public virtual bool Reanalyzing { get { return m_reanalyzing; } set { m_reanalyzing = value; } }

        public event EventHandler OptimizedChanged { add { optimizedHandler = (EventHandler)Delegate.Combine(optimizedHandler, value); } remove { optimizedHandler = (EventHandler)Delegate.Remove(optimizedHandler, value); } }

        public virtual IAcquisitionDataProperties AcquisitionDataProperties { get { return m_acqRecordInfo; } }

        private EventHandler optimizedHandler;
        #endregion

        #region ISearchSources Members

        /// <summary>
        /// Once AddResultForSearchSources or RemoveResultForSearchSources has been used, the
        /// dynamic list replaces the fixed array permanently.
        /// </summary>
        public IResult[] Sources { get { if (m_dynamicResultsWithLimits != null) return m_dynamicResultsWithLimits.ToArray(); else return m_resultsWithLimits; } }

        public event EventHandler SourcesChanged
        {
            add
            {
                m_sourcesChangedEvent += value;
            }
            remove
            {
                m_sourcesChangedEvent -= value;
            }
        }
        #endregion

        #region IProvideReferenceWaveforms Members
        public virtual IWaveformResult[] Waveforms { get { return m_maskReferenceWaveforms; } }
        #endregion

        public virtual void Setup()
        {
            if (ParameterCells != null)
                m_parametersForSetupChanged = ParameterCells.ParametersForSettingsChanged;
            else
                m_parametersForSetupChanged = false;
        }

        /// <summary>
        /// A null record clears the data conditions instead of leaving stale ones.
        /// </summary>
        public virtual void StoreDataStatusConditions(IRecord record)
        {
            if (m_dataStatusConditions != null)
            {
                if (record != null)
                    m_dataStatusConditions.ReplaceStatusConditions(record.StatusConditions);
                else
                    m_dataStatusConditions.ReplaceStatusConditions(null);
            }
        }

        /// <summary>
        /// Replace the measurement status conditions with the supplied message or remove the status message
        /// from measurement library.
        /// NOTE: Many of the measurement status conditions are computed within the measurement while the
        /// x10 source is in SCPI StatusMode.Normal.  The runtest mechanism in SCPI status mode is dependent
        /// on the existence of the x10 Source State Acquisition and related acquisition state messages.
        /// While attempting to keep x10 as the only source as supported in the 1.0 release, testing and
        /// verification of measurements proceeds without running a source.  Therefore, if a state related
        /// acquisition status condition is lost due to a TrySatisfyResolverConstraints operation,
        /// the runtest mechanism would be defeated.  To mitigate the problem, we need to explicitly add the x10
        /// Source State Acquisition status conditions (even when a source does not exist).  This will retain the
        /// so status condition and its official placement in the SCPI status model (as it stands today).
        /// ENDNOTE.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="add"></param>
        public virtual void MeasurementStatusCondition(int id, bool add)
        {
            MeasurementStatusCondition(id, add, null);
        }

        /// <summary>
        /// Replace the measurement status conditions with the supplied message or remove the status message
        /// from measurement library.
        /// NOTE: Many of the measurement status conditions are computed within the measurement while the
        /// x10 source is in SCPI StatusMode.Normal.  The runtest mechanism in SCPI status mode is dependent
        /// on the existence of the x10 Source State Acquisition and related acquisition state messages.
        /// While attempting to keep x10 as the only source as supported in the 1.0 release, testing and
        /// verification of measurements proceeds without running a source.  Therefore, if a state related
        /// acquisition status condition is lost due to a TrySatisfyResolverConstraints operation,
        /// the runtest mechanism would be defeated.  To mitigate the problem, we need to explicitly add the x10
        /// Source State Acquisition status conditions (even when a source does not exist).  This will retain the
        /// so status condition and its official placement in the SCPI status model (as it stands today).
        /// ENDNOTE.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="add"></param>
        /// <param name="additionalMessage"></param>
        public virtual void MeasurementStatusCondition(int id, bool add, string additionalMessage)
        {
            if (m_measurementStatusConditions != null)
            {
                StatusConditionInformation condition = null;

                condition = GetMeasurementStatusCondition(id);

                if (condition != null)
                {
                    MeasurementStatusCondition(condition, add, additionalMessage);
                }
                else
                {
                    SetMeasurementStatusCondition(id, add, additionalMessage);
                }
            }
        }

        /// <summary>
        /// Replace the measurement status conditions with the supplied StatusConditionInformation
        /// or remove the status condition from the measurement library.
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="add"></param>
        public virtual void MeasurementStatusCondition(StatusConditionInformation condition, bool add)
        {
            MeasurementStatusCondition(condition, add, null);
        }

        /// <summary>
        /// Replace the measurement status conditions with the supplied StatusConditionInformation
        /// or remove the status condition from the measurement library.
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="add"></param>
        /// <param name="additionalMessage"></param>
        public virtual void MeasurementStatusCondition(StatusConditionInformation condition, bool add, string additionalMessage)
        {
            if ((m_measurementStatusConditions != null) && (condition != null))
            {
                if (add)
                    m_measurementStatusConditions.AddStatusCondition(condition, additionalMessage);
                else
                    m_measurementStatusConditions.RemoveStatusCondition(condition.Identifier);
            }
        }

        /// <summary>
        /// Replace the measurement status conditions with a new message or remove the new message 
        /// from the measurement library.
        /// </summary>
        /// <param name="errorNumber"></param>
        /// <param name="add"></param>
        /// <param name="additionalMessage"></param>
        private void SetMeasurementStatusCondition(int errorNumber, bool add, string additionalMessage)
        {
            if (m_measurementStatusConditions != null)
            {
                if (add)
                    m_measurementStatusConditions.AddStatusCondition(errorNumber, additionalMessage);
                else
                    m_measurementStatusConditions.RemoveStatusCondition(errorNumber);
            }
        }

        /// <summary>
        /// Remove all status conditions from the measurement library.
        /// </summary>
        public virtual void RemoveAllMeasurementStatusConditions()
        {
            if (m_measurementStatusConditions != null)
                m_measurementStatusConditions.RemoveAllStatusConditions();
        }

        /// <summary>
        /// Finds a source for a given setting type, or null, if not found.
        /// If the source setting type is not specified, the first viable source is returned.
        /// </summary>
        /// <param name="typeOfSourceSettings"></param>
        /// <returns></returns>
        public virtual SourceInterfaces GetSource(Type typeOfSourceSettings)
        {
            SourceInterfaces result = null;
            foreach (KeyValuePair<object, SourceInterfaces> pair in m_sources)
            {
                if (null == typeOfSourceSettings ||
                    pair.Value.TypeOfSourceSettings == typeOfSourceSettings)
                {
                    result = pair.Value;
                    break;
                }
            }

            return result;
        }

        public virtual void FireAnalysisLengthChanged()
        {
            if (m_analysisLengthChangedEvent != null)
                m_analysisLengthChangedEvent(this, EventArgs.Empty);
        }

        public virtual void FireMinimumAnalysisOffsetChanged()
        {
            if (null != m_minimumAnalysisOffsetChangedEvent)
                m_minimumAnalysisOffsetChangedEvent(this, EventArgs.Empty);
        }

        public virtual void FireNumberAcquisitionsNeededChanged()
        {
            if (m_numAcqsNeededChangedEvent != null)
                m_numAcqsNeededChangedEvent(this, EventArgs.Empty);
        }

        public virtual void FireDataSourcesUsedChanged()
        {
            if (m_dataSourcesUsedChangedEvent != null)
                m_dataSourcesUsedChangedEvent(this, EventArgs.Empty);
        }

        public virtual void FireSettingsChangedEvent()
        {
            if (null != ParameterCells)
                ParameterCells.ParameterChanged.Value = true;
        }

        public virtual void FinishRestore(XmlReader reader, SaveSubset restoreWhat)
        {
            // Restore appears NOT to fire setup change for settings...
            // The touch is not a setup change, but it is used to update the 'touch' mechanism to ensure
            // the parameters' state is reflected in isdb.  If state is not reflected then the cells would
            // have the incorrect state on BOTH machines in a remote connection as currently
            // analysis parameters are sent over the channel to each machine separately.
            // Other instances (MarkerParameters have SourceType now) need this concept too, for proper application
            // state... In this instance, it would be that markers misbehave if not properly set.
            if ((restoreWhat & SaveSubset.Results) == 0)
                m_cells.Touch();
        }

        /// <summary>
        /// No primary api
        /// </summary>
        public virtual void ResetTraces()
        {
            // No primary API; we either reset traces or not.
        }

        /// <summary>
        /// The default processing for optimization is to do nothing different; those
        /// classes that are capable of optimization can override this method.
        /// </summary>
        /// <param name="optimized"></param>
        protected virtual void SetOptimized(bool optimized)
        {
            // Only set and fire event if value has changed.
            if (optimized != GetOptimizedInternal())
            {
                // Set value and fire event
                SetOptimizedInternal(optimized);
                FireOptimizedChanged();
            }
        }

        public void FireOptimizedChanged()
        {
            if (null != optimizedHandler)
                optimizedHandler(this, EventArgs.Empty);
        }

        public virtual void SetupComplete()
        {
            ResetTracesForSettingsChange();
        }

        public virtual void ClearResults()
        {
            if (null != m_results)
                m_results.Invalidate();
            ResetTraces();
            StoreDataStatusConditions(null);
        }

        #region IProvideSaveTrace implementation

        /// <summary>
        /// Gets the parameter cells of the measurement.
        /// </summary>
        protected virtual ParameterCellsBase ParameterCells
        {
            get { return m_parameters; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Internal call to the implementation of data/record processing - each measurement type results in a unique
        /// implementation here.
        /// </summary>
        /// <param name="dataSourceType"></param>
        /// <param name="dataSourceIndex"></param>
        /// <param name="recordSets"></param>
        /// <param name="recordInfo"></param>
        /// <param name="singleShot"></param>
        /// <param name="recordSet"></param>
        /// <param name="lastInRecordSet"></param>
        /// <returns></returns>
        protected abstract ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet);
        #endregion

        #region Protected Properties

        public int SourcesCount { get { return m_sources.Count; } }
        public virtual TimeStamp LatestRecordProcessed
        {
            get
            {
                return m_latestRecordTime;
            }
        }
        
        /// <summary>
        /// Throws if the resource name is not found in the assembly of viewType, because the icon
        /// is built from a null stream.
        /// </summary>
        public static Icon GetIcon(Type viewType, string resourceName)
        {
            Icon icon = null;

            Assembly asm = Assembly.GetAssembly(viewType);
            using (Stream iconStream = asm.GetManifestResourceStream(resourceName))
            {
                icon = new System.Drawing.Icon(iconStream);
            }

            return icon;
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Returns the classes RSA interface.
        /// </summary>
        protected IRSASystem Sys { get { return m_system; } }

        /// <summary>
        /// Adds the given data source instance to the array of data sources used
        /// </summary>
        /// <param name="dataSourceInstance"></param>
        protected void AddDataSourceUsed(DataSourceInstance dataSourceInstance)
        {
            // Done to avoid Synchronized stuff while using a readonly collection of IDataSource objects
            int index = GetDataSourcesUsed(dataSourceInstance);
            if (index < 0)
            {
                // Add it to the collection
                DataSourceInstance[] newDataSourceUsed = new DataSourceInstance[m_dataSourcesUsed.Length + 1];
                m_dataSourcesUsed.CopyTo(newDataSourceUsed, 0);
                newDataSourceUsed[newDataSourceUsed.Length - 1] = dataSourceInstance;
                m_dataSourcesUsed = newDataSourceUsed;

                // Not sure why this isn't caught in some regard further down the pipe;
                // what would cause the measurement type to not be valid?
                if (null != Type && null != Type.MeasurementIdentifier)
                {
                    // Add the Meas/Source association to the status manager at this point becauses the
                    // due to the sequence in which the system object creates the measurement and adds
                    // the source, attempting to add the association at any point before this will
                    // potentially fail because a measurement type does not exist in the status manager with
                    // a matching key. The other part of the "base case" happens somewhere in this Initialize(?)
                    foreach (KeyValuePair<object, SourceInterfaces> source in m_sources)
                    {
                        IDataSource ds = GetDataSource(source.Value.AcqSource, dataSourceInstance);
                        if (null != ds)
                        {
                            SystemParameters.StatusManager.AddSourceForMeasurement(Type.MeasurementIdentifier,
                                                                                   ds.ID);
                        }
                    }
                }

                FireDataSourcesUsedChanged();
            }
        }

        /// <summary>
        /// Removes the given data source instance from the array of data sources used
        /// </summary>
        /// <param name="dataSourceInstance"></param>
        protected void RemoveDataSourceUsed(DataSourceInstance dataSourceInstance)
        {
            int index = GetDataSourcesUsed(dataSourceInstance);
            if (index >= 0)
            {
                // The array shrinks by one, copying every entry except the matched index.
                DataSourceInstance[] newDataSourceUsed = new DataSourceInstance[m_dataSourcesUsed.Length - 1];

                for (int i = 0, j = 0; i < m_dataSourcesUsed.Length; i++)
                    if (i != index)
                        newDataSourceUsed[j++] = m_dataSourcesUsed[i];

                m_dataSourcesUsed = newDataSourceUsed;

                // Remove the Meas/Source assocation from the status manager
                InformStatusManagerDataSourceRemoved(dataSourceInstance);

                FireDataSourcesUsedChanged();
            }
        }

        /// <summary>
        /// Convenience method to easily remove all data sources from the status manager used by this measurement.
        /// </summary>
        protected void RemoveAllDataSourcesUsed()
        {
            // Remove each Meas/Source from the status manager for the list this measurement uses
            for (int i = 0; i < m_dataSourcesUsed.Length; ++i)
            {
                DataSourceInstance dsInstance = m_dataSourcesUsed[i];
                InformStatusManagerDataSourceRemoved(dsInstance);
            }

            // Now try to fake the removal process
            m_dataSourcesUsed = new DataSourceInstance[0];

            // Do I need to tell the system that the sources used are changing?
            FireDataSourcesUsedChanged();
        }

        protected IRFInputSourceSettings GetRFSettings()
        {
            // GetSource is called twice; both calls return the same entry as long as the sources
            // do not change in between.
            return (null == GetSource(typeof(IRFInputSourceSettings))) ? null
                       : GetSource(typeof(IRFInputSourceSettings)).Settings as IRFInputSourceSettings;
        }

        /// <summary>
        /// Returns a reference to the RSA system analysis parameters.
        /// </summary>
        protected ILancerAnalysisParameters SystemParameters { get { return m_systemParameters; } }

        protected void SetMarkerSearchSupport(AvailableMarkerCapabilities newSupport)
        {
            // This will also invoke fire markers search support changed for any dependent measurements.
            SystemParameters.Markers.SetAvailableMarkerCapabilities(Type.MeasurementIdentifier, newSupport);
        }

        protected virtual AvailableMarkerCapabilities MarkerSearchSupport
        {
            get
            {
                return AvailableMarkerCapabilities.All;
            }
        }

        protected virtual void SubscribeDataSourcesUsedChangedEvent(EventHandler handler) { m_dataSourcesUsedChangedEvent += handler; }
        protected virtual void SubscribeSetupChangedEvent(EventHandler handler)
        {
            // Add disabling if not owned
            if (null != ParameterCells)
                ParameterCells.ParameterChanged.ValueChanged += handler;
        }
        protected virtual void SubscribeSetupChangedSetupAndReanalysisEvent(EventHandler handler)
        {
            // Add disabling if not owned
            if (null != ParameterCells)
                ParameterCells.ParameterChangedSetupAndReanalysis.ValueChanged += handler;
        }
        protected virtual void SubscribeAnalysisLengthChangedEvent(EventHandler handler) { m_analysisLengthChangedEvent += handler; }
        protected virtual void SubscribeNumberAcquisitionsNeededChangedEvent(EventHandler handler) { m_numAcqsNeededChangedEvent += handler; }
        protected virtual void SubscribeMinimumAnalysisOffsetChangedEvent(EventHandler handler) { m_minimumAnalysisOffsetChangedEvent += handler; }
        protected virtual void UnsubscribeDataSourcesUsedChangedEvent(EventHandler handler) { m_dataSourcesUsedChangedEvent -= handler; }
        protected virtual void UnsubscribeSetupChangedEvent(EventHandler handler)
        {
            // Remove disabling if not owned
            if (null != ParameterCells)
                ParameterCells.ParameterChanged.ValueChanged -= handler;
        }

        protected virtual void UnsubscribeSetupChangedSetupAndReanlysisEvent(EventHandler handler)
        {
            // Remove disabling if not owned
            if (null != ParameterCells)
                ParameterCells.ParameterChangedSetupAndReanalysis.ValueChanged -= handler;
        }

        protected virtual void UnsubscribeAnalysisLengthChangedEvent(EventHandler handler) { m_analysisLengthChangedEvent -= handler; }
        protected virtual void UnsubscribeNumberAcquisitionsNeededChangedEvent(EventHandler handler) { m_numAcqsNeededChangedEvent -= handler; }
        protected virtual void UnsubscribeMinimumAnalysisOffsetChangedEvent(EventHandler handler) { m_minimumAnalysisOffsetChangedEvent -= handler; }

        /// <summary>
        /// This method will initialize an empty dictionary to keep track of available/supported 
        /// measurement status conditions for the measurement.  The application of meas. status conditions
        /// are required for RunTest of SCPI status model requirements as per 1.0 release. (04 Aug 2008)
        /// NOTE: No known duplicates should exist within any of the measurements as of above date.
        /// Expectation is that any status condition placed in the measuremnt library is immediately and unconditionally
        /// added or removed from the application.  Runtest mechanism in SCPI status model will timeout trying to
        /// clear all status conditions if your added status condition is not released in a timely manner.
        /// ENDNOTE.
        /// </summary>
        /// <param name="conditions"></param>
        protected void InitializeMeasurementStatusConditions(params StatusConditionInformation[] conditions)
        {
            foreach (StatusConditionInformation condition in conditions)
            {
                int conditionId = condition.Identifier;
                if (!m_availableMeasurementStatusConditions.ContainsKey(conditionId))
                {
                    m_availableMeasurementStatusConditions.Add(conditionId, condition);
                }
            }
        }

        /// <summary>
        /// Retrieve a measurement status condition with a given id from the list of available meas. status conditions.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected StatusConditionInformation GetMeasurementStatusCondition(int id)
        {
            StatusConditionInformation condition = null;

            if (m_availableMeasurementStatusConditions.ContainsKey(id))
            {
                condition = m_availableMeasurementStatusConditions[id] as StatusConditionInformation;
            }

            return condition;
        }

        protected IIQData GetIQDataFromRecordset(IRecordSetCollection recordSets, IRecordInformation recordInfo, bool recordSet, double requestedSpan, out bool firstRecordOfAnalysis, out bool lastRecordOfAnalysis)
        {
            return GetRecordFromRecordset(recordSets, recordInfo, recordSet, requestedSpan, out firstRecordOfAnalysis, out lastRecordOfAnalysis) as IIQData;
        }

        protected IIQData GetIQDataFromRecordset(IRecordSetCollection recordSets, IRecordInformation recordInfo, bool recordSet, double requestedSpan)
        {
            bool temp, temp2;
            return GetRecordFromRecordset(recordSets, recordInfo, recordSet, requestedSpan, out temp, out temp2) as IIQData;
        }

        protected IRecord GetRecordFromRecordset(IRecordSetCollection recordSets, IRecordInformation recordInfo, bool recordSet, double requestedSpan)
        {
            bool temp, temp2;
            return GetRecordFromRecordset(recordSets, recordInfo, recordSet, requestedSpan, out temp, out temp2);
        }

        /// <summary>
        /// In record-set mode the first and last flags are re-read from recordInfo after the set is
        /// found. Otherwise they stay true, as for a single-record analysis.
        /// </summary>
        protected IRecord GetRecordFromRecordset(IRecordSetCollection recordSets, IRecordInformation recordInfo, bool recordSet, double requestedSpan, out bool firstRecordOfAnalysis, out bool lastRecordOfAnalysis)
        {
            IRecord record = null;

            firstRecordOfAnalysis = true;
            lastRecordOfAnalysis = true;

            if (recordSet == true)
            {
                IRecordSet set = GetRecordSet(recordInfo, recordSets, requestedSpan);
                if (set != null)
                {
                    record = set.GetRecord(0);
                    if (record != null)
                    {
                        m_acqRecordInfo.Record = record;

                        // Put this back in as an extra check (paranoia?)
                        int setNumber1, recNum1;
                        bool unrecoverableError1, incompleteSetData1;
                        // This call is made only for its first and last out values; its return
                        // value and the other outputs are not used.
                        bool got1 = recordInfo.GetRecordInformation(out setNumber1, out recNum1, out unrecoverableError1, out incompleteSetData1, out firstRecordOfAnalysis, out lastRecordOfAnalysis);
                    }
                }
            }
            else
            {
                int recordSetNumber;
                record = GetRecord(recordInfo, recordSets, requestedSpan, out recordSetNumber, out firstRecordOfAnalysis, out lastRecordOfAnalysis);
            }

            return record;
        }

        /// <summary>
        /// Returns the single record set that can be analysed, or null. Along the way it sets the
        /// InsufficientSpan, NoData, ErrorsInRecord and ModeChanged conditions from what it found.
        /// All four conditions are written on every call, so a condition from the previous record
        /// is cleared when it no longer applies.
        /// </summary>
        protected IRecordSet GetRecordSet(IRecordInformation recordSetInfo, IRecordSetCollection recordSets, double span)
        {
            IRecordSet recordSet = null;

            bool recNotAvailable = true;
            bool recordSetNeeded = false;
            bool spanSufficient = true;
            bool recordSetChanged = false;
            int recordSetNumber = -1;
            // The flags start at "no record available, span sufficient". This means a null
            // collection or failed information lookup reports NoData without also reporting
            // InsufficientSpan.
            if (recordSets != null && recordSetInfo.GetRecordSetInformation(out recordSetNumber, out recordSetNeeded, out recNotAvailable) == true)
            {
                // When a new record set is needed, the record is treated as present but in error.
                // NoData is cleared, and ErrorsInRecord is raised through recordSetNeeded.
                if (recordSetNeeded)
                {
                    recNotAvailable = false;
                }
                else
                {
                    recordSet = recordSets.GetRecordSet(recordSetNumber);
                    if (recordSet != null)
                    {
                        recNotAvailable = false;

                        // Must be only one record in each recordset for now.
                        if (recordSet.NumRecords > 1)
                        {
                            recordSet = null;
                            recordSetChanged = true;
                        }

                        if (recordSet != null)
                        {
                            IRecord rec = recordSet.GetRecord(0);
                            if (rec != null)
                            {
                                // The record is stored for the acquisition info display before the
                                // span check, so the display describes the last record looked at
                                // even if it is rejected.
                                m_acqRecordInfo.Record = rec;
                                spanSufficient = SufficientSpan(rec, span);
                                if (!spanSufficient)
                                {
                                    recordSet = null;
                                }
                                // Only real-time records update the latest processed time and the
                                // data status conditions. A non-real-time record is rejected as a
                                // mode change and clears the stored data conditions.
                                if (rec.RealTime)
                                {
                                    m_latestRecordTime = rec.Timestamp;
                                    StoreDataStatusConditions(rec);
                                }
                                else
                                {
                                    recordSet = null;
                                    recordSetChanged = true;
                                    StoreDataStatusConditions(null);
                                }
                            }
                        }
                    }
                }
            }

            MeasurementStatusCondition((int)StatusConditionMessage.InsufficientSpan, !spanSufficient);
            MeasurementStatusCondition((int)StatusConditionMessage.NoData, recNotAvailable);
            MeasurementStatusCondition((int)StatusConditionMessage.ErrorsInRecord, recordSetNeeded);
            MeasurementStatusCondition((int)StatusConditionMessage.ModeChanged, recordSetChanged);

            return recordSet;
        }

        protected IRecord GetRecord(IRecordInformation recordInfo, IRecordSetCollection recordSets, double span, out int recordSetNumber)
        {
            bool firstRecordOfAnalysis;
            bool lastRecordOfAnalysis;
            return GetRecord(recordInfo, recordSets, span, out recordSetNumber, out firstRecordOfAnalysis, out lastRecordOfAnalysis);
        }

        /// <summary>
        /// Like GetRecordSet, but it picks one record by number from a set. A record that lacks
        /// span is returned as null while still counting as available, so NoData stays clear and
        /// InsufficientSpan is raised. In this path ModeChanged is always cleared.
        /// </summary>
        protected IRecord GetRecord(IRecordInformation recordInfo, IRecordSetCollection recordSets, double span, out int recordSetNumber, out bool firstRecordOfAnalysis, out bool lastRecordOfAnalysis)
        {
            IRecord record = null;
            recordSetNumber = -1;

            firstRecordOfAnalysis = true;
            lastRecordOfAnalysis = true;

            bool recNotAvailable = true;
            bool recordSetNeeded = false;
            bool spanSufficient = true;
            int recordNum = -1;
            // recordSets being null skips the lookup entirely. The out values then keep their
            // defaults: set number -1, first and last both true.
            if (recordSets != null && recordInfo.GetRecordInformation(out recordSetNumber, out recordNum, out recordSetNeeded, out recNotAvailable, out firstRecordOfAnalysis, out lastRecordOfAnalysis) == true)
            {
                if (recordSetNeeded == true)
                {
                    recNotAvailable = false;
                }
                else
                {
                    IRecordSet set = recordSets.GetRecordSet(recordSetNumber);
                    if (set != null)
                    {
                        record = set.GetRecord(recordNum);
                        if (record != null)
                        {
                            recNotAvailable = false;
                        }
                        // The record is stored even when it is null, which clears the acquisition
                        // info display.
                        m_acqRecordInfo.Record = record;
                        spanSufficient = SufficientSpan(record, span);
                        if (! spanSufficient)
                        {
                            record = null;
                        }
                    }
                }
            }

            MeasurementStatusCondition((int)StatusConditionMessage.InsufficientSpan, !spanSufficient);
            MeasurementStatusCondition((int)StatusConditionMessage.ModeChanged, false);
            MeasurementStatusCondition((int)StatusConditionMessage.NoData, recNotAvailable);
            MeasurementStatusCondition((int)StatusConditionMessage.ErrorsInRecord, recordSetNeeded);

            // The latest record time and the data status conditions only advance for a record that
            // passed every check.
            if (record != null)
            {
                m_latestRecordTime = record.Timestamp;
                StoreDataStatusConditions(record);
            }
            return record;
        }

        /// <summary>
        /// True only for a record whose settings show a span at least as wide as requested, within
        /// a small tolerance. A null record, null settings or invalid RF settings give false.
        /// Continuous-time (DPX) settings always count as sufficient.
        /// </summary>
        private bool SufficientSpan(IRecord record, double span)
        {
            bool result = false;

            if (record == null)
                return result;

            Object dataSettingsObject = record.GetDataSettingsObject();
            if (dataSettingsObject == null)
                return result;

            IRFInputDataSettings rfSettings = dataSettingsObject as IRFInputDataSettings;
            if (rfSettings != null)
            {
                if (!rfSettings.ValidSettings)
                    return result;

                // The requested span may exceed the recorded span by less than 1e-3, in span
                // units. For example, a request of 40e6 against a record span of 40e6 gives diff 0
                // and passes. A wider record gives a negative diff and also passes.
                double diff = span - rfSettings.Span;
                if (diff < 1.0e-3)
                {
                    result = true;
                }
            }
            else
            {
                ICTDataSettings ctSettings = dataSettingsObject as ICTDataSettings;
                if (ctSettings != null)
                {
                    // If this is the DPX source and there is a measurement that uses it, it has sufficient span by definition.
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// For measurements that are not symbol based (samplesPerSymbol 0).
        /// </summary>
        protected bool GetAnalysisWindow(IRecord record, double samplingInterval, int numSamplesAvailable, int minAnalysisStart, int minAnalysisLengthSamples,
            int maxAnalysisLengthSamples, out int acqStart, out int acqLength, out int analysisStart, out int analysisLength, out int reference, out int analysisLengthSymbols,
            out bool lengthTruncated, out double analysisStartTime)
        {
            return GetAnalysisWindow(record, samplingInterval, numSamplesAvailable, minAnalysisStart, minAnalysisLengthSamples,
            maxAnalysisLengthSamples, out acqStart, out acqLength, out analysisStart, out analysisLength, out reference, out analysisLengthSymbols,
            out lengthTruncated, out analysisStartTime, 0);
        }

        /// <summary>
        /// Same as the padded overload, with no extra samples added at either end.
        /// </summary>
        protected virtual bool GetAnalysisWindow(IRecord record, double samplingInterval, int numSamplesAvailable, int minAnalysisStart, int minAnalysisLengthSamples,
            int maxAnalysisLengthSamples, out int acqStart, out int acqLength, out int analysisStart, out int analysisLength, out int reference, out int analysisLengthSymbols, 
            out bool lengthTruncated, out double analysisStartTime, double samplesPerSymbol)
        {
            return GetAnalysisWindow(record, samplingInterval, numSamplesAvailable, minAnalysisStart, minAnalysisLengthSamples,
            maxAnalysisLengthSamples, out acqStart, out acqLength, out analysisStart, out analysisLength, out reference, out analysisLengthSymbols,
            out lengthTruncated, out analysisStartTime, samplesPerSymbol, 0);
        }

        /// <summary>
        /// The spectrum measurements' form, needing at least one sample. The window comes from
        /// the analysis timing (the spectrum's own offset and length when its spectrum mode is
        /// Custom), whatever timeMode they pass; a single record is never non-contiguous, so
        /// nonContiguousData tells of a truncated length.
        /// </summary>
        protected bool GetAnalysisWindow(IRecord record, double samplingInterval, int numSamplesAvailable, int minAnalysisStart,
            SpectrumAnalysisTimeMode timeMode, int maxAnalysisLengthSamples, out int acqStart, out int acqLength, out int analysisStart,
            out int analysisLength, out int reference, out int analysisLengthSymbols, out bool nonContiguousData,
            out double analysisStartTime, double samplesPerSymbol)
        {
            return GetAnalysisWindow(record, samplingInterval, numSamplesAvailable, minAnalysisStart, 1,
            maxAnalysisLengthSamples, out acqStart, out acqLength, out analysisStart, out analysisLength, out reference, out analysisLengthSymbols,
            out nonContiguousData, out analysisStartTime, samplesPerSymbol, 0);
        }

        /// <summary>
        /// Computes, in samples, the slice of the record to acquire (acqStart, acqLength) and the
        /// analysis slice inside it (analysisStart, analysisLength). The analysis slice starts
        /// minAnalysisStart samples into the acquisition and has that many samples of margin at
        /// each end. Returns false and zeroes all lengths when fewer than minAnalysisLengthSamples
        /// remain. The TruncatedAnalysis and InsufficientMargin conditions are raised or cleared on
        /// every call that gets past the length check.
        /// </summary>
        protected virtual bool GetAnalysisWindow(IRecord record, double samplingInterval, int numSamplesAvailable, int minAnalysisStart, int minAnalysisLengthSamples,
            int maxAnalysisLengthSamples, out int acqStart, out int acqLength, out int analysisStart, out int analysisLength, out int reference, out int analysisLengthSymbols,
            out bool lengthTruncated, out double analysisStartTime, double samplesPerSymbol, int addToAnalysisWindowEachEnd)
        {
            acqStart = acqLength = analysisStart = analysisLength = reference = analysisLengthSymbols = 0;
            lengthTruncated = false;
            analysisStartTime = 0.0;

            // The following is to allow us to "pad" the analysis window on each side by a certain number of samples.
            // This is used by the TDSA measurement to allow the TOI computation when the instance has been shifted
            // in frequency in order to analyze the region around frequency = 0.

            decimal triggerPosition = 0.0M;
            // The start reference picks the sample that the timing offset is measured from.
            // AcquisitionStart counts from sample 0; both trigger references count from the
            // record's trigger position.
            switch (m_systemParameters.AnalysisTiming.StartReference.Value)
            {
                case TimingReference.AcquisitionStart:
                    // Start =  0.0 + Offset
                    triggerPosition = 0.0M;
                    break;
                case TimingReference.TriggerPoint:
                case TimingReference.TriggerPosition:
                    // Start = TriggerPosition + Offset
                    triggerPosition = record.TriggerPosition;
                    break;
            }

            bool truncated = false;

            // Because spectrum measurements need to do "overrangeing" on the trigger delay in the
            // spectrum mode (not available in spectrogram mode) we need to handle analysis start and length
            // differently for spectrum measurements operating in spectrum timing mode.

            bool thisIsASpectrumMeasurement = typeof(ISpectrumMeasurement).IsAssignableFrom(this.GetType());

            // The arithmetic uses decimal so that divisions such as offset / interval round to the
            // intended sample. With double, a value like 0.3 / 0.1 can land just below an integer.
            decimal interval = RSAMath.SafeConvert(samplingInterval);

            // Set default values
            lengthTruncated = false;
            int analysisOffset = minAnalysisStart;

            // Triggerposition, or the position is relative to the center of it.
            // Calculate reference with rounding to integer
            reference = RSAMath.RoundInt(triggerPosition/interval);


            int roundedAcqStart, roundedAcqLength;

            decimal offset, length;
            // Spectrum measurements in Custom spectrum mode take their offset and length from the
            // spectrum-specific timing parameters. Every other case uses the general analysis
            // offset and length.
            if (thisIsASpectrumMeasurement && (SpectrumAnalysisTimeMode.Independent == m_systemParameters.AnalysisTiming.SpectrumMode.Value))
            {
                offset = SystemParameters.AnalysisTiming.SpectrumOffset.GetValueDecimal(UnitsType.s);
                length = SystemParameters.AnalysisTiming.SpectrumLengthActual.GetValueDecimal(UnitsType.s);
            }
            else
            {
                offset = m_systemParameters.AnalysisTiming.Offset.GetValueDecimal(UnitsType.s);
                length = m_systemParameters.AnalysisTiming.LengthActual.GetValueDecimal(UnitsType.s);
            }
            // A non-positive length cannot form a window. The method reports a truncated analysis
            // and leaves every out value at the zero assigned above.
            if (length <= 0)
            {
                // Length must be greater than zero
                MeasurementStatusCondition((int)StatusConditionMessage.TruncatedAnalysis, true);
                return false;
            }

            // This is the requested start in samples, counted from the start of the record. For
            // example, an offset of 10e-6 s with the trigger at 0 and a 1e-6 s interval gives 10.
            roundedAcqStart = RSAMath.RoundInt((offset + triggerPosition) / interval);

            // Need this to prevent rounding errors for spectrum
            // A fix to the spectrum measurement should be made to the granted spectrum span given for a certain length 
            // Correct fix can't be done currently because of a readily available fix for the cascading of Amend level
            roundedAcqStart -= addToAnalysisWindowEachEnd;  

            roundedAcqLength = RSAMath.RoundInt(length / interval);
            roundedAcqLength += addToAnalysisWindowEachEnd * 2;

            // acqStart backs off by the analysis margin so that the margin samples come before the
            // analysis region.
            acqStart = roundedAcqStart - analysisOffset;

            int remainder = 0;        // acqStart can be negative due to rounding
            // A requested start closer than the margin to sample 0 goes negative. The window is
            // clipped at 0 and the overhang is taken out of the length. For example, with start 0,
            // margin 5 and length 100, acqStart becomes -5, so it is set to 0 and the length
            // becomes 95.
            if (acqStart < 0)
            {
                // We need to fix this if acqStart is negative (which can happen due to rounding)

                remainder = -acqStart;
                roundedAcqLength -= remainder;
                acqStart = 0;
                truncated = true;
            }

            // HACK: roundedAcqLength is affected when spectrum gets a length
            // that breaks down to the nearest sample integer not on the sample period
            // It is adjusted by adding the curve truncation (symbols per curve) to attempt to prevent a fft adjustment
            roundedAcqLength += RSAMath.RoundInt(samplesPerSymbol);

            // A non-positive maxAnalysisLengthSamples means there is no upper cap.
            if ((maxAnalysisLengthSamples > 0) && (roundedAcqLength > maxAnalysisLengthSamples))
            {
                roundedAcqLength = maxAnalysisLengthSamples;
                lengthTruncated = true;
                truncated = true;
            }

            // The acquisition covers the analysis length plus the margin at both ends. For
            // example, a length of 95 with a margin of 5 gives acqLength 105.
            acqLength = roundedAcqLength + analysisOffset + analysisOffset;

            // If the end of the acquisition sequence (stop) is exactly on the edge of the record
            //  (acqLength has been extended(corrected) by 1 sample greater than requested), reduce 
            //  the acquisition length by 1 sample to return the remainder to the length of the record.
            //  This is done to comply with no room for error measurements on 
            // some measurements that do no tolerate time padding (i.e. some downstream measurements 
            // want to immediately jump to the analysis sequence upon receipt of a record.
            if ((acqStart + acqLength) == (numSamplesAvailable + 1))
            {
                acqLength = acqLength - 1;
            }

            // Any larger overrun is clipped to the record. If acqStart already lies beyond the
            // record, the length becomes 0 rather than negative.
            if ((acqStart + acqLength) > numSamplesAvailable)
            {
                // Truncate, possibly to zero
                acqLength = numSamplesAvailable - acqStart;
                acqLength = System.Math.Max(0, acqLength);

                lengthTruncated = true;
                truncated = true;
            }

            analysisStart = analysisOffset;
            analysisLength = acqLength - analysisOffset - analysisOffset;
            // This is the end of the analysis region before the pre/post acquisition limits are
            // applied. It is compared further down to detect an end that moved later.
            int origAnalysisEnd = analysisStart + acqStart + analysisLength;

            // Pre and post acquisition lengths are in seconds. They are converted here with the
            // double interval, not the decimal one.
            int preLengthSamples = RSAMath.RoundInt(record.PreAcquisitionLength / samplingInterval);
            int postLengthSamples = RSAMath.RoundInt(record.PostAcquisitionLength / samplingInterval);

            // If the start falls inside the pre-acquisition portion, acqStart is moved forward to
            // its edge. acqLength is not reduced here; the end check below handles that.
            int startOveruse = acqStart - preLengthSamples;
            if ((startOveruse < 0))
            {
                acqStart = acqStart - startOveruse;
                truncated = true;
            }

            // This measures how far the window reaches into the post-acquisition portion. The
            // overrun is removed from both the acquisition and the analysis lengths, so the margin
            // stays the same.
            int endOveruse = acqLength - (numSamplesAvailable - postLengthSamples - acqStart);
            if (endOveruse > 0)
            {
                // Not only can record data not be before its start, it also can't end before it starts
                acqLength = acqLength - endOveruse;
                analysisLength = analysisLength - endOveruse;
                truncated = true;
            }

            // If moving the start forward pushed the analysis end later than it was, the excess is
            // taken back off both lengths. This keeps the original end as the limit.
            int finalAnalysisEnd = analysisStart + acqStart + analysisLength;
            int negativeEndOveruse = origAnalysisEnd - finalAnalysisEnd;
            if (negativeEndOveruse < 0)
            {
                analysisLength = analysisLength + negativeEndOveruse;
                acqLength = acqLength + negativeEndOveruse;
                truncated = true;
            }

            // A samplesPerSymbol of 0 or less means the measurement is not symbol based. Its
            // symbol count is reported as 0, which also avoids dividing by zero.
            if (samplesPerSymbol > 0)
            {
                analysisLengthSymbols = RSAMath.RoundInt(analysisLength / samplesPerSymbol);
            }
            else
            {
                analysisLengthSymbols = 0;
            }

            // A result exactly one sample short of the minimum is accepted as the minimum. This
            // absorbs a one-sample loss from rounding.
            if (analysisLength == (minAnalysisLengthSamples - 1))
            {
                analysisLength = minAnalysisLengthSamples;
            }

            // On failure all lengths are zeroed, so callers cannot use a partial window by
            // mistake.
            bool analysisFailed = (analysisLength < minAnalysisLengthSamples) || (analysisLength <= 0) || (acqLength <= 0);

            if (analysisFailed)
            {
                analysisLength = 0;
                analysisLengthSymbols = 0;
                acqLength = 0;
            }


            // This is the time of the first analysed sample relative to the start reference. For
            // example, with analysisStart 5, acqStart 0, an interval of 1e-6 and the trigger at 0,
            // the result is 5e-6 s.
            analysisStartTime = ((analysisStart + acqStart) * samplingInterval) - (double) triggerPosition;

            // Set the status message
            MeasurementStatusCondition((int)StatusConditionMessage.TruncatedAnalysis, truncated);
            MeasurementStatusCondition((int)StatusConditionMessage.InsufficientMargin, analysisFailed);
            return (!analysisFailed);
        }

        /// <summary>
        /// Returns the sub-sample remainder portion of the trigger position, if supported.
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        protected decimal GetTriggerPositionSubsampleRemainder(IRecord record)
        {
            IUnsynchronizedTrigger unsyncTrigger = record as IUnsynchronizedTrigger;
            if (unsyncTrigger != null)
                return unsyncTrigger.TriggerPositionSubsampleRemainder;
            else
                return 0.0M;
        }

        /// <summary>
        /// Pushes a parameter into a source setting. If the setting refuses the value or couples
        /// it, the parameter is set back to whatever the setting holds. Adjusted values are not
        /// copied back. If either side is not a NumericCell, nothing happens.
        /// </summary>
        protected void SetNumericSetting(INumericSetting sourceSetting, INumericParameter param)
        {
            NumericCell sourceSettingCell = sourceSetting as NumericCell;
            NumericCell paramCell = param as NumericCell;
            if (paramCell == null || sourceSettingCell == null)
                return;

            SetVal set = sourceSettingCell.SetValue(paramCell.Value);

            switch (set)
            {
                case SetVal.OutOfRange:
                case SetVal.OutOfResolution:
                case SetVal.ValuesCoupled:
                    paramCell.SetValue(sourceSettingCell.Value);
                    break;
                case SetVal.Valid:
                case SetVal.Adjusted:
                case SetVal.Invalidated:
                default:
                    break;
            }
        }

        protected bool IsDisposed { get { return m_disposed; } }

        /// <summary>
        /// Convenience method to alter ONLY the length (in seconds) of the analysis (as well as set the minimum offset at
        /// the same time.
        /// </summary>
        /// <param name="lengthInSeconds"></param>
        /// <param name="minimumOffsetInSeconds"></param>
        protected void SetAnalysisLength(double lengthInSeconds, double minimumOffsetInSeconds)
        {
            SetAnalysisLength(lengthInSeconds);
            SetMinimumAnalysisOffset(minimumOffsetInSeconds);
        }

        protected void SetAnalysisLength(int lengthSamples, double span, double cf, IRFInputSourceSettings srcSettings)
        {
            SetAnalysisLength(lengthSamples, 0, span, cf, srcSettings);
        }

        /// <summary>
        /// The length is stretched by one sample for the FFT. For example, 1023 samples at a sample
        /// frequency of 1e6 gives (1023 + 1) / 1e6 = 1.024e-3 s. The minimum offset uses the plain
        /// sample count.
        /// </summary>
        protected void SetAnalysisLength(int lengthSamples, int minOffsetSamples, double span, double cf, IRFInputSourceSettings srcSettings)
        {
            double freq, requestedSpan, mult;
             srcSettings.GetSampleFreqAndSpanLimit(span, cf, out freq, out requestedSpan, out mult);

            // Make sure we go one sample more than analysisLengthSymbols/numSymbols.
            // This is due to a fft optimization.
            SetAnalysisLength((lengthSamples + 1) / freq);

            SetMinimumAnalysisOffset(minOffsetSamples / freq);
        }

        /// <summary>
        /// The event is raised outside the lock, and only when the count changes.
        /// </summary>
        protected void SetNumberAcquisitionsNeeded(int n)
        {
            bool fireAcqsNeededEvent = false;
            lock (this)
            {
                if (m_numAcqsNeeded != n)
                {
                    m_numAcqsNeeded = n;
                    fireAcqsNeededEvent = true;
                }
            }

            if (fireAcqsNeededEvent)
            {
                FireNumberAcquisitionsNeededChanged();
            }
        }



        /// <summary>
        /// Returns the status conditions object for measurement status conditions
        /// </summary>
        protected IStatusConditions MeasurementStatusConditions
        {
            get { return m_measurementStatusConditions; }
        }

        /// <summary>
        /// Returns the object, so a field can be set and registered in one statement.
        /// </summary>
        protected T MakeDisposable<T>(T disposableObject) where T : IDisposable
        {
            m_disposables.Add(disposableObject);
            return disposableObject;
        }

        protected bool Stopped { get { return m_stopped; } }

        /// <summary>
        /// Traces are reset only when a reset was scheduled (after a non-resuming start) or when
        /// the setup parameters changed. While stopped or deferred, the reset is only marked
        /// pending, to be done by DoPendingResetTraces on the next processed record. Returns
        /// whether a reset is still pending.
        /// </summary>
        protected bool ResetTracesForSettingsChange() 
        {
            if (m_scheduleResetTraces || ParametersForSettingsChanged)
            {
                if (Stopped || DeferResetTraces)
                {
                    m_resetTracesPending = true;
                }
                else
                {
                    ResetTraces();
                    m_resetTracesPending = false;
                }

                // The schedule is consumed whether the reset ran now or was deferred. This stops
                // the same setup change from queuing it twice.
                m_scheduleResetTraces = false;
            }

            return m_resetTracesPending;
        }
        protected bool ResetTracesPending
        {
            get
            {
                return m_resetTracesPending;
            }
            set
            {
                m_resetTracesPending = value;
            }
        }

        /// <summary>
        /// Starts true, so by default resets wait until data is processed. A subclass that clears
        /// it gets the reset immediately in SetupComplete.
        /// </summary>
        protected bool DeferResetTraces
        {
            get
            {
                return m_deferResetTraces;
            }
            set
            {
                m_deferResetTraces = value;
            }
        }

        /// <summary>
        /// Called at the start of processing, before InternalProcessRecord, so traces are cleared
        /// before new data is accumulated into them.
        /// </summary>
        protected void DoPendingResetTraces()
        {
            if (m_resetTracesPending)
            {
                ResetTraces();
                m_scheduleResetTraces = false;
                m_resetTracesPending = false;
            }
        }

        /// <summary>
        /// Interlocked.CompareExchange that never writes is used as a full-fence read. This lets
        /// the processing thread see an Abort set from another thread without a lock.
        /// </summary>
        protected bool Aborting
        {
            get
            {
                bool result = Interlocked.CompareExchange(ref m_aborting, 0, 0) == 1;
                return result;
            }
        }

        /// <summary>
        /// Processing entry points clear the flag first. An abort that arrives before processing
        /// starts is therefore dropped rather than cancelling the next record.
        /// </summary>
        public void ResetAborting()
        {
            Interlocked.Exchange(ref m_aborting, 0);
        }

        public virtual bool ParametersForSettingsChanged
        {
            get
            {
                return m_parametersForSetupChanged;
            }
        }

        #endregion Protected Members

        /// <summary>
        /// The dynamic list is seeded from the fixed results the first time, so changes apply on
        /// top of them. SourcesChanged fires only when the list actually changes.
        /// </summary>
        protected void AddResultForSearchSources(IResult result)
        {
            if (null == m_dynamicResultsWithLimits)
                m_dynamicResultsWithLimits = new List<IResult>(m_resultsWithLimits ?? new IResult[0]);
            if (!m_dynamicResultsWithLimits.Contains(result))
            {
                m_dynamicResultsWithLimits.Add(result);
                if (null != m_sourcesChangedEvent)
                    m_sourcesChangedEvent(this, EventArgs.Empty);
            }
        }

        protected void RemoveResultForSearchSources(IResult result)
        {
            if (null == m_dynamicResultsWithLimits)
                m_dynamicResultsWithLimits = new List<IResult>(m_resultsWithLimits ?? new IResult[0]);
            if (m_dynamicResultsWithLimits.Contains(result))
            {
                m_dynamicResultsWithLimits.Remove(result);
                if (null != m_sourcesChangedEvent)
                    m_sourcesChangedEvent(this, EventArgs.Empty);
            }
        }

        protected void AddMaskReferenceWaveforms(params IWaveformResult[] wfms)
        {
            m_maskReferenceWaveforms = wfms;
        }

        #region Private Members
        /// <summary>
        /// Equality is exact on doubles, so any different value fires. The event is raised outside
        /// the lock so that handlers can read the properties without blocking.
        /// </summary>
        private void SetAnalysisLength(double lengthInSeconds)
        {
            // Only set and fire event if value has changed.
            bool fireAnalysisLengthChanged = false;
            lock (this)
            {
                if (m_analysisLength != lengthInSeconds)
                {
                    m_analysisLength = lengthInSeconds;
                    fireAnalysisLengthChanged = true;
                }
            }

            if (fireAnalysisLengthChanged)
            {
                FireAnalysisLengthChanged();
            }
        }

        private void SetMinimumAnalysisOffset(double minimumOffsetInSeconds)
        {
            // Only set and fire event if value has changed.
            bool fireMinAnalysisOffsetChanged = false;
            lock (this)
            {
                if (m_minAnalysisOffset != minimumOffsetInSeconds)
                {
                    m_minAnalysisOffset = minimumOffsetInSeconds;
                    fireMinAnalysisOffsetChanged = true;
                }
            }
            if (fireMinAnalysisOffsetChanged)
            {
                // Intentional lock contention solution here - fire *outside* the lock
                FireMinimumAnalysisOffsetChanged();
            }
        }

        /// <summary>
        /// Writes the measurement as a template into a memory stream and rewinds it for reading. On
        /// any exception the error is reported and the stream is closed. The caller owns and closes
        /// the stream on success.
        /// </summary>
        private bool SaveXml(ExportWhat what, ref Stream xmlStream)
        {
            bool result = false;
            XmlTextWriter writer = null;

            try
            {
                // Write out XML to stream first
                xmlStream = new MemoryStream();
                // The ASCII encoding drops characters outside 7-bit ASCII from names and values.
                writer = new XmlTextWriter(xmlStream, Encoding.ASCII);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 0;
                writer.WriteStartElement("root");		// Note: Name is critical for importing into Excel
                Save(writer, SaveSubset.Template);
                writer.WriteEndElement();
                writer.Flush();
                xmlStream.Seek(0, SeekOrigin.Begin);
                result = true;
            }
            catch (Exception e)
            {
                new Error(e, 118).Fire(null);
                if (xmlStream != null)
                    xmlStream.Close();
            }

            return result;
        }

        private void SetOptimizedInternal(bool optimized)
        {
            Interlocked.Exchange(ref m_optimized, optimized ? 1 : 0);
        }

        /// <summary>
        /// This uses the same fenced-read pattern as Aborting. The int holds 1 for optimized and 0
        /// otherwise.
        /// </summary>
        private bool GetOptimizedInternal()
        {
            int optFlag = Interlocked.CompareExchange(ref m_optimized, 0, 0);
            return (optFlag != 0);
        }

        private int GetDataSourcesUsed(DataSourceInstance dataSource)
        {
            int index = -1;
            for (int i = 0; i < m_dataSourcesUsed.Length; i++)
            {
                DataSourceInstance dsv = m_dataSourcesUsed[i];
                if (dsv.DataSourceType == dataSource.DataSourceType && dsv.Instance == dataSource.Instance)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// If several entries share the same source type, the last one's lookup wins. A null result
        /// means the source does not provide that data source.
        /// </summary>
        private IDataSource GetDataSource(IAcquisitionSourceInternal source, DataSourceInstance dataSourceInstance)
        {
            IDataSource result = null;
            foreach (IDataSourceInformation info in source.Info.SupportedDataSources)
            {
                if (info.SourceType == dataSourceInstance.DataSourceType)
                {
                    result = source.GetDataSourceObject(dataSourceInstance.DataSourceType, dataSourceInstance.Instance);
                }
            }

            return result;
        }

        /// <summary>
        /// Query the container to retrieve the parameters and results children 
        /// </summary>
        /// <param name="parent"></param>
        private void GetParametersResults(CompositeCell parent)
        {
            if (parent == null)
                return;
            foreach (Cell cell in parent)
            {
                // We should be be able to stop processing now
                if ((m_parameters != null) && (m_results != null))
                    break;

                // Get a pointer to our one and only parameters container
                if ((m_parameters == null) && (cell is ParameterCellsBase))
                {
                    m_parameters = cell as ParameterCellsBase;
                }
                // Get a pointer to our one and only results container
                else if ((m_results == null) && (cell is ResultCellsBase))
                {
                    m_results = cell as ResultCellsBase;
                }
                // Recurse down a level
                else if (cell is CompositeCell)
                {
                    GetParametersResults(cell as CompositeCell);
                }
            }
        }
        
        /// <summary>
        /// The field is left null when no result has limits, so Sources returns null rather than an
        /// empty array until a result is added dynamically.
        /// </summary>
        private void GetResultsWithLimits()
        {
            IResult[] results = m_cells.ResultsWithLimits;
            if (results != null && results.Length != 0)
            {
                m_resultsWithLimits = results;
            }
        }

        /// <summary>
        /// A marker trace is included only when it reports supported domains. The search does not
        /// descend below a marker trace.
        /// </summary>
        private void GetMarkerTraces(CompositeCell parent)
        {
            if (parent == null)
                return;
            foreach (Cell cell in parent)
            {
                IMarkerTrace trace = cell as IMarkerTrace;
                if (trace == null)
                {
                    if (cell is CompositeCell)
                        GetMarkerTraces(cell as CompositeCell);
                    continue;
                }

                if (trace.SupportedDomains != null)
                    m_markerTraces.Add(cell as IMarkerTrace);
            }
        }

        private void InformStatusManagerDataSourceRemoved(DataSourceInstance d)
        {
            if (null != Type && null != Type.MeasurementIdentifier)
            {
                foreach (KeyValuePair<object, SourceInterfaces> source in m_sources)
                {
                    IDataSource ds = GetDataSource(source.Value.AcqSource, d);
                    if (null != ds)
                    {
                        SystemParameters.StatusManager.RemoveSourceForMeasurement(Type.MeasurementIdentifier,
                                                                                  ds.ID);
                    }
                }
            }
        }

        #endregion

        #region Private data
        private class MeasurementCompositeCell : CompositeCell
        {
            private MeasurementBase m_parent;

            public MeasurementCompositeCell(InstrumentStateDatabase db, MeasurementBase parent)
                : base(db, "cells")
            {
                m_parent = parent;
                this.SaveSubsetMembership |= SaveSubset.Template;
            }

            /// <summary>
            /// Template saves write only the measurement name and last record timestamp as extra
            /// attributes. Every other subset uses the normal cell save. A measurement without a
            /// Type also falls back to the normal save.
            /// </summary>
            protected override void BaseSave(CellArchive archive, SaveSubset saveWhat)
            {
                bool performReg = true;
                if (((saveWhat & SaveSubset.Template) != 0) && m_parent.Type != null)
                {
                    Save(archive, saveWhat, new StringTuple("MeasName", m_parent.Type.DisplayName),
                        new StringTuple("TimeStamp", m_parent.LatestRecordProcessed.ToString()));
                    performReg = false;
                }

                if (performReg)
                    base.BaseSave(archive, saveWhat);
            }

            /// <summary>
            /// This is rebuilt on every read by walking the whole tree. Results marked as search
            /// sources are collected, but the walk does not descend into a result's children.
            /// </summary>
            public IResult[] ResultsWithLimits
            {
                get
                {
                    List<IResult> resultsWithLimits = new List<IResult>();
                    GetResults(resultsWithLimits, this);
                    return resultsWithLimits.ToArray();
                }
            }

            private void GetResults(List<IResult> list, Cell cell)
            {
                foreach (Cell child in cell)
                {
                    IResult result = child as IResult;
                    if (result != null)
                    {
                        if (result.ResultInformation != null && result.ResultInformation.SearchSource)
                            list.Add(result);
                        continue;
                    }
                    GetResults(list, child);
                }
            }
        }

        internal class IQAcquisitionRecordInformation : IAcquisitionDataProperties
        {
            private IRecord record;

            /// <summary>
            /// Only IQ records are kept. Any other record clears the stored one, so the description
            /// becomes null.
            /// </summary>
            public IRecord Record
            {
                set
                {
                    if (value is IIQData)
                        record = value;
                    else
                        record = null;
                }
            }

            string IAcquisitionDataProperties.ToString()
            {
                string recordInfo = null;
                if (null != record)
                {
                    IRFInputDataSettings rec = record.GetDataSettingsObject() as IRFInputDataSettings;
                    if (null != rec)
                    {
                        // Lets add the frequency, span and RBW
                        FormattedDoubleNumber fd = new FormattedDoubleNumber();
                        fd.UnitsPrefix = MetricPrefix.M;
                        fd.RoundingMode = RoundMode.Significant;
                        fd.NumberDigits = 4;
                        string[] cf = fd.GetNumberString(rec.CenterFrequency);
                        fd.NumberDigits = 3;
                        string[] span = fd.GetNumberString(rec.Span);
                        string[] fs = fd.GetNumberString(rec.SamplingFrequency);
                        string[] length = fd.GetNumberString(record.Length);
                        fd.NumberDigits = 0;
                        string[] numSamples = fd.GetNumberString(rec.AcquisitionSamples);
                        string timestamp = !record.Timestamp.Valid ? "---" : record.Timestamp.ToString();
                        recordInfo = "Timestamp: " + timestamp + "\nCenter frequency: " + cf[0] + " " + cf[1] + "Hz" +
                                     "\nBW: " + span[0] + " " + span[1] + "Hz" +
                                    "\nSample rate: " + fs[0] + " " + fs[1] + "Hz" +
                                    "\nSamples per frame: " + numSamples[0] + " " + numSamples[1] +
                                    "\nLength per frame: " + length[0] + " " + length[1] + "s" +
                                    "\nFrame number: " + (record.FastFrameRecordID + 1).ToString() + " of " + record.NumberRecordsInFastFrame;
                    }
                }

                return recordInfo;
            }
        }
        #endregion

    }
}
