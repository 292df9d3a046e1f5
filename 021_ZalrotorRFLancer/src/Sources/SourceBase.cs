using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Sources
{
    public abstract class SourceBase:SourceStateMachine,
        ISource,
        IDataSource,
        IAcquisitionSourceInternal,
        IAcquisitionSource,
        IDisposable
    {
        protected class SourceLock {}

        #region Protected members

        private const int ThreadStartupTimeOut = 5000;
        private const int ThreadExitTimeOut = 30000;

        protected IRSASystem RSASys;
        protected InstrumentStateDatabase isdb;
        protected RecordSetCollection recordSets;

        // whatever I'm hooked up to
        protected ClientList clientList;

        // exclusive access to source
        protected SourceLock sourceLock;
        protected SourceLock suspendLock;

        // data
        protected IRecord newRecord;    // freshly acquired record
        protected int newRecordID;          // new record's new recordID
        protected int currentRecordSetID;   // the recordSet ID of this record
        protected int newRecordSettingsVersion; // settings version of acquisition
        protected DataReadyReason dataReadyReason;  

        protected SourceRecordSet sourceRecordSet; // current want to fire recordset

        private ArrayList suspendedReasons;
        private Thread workerThread;                // source work thread

        // source worker thread startup
        protected AutoResetEvent sourceWorkerStarted = new AutoResetEvent(false);

        protected bool isInitialized;
        protected bool isDisposed;
        protected bool controllingHardware;

        protected bool fireDataReady = true;  // true indicates needs to be fired

        private int multipleAcquisitionsFirstRecord;

        // compress number of analysis reanalyses into a single analysis after record ready
        private int reanalysisCount;

        private int dataSourceRegistrations;

        // Holds record set TV and size for records set trigger value changes before analysis is connected.
        private Dictionary<Identifier, RecordSetInformation> m_notConnectedAnalysisBeginRecordSizes =
            new Dictionary<Identifier, RecordSetInformation>();

        protected bool MultipleAcquisitionsFirstRecord
        {
            get
            {
                // CompareExchange with equal comparand and value is used as an atomic read of the
                // flag. Any value other than 1 counts as false.
                if (System.Threading.Interlocked.CompareExchange(
                    ref multipleAcquisitionsFirstRecord,
                    0, 0) != 1)
                {
                    return false;
                }

                return true;
            }

            set
            {
                System.Threading.Interlocked.Exchange(
                    ref multipleAcquisitionsFirstRecord,
                    value ? 1 : 0);
            }

        }

        private class RecordSetInformation
        {
            public RecordSetInformation(
                string measurementId,
                int recordSetSize)
            {
                MeasurementId = measurementId;
                RecordSetSize = recordSetSize;
            }
            public string MeasurementId { get; set; }
            public int RecordSetSize { get; set; }

        }

        protected abstract ISourceSettings CreateSettingsObject(Identifier analysisId);

        #endregion Protected members

        #region Private members

        Identifier id;

        IAcquisitionSourceInformation info;
        IDataSourceInformation dataSourceInfo;

        // cell management
        CellArchive m_cellArchive;

        protected AnalysisRegisterDelegate analysisRegisterDelegate;
        protected AnalysisUnRegisterDelegate analysisUnRegisterDelegate;

        # endregion Private Members

        #region Public Methods

        public SourceBase(IRSASystem sys, InstrumentStateDatabase isdb)
        {
            RSASys = sys;
            this.isdb = isdb;

            m_cellArchive = new CellArchive();  // this class should be static

            sourceLock = new SourceLock();
            suspendLock = new SourceLock();
            suspendedReasons = new ArrayList(11);
        }

        protected void SetInfo(AcqSourceInfo aSi)
        {
            info = aSi;
        }

        bool ToControlHardware(bool control)
        {
            return control;
        }

        protected void SetDataSourceInfo(DataSourceInfo info)
        {
            dataSourceInfo = info;
        }

        protected bool ControllingHardware
        {
            get
            {
                bool retval;

                lock (sourceLock)
                {
                    retval = controllingHardware;
                }
                return retval;
            }

            set
            {
                lock (sourceLock)
                {
                    controllingHardware = value;
                }
            }
        }

        protected bool OkToAccessHW()
        {
            return ControllingHardware && !SM_Suspended;
        }

        protected bool OkToAccessHWDuringSuspend()
        {
            return ControllingHardware;
        }

        public bool Running
        {
            get
            {
                return SM_Running;
            }
        }

        protected void FireRunStarted()
        {
            clientList.FireRunStarted();
            if (RunStarted != null)
                RunStarted(this, EventArgs.Empty);
        }
        protected void FireDataReady(SourceRecordSet recordSet, int curSV, IRecord record, DataReadyReason reason)
        {
            // When fireDataReady is false, nothing is sent and RecordSetReadyFired stays unset for
            // the set.
            if (fireDataReady)
            {
                SrcDataReadyEventArgs args;
                if (record != null)
                {
                    args = new SrcDataReadyEventArgs(this, curSV,
                        recordSet.ID,
                        record.ID,
                        reason,
                        record.Length,
                        record.PreAcquisitionLength,
                        record.PostAcquisitionLength,
                        record.TriggerPosition,
                        record.Timestamp);
                }
                else
                {
                    // default args for null record
                    args = new SrcDataReadyEventArgs(this, curSV,
                        recordSet.ID,
                        -1,
                        reason,
                        (double)0.0,
                        (double)0.0,
                        (double)0.0,
                        (decimal)0,
                        new TimeStamp(0));
                }
                clientList.FireDataReady(args);
                // record the fact that we fired this recordset ready event
                // this assumes that the client list was successfully notified
                if ((reason & DataReadyReason.RecordSetComplete) != 0)
                {
                    recordSet.RecordSetReadyFired = true;
                }

            }
        }
        protected void FireRunStopped()
        {
            clientList.FireRunStopped();
            if (RunStopped != null)
                RunStopped(this, EventArgs.Empty);
        }

        #endregion Public Methods

        #region ISource Members

        public ISourceEvents Register(IAnalysisInternal analysis)
        {
            Registration reg = null;
            bool hasClient = false;

            // An analysis already in the list gets back its existing registration and events
            // object. Only a new analysis gets a new settings object.
            lock (this)
            {
                hasClient = clientList.Contains(analysis.ID);
                if (hasClient)
                {
                    // returns same events object that was created on behalf of this client
                    reg = clientList.GetRegistration(analysis.ID);
                }
            }

            if (hasClient == false)
            {
                // secondary only uses secondary settings objects, primary settings objects are created by the real primary only
                reg = new Registration(analysis, CreateSettingsObject(analysis.ID));
            }

            // we need to register for InstrumentStateDatabase notifies here, we will unregister in the worker thread
            isdb.RegisterForNotifies();

            // hook up client
            clientList.Add(analysis.ID, reg);

            // listen for primary analysis changes
            analysis.PrimaryAnalysisChanged += PrimaryAnalysisChangedEventHandler;

            DerivedRegister(analysis.ID);

            if (analysisRegisterDelegate != null)
            {
                analysisRegisterDelegate(analysis.ID, info.SourceType);
            }

            // Acquisition starts from here only when data ready clients exist and the source is
            // running, not acquiring and not suspended.
            bool wasWaiting = clientList.NumberDataReadyClients > 0;
            if (wasWaiting && SM_Running && !SM_Acquiring && !SM_Suspended)
            {
                TimeToAcquire();
            }

            if (clientList.AnySettingsConnected() == false)
            {
                TimeToConnectSettings();
            }

            return reg.ISourceEvents;
        }

        public void UnRegister(Identifier id)
        {
            UnRegister(id, false);
        }

        // used internally by derived classes
        private void UnRegister(Identifier id, bool dataSource)
        {
            if (isDisposed)
            {
                return;
            }

            // not connected; nothing to do
            if (clientList.Contains(id) == false)
            {
                return;
            }

            lock (this)
            {
                // plug and unplug analysis into registration object
                Registration reg = clientList.GetRegistration(id);
                bool tellToStopAcquisition = false;

                // A data source unregister that leaves no data source registrations stops a
                // running source with abort.
                if( this.SB_DataSourceRegistrations <= 0 ) // if the cores data source has been removed
                {                    
                    if (dataSource == true) // if the operation is currently a datasource operation
                    {
                        if (this.SM_Running == true) // if the source is running
                        {
                            this.TimeToStopSource(true);
                        }
                    }
                }

                // Unhooking, the derived hook and the unregister delegate run only for the last
                // reference. Settings are reconnected only when that last reference was connected.
                bool lastReference = reg.ReferenceCount <= 1;
                bool wasConnected = reg.SettingsConnected;
                if (lastReference)
                {
                    if (wasConnected && SM_Running)
                    {
                        tellToStopAcquisition = true;
                    }

                    // unhook primary analysis changes
                    IAnalysisInternal analysis = reg.Analysis;
                    analysis.PrimaryAnalysisChanged -= PrimaryAnalysisChangedEventHandler;

                    DerivedUnregister(id);
                    if (analysisUnRegisterDelegate != null)
                    {
                        analysisUnRegisterDelegate(analysis.ID, info.SourceType);
                    }

                }

                // The stop is sent before the client is removed from the list.
                if (tellToStopAcquisition)
                {
                    TimeToStopSource(true);
                }

                clientList.Remove(id);

                if (wasConnected)
                {

                    // if this was the last one, then we need to tell the Source that settings are connected and interesting
                    if (lastReference)
                    {
                        TimeToConnectSettings();
                    }
                }

            }
        }

        public virtual bool Run(Identifier id, bool resume)
        {
            lock (this)
            {
                // Run on a source that is already running returns true and ignores the resume
                // flag.
                if (SM_Running)
                {
                    return SM_Running;
                }

                if (clientList.Contains(id) == false)
                {
                    return false;
                }

                if (clientList.AnySettingsConnected() == false)
                {
                    TimeToConnectSettings();
                }

                TimeToRun(resume);

                // returns true if source start is successful otherwise false
                return SM_Running;
            }
        }

        public int ReanalysisCount
        {
            get
            {
                // An atomic read done the same way, by a compare-exchange that never writes.
                return Interlocked.CompareExchange(ref reanalysisCount, 0, 0);
            }

            set
            {
                Interlocked.Exchange(ref reanalysisCount, value);
            }
        }

        protected int SB_DataSourceRegistrations
        {
            get
            {
                return Interlocked.CompareExchange(ref dataSourceRegistrations, 0, 0);
            }

            set
            {
                Interlocked.Exchange(ref dataSourceRegistrations, value);
            }
        }

        protected int Increment_SB_DataSourceRegistrations()
        {
            return Interlocked.Increment(ref dataSourceRegistrations);
        }

        protected int Decrement_SB_DataSourceRegistrations()
        {
            return Interlocked.Decrement(ref dataSourceRegistrations);
        }
        public void FinishedWithData(Identifier id)
        {
            // A FWD from a client that is not waited on is ignored, so duplicate or late calls do
            // not move the state machine on.
            if (clientList.WaitingForFWDFromClient(id) == false)
            {
                return;
            }

            clientList.FinishedWithData(id);

            if (clientList.AllClientsFWD())
            {
                if (SM_State == SourceState.WaitForFinishedWithData)
                {
                    // Acquisition is marked as running again before the worker continues, but only
                    // when this source holds the hardware and is running.
                    if (ControllingHardware && SM_Running && !SM_Acquiring)
                    {
                        SM_Acquiring = true;
                    }

                    TimeToContinue();
                }
            }
        }

        public virtual bool Stop(Identifier id, bool abort)
        {
            lock (this)
            {
                // Stop on a source that was never started reports success without doing anything.
                if( (SM_Running == false) && (SM_WasStopped == false) )
                {
                    return true; // no point in stopping if source hasn't been started
                }

                // A non-abort stop is ignored while a stop is already pending, but an abort can
                // still follow a plain stop.
                if ( (SM_Running == false && SM_Aborting == true) 
                    || (SM_Running == false && SM_WasStopped == true && abort == false))
                {
                    return true; // we're already in the process of being aborted
                }

                if (clientList.Contains(id) == false)
                {
                    return false;
                }

                // second parameter is "abort" from the source's point of view; so this will kill it no matter who is stopping it
                TimeToStopSource(abort);
                clientList.FinishedWithData(id);
                return true;
            }
        }

        // only during onrun
        public IRecordSetCollection GetDataSetObject()
        {
            return recordSets;
        }

        public ISourceSettings GetSourceSettingsObject(Identifier id)
        {
            if (clientList.Contains(id) == false)
            {
                return null;
            }

            Registration reg = clientList.GetRegistration(id);

            // don't ref count
            // cast to interface so we don't accidently give them the writeable reference
            ISourceSettings retval = (ISourceSettings)reg.ISS;

            return retval;
        }

        public ISourceEvents GetSourceEventsObject(Identifier id)
        {
            if (clientList.Contains(id) == false)
            {
                return null;
            }

            Registration reg = clientList.GetRegistration(id);

            // don't ref count
            ISourceEvents retval = (ISourceEvents)reg.ISourceEvents;

            return retval;
        }

        public void BeginRecordSet(Identifier id, string measurementId, int recordSetSize, bool multipleAcquisitionsFirstRecord)
        {
            MultipleAcquisitionsFirstRecord = multipleAcquisitionsFirstRecord;
            // Only the connected analysis can begin a record set right away. For any other id the
            // begin is held, and ConnectSettings replays it once that analysis connects.
            if (clientList.GetConnectedAnalysisId() == id)
            {
                InternalBeginRecordSet(measurementId, recordSetSize);    
            }
            else
            {
                // Waiting for analysis to be connected before sending record to analysis.
                // Hold trigger value and record size until analysis has connected.
                AddCachedRecordSetSize(id, measurementId, recordSetSize);
            }
        }

        /// <summary>
        /// Sets the number of records in the recordset in progress
        /// </summary>
        /// <param name="id">analysis identifier</param>
        /// <param name="recordSetNumber">record set identifier</param>
        public void EndRecordSet(Identifier id, int recordSetNumber)
        {
            if (clientList.GetConnectedAnalysisId() == id)
            {
                InternalEndRecordSet(recordSetNumber);
            }
        }

        /// <summary>
        /// Remove cached record set to send to now connected analysis.
        /// </summary>
        /// <param name="id">Analysis identifier</param>
        /// <param name="measurementId">Cached measurement id.</param>
        /// <returns>Returns the cached record set size, or 0 if nothing was cached.</returns>
        private int RemoveCachedRecordSetSize(Identifier id, out string measurementId)
        {
            int removedSize = 0;
            measurementId = string.Empty;
            // Returns size 0 and an empty measurement id when nothing is cached. Callers treat a
            // size of 0 as nothing to replay.
            if (id != null && m_notConnectedAnalysisBeginRecordSizes.ContainsKey(id))
            {
                RecordSetInformation recordSetInformation = m_notConnectedAnalysisBeginRecordSizes[id];
                m_notConnectedAnalysisBeginRecordSizes.Remove(id);
                removedSize = recordSetInformation.RecordSetSize;
                measurementId = recordSetInformation.MeasurementId;
            }
            return removedSize;
        }

        /// <summary>
        /// Add record set size for unconnected analysis.
        /// </summary>
        /// <param name="id">Analysis identifier that does not yet have data ready.</param>
        /// <param name="measurementId">MeasurementId of the record set.</param>
        /// <param name="recordSetSize">Record set size for unconnected record set.</param>
        private void AddCachedRecordSetSize(Identifier id, string measurementId, int recordSetSize)
        {
            // remove any cached trigger value if trigger value has already been cached
            if (id != null)
            {
                string leftOverMeasurementId;
                RemoveCachedRecordSetSize(id, out leftOverMeasurementId);

                m_notConnectedAnalysisBeginRecordSizes.Add(id, new RecordSetInformation(measurementId, recordSetSize));
            }
        }

        #endregion ISource Members

        #region IDataSource Members

        IDataSourceEvents IDataSource.Register(IAnalysisInternal analysis)
        {
            ISourceEvents retval = Register(analysis);
            Increment_SB_DataSourceRegistrations();
            return retval as IDataSourceEvents;
        }

        void IDataSource.UnRegister(Identifier ID)
        {
           // The count is clamped at zero, so extra unregisters cannot push it below zero.
           if( Decrement_SB_DataSourceRegistrations() < 0 )
           {
               SB_DataSourceRegistrations = 0; // should not be able to set this to a negative value
           }

           UnRegister(ID, true);
        }

        public int InstanceNumber
        {
            get { return 0; }
        }

        bool active = true;
        public bool Active { get { return active; } }

        Identifier IDataSource.ID
        {
            get
            {
                return id;
            }
        }

        public IAcquisitionSource ParentSource
        {
            get
            {
                return this;
            }
        }

        public IDataSourceEvents GetEventsObject(Identifier analysisId)
        {
            ISourceEvents retval = GetSourceEventsObject(analysisId);
            return retval as IDataSourceEvents;
        }

        public event EventHandler ActiveChanged;

        IDataSourceInformation IDataSource.Info
        {
            get
            {
                return dataSourceInfo;
            }
        }

        public void RegisterAnalysis(IAnalysisInternal analysis)
        {
            ((ISource)this).Register(analysis);
        }

        public void UnRegisterAnalysis(Identifier analysisId)
        {
            ((ISource)this).UnRegister(analysisId);
        }

        public IDataSource GetDataSourceObject(string type, int index)
        {

            return this;

        }

        #endregion IDataSource Members

        #region IAcquisitionSource Members

        public IAcquisitionSourceInformation Info
        {
            get { return info; }
        }

        #endregion IAcquisitionSource Members

        public Identifier ID
        {
            get
            {
                return id;
            }
        }

        public void SetIdentifier(Identifier ID)
        {
            id = ID;
            SM_AssociatedSourceID = ID;// so the state machine has access by ID
        }

        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            if (isDisposed)
            {
                throw new System.ApplicationException("Source : isDisposed");
            }

            clientList = new ClientList(this, this.ID);

            if (!DerivedInitialization())
            {
                throw new System.ApplicationException("Source : Unable to perform DerivedInitialization");
            }

            // start the worker thread
            workerThread = new Thread(new ThreadStart(SourceWorker));
            ManagedThreads.Threads.Add(workerThread);

            workerThread.Start();

            // If the worker does not reach setup within 5 seconds, an error is fired, the thread
            // is aborted, and isInitialized stays false.
            if (!sourceWorkerStarted.WaitOne(ThreadStartupTimeOut, false))
            {
                new Error("Unable to start source thread(s)", "Source", 117).Fire(null);
                workerThread.Abort();
                return;
            }

            isInitialized = true;
            isDisposed = false;
        }

        public void SetControlHardware(bool control)
        {
            // toggle them
            lock (this)
            {
                if (ControllingHardware == control)
                {
                    return;
                }

                if (ControllingHardware) // was true and shutting it down
                {
                    // When the source is not suspended, SM_Aborting and a confirmed stop drive the
                    // state machine out of whatever state it is in. This call blocks until the
                    // worker reaches setup. When the source is suspended, only an unconfirmed stop
                    // is sent, and the machine is left in setup ready for the resume.
                    if (SM_Suspended == false)
                    {
                        // this is somewhat of a hack but is necessary to kick the state machine out of capture if the source
                        // is suspended.  If we're not suspended, the correct behavior is for the state machine to abort from wherever
                        // it's currently at.
                        SM_Aborting = true;
                        TimeToStopAcq(true);
                    }
                    else
                    {
                        // put the state machine into setup in anticipation of a resume
                        TimeToStopAcq(false);
                    }
                    // The flag is cleared only after the stop has been handed to the worker, so
                    // code that checks ControllingHardware still sees hardware access as allowed
                    // until then.
                    ControllingHardware = control; // set this after we've told the manager
                }
                else
                {
                    // The flag is set before the settings are updated, so UpdateSettings and any
                    // acquisition that starts next see this source as the hardware controller.
                    ControllingHardware = control;

                    // control from hardware or from client
                    ISettingsInternal setting = // yes we really need the internal interface
                        clientList.GetConnectedSettings() as ISettingsInternal;
                    if (setting != null)
                    {
                        setting.UpdateSettings(control);

                        if (SM_Running && !SM_Acquiring && !SM_Suspended)
                        {
                            TimeToAcquire();
                        }
                    }
                }

            }
        }

        public bool GetControlHardware()
        {
            return ControllingHardware;
        }


        public IDataSource GetDataSourceObject()
        {
            return this;
        }

        public ISource GetSourceObject()
        {
            return this;
        }

        public virtual string HardwareIdentifier 
        {
            get 
            {
                return "" ;
            }
        }

        public void Save(Identifier analysisId, System.Xml.XmlWriter writer, SaveSubset saveWhat)
        {
            Registration reg = clientList.GetRegistration(analysisId);
            if (reg == null)
                return;
            if (reg.ISettingsInternal.PersistentCells != null)
            {
                // The cells are written inside a database transaction, so the archive is taken
                // from one consistent state.
                using (isdb.BeginTransaction())
                {
                    m_cellArchive.SaveCells(writer,
                        (Cell)(reg.ISettingsInternal).PersistentCells,
                        saveWhat);
                }
            }
        }

        public void Restore(Identifier analysisId, System.Xml.XmlReader reader, SaveSubset restoreWhat)
        {
            Registration reg = clientList.GetRegistration(analysisId);
            if (reg == null)
                return;
            if (reg.ISettingsInternal.PersistentCells != null)
            {
                FindSpec fs = new FindSpec(FindSpec.PathSeparator,
                    ((Cell)reg.ISettingsInternal.PersistentCells).Name);
                using (isdb.BeginTransaction())
                {
                    m_cellArchive.RestoreCell(reader,
                        (Cell)(reg.ISettingsInternal).PersistentCells,
                        fs, restoreWhat);
                }
                // After a restore the settings are pushed with the current hardware control state,
                // so the restored values reach the hardware only when this source holds it.
                reg.ISettingsInternal.UpdateSettings(ControllingHardware);
            }
        }

        public void Default(Identifier analysisId)
        {
            // Restoring with a null reader applies the defaults for attributes and settings.
            Restore(analysisId, null,
                (SaveSubset)((int)SaveSubset.Attributes + (int)SaveSubset.Settings));
        }

        public event EventHandler RunStarted;
        public event EventHandler RunStopped;

        public override void Dispose()
        {
            base.Dispose();

            clientList.RemoveAll();

            if (SM_Running)
            {
                TimeToStopSource(true);
            }

            // Calling Dispose again, or before Initialize, throws. The stop and base disposal
            // above have already run by then.
            if (!isInitialized || isDisposed)
            {
                throw new System.ApplicationException("Source is: !isInitialized || isDisposed");
            }

            if (!isDisposed && isInitialized)
            {
                if (recordSets != null)
                {
                    recordSets.Dispose();
                    recordSets = null;
                }
                clientList.RemoveAll();

                TimeToShutdownSource();

                DerivedDispose();

                isInitialized = false;
                isDisposed = true;
            }
        }

        private void PrimaryAnalysisChangedEventHandler(object sender, EventArgs e)
        {
            IAnalysisInternal analysis = sender as IAnalysisInternal;
            if (analysis != null && analysis.PrimaryAnalysis)
            {
                TimeToConnectSettings();
            }
        }

        protected virtual void DerivedConnectSettings()
        {
        }

        /// <summary>
        /// Override in the derived class when the source is initialized
        /// </summary>
        protected virtual bool DerivedInitialization()
        {
            return true;
        }

        /// <summary>
        /// Override in derived class when source is Disposed
        /// </summary>
        protected virtual void DerivedDispose()
        {
        }

        protected virtual void DerivedRegister(Identifier id)
        {
        }

        protected virtual void DerivedResume(SuspendChangeReason reason)
        {

        }

        protected virtual void DerivedSuspend(SuspendChangeReason reason)
        {

        }

        protected virtual void DerivedUnregister(Identifier id)
        {
        }

        #region Events

        protected void TimeToAcquire()
        {
            if (!SM_Acquiring)
            {
                SM_Acquiring = true;
                sourceStartAcq.Set();
            }
            else
            {
                sourceStartAcq.Set();
            }
        }

        private void TimeToConnectSettings()
        {
            sourceConnectSettings.Set();
        }

        private void TimeToContinue()
        {
            sourceContinue.Set();
        }

        protected void TimeToProcessChangedSettings()
        {
            SM_SettingsChanged = true;
            sourceSettingsChanged.Set();
        }

        protected void TimeToResume(SuspendChangeReason reason)
        {

            // Resume only clears the given reason. The source leaves the suspended state only when
            // the last reason is gone. For example, with two reasons held, the first resume keeps
            // SM_Suspended true and the second one clears it.
            if ( SM_Suspended == true)
            {
                RemoveSuspendedReason(reason);
                DerivedResume(reason);

                if ( IsSourceSuspended() == true)
                {
                    return;
                }

                SM_Suspended = false;

                // After a resume, a running source that controls the hardware restarts
                // acquisition. A source that is not running but controls the hardware reapplies
                // the settings instead. Without hardware control, neither happens.
                if ( SM_Running == true && ControllingHardware == true )
                {
                    TimeToAcquire();
                }

                if ( SM_Running == false && ControllingHardware == true )
                {
                    TimeToProcessChangedSettings();
                }
            }

        }

        private void TimeToRun(bool resuming)
        {
            SM_Running = true;
            SM_Resuming = resuming;
            SM_WasStarted = true;
            SM_WasStopped = false;
            SM_Aborting = false;

            // Acquisition starts at once only when this source holds the hardware and every client
            // has finished with its data. Otherwise it waits for FinishedWithData or
            // SetControlHardware.
            if (ControllingHardware && clientList.AllClientsFWD())
            {
                TimeToAcquire();
            }
        }

        private void TimeToShutdownSource()
        {
            // force worker loop to terminate on its own time
            sourceShutdown.Set();

            // timeout
            if (!workerThread.Join(ThreadExitTimeOut))
            {
                // seems to be blocked somewhere
                workerThread.Abort();
            }

            ManagedThreads.Threads.Remove(workerThread);
        }

        protected void TimeToStopSource(bool abort)
        {
            SM_Running = false;
            // Once SM_Aborting is true, a later non-abort stop leaves it true. Only TimeToRun
            // clears it again.
            if (SM_Aborting == false)
            {
                SM_Aborting = abort;
            }
            SM_WasStopped = true;
            SM_WasStarted = false;

            // The stop is not confirmed here, so this call never waits for the worker. Dispose and
            // UnRegister can call it while they hold locks.
            TimeToStopAcq(false);
        }

        protected void TimeToStopWOSignalSource()
        {
            SM_Running = false;
            SM_Acquiring = false;
            FireRunStopped();
        }

        protected void TimeToStopAcq(bool waitForConfirm)
        {
            // The setup event is reset before the stop is signalled, so a wait further down cannot
            // be released by an older setup signal.
            sourceInSetupState.Reset();
            SM_Acquiring = false;

            if (waitForConfirm)
            {
                SM_ConfirmInSetup = true;
            }

            // send it
            sourceStopAcq.Set();

            // block until we hear back; in most cases this won't be necessary -- just pay attention to SM_Acquiring 
            // and periodically check if it has completed
            if (waitForConfirm)
            {
                // This wait has no timeout. If it is called on the worker thread itself, or while
                // the worker cannot reach setup, the caller hangs.
                sourceInSetupState.WaitOne();
            }
        }

        protected void TimeToSuspend(SuspendChangeReason reason, bool waitForConfirm)
        {
            lock(suspendLock)
            {
                DerivedSuspend(reason);

                // A source that is already suspended only records the extra reason. The worker is
                // signalled only on the change from running to suspended, so a second reason costs
                // no extra round trip.
                if ( SM_Suspended == false )
                {
                    if (waitForConfirm == true)
                    {
                        AddSuspendedReason(reason);
                        sourceInSetupState.Reset();
                        sourceSuspendActionCompleted.Reset();
                        // SM_Suspended comes from the whole reason set, not from this one call: it
                        // turns true only once at least one reason is held. The reason is added
                        // just before this line, so the count is at least one here.
                        SM_Suspended = IsSourceSuspended();
                        SM_ConfirmInSetup = true;

                        sourceSuspendChanged.Set();

                        // block until we hear back; the run-time thread will
                        // signal us in one of two ways: with a setup state or
                        // with a sourceStopAction completed.  
                        if (SM_ConfirmInSetup)
                        {
                            // set mutexs WaitAny
                            WaitHandle[] mutexs = { sourceInSetupState, sourceSuspendActionCompleted };
                            // WaitAny returns on whichever event the worker signals first, the
                            // setup state or the suspend action completed. It has no timeout, so
                            // this call blocks the caller until the worker answers.
                            WaitHandle.WaitAny(mutexs);
                        }
                    }
                    else
                    {
                        AddSuspendedReason(reason);
                        SM_Suspended = IsSourceSuspended();
                    }
                }
                else
                {
                    AddSuspendedReason(reason);
                }
            }
        }

        #endregion Events

        protected virtual void SourceWorker()
        {
            // Initialize the clients contect
            ClientContext.Initialize();

            // we need to register for InstrumentStateDatabase notifies
            isdb.RegisterForNotifies();

            try
            {
                RunStateMachine();
            }
            catch (ThreadAbortException)
            {
                // Thread has been aborted RST and break out of loop to end thread.
                System.Threading.Thread.ResetAbort();
            }
            catch (Exception orig)
            {
                new Error(orig, 117, "Unhandled source exception").Fire(null);
            }

            isdb.UnregisterForNotifies();
        }

        #region SourceStateMachine methods

        protected override void Stopped()
        {
            // isn't automatically fired; we have to do this
            if (SM_WasStopped)
            {
                FireRunStopped();
            }

            base.Stopped();
        }

        // fires run started event
        protected override void Started()
        {
            // we don't want to fire the start event until the capture has completely finished aborting from the previous run
            if (SM_WasStarted)
            {
                FireRunStarted();
            }

            base.Started();
        }

        protected override void WorkerOnEnterState(SourceState state)
        {
            base.WorkerOnEnterState(state);

            if (state == SourceState.Setup)
            {
                // we do this here because some states (Suspend) could be kicked back to Setup, we only want to do this the first time
                // through
                sourceWorkerStarted.Set();
            }
        }

        protected override bool ConnectSettings()
        {
            if (clientList.CheckSettingsConnection())
            {
                // not the first time (since ControllingHardware only reads during
                // Start)
                if (SM_Running && !SM_Acquiring && ControllingHardware)
                {
                    SM_Acquiring = true;
                }

                // In ConnectSettings, so SM_State exists.
                DerivedConnectSettings();
            }

            // Connect settings fires when a new analysis is connected.
            // Check for connected analysis and fire begin has not been sent
            // to this analysis, and the cached trigger value is the correct frequency TV.
            Identifier analysisId = this.clientList.GetConnectedAnalysisId();
            string measurementId;
            int cachedRecordSetSize = RemoveCachedRecordSetSize(analysisId, out measurementId);

            // A cached begin is replayed only when its size is positive, and it is removed from
            // the cache whether or not it is replayed.
            if (cachedRecordSetSize > 0)
            {
                InternalBeginRecordSet(measurementId, cachedRecordSetSize);
            }

            return true;
        }

        protected override SourceState Setup()
        {
            return SM_WaitForEvents(waitEventsForSetup);
        }

        protected virtual bool DerivedStartAcquisition()
        {
            return true;
        }

        protected override bool StartAcquisition()
        {
            sourceStartAcq.Reset();

            return DerivedStartAcquisition();
        }

        protected override bool PrepareData()
        {
            if (newRecord == null)
            {
                return false;
            }

            dataReadyReason = DataReadyReason.NewRecord;

            sourceRecordSet = recordSets.InternalGetLatestRecordSet();
            if (sourceRecordSet == null)
            {
                // If no record set was begun, the record goes into a new one-record set with no
                // measurement id. That set completes at once, and the data ready reason then
                // includes RecordSetReady.
                InternalBeginRecordSet(null, 1);
                sourceRecordSet = recordSets.InternalGetLatestRecordSet();
            }

            // A completed set is never added to. Another record of the same measurement starts a
            // fresh set of size 1.
            if (sourceRecordSet.Completed)
            {
                InternalBeginRecordSet(sourceRecordSet.MeasurementId, 1);
                sourceRecordSet = recordSets.InternalGetLatestRecordSet();
            }

            newRecordID = sourceRecordSet.Insert(newRecord);
            currentRecordSetID = sourceRecordSet.ID;
            // The record that fills the set adds RecordSetReady to the reason. Earlier records in
            // the set fire only RecordReady.
            if (sourceRecordSet.Completed)
            {
                dataReadyReason |= DataReadyReason.RecordSetComplete;
            }

            return true;
        }

        protected override bool DataReady()
        {
            if (newRecord == null)
            {
                return false;
            }
            // we are about to fire the dataready event; need to get ready to handle FWDs
            clientList.SetActiveFWDClients();
            FireDataReady(sourceRecordSet, newRecordSettingsVersion, newRecord, dataReadyReason);
            return true;
        }

        protected override SourceState WaitForFinishedWithData()
        {
            SourceState retval;

            // loop until somewhere else kicks us out
            do
            {
                retval = SM_WaitForEvents(waitEventsForWaitForFinishedWithData);
            } while (retval == SourceState.WaitForFinishedWithData);

            // clear FWD states for all active clients for next go-around
            if (retval != SourceState.WaitForFinishedWithData)
            {
                // The FWD states are cleared before leaving, so the next DataReady starts from a
                // clean set of clients.
                clientList.ClearAllFWDClients();
            }

            return retval;
        }

        #endregion SourceStateMachine methods

        protected int InternalBeginRecordSet(string measurementId, int recordSetSize)
        {
            SourceRecordSet recordSet = recordSets.InternalGetLatestRecordSet();
            if (recordSet != null)
            {   
                /* If this existing record set already has records in it, then we
                   are going to start another record set of the same frequency; this
                   might happen during multiple acquisitions.  */
                if (recordSet.NumRecords > 0)
                {
                    InternalEndRecordSet(recordSet.ID);
                    recordSets.AddRecordSet(measurementId, recordSetSize);                   
                }
                else // no records
                {
                    // If we already started a record set for this trigger value, update size.
                    recordSet.SetMeasurementId(measurementId);
                    recordSet.SetSize(recordSetSize);
                }
                // When the existing set already holds records, this returns the id of the set that
                // was just closed, not the one newly added.
                return recordSet.ID;
            }

            recordSet = recordSets.AddRecordSet(measurementId, recordSetSize);
            return recordSet.ID;
        }


        /// <summary>
        /// Sets the record set size for a record set in progress
        /// </summary>
        /// <param name="recordSetNumber">ID for record set to change</param>
        protected void InternalEndRecordSet(int recordSetNumber)
        {
            SourceRecordSet recordSet = recordSets.InternalGetRecordSet(recordSetNumber);
            if (recordSet != null)
            {
                if (recordSet.NumRecords > 0)
                {
                    // The size is cut down to the records actually received. For example, a set
                    // begun with size 10 that holds 4 records becomes a completed set of 4.
                    recordSet.SetSize(recordSet.NumRecords);
                    // Clients only learn about a shortened set through this explicit set-ready
                    // event, with a null record and settings version -1. The RecordSetReadyFired
                    // flag keeps it from being sent twice.
                    if (!recordSet.RecordSetReadyFired)
                    {
                        // the analysis is not listening as the record ready event did not include so it never know it recordset is ready
                        FireDataReady(recordSet, -1, null, DataReadyReason.RecordSetComplete);
                    }
                }
            }
        }

        protected void AddSuspendedReason(SuspendChangeReason reason)
        {
            lock (suspendedReasons.SyncRoot)
            {
                try
                {
                    // The list holds each reason at most once. Resume removes one entry per
                    // reason, so a duplicate would keep the source suspended after every reason
                    // had been resumed.
                    foreach (SuspendChangeReason sr in suspendedReasons)
                    {
                        if (sr == reason) // already have it
                        {
                            return;
                        }
                    }
                    suspendedReasons.Add(reason);
                }
                catch (Exception e)
                {
                    throw new ApplicationException("SourceBase - Unable to add new SuspendChangeReason",e);
                }
            }
        }

        protected void RemoveSuspendedReason(SuspendChangeReason reason)
        {
            lock (suspendedReasons.SyncRoot)
            {
                try
                {
                    // Returning right after Remove matters here. If the loop went on over the
                    // changed ArrayList, the enumerator would throw.
                    foreach (SuspendChangeReason sr in suspendedReasons)
                    {
                        if (sr == reason)
                        {
                            suspendedReasons.Remove(sr);
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException("SourceBase - Unable to remove SuspendChangeReason", e);
                }
            }
        }

        protected bool SuspendedReasonIncludes(SuspendChangeReason reason)
        {
            lock (suspendedReasons.SyncRoot)
            {
                try
                {
                    foreach (SuspendChangeReason sr in suspendedReasons)
                    {
                        if (sr == reason)
                        {
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException("SourceBase - Unable to find reason",e);
                }
            }
            return false;
        }

        private bool IsSourceSuspended()
        {
            lock (suspendedReasons.SyncRoot)
            {
                try
                {
                    return suspendedReasons.Count > 0;
                }
                catch (Exception e)
                {
                    throw new ApplicationException("SourceBase - Unable to access SuspendChangeReason", e);
                }
            }
        }

        protected void SetActive(bool active)
        {
            if (this.active != active)
            {
                this.active = active;
                if (ActiveChanged != null)
                    ActiveChanged(this, EventArgs.Empty);
            }
        }
    }
}
