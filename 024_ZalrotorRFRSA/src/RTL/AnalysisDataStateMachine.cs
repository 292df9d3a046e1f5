/*
 * Runs the data side of an analysis as a state machine: it connects to one data source, keeps a
 * keyed set of measurements with an optional primary one, and passes each acquired record or
 * record set to those measurements. Source events and measurement changes arrive as calls from
 * outside the machine and are handed to it through the delegates built in Initialize; the handlers
 * update shared flags and rerun the machine. Each processing pass decides whether the analysis is
 * complete and what is reported to the results-consumed parameter in the Sync state. Initialize
 * must run before the other calls, and the public calls that change measurements first raise the
 * thread priority and abort running measurements.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    /// <summary>
    /// Analsyis data state machine. This class is responsible for performing
    /// processing data.
    /// </summary>
    /// 

    // This class provides the basic analysis data state machine. It is intended to be a base class
    // for specific spectrum analysis implementations.
    public class AnalysisDataStateMachine : DataStateMachine, IRecordInformation
    {
        /// <summary>
        /// Default thread priority
        /// </summary>
        static ThreadPriority s_defaultThreadPriority = ThreadPriority.BelowNormal;
        /// <summary>
        /// Priority used while the machine must react quickly. BoostThreadPriority switches to it
        /// without remembering it, so ResetThreadPriority drops back to m_threadPriority when the
        /// current state is left.
        /// </summary>
        static ThreadPriority s_higherThreadPriority = ThreadPriority.Normal;

        // Options passed along with reported errors
        const int ErrorOptions = 117;

        // Status condition raised when a measurement runs out of memory
        const int OutOfMemoryStatusCondition = 127;

        /// <summary>
        /// Holds the ISDB notification hookups made in ConnectIsdbNotify; it is disposed when the
        /// analysis thread closes.
        /// </summary>
        IsdbNotifyHelper m_analysisIsdbNotify = new IsdbNotifyHelper();
        /// <summary>
        /// Owner analysis; its ID is the key used with the data source for registration, record
        /// sets and FinishedWithData, and for firing errors.
        /// </summary>
        IAnalysisInternal m_analysis;
        AnalysisControlStateMachine m_analysisControlParent;

        // Delegates
        delegate void MeasurementDelegate(IMeasurementInternal measurement);
        /// <summary>
        /// Each of these four wraps the matching On...Measurement handler and is passed to Invoke
        /// by the public measurement calls.
        /// </summary>
        MeasurementDelegate m_addMeasDelegate;
        MeasurementDelegate m_removeMeasDelegate;
        MeasurementDelegate m_deactivateMeasDelegate;
        MeasurementDelegate m_setPrimaryMeasDelegate;

        delegate void SrcEventDel(object sender, EventArgs e);
        /// <summary>
        /// Wrap OnDataReady and OnActiveChanged so that source events are passed on through
        /// BlindInvoke.
        /// </summary>
        SrcEventDel m_srcDataReadyDelegate;
        SrcEventDel m_srcActiveChangedDelegate;

        delegate void VoidDelegate();
        /// <summary>
        /// Wrap the parent acquisition source handlers, also passed on through BlindInvoke.
        /// </summary>
        VoidDelegate m_parentRun;
        VoidDelegate m_parentStop;

        // Measurements.
        ThreadPriority m_threadPriority = s_defaultThreadPriority;

        // The data source we are connected to.
        InternalDataSourceInfo      m_dataSource;
        /// <summary>
        /// Entry of m_measurements chosen as primary, or null when none is set or the requested one
        /// is not stored. Only it drives BeginRecordSet and per-record processing.
        /// </summary>
        DataMeasurementInfo         m_primaryMeasurement;
        /// <summary>
        /// Measurements keyed by Type.MeasurementIdentifier, each value a DataMeasurementInfo, so
        /// one measurement type is stored at most once. Most access locks SyncRoot.
        /// </summary>
        ListDictionary              m_measurements = new ListDictionary();
        IResultsCollectionParameter m_resultsParameter;
        IBooleanParameter           m_suspendParameter;

        IStateDatabase              m_isdb;
        
        /// <summary>
        /// Arguments of the last accepted data ready event; SourceFinishedWithData sets it back to
        /// null once the data is released.
        /// </summary>
        SrcDataReadyEventArgs       m_dataReadyArgs;

        /// <summary>
        /// True while no processing result is waiting to be reported. ProcessDataRecords clears it
        /// and MeasSync sets it again after sending ProducerHasChangedResults, so each pass reports
        /// at most once; starting true means nothing is sent before the first pass.
        /// </summary>
        bool m_resultsCompleteSent = true;

        /// <summary>
        /// Abort flag kept as an integer so ThreadSafeGet and ThreadSafeSet can read and write it;
        /// always accessed through the Aborted property.
        /// </summary>
        int     m_aborted = AsInteger(false);
        /// <summary>
        /// Full-results outcome of the last processing pass, sent by MeasSync and then reset to
        /// false.
        /// </summary>
        bool    m_fullResults = false;

        //error messages
        static string s_errorMessage = "Analysis Data State Machine error";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataStateMachine"/> class.
        /// </summary>
        public AnalysisDataStateMachine(IStateDatabase db, ControlStateMachine parent) : base (parent)
        {
            m_isdb = db;

            // The parent is cast once so its settings version and SourcesUpdate can be reached; a
            // parent of any other ControlStateMachine type makes this cast throw.
            m_analysisControlParent = (AnalysisControlStateMachine)parent;
        }

        /// Sends the Stop message.  We also abort measurements in case they are running longer
        /// than we are typically willing to wait.
        /// </summary>
        internal override void SendStopMessage(StopWhen stopWhen)
        {
            // If we are being asked to abort, then boost our priority so we stop sooner
            if (stopWhen == StopWhen.Abort)
            {
                // Priority is raised before aborting so the machine thread gets time to unwind;
                // other stop kinds leave running measurements to finish.
                BoostThreadPriority();
                AbortMeasurements();
            }

            // The base class sends the actual stop message after the abort has been requested.
            base.SendStopMessage(stopWhen);
        }

        /// Sends the Run message.
        /// </summary>
        internal override void SendRunMessage(bool reAnalysisActive, ReanalysisSelection reanalyseWhat, int stopMessageId, bool controlRun)
        {
            // Boost priority for data gathering
            BoostThreadPriority();
            // The boost lasts only until the current state is left, when MeasOnExitState resets
            // the priority.
            base.SendRunMessage(reAnalysisActive, reanalyseWhat, stopMessageId, controlRun);
        }

        /// <summary>
        /// Sends the Start or Stop message to ourself.  We also abort measurements in case they are running longer
        /// than we are typically willing to wait.
        /// </summary>
        internal override void SendControlRunStopMessage(bool run)
        {
            // Switching between run and stop aborts the measurements in every case, unlike
            // SendStopMessage, which aborts only for StopWhen.Abort.
            BoostThreadPriority();
            AbortMeasurements();

            base.SendControlRunStopMessage(run);
        }

        /// Sends the Exit message.
        /// </summary>
        protected override void SendExitMessage()
        {
            // Measurements are aborted before the exit message so a long-running one does not hold
            // up the exit.
            BoostThreadPriority();
            AbortMeasurements();

            base.SendExitMessage();
        }

        /// <summary>
        /// Dispose for this class
        /// </summary>
        public override void Dispose()
        {
            // An already disposed machine skips the abort; both helper calls would also return
            // early once disposed or before Init.
            if (!Disposed)
            {
                BoostThreadPriority();
                AbortMeasurements();
            }

            base.Dispose();
        }

        protected override void Disposing()
        {
            // Removes the system-wide restore handler added in Initialize so the disposed machine
            // no longer receives it.
            RSASystem.System.DataRestoreComplete -= OnDataRestoreComplete;
            // Undoes the thread registration made in Initialize after a successful base
            // initialization.
            ManagedThreads.Threads.Remove(StateMachineThread);

            base.Disposing();
        }

        internal override void ControlMachineStopping()
        {
            base.ControlMachineStopping();
            // When the machine is already Stopped, the stopped notice is forced, regardless of the
            // single-shot and control-run settings that ProducerHasStopped otherwise checks.
            if (CurState == (AnState)DataAnState.Stopped)
            {
                ProducerHasStopped(true, true);
            }
        }

        /// <summary>
        /// Results consumed parameter
        /// </summary>
        public virtual IResultsCollectionParameter ResultsConsumedParameter
        {
            [DebuggerStepThrough]
            get { return m_resultsParameter; }
        }
        /// <summary>
        /// ISDB
        /// </summary>
        public virtual IStateDatabase ISDB
        {
            [DebuggerStepThrough]
            get { return m_isdb; }
        }

        /// <summary>
        /// On initialize
        /// </summary>
        protected virtual void ConnectingToDataSource(InternalDataSourceInfo srcInfo)
        {
        }

        /// <summary>
        /// Before unregister source
        /// </summary>
        protected virtual void DisconnectingFromDataSource(InternalDataSourceInfo srcInfo)
        {
        }

        /// <summary>
        /// On add measurement
        /// </summary>
        protected virtual void AddingMeasurement(IMeasurementInternal measurement)
        {
        }

        /// <summary>
        /// On remove measurement
        /// </summary>
        protected virtual void RemovingMeasurement(IMeasurementInternal measurement)
        {
        }

        /// <summary>
        /// Allow consumers to indicate whether they would like to wait out a multi-acq measurement during reanalysis
        /// </summary>
        protected virtual bool MultiAcqReanalysisDisable(DataMeasurementInfo measInfo)
        {
            // Example: during reanalysis a measurement needing 4 acquisitions returns true and is
            // skipped by both processing paths; one needing 1 acquisition, or any measurement
            // outside reanalysis, returns false.
            return ((ReanalysisActiveFlag) && (measInfo.Measurement.NumberAcquisitionsNeeded > 1));
        }

        /// <summary>
        /// On primary meas
        /// </summary>
        /// <param name="measurement"></param>
        protected virtual void SetPrimaryMeas(IMeasurementInternal measurement)
        {
        }

        /// <summary>
        /// Gives every measurement the data source's data set object; returns null before a source
        /// is connected or after it is disconnected. Derived classes may supply other record sets
        /// per measurement.
        /// </summary>
        protected virtual IRecordSetCollection GetRecordSets(IMeasurementInternal measurement)
        {
            // The default is to use the CurrentRecordSet
            return m_dataSource == null ? null : m_dataSource.DataSource.GetDataSetObject();
        }

        /// <summary>
        /// Reports where the current data sits: outside reanalysis, the last record announced by
        /// the source; during reanalysis, the current reanalysis set. Returns true when a position
        /// was found, false when no source is connected or no reanalysis set exists;
        /// cantGetRecordset can still be true on a true return.
        /// </summary>
        public bool GetRecordInformation(
            out int recordSetId,
            out int recordId,
            out bool reanalysisMultiAcq,
            out bool cantGetRecordset,
            out bool firstOfAnalysisSet,
            out bool lastOfAnalysisSet)
        {
            // Set only on paths that found position information; it is the return value, and not
            // every out value is meaningful when it is true.
            bool anyFlags = false;

            recordSetId = recordId = 0;
            reanalysisMultiAcq = false;
            cantGetRecordset = false;

            // Both default to true; the source overwrites them when connected, and without one
            // they stay true.
            firstOfAnalysisSet = true;
            lastOfAnalysisSet = true;

            if (m_dataSource != null)
            {
                bool reanalysisActive = ReanalysisActiveFlag;
                m_dataSource.GetRecordStatus(reanalysisActive, out firstOfAnalysisSet, out lastOfAnalysisSet);

                if (!reanalysisActive)
                {
                    // Outside reanalysis the position comes from the last NewRecord event, stored
                    // through SetCurrentInformation in OnDataReady.
                    recordSetId = m_dataSource.CurrentRecordSetId;
                    recordId = m_dataSource.CurrentRecordId;
                    anyFlags = true;
                }
                else
                {
                    IRecordSet currentReanalysisRecordSet = m_dataSource.CurrentReanalysisRecordSet;
                    if (currentReanalysisRecordSet != null)
                    {
                        anyFlags = true;

                        // A single real-time record is reported by its set ID with record 0; for
                        // example, set 12 holding one real-time record gives recordSetId 12 and
                        // recordId 0. A single record that is not real time is treated as
                        // multi-acquisition data instead.
                        if (currentReanalysisRecordSet.NumRecords == 1)
                        {
                            IRecord soloRecord = currentReanalysisRecordSet.GetRecord(0);
                            if (soloRecord == null)
                            {
                                // GetRecord(0) returning null marks the set as unreadable, while
                                // the method still returns true.
                                cantGetRecordset = true;
                            }
                            else
                            {
                                if (soloRecord.RealTime)
                                {
                                    recordSetId = currentReanalysisRecordSet.ID;
                                    recordId = 0;
                                }
                                else
                                {
                                    reanalysisMultiAcq = true;
                                }
                            }
                        }
                        else if (currentReanalysisRecordSet.NumRecords > 1)
                        {
                            // Several records mean multi-acquisition data; both IDs stay 0.
                            reanalysisMultiAcq = true;
                        }
                        else
                        {
                            // A set reporting no records is marked unreadable.
                            cantGetRecordset = true;
                        }
                    }
                    else
                    {
                        cantGetRecordset = true;
                    }
                }
            }
            else
            {
                // No source: nothing can be read and the method returns false.
                cantGetRecordset = true;
            }

            return anyFlags;
        }

        /// <returns>Returns false if this info is not applicable for this measurement</returns>
        public bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, out bool cantGetRecordset)
        {
            int recordId;
            bool firstOfAnalysisSet, lastOfAnalysisSet;
            // Delegates to GetRecordInformation and drops the record ID and first/last flags;
            // false means no source, or no current reanalysis set while reanalysing.
            return GetRecordInformation(out recordSetId, out recordId, out reanalysisMultiAcq, out cantGetRecordset, out firstOfAnalysisSet, out lastOfAnalysisSet);
        }

        /// <summary>
        /// Initialize triggers
        /// </summary>
        public bool Initialize(
            IDataSource dataSource,
            ISourceSettings sourceSettings, 
            IAnalysisInternal parent,
            int index,
            IResultsCollectionParameter resultsParameter)
        {
            Index = index;
            m_analysis = parent;
            m_resultsParameter = resultsParameter;
            m_suspendParameter = m_analysis.SystemParameters.Suspend;
            // Consumers are told the producer is stopped before the machine has run at all.
            m_resultsParameter.ProducerHasStopped(true);
            // The analysis ID becomes this machine's identifier.
            SetMyIdentifier(m_analysis.ID);

            // Create the delegates for accessing our machine through BlindInvoke.
            m_addMeasDelegate           = OnAddMeasurement;
            m_removeMeasDelegate        = OnRemoveMeasurement;
            m_deactivateMeasDelegate    = OnDeactivateMeasurement;
            m_setPrimaryMeasDelegate    = OnSetPrimaryMeasurement;

            m_srcDataReadyDelegate      = OnDataReady;
            m_srcActiveChangedDelegate  = OnActiveChanged;
            m_parentRun                 = OnParentSourceRun;
            m_parentStop                = OnParentSourceStopped;

            // Subscribed here and removed in Disposing.
            RSASystem.System.DataRestoreComplete += OnDataRestoreComplete;

            InitializationIsComplete();

            bool success = base.Initialize();


            if (success)
            {
                // Only a successfully initialized machine's thread joins the managed thread list;
                // Disposing removes it again.
                ManagedThreads.Threads.Add(StateMachineThread);
            }

            // The source is connected even when base initialization failed, and the return value
            // reflects only base initialization; connection errors are reported inside
            // ConnectDataSource.
            ConnectDataSource(dataSource, sourceSettings);

            return success;
        }

        /// <summary>
        /// Boosts priority, aborts what the measurements are doing, then hands OnAddMeasurement to
        /// the machine through Invoke. Any exception caught here is fired as an Error for this
        /// analysis instead of reaching the caller.
        /// </summary>
        public void AddMeasurement(IMeasurementInternal measurement)
        {
            try
            {
                BoostThreadPriority();
                AbortMeasurements();

                Invoke(m_addMeasDelegate, new object[] { measurement });
            }
            catch (Exception e)
            {
                new Error(e, ErrorOptions, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Same sequence as AddMeasurement, ending in OnRemoveMeasurement.
        /// </summary>
        public void RemoveMeasurement(IMeasurementInternal measurement)
        {
            try
            {
                BoostThreadPriority();
                AbortMeasurements();

                Invoke(m_removeMeasDelegate, new object[] { measurement });
            }
            catch (Exception e)
            {
                new Error(e, ErrorOptions, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Stops one measurement's participation without removing it. Exceptions are reported as in
        /// AddMeasurement.
        /// </summary>
        public void DeactivateMeasurementAndStop(IMeasurementInternal measurement)
        {
            try
            {
                bool measurementExists = true;

                try
                {
                    // If this lookup throws, measurementExists stays true and the deactivation
                    // still goes ahead; only a lookup that completes and misses skips the abort
                    // and the handler.
                    measurementExists = m_measurements.Contains(measurement.Type.MeasurementIdentifier);
                }
                catch { }

                if (measurementExists)
                {
                    BoostThreadPriority();
                    AbortMeasurements();

                    Invoke(m_deactivateMeasDelegate, new object[] { measurement });
                }
            }
            catch (Exception e)
            {
                new Error(e, ErrorOptions, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Same sequence as AddMeasurement, ending in OnSetPrimaryMeasurement; a null argument
        /// clears the primary.
        /// </summary>
        public void SetPrimaryMeasurement(IMeasurementInternal primaryMeasurement)
        {
            try
            {
                BoostThreadPriority();
                AbortMeasurements();

                Invoke(m_setPrimaryMeasDelegate, new object[] { primaryMeasurement });
            }
            catch (Exception e)
            {
                new Error(e, ErrorOptions, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Marks the machine aborted and calls Abort on every stored measurement. The walk takes no
        /// lock; if the dictionary changes during it, its enumerator throws
        /// InvalidOperationException and the walk restarts from the first entry, so earlier
        /// measurements are aborted again. The same exception thrown by Abort also causes a
        /// restart.
        /// </summary>
        private void AbortMeasurements()
        {
            // Before Init or after disposal there is nothing to abort.
            if(Disposed || !Init)
            {
                return;
            }

            // The Aborted setter ignores true when the machine is not running, so aborting an idle
            // machine leaves the flag clear.
            Aborted = true;

            // Abort the measurements, retrying if the list changes while we walk it
            bool success = false;
            do
            {
                try
                {
                    DataMeasurementInfo meas;
                    foreach (DictionaryEntry entry in m_measurements)
                    {
                        meas = entry.Value as DataMeasurementInfo;
                        meas.Measurement.Abort();
                    }
                    success = true;
                }
                catch (InvalidOperationException)
                {
                }
            } while (!success);
        }

        /// <summary>
        /// Passes the start and end set IDs on to the source. Returns false, storing nothing, when
        /// no source is connected.
        /// </summary>
        public virtual bool SetReanalysisRecordSetInformation(int startRecordSetId, int endRecordSetId)
        {
            bool success = false;
            if (m_dataSource != null)
            {
                m_dataSource.SetReanalysisInformation(startRecordSetId, endRecordSetId);
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Number of attached measurements
        /// </summary>
        public int NumberMeasurements
        {
            get
            {
                int retVal = 0;

                // The count is read under the same lock the measurement handlers use.
                lock (m_measurements.SyncRoot)
                {
                    retVal = m_measurements.Count;
                }

                return retVal;
            }
        }

        /// <summary>
        /// The data source currently attached to this DataStateMachine
        /// </summary>
        public IDataSource DataSource
        {
            [DebuggerStepThrough]
            get 
            {
                IDataSource returnValue = null;
                if (m_dataSource != null)
                {
                    // Returns null when no source is connected.
                    returnValue = m_dataSource.DataSource;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Results consumed notification
        /// </summary>
        private void OnResultsConsumed(object sender, EventArgs e)
        {
            // Runs on the results parameter's ResultsConsumed notification: tells the base
            // machine, then reruns it.
            OnResultConsumedNotify();
            RunStateMachine();
        }

        /// <summary>
        /// On suspend
        /// </summary>
        private void OnSuspend(object sender, EventArgs e)
        {
            // Passes the suspend parameter's value as read when the notification runs, then reruns
            // the machine.
            OnSuspendNotify(m_suspendParameter.Value);
            RunStateMachine();
        }

        protected override void MeasStopped()
        {
            base.MeasStopped();

            // Clears any abort once the measurements have stopped, so the next run starts
            // unaborted.
            Aborted = false;
        }

        protected override DataAnState MeasRunProcessData()
        {
            // Each processing pass is the default record processing in ProcessDataRecords.
            return ProcessDataRecords();
        }

        protected override void MeasSync()
        {
            base.MeasSync();
            // Reporting happens only when the last pass asked to wait for consumers;
            // m_resultsCompleteSent limits it to one report per pass, and a null results parameter
            // leaves the report pending.
            if(WaitForResultsConsumedFlag)
            {
                if(!m_resultsCompleteSent)
                {
                    if(ResultsConsumedParameter != null)
                    {
                        ResultsConsumedParameter.ProducerHasChangedResults(m_fullResults);
                        m_fullResults = false;
                        m_resultsCompleteSent = true;
                    }
                }
            }
        }

        protected override void MeasExit()
        {
            // Measurements are removed before the source is disconnected, and the base exit runs
            // last.
            RemoveMeasurements();
            DisconnectDataSource();

            base.MeasExit();
        }

        protected override void MeasOnEnterState(AnState state)
        {
            base.MeasOnEnterState(state);

            switch ((DataAnState)state)
            {
                case DataAnState.Stopped:
                    // The settings version check is switched off while Stopped and turned back on
                    // when Stopped is left.
                    if(m_dataSource != null)
                    {
                        m_dataSource.DoSettingsVersionCheck = false;
                    }
                    break;

                case DataAnState.Run:
                    // Entering Run always tells consumers the producer is running again.
                    ProducerHasStopped(false, false);
                    break;

                case DataAnState.RunWaitData:
                    // Check if our data is really current.  Under some conditions (Pause/Resume for example) we get a data ready event
                    // prior to the settings update event.  We are getting the data ready and updating the analysis configuration, but the
                    // acquisition settings have not yet been modified.  Checking here delays the use of the data until it is current.
                    if(DataReadyFlag)
                    {
                        DataReadyFlag = IsDataCurrent();
                    }
                    // Outside reanalysis, stale or absent data is released at once:
                    // SourceFinishedWithData calls FinishedWithData only if data was marked fired,
                    // and drops the stored arguments.
                    if(!ReanalysisActiveFlag && !DataReadyFlag)
                    {
                        SourceFinishedWithData();
                    }
                    break;

                case DataAnState.Exit:
                    // On Exit the producer is marked stopped and unavailable.
                    ProducerHasExited();
                    break;
            }
        }

        protected override void MeasOnExitState(AnState state)
        {
            base.MeasOnExitState(state);

            // Don't hold on to processor time
            ResetThreadPriority();

            // Each state exit first drops a temporary priority boost back to the remembered
            // priority.
            switch ((DataAnState)state)
            {
                case DataAnState.Stopped:
                    if (m_dataSource != null)
                    {
                        // Version checking is re-enabled only for live runs; reanalysis is then
                        // reset to the current ReanalyseWhat selection.
                        if (!ReanalysisActiveFlag)
                        {
                            m_dataSource.DoSettingsVersionCheck = true;
                        }
                        m_dataSource.ResetReanalysis(ReanalyseWhat);
                    }

                    // Data held from before the stop is released only when a primary measurement
                    // exists.
                    if (m_primaryMeasurement != null)
                    {
                        if (DataReadyFlag)
                        {
                            SourceFinishedWithData();
                        }
                    }

                    // Starts a new record set; SourceBeginRecordSet does so only for a primary
                    // measurement outside reanalysis.
                    SourceBeginRecordSet(true);
                    break;

                case DataAnState.RunProcessData:
                    // Leaving processing clears the abort and, during reanalysis, moves the source
                    // on to the next stored record.
                    Aborted = false;

                    if (ReanalysisActiveFlag)
                    {
                        if (m_dataSource != null)
                        {
                            m_dataSource.AdvanceReanalysis();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The Analysis object associated to this state machine
        /// </summary>
        protected IAnalysisInternal Analysis
        {
            [DebuggerStepThrough]
            get
            {
                return m_analysis;
            }
        }

        /// <summary>
        /// The active state of our attached data source has changed.
        /// </summary>
        private void OnActiveChanged()
        {
            // Acts only when the source's Active value differs from the cached one, so repeated
            // events with the same value do nothing.
            if (m_dataSource != null)
            {
                bool active = m_dataSource.DataSource.Active;
                if (m_dataSource.Active != active)
                {
                    m_dataSource.Active = active;

                    if (!active)
                    {
                        // On deactivation, old results are cleared and held data released before
                        // availability is recomputed and the machine rerun.
                        ClearMeasurementResults();
                        SourceFinishedWithData();
                    }

                    ProducerAvailableUpdate();
                    ScheduleRerunStateMachine();
                }
            }
        }

        /// <summary>
        /// Sets the state machine thread to run at the higher priority level
        /// </summary>
        protected void SetHigherThreadPriority()
        {
            // Unlike BoostThreadPriority, this remembers the higher priority, so
            // ResetThreadPriority keeps it after every state exit.
            SetThreadPriority(s_higherThreadPriority);
        }

        /// <summary>
        /// Connects to the data source and hooks up its events.
        /// </summary>
        private void ConnectDataSource(IDataSource dataSource, ISourceSettings sourceSettings)
        {
            // A null source, or a second one while a source is already connected, is ignored; the
            // first connected source stays until DisconnectDataSource.
            if (dataSource == null)
            {
                return;
            }

            if (m_dataSource != null)
            {
                return;
            }

            try
            {
                // Set up the data source hooks
                IDataSourceEvents dataEvents = dataSource.Register(m_analysis);

                // Stored before the event hookups, so the derived ConnectingToDataSource hook
                // below sees the connected source.
                m_dataSource = new InternalDataSourceInfo(dataSource, dataSource.GetDataSetObject(), sourceSettings);

                dataEvents.DataReady += new EventHandler(OnSourceDataReady);
                dataSource.ActiveChanged += new EventHandler(OnSourceActiveChanged);

                // The parent acquisition source is optional; without it, parent run start and stop
                // are not tracked.
                if (m_dataSource.ParentAcqSource != null)
                {
                    m_dataSource.ParentAcqSource.RunStarted += new EventHandler(OnParentSourceRunStarted);
                    m_dataSource.ParentAcqSource.RunStopped += new EventHandler(OnParentSourceRunStopped);
                }

                ConnectingToDataSource(m_dataSource);
            }
            catch (Exception e)
            {
                new Error(e, ErrorOptions, s_errorMessage).Fire(Analysis.ID);
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void CheckStoppedState()
        {
            switch ((DataAnState)CurState)
            {
                case DataAnState.None:
                case DataAnState.Init:
                case DataAnState.Exit:
                case DataAnState.Stopped:
                    break;
                default:
                    throw new System.InvalidOperationException("AddMeasurement not supported outside Stopped state");
            }
        }

        private void ClearMeasurementResults()
        {
            // Clears results of every stored measurement, activated or not, under the dictionary
            // lock.
            lock (m_measurements.SyncRoot)
            {
                foreach (DictionaryEntry m in m_measurements)
                {
                    DataMeasurementInfo measInfo = m.Value as DataMeasurementInfo;
                    measInfo.Measurement.ClearResults();
                }
            }
        }

        private void OnDataRestoreComplete(Identifier[] sourcesRestored)
        {
            // After a data restore the reanalysis range is set to -1 at both ends.
            SetReanalysisRecordSetInformation(-1, -1);
        }

        /// <summary>
        /// Disconnects from our attached data source.
        /// </summary>
        private void DisconnectDataSource()
        {
            // Undoes ConnectDataSource: unregisters the analysis, unhooks the events, releases
            // held data, runs the derived hook and forgets the source.
            if (m_dataSource != null)
            {
                try
                {
                    // Disconnect.
                    m_dataSource.DataSource.UnRegister(m_analysis.ID);

                    // The events object is fetched again by analysis ID to remove the DataReady
                    // handler added through the object Register returned.
                    IDataSourceEvents dataEvents = m_dataSource.DataSource.GetEventsObject(Analysis.ID);
                    dataEvents.DataReady -= new EventHandler(OnSourceDataReady);
                    m_dataSource.DataSource.ActiveChanged -= OnSourceActiveChanged;

                    if (m_dataSource.ParentAcqSource != null)
                    {
                        m_dataSource.ParentAcqSource.RunStarted -= OnParentSourceRunStarted;
                        m_dataSource.ParentAcqSource.RunStopped -= OnParentSourceRunStopped;
                    }

                    // Tell the source FinishedWithData if we called BeginRecordSet
                    SourceFinishedWithData();
                    DisconnectingFromDataSource(m_dataSource);
                    // Cleared only after the derived hook has run; if any step above throws, the
                    // error is reported and the field keeps the source.
                    m_dataSource = null;
                }
                catch (Exception e)
                {
                    new Error(e, ErrorOptions, s_errorMessage).Fire(Analysis.ID);
                }
            }
        }

        /// <summary>
        /// Called when a measurement is being added to the state machine.
        /// </summary>
        protected void OnAddMeasurement(IMeasurementInternal measurement)
        {
            // Null measurements are ignored.
            if (measurement != null)
            {
                bool measurementAdded = false;
                DataMeasurementInfo measInfo = null;

                lock (m_measurements.SyncRoot)
                {
                    // Adding a measurement whose type is already stored does nothing, not even an
                    // availability update.
                    measurementAdded = !m_measurements.Contains(measurement.Type.MeasurementIdentifier);
                    if (measurementAdded)
                    {
                        measInfo = new DataMeasurementInfo(measurement);

                        m_measurements.Add(
                            measurement.Type.MeasurementIdentifier,
                            measInfo);
                        // The derived hook runs inside the lock; availability is recomputed after
                        // the lock is released.
                        AddingMeasurement(measurement);
                    }
                }

                if(measurementAdded)
                {
                    ProducerAvailableUpdate();
                }
            }
        }
                        
        /// <summary>
        /// Called when a measurement is removed from the state machine.
        /// </summary>
        protected void OnRemoveMeasurement(IMeasurementInternal measurement)
        {
            if (measurement != null)
            {
                lock (m_measurements.SyncRoot)
                {
                    if (m_measurements.Contains(measurement.Type.MeasurementIdentifier))
                    {
                        m_measurements.Remove(measurement.Type.MeasurementIdentifier);
                        RemovingMeasurement(measurement);

                        // If this is the primary measurement, clear it
                        if (m_primaryMeasurement != null && m_primaryMeasurement.Measurement == measurement)
                        {
                            // SetPrimaryMeas(null) lets derived classes drop their primary state
                            // as well.
                            m_primaryMeasurement = null;
                            SetPrimaryMeas(null);
                        }
                    }
                }

                // Availability is recomputed even when the measurement was not stored.
                ProducerAvailableUpdate();
            }
        }

        /// <summary>
        /// Called when a measurement is deactivated in the state machine.
        /// </summary>
        protected void OnDeactivateMeasurement(IMeasurementInternal measurement)
        {
            if (measurement != null)
            {
                lock (m_measurements.SyncRoot)
                {
                    // The entry stays in the dictionary, so it still counts for
                    // NumberMeasurements, RunnableFlag and availability; processing and result
                    // accounting skip it because Activated is false.
                    if (m_measurements.Contains(measurement.Type.MeasurementIdentifier))
                    {
                        DataMeasurementInfo removedMeas = m_measurements[measurement.Type.MeasurementIdentifier] as DataMeasurementInfo;
                        removedMeas.Activated = false;

                        // If the state machine isn't stopped, we need to give time for the measurement to finish processing
                        if (CurState != (AnState)DataAnState.Stopped)
                        {
                            // Outside Stopped, the machine is asked to stop and rerun so the
                            // current processing can finish first.
                            StopFlag = true;
                            ScheduleRerunStateMachine();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the primary measurement is switched.
        /// </summary>
        protected void OnSetPrimaryMeasurement(IMeasurementInternal primaryMeasurement)
        {
            // Does nothing when the requested measurement is already the primary one.
            if ((m_primaryMeasurement == null) || (m_primaryMeasurement.Measurement != primaryMeasurement))
            {
                m_primaryMeasurement = null;

                if (primaryMeasurement != null)
                {
                    // Searches the stored entries without taking the lock; a measurement not in
                    // the dictionary leaves no primary. A match also starts a new record set for
                    // the new primary.
                    foreach (DictionaryEntry m in m_measurements)
                    {
                        DataMeasurementInfo measInfo = m.Value as DataMeasurementInfo;
                        if (measInfo.Measurement == primaryMeasurement)
                        {
                            m_primaryMeasurement = measInfo;
                            SourceBeginRecordSet(true);
                        }
                    }
                }

                if (m_primaryMeasurement != null)
                {
                    SetPrimaryMeas(m_primaryMeasurement.Measurement);
                }
                else
                {
                    SetPrimaryMeas(null);
                }
            }
        }

        /// <summary>
        /// Gets the source settings version.
        /// </summary>
        private int GetSourceSettingsVersion()
        {
            // -1 means no version is known, which DataSettingsVersionValid treats as matching any
            // data.
            int retVal = -1;

            if ((m_analysisControlParent != null) && (m_dataSource != null))
            {
                retVal = m_analysisControlParent.GetSourceSettingsVersion(m_dataSource.DataSource.ParentSource as IAcquisitionSourceInternal);
            }

            return retVal;
        }

        /// <summary>
        /// Lets the source know that we are finished with the data obtained.  We will not usually call this until we
        /// have all of the required data for the full analysis rate available.  This includes the other measurements,
        /// so the full analysis rate measurement should never be the data rate primary measurement.
        /// </summary>
        private void SourceFinishedWithData()
        {
            if (m_dataSource != null)
            {
                // DataReadyFired ensures FinishedWithData is called once per accepted data ready
                // event; afterwards the reanalysis end moves to the current record set.
                if (m_dataSource.DataReadyFired)
                {
                    m_dataSource.DataSource.FinishedWithData(m_analysis.ID);
                    m_dataSource.DataReadyFired = false;

                    SetReanalysisRecordSetInformation(-1, m_dataSource.CurrentRecordSetId);
                }
                DataReadyFlag = false;
            }
            // The stored arguments are dropped even when no source is connected.
            m_dataReadyArgs = null;
        }

        /// <summary>
        /// Tell the source to start accumulating the next record
        /// </summary>
        /// <returns>Always false</returns>
        private bool SourceBeginRecordSet(bool lastOfRecordset)
        {
            bool success = false;

            // Nothing starts without a primary measurement, during reanalysis, or without a
            // source.
            if (m_primaryMeasurement != null && !ReanalysisActiveFlag && m_dataSource != null)
            {
                // Example: a primary needing 4 acquisitions with lastOfRecordset true passes true;
                // with lastOfRecordset false, or a primary needing 1 acquisition, it passes false.
                bool multipleAcq =  (m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1) ? lastOfRecordset : false;

                // Start the next record set
                m_dataSource.DataSource.BeginRecordSet(m_analysis.ID, m_primaryMeasurement.MeasurementId, 1, multipleAcq);
            }

            return success;
        }

        /// <summary>
        /// Tells our source that we are done accumulating the next record - processing can begin
        /// </summary>
        private void SourcesEndRecordSet()
        {
            if (m_dataSource != null)
            {
                // Closes the source's current record set for this analysis.
                m_dataSource.DataSource.EndRecordSet(m_analysis.ID, m_dataSource.CurrentRecordSetId);
            }
        }

        /// <summary>
        /// Default data processing
        /// </summary>
        private DataAnState ProcessDataRecords()
        {
            // Runs one processing pass. The primary analysis processes new records for its primary
            // measurement and completed sets for the others; other analyses process completed sets
            // for all measurements. The combined outcome sets m_fullResults, may mark the
            // measurement complete, and arms MeasSync.
            bool performProcessData = false;
            bool performProcessDataRecord = false;

            // Outside reanalysis the flags come from the last data ready reasons; during
            // reanalysis both are true.
            GetRecordSetStatus(out performProcessData, out performProcessDataRecord);

            // Tells the status manager whether the primary measurement needs several acquisitions;
            // false without a primary.
            m_analysis.SystemParameters.StatusManager.SourceMultipleAcquisitions = (m_primaryMeasurement != null) ? (m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1) : false;

            bool anyPartialResults = false;
            bool anyFullResults = false;
            bool waitResultsConsumed = true;

            // Outside the primary analysis, only complete record sets are processed, for every
            // activated measurement.
            if (!m_analysis.PrimaryAnalysis)
            {
                if (performProcessData)
                {
                    anyPartialResults = false;
                    anyFullResults = true;

                    MeasurementsProcessRecordSets(null, out anyPartialResults, out anyFullResults, out waitResultsConsumed);
                }
                else
                {
                    anyPartialResults = false;
                    anyFullResults = false;
                }
            }
            else
            {
                bool anyRecordPartialResults = false;
                bool anyRecordFullResults = false;
                bool anySetPartialResults = false;
                bool anySetFullResults = false;
                bool lastOfRecordset = false;
                bool allowPartialResults = true;

                if (performProcessDataRecord)
                {
                    anyRecordPartialResults = false;
                    // Defaults are overwritten by PrimaryMeasurementProcessRecord.
                    anyRecordFullResults = true;

                    bool waitProcessRecord;
                    PrimaryMeasurementProcessRecord(out anyRecordPartialResults, out anyRecordFullResults, out lastOfRecordset, out waitProcessRecord);

                    // A primary that asks to wait for consumers forbids partial results for this
                    // pass.
                    if (waitProcessRecord)
                    {
                        allowPartialResults = false;
                    }
                }
                else if(performProcessData && m_primaryMeasurement != null)
                {
                    // A completed set with no new record reuses the outcome stored from the
                    // primary's last processing.
                    anyRecordPartialResults = m_primaryMeasurement.PartialResults;
                    anyRecordFullResults = m_primaryMeasurement.FullResultsComplete;

                    if(m_primaryMeasurement.WaitForConsumers)
                    {
                        allowPartialResults = false;
                    }
                }

                if (performProcessData)
                {
                    anySetPartialResults = false;
                    anySetFullResults = true;

                    bool waitProcessSet;
                    // Processes the set for the other measurements, skipping the primary, which
                    // was handled record by record.
                    MeasurementsProcessRecordSets(m_primaryMeasurement, out anySetPartialResults, out anySetFullResults, out waitProcessSet);

                    if (waitProcessSet)
                    {
                        allowPartialResults = false;
                    }
                }

                // Restart acquisitions.  We need to do this AFTER processing, since we don't know for sure that restarting
                // will succeed.
                SourceBeginRecordSet(lastOfRecordset);

                // This is probably more conservative than it needs to be
                if(m_primaryMeasurement != null)
                {
                    // Ends the multi-acquisition status once a multi-acquisition primary has full
                    // results or none.
                    if(m_primaryMeasurement.FullResultsComplete || m_primaryMeasurement.NoResults)
                    {
                        if(m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1)
                        {
                            m_analysis.SystemParameters.StatusManager.SourceMultipleAcquisitionsEnd(false);
                        }
                    }
                }

                // With a primary, full results need both paths; for example, a primary with
                // complete results while another measurement still waits gives true and false, so
                // false. Without a primary, only the set result counts.
                anyFullResults = m_primaryMeasurement != null ?
                    (anyRecordFullResults && anySetFullResults) :
                    anySetFullResults;

                // Full results from the set path also count as partial results.
                anyPartialResults = anyRecordPartialResults | anySetPartialResults | anySetFullResults;

                // Consumers are waited on whenever partial results were forbidden above.
                waitResultsConsumed = !allowPartialResults;
            }

            if (ReanalysisActiveFlag)
            {
                // During reanalysis, completion depends on the reanalysis selection rather than on
                // the processed results.
                m_fullResults = ReanalysisFullResults(anyFullResults, anyPartialResults);
            }
            else
            {
                m_fullResults = anyFullResults;
            }

            // Check for measurement complete
            SetMeasurementComplete(m_fullResults);

            // Arms MeasSync to report this pass.
            m_resultsCompleteSent = false;
            WaitForResultsConsumedFlag = waitResultsConsumed;

            // Every pass moves on to Sync, where MeasSync reports the results.
            return DataAnState.Sync;
        }

        /// <summary>
        /// Returns true for AnalyseHalf and any selection other than All; for All it returns the
        /// source's ReanalysisComplete, or true when no source is connected. The two result
        /// arguments do not affect the outcome.
        /// </summary>
        private bool ReanalysisFullResults(bool fullResults, bool partialResults)
        {
            bool recordSetComplete = true;
            switch (ReanalyseWhat)
            {
                case ReanalysisSelection.AnalyseHalf:
                    // If we are reanalyzing half or one, let this record count as a full results
                    recordSetComplete = true;
                    break;
                case ReanalysisSelection.All:
                    // If we are reanalyzing all, only count this as full results when we've reached the end of the set.
                    if (m_dataSource != null)
                    {
                        recordSetComplete = m_dataSource.ReanalysisComplete;
                    }
                    break;
            }
            return recordSetComplete;
        }

        /// <summary>
        /// Reads the data ready reasons: NewRecord marks a record ready, RecordSetComplete marks a
        /// set ready, and both may be set together. Without stored arguments outside reanalysis,
        /// neither is ready.
        /// </summary>
        private void GetRecordSetStatus(out bool recordSetReady, out bool recordReady)
        {
            recordSetReady = false;
            recordReady = false;
            if (!ReanalysisActiveFlag)
            {
                if (m_dataReadyArgs != null)
                {
                    if ((m_dataReadyArgs.ReasonForEvent & DataReadyReason.NewRecord) != 0)
                    {
                        recordReady = true;
                    }
                    if ((m_dataReadyArgs.ReasonForEvent & DataReadyReason.RecordSetComplete) != 0)
                    {
                        recordSetReady = true;
                    }
                }
            }
            else
            {
                // The data has already been acquired when reanalyzing
                recordSetReady = recordReady = true;
            }
        }
        /// <summary>
        /// Processes the current record set for every activated measurement except
        /// skipThisMeasurement and those excluded by MultiAcqReanalysisDisable. Results accumulate
        /// through GetProcessDataResult; with nothing processed, partial stays false, full stays
        /// true and waitForConsumers ends false.
        /// </summary>
        private void MeasurementsProcessRecordSets(DataMeasurementInfo skipThisMeasurement, out bool partialResults, out bool fullResults, out bool waitForConsumers)
        {
            // Assume that both partial & full measurement are returned until proved otherwise.
            partialResults = false;
            fullResults = true;
            waitForConsumers = true;

            // Stays true while no processed measurement reports waitForCon; any one that does
            // makes waitForConsumers end true.
            bool allNonMultiAcqMeasurementsRequireResultConsumingWank = true;

            // Process this dataRecordSet for all the secondary measurements
            lock (m_measurements.SyncRoot)
            {
                foreach (DictionaryEntry t in m_measurements)
                {
                    // An abort ends the walk at once, returning the results so far with
                    // waitForConsumers still true.
                    if (Aborted)
                    {
                        return;
                    }
                    DataMeasurementInfo measInfo = t.Value as DataMeasurementInfo;
                    bool skip = skipThisMeasurement == measInfo;
                    bool activated = measInfo.Activated;

                    if (activated && !skip)
                    {
                        if (!MultiAcqReanalysisDisable(measInfo))
                        {
                            bool lastOfRecordSet;
                            bool waitForCon;
                            ProcessData(measInfo, false, out lastOfRecordSet, out waitForCon);

                            if (waitForCon)
                            {
                                // Not sure why this matters, but this was the behaviour before my CleanUp Phase2.  retaining to avoid breaking anything
                                allNonMultiAcqMeasurementsRequireResultConsumingWank = false;
                            }
                            // GetProcessDataResult reads the flags ProcessData just stored for
                            // this measurement.
                            GetProcessDataResult(measInfo, ref partialResults, ref fullResults);
                        }
                    }
                }
            }

            if (allNonMultiAcqMeasurementsRequireResultConsumingWank)
            {
                waitForConsumers = false;
            }
        }

        private void PrimaryMeasurementProcessRecord(out bool partialResults, out bool fullResults, out bool lastOfRecordSet, out bool waitForConsumers)
        {
            // Assume partial & full measurement are returned until proved otherwise.
            partialResults = false;
            // False only when there is no primary; with a primary that is skipped or inactive it
            // stays true.
            fullResults = m_primaryMeasurement != null;
            lastOfRecordSet = true;
            waitForConsumers = true;

            // The primary measurement is the only one returning any kind of results (partial or full).
            if ((m_primaryMeasurement != null) && !MultiAcqReanalysisDisable(m_primaryMeasurement))
            {
                if (m_primaryMeasurement.Activated)
                {
                    // recordOnly processing reports whether this record is the last of its set,
                    // which SourceBeginRecordSet uses next.
                    ProcessData(m_primaryMeasurement, true, out lastOfRecordSet, out waitForConsumers);

                    // Reset to true so that GetProcessDataResult alone decides whether the primary
                    // is still waiting for full results.
                    fullResults = true;
                    GetProcessDataResult(m_primaryMeasurement, ref partialResults, ref fullResults);

                    // After each record, a multi-acquisition primary is prepared for its next
                    // acquisition.
                    SetupPrimaryMeasurementForNextMultiAcquisition();
                }
            }
        }

        /// <summary>
        /// Calls the measurement's ProcessRecord or ProcessRecordSet, then records the outcome on
        /// measurementInfo, which later accumulation reads. Returns the result with the
        /// WaitForConsumers bit removed; Failed is returned without processing when the info or
        /// source is null.
        /// </summary>
        private ProcessDataResult ProcessData(DataMeasurementInfo measurementInfo, bool recordOnly, out bool lastOfRecordSet, out bool waitForConsumers)
        {
            ProcessDataResult result = ProcessDataResult.Failed;

            lastOfRecordSet = true;
            waitForConsumers = true;

            if (measurementInfo == null)
            {
                return result;
            }

            if (m_dataSource == null)
            {
                return result;
            }

            bool outOfMemory = false;

            try
            {
                try
                {
                    IRecordSetCollection recordSet = GetRecordSets(measurementInfo.Measurement);

                    if (recordOnly)
                    {
                        // SingleShotFlag is passed only to per-record processing.
                        result = measurementInfo.Measurement.ProcessRecord(
                             m_dataSource.DataSourceInformation.SourceType,
                             m_dataSource.DataSource.InstanceNumber,
                            recordSet,
                            this,
                            SingleShotFlag,
                            out lastOfRecordSet);
                    }
                    else
                    {
                        result = measurementInfo.Measurement.ProcessRecordSet(
                            m_dataSource.DataSourceInformation.SourceType,
                            m_dataSource.DataSource.InstanceNumber,
                            recordSet,
                            this);
                    }
                }
                catch (OutOfMemoryException)
                {
                    result = ProcessDataResult.Failed;
                    outOfMemory = true;

                    // After running out of memory, a collection is forced and the pass continues
                    // as a failure.
                    GC.Collect();
                }

                // waitForConsumers is true when the WaitForConsumers bit is absent; the bit is
                // then removed so the comparisons below see only the result kind.
                waitForConsumers = (result & ProcessDataResult.WaitForConsumers) == 0;
                result &= ~ProcessDataResult.WaitForConsumers;

                if (result != ProcessDataResult.CompleteResults && result != ProcessDataResult.PartialResults)
                {
                    // Any result other than partial or complete clears earlier results, but only
                    // if the measurement had results or memory ran out.
                    if (outOfMemory || measurementInfo.FullResultsComplete || measurementInfo.PartialResults)
                    {
                        measurementInfo.Measurement.ClearResults();
                    }
                }
            }
            catch (Exception e)
            {
                // Any other exception becomes a failure, is fired without an analysis ID and asks
                // the machine to stop; waitForConsumers keeps the value it had when the exception
                // occurred.
                result = ProcessDataResult.Failed;
                new Error(e, ErrorOptions).Fire(null);
                StopFlag = true;
            }

            if (outOfMemory)
            {
                // The out-of-memory condition is added after a failure from lack of memory and
                // removed after any other outcome.
                measurementInfo.MeasStatusConditions.AddStatusCondition(OutOfMemoryStatusCondition);
            }
            else
            {
                measurementInfo.MeasStatusConditions.RemoveStatusCondition(OutOfMemoryStatusCondition);
            }

            // Partial results mean still waiting for full results; complete results mean partial
            // and full are both available; failure means no results. Any other result leaves the
            // stored flags unchanged.
            if (result == ProcessDataResult.PartialResults)
            {
                measurementInfo.WaitingForFullResults = true;
                measurementInfo.PartialResults = true;
                measurementInfo.FullResultsComplete = false;
                measurementInfo.NoResults = false;
                measurementInfo.WaitForConsumers = waitForConsumers;
            }
            else
                if (result == ProcessDataResult.CompleteResults)
            {
                measurementInfo.WaitingForFullResults = false;
                measurementInfo.PartialResults = true;
                measurementInfo.FullResultsComplete = true;
                measurementInfo.NoResults = false;
                measurementInfo.WaitForConsumers = waitForConsumers;
            }
            else
                        if (result == ProcessDataResult.Failed)
                        {
                            measurementInfo.WaitingForFullResults = false;
                            measurementInfo.PartialResults = false;
                            measurementInfo.FullResultsComplete = false;
                            measurementInfo.NoResults = true;
                            measurementInfo.WaitForConsumers = true;
                        }

            return result;
        }

        /// <summary>
        /// Returns the status of the processed data
        /// </summary>
        private void GetOverallProcessDataResult(out bool partialResultsReturned, out bool fullResultsReturned)
        {
            partialResultsReturned = false;
            fullResultsReturned = true;

            lock (m_measurements.SyncRoot)
            {
                foreach (DictionaryEntry t in m_measurements)
                {
                    DataMeasurementInfo measInfo = t.Value as DataMeasurementInfo;

                    GetProcessDataResult(measInfo, ref partialResultsReturned, ref fullResultsReturned);
                }
            }
        }

        /// <summary>
        /// Accumulates one measurement into running totals: partial becomes true if any activated
        /// measurement has partial results, and full becomes false if any activated one is still
        /// waiting for full results. Deactivated measurements are ignored.
        /// </summary>
        private void GetProcessDataResult(DataMeasurementInfo measInfo, ref bool partialResultsReturned, ref bool fullResultsReturned)
        {
            if (!measInfo.Activated)
            {
                return;
            }
            if (measInfo.PartialResults)
            {
                partialResultsReturned = true;
            }
            if (measInfo.WaitingForFullResults)
            {
                fullResultsReturned = false;
            }
        }

        private void SetMeasurementComplete(bool fullResults)
        {
            if(fullResults)
            {
                // Only full results mark the measurement complete; partial ones leave it open.
                SetMeasComplete();
            }
        }

        private void SetupPrimaryMeasurementForNextMultiAcquisition()
        {
            // Only a primary needing more than one acquisition is prepared, and only with a
            // connected source.
            if ((m_primaryMeasurement != null) && (m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded > 1) && (m_dataSource != null))
            {
                PreparePrimaryMeasurementForNextMultiAcquisition();

                if (m_analysisControlParent != null)
                {
                    // The control parent is asked to update its sources before the check below is
                    // switched on.
                    m_analysisControlParent.SourcesUpdate(true);
                }

                // Tell the source(s) to refresh their settings, when ready
                m_dataSource.DoSettingsVersionCheck = true;
            }
        }

        /// <summary>
        /// Derived classes may replace this preparation; the default lets the primary measurement
        /// set itself up.
        /// </summary>
        protected virtual void PreparePrimaryMeasurementForNextMultiAcquisition()
        {
            m_primaryMeasurement.Measurement.SetupForNextMultiAcquisition();
        }

        /// <summary>
        /// Once our thread is running, this method will be called to allow additional initialization
        /// to take place in the thread context if required.
        /// </summary>
        /// <returns>True if successful, false if not</returns>
        protected override bool InitializeThread()
        {
            bool retVal = false;
            // Priority and ISDB notifications are set up only after the base thread initialization
            // succeeded.
            if (base.InitializeThread())
            {
                // Set thread priority
                try
                {
                    // Default our thread priority
                    SetDefaultThreadPriority();

                    // More initialization
                    ConnectIsdbNotify();
                    retVal = true;
                }
                catch (Exception e)
                {
                    new Error(e, ErrorOptions);
                    // On failure the thread is closed, which also drops any notifications already
                    // connected, and false is returned.
                    CloseAnalysisThread();
                }
            }
            return retVal;
        }

        protected override void CloseAnalysisThread()
        {
            base.CloseAnalysisThread();
            // Notifications are disconnected after the base class has closed the thread.
            DisconnectIsdbNotify();
        }

        private void ConnectIsdbNotify()
        {
            // ResultsConsumed on the results parameter drives OnResultsConsumed, and any change of
            // the suspend parameter drives OnSuspend.
            m_analysisIsdbNotify.Add(m_resultsParameter, "ResultsConsumed", new EventHandler(OnResultsConsumed), false);
            m_analysisIsdbNotify.Add(m_suspendParameter, new EventHandler(OnSuspend), false);

            // Registers with the state database only after both hookups exist.
            m_isdb.RegisterForNotifies();
        }

        private void DisconnectIsdbNotify()
        {
            // Drops both hookups before unregistering from the state database.
            m_analysisIsdbNotify.Dispose();
            ISDB.UnregisterForNotifies();
        }

        private void RemoveMeasurements()
        {
            // We can't use a "foreach" here because the underlying enumerator complains if the list changes
            DataMeasurementInfo[] measInfos = new DataMeasurementInfo[m_measurements.Values.Count];
            // Copying the values first lets OnRemoveMeasurement remove entries while this loop
            // walks the copy.
            m_measurements.Values.CopyTo(measInfos, 0);
            foreach (DataMeasurementInfo measInfo in measInfos)
            {
                OnRemoveMeasurement(measInfo.Measurement);
            }
        }

        /// <summary>
        /// Exit event handler
        /// </summary>
        private void Exit()
        {
            OnExitNotify();
            RunStateMachine();
            Application.ExitThread();
        }

        /// <summary>
        /// Boosts measurement priority to high priority
        /// </summary>
        private void BoostThreadPriority()
        {
            // Before Init or after disposal the thread is left as it is.
            if(Disposed || !Init)
            {
                return;
            }

            // The remembered m_threadPriority is not changed, so the boost lasts only until the
            // next state exit.
            if (StateMachineThread != null && StateMachineThread.Priority != s_higherThreadPriority)
            {
                StateMachineThread.Priority = s_higherThreadPriority;
            }
        }

        /// <summary>
        /// Resets the measurement priority to the last set priority level or the default priority if
        /// not set.
        /// </summary>
        private void ResetThreadPriority()
        {
            // Unlike BoostThreadPriority, this checks only for disposal.
            if(Disposed)
            {
                return;
            }

            if (StateMachineThread.Priority != m_threadPriority)
            {
                StateMachineThread.Priority = m_threadPriority;
            }
        }

        /// <summary>
        /// Sets the measurement state mahcine thread priority for the current thread
        /// and remembers the setting for later use.
        /// </summary>
        private void SetThreadPriority(ThreadPriority priority)
        {
            // With a thread, both the thread and the remembered value are set; without one, only
            // the value is stored for SetDefaultThreadPriority to apply later.
            if (StateMachineThread != null)
            {
                if (StateMachineThread.Priority != priority || m_threadPriority != priority)
                {
                    m_threadPriority = priority;
                    StateMachineThread.Priority = priority;
                }
            }
            else
            {
                m_threadPriority = priority;
            }
        }

        /// <summary>
        /// Sets the state machine thread to run the default level relative to the current priority level
        /// </summary>
        private void SetDefaultThreadPriority()
        {
            // Applies the remembered priority, BelowNormal unless SetHigherThreadPriority ran,
            // once the thread exists.
            SetThreadPriority(m_threadPriority);
        }

        public override bool RunnableFlag
        {
            set
            {
                base.RunnableFlag = value;
            }
            get
            {
                // The machine is not runnable without measurements or without an active connected
                // source, whatever the base flag says.
                if (m_measurements.Count == 0 || m_dataSource == null || !m_dataSource.Active)
                {
                    return false;
                }

                return base.RunnableFlag;
            }
        }

        /// <summary>
        /// Check the source settings version of this data
        /// </summary>
        private bool DataSettingsVersionValid(int currentSettingsVersion, int dataSettingsVersion)
        {
            // As using m_dataSource.DoSettingsVersionCheck flag to indicate whether we want to look to ensure that the data
            // coming in is current is a little weird. 
            //  -if this value is true, we are looking until the data is current.
            //  -if this value is false, we either aren't looking for non-current data, or we aren't checking. Not sure what to call this...
            bool dataSettingsVersionMatches = ((currentSettingsVersion == -1) || !(dataSettingsVersion < currentSettingsVersion));
            // Example with current version 5: data version 4 fails the match, while 5 or 6 passes;
            // a current version of -1 matches any data. With a connected source the match matters
            // only while DoSettingsVersionCheck is on.
            if(m_dataSource != null)
            {
                if(m_dataSource.DoSettingsVersionCheck)
                {
                    return dataSettingsVersionMatches;
                }
                return true;
            }

            return dataSettingsVersionMatches;
        }
        private bool IsDataCurrent()
        {
            // Compares the stored data ready version with the parent's current version for this
            // source.
            return DataSettingsVersionValid(GetSourceSettingsVersion(), m_dataReadyArgs.SettingsVersion);
        }

        private void ProducerHasExited()
        {
            if (ResultsConsumedParameter != null)
            {
                // Consumers are told the producer has stopped and is no longer available.
                ResultsConsumedParameter.ProducerHasStopped(true);
                ResultsConsumedParameter.ProducerAvailable = false;
            }
        }

        private void ProducerHasStopped(bool stopped, bool force)
        {
            if (ResultsConsumedParameter != null)
            {
                if (stopped)
                {
                    // A stop is reported when forced, in single-shot mode, or when not under
                    // control run; with control run and no force the stop is not reported. A start
                    // is always reported.
                    if (force || SingleShotFlag || !ControlRunFlag)
                    {
                        ResultsConsumedParameter.ProducerHasStopped(true);
                    }
                }

                if (!stopped)
                {
                    ResultsConsumedParameter.ProducerHasStopped(false);
                }
            }
        }

        private void ProducerAvailableUpdate()
        {
            if (ResultsConsumedParameter != null)
            {
                // The producer is available only with at least one stored measurement and an
                // active connected source.
                int numberMeasurements = m_measurements.Count;
                bool active = m_dataSource != null && m_dataSource.Active;

                ResultsConsumedParameter.ProducerAvailable = ((numberMeasurements > 0) && active);
            }
        }

        /// <summary>
        /// On source data ready
        /// </summary>
        private void OnSourceDataReady(object sender, EventArgs e)
        {
            // Runs on the source's event; the handling itself is handed to OnDataReady through
            // BlindInvoke.
            BlindInvoke(m_srcDataReadyDelegate, new object[] { sender, e });
        }

        private void OnDataReady(object sender, EventArgs e)
        {
            SrcDataReadyEventArgs args = e as SrcDataReadyEventArgs;

            // Events without data ready arguments or without a source are ignored.
            if ((args == null) || (args.DataSource == null))
            {
                return; // This shouldn't happen but we aren't going to throw an exception here
            }

            // Make sure this is the right data source and that we are still running.
            if ((args == null) || (m_dataSource == null) || (args.DataSource != m_dataSource.DataSource))
                return;

            // Check the data settings version to see if our new data is valid
            int currentSettingsVersion = GetSourceSettingsVersion();

            // Accepted data switches the version check off, so later data is taken without
            // comparing versions until the check is switched on again.
            if (DataSettingsVersionValid(currentSettingsVersion, args.SettingsVersion))
            {
                m_dataSource.DoSettingsVersionCheck = false;

                if(((args.ReasonForEvent & DataReadyReason.NewRecord) != 0) ||
                    ((args.ReasonForEvent & DataReadyReason.RecordSetComplete) != 0))
                {
                    // Only these two reasons mark data as held; SourceFinishedWithData releases it
                    // later.
                    m_dataSource.DataReadyFired = true;
                }

                // when the reason is a new record, we need to pass this
                // information along if there is no reanalysis happening
                // this is so the reanalysis selection can know which record was acquired last
                // If analyze all is subsequently selected, this will be the index of the start record
                if ((args.ReasonForEvent & DataReadyReason.NewRecord) != 0)
                {
                    m_dataSource.SetCurrentInformation(args.RecordSetId, args.RecordId);
                    SetReanalysisRecordSetInformation(-1, m_dataSource.CurrentRecordSetId);
                }
                // The arguments are stored for GetRecordSetStatus and IsDataCurrent before the
                // machine is notified and run.
                m_dataReadyArgs = args;
                OnDataReadyNotify();

                RunStateMachine();
            }
            else
            {
                // A stale new record is released at once and its arguments are not stored, so the
                // machine does not see it.
                if ((args.ReasonForEvent & DataReadyReason.NewRecord) != 0)
                {
                    // Tell the source that we aren't using this crappy data
                    m_dataSource.DataSource.FinishedWithData(m_analysis.ID);
                }
            }
        }

        /// <summary>
        /// On source active changed
        /// </summary>
        private void OnSourceActiveChanged(object sender, EventArgs e)
        {
            BlindInvoke(m_srcActiveChangedDelegate, new object[] { sender, e });
        }

        private void OnActiveChanged(object sender, EventArgs e)
        {
            // Matches the SrcEventDel signature so BlindInvoke can pass sender and arguments; both
            // are ignored.
            OnActiveChanged();
        }

        private void OnParentSourceRunStarted(object sender, EventArgs e)
        {
            // The machine is rescheduled after the handler is handed over.
            BlindInvoke(m_parentRun, null);
            ScheduleRerunStateMachine();
        }

        private void OnParentSourceRun()
        {
        }

        private void OnParentSourceRunStopped(object sender, EventArgs e)
        {
            BlindInvoke(m_parentStop, null);
            ScheduleRerunStateMachine();
        }

        private void OnParentSourceStopped()
        {
            if (m_dataSource != null)
            {
                // Data marked fired is forgotten without calling FinishedWithData.
                m_dataSource.DataReadyFired = false;
            }
            DataReadyFlag = false;
        }

        
        /// <summary>
        /// Read and written from both the caller's thread and the machine thread; MeasStopped and
        /// leaving RunProcessData clear it.
        /// </summary>
        private bool Aborted
        {
            get
            {
                return ThreadSafeGet(ref m_aborted);
            }
            set
            {
                // Setting true is ignored while the machine is not running; setting false always
                // takes effect.
                if (value && !RunningFlag)
                {
                    return;
                }

                ThreadSafeSet(ref m_aborted, value);
            }
        }
    }
}
