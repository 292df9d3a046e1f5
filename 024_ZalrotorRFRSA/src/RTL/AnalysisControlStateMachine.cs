using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL {
    /// <summary>
    /// Base class for the Analysis Control State Machine (ACSM).  Derived classes must provide
    /// the remainder of the functionality for the state machine.
    /// </summary>
    public class AnalysisControlStateMachine : ControlStateMachine,  IProvideTimeContext
    {
        /// <summary>
        /// Settings version starts at -1, the same value GetSourceSettingsVersion returns for a
        /// source that is not connected.
        /// </summary>
        public AnalysisControlStateMachine()
        {
            m_settingsVersion = -1;
        }

        #region Public properties
        public virtual IBooleanParameter RunStopParameter
        {
            get { return m_runParameter; }
            set { m_runParameter = value; }
        }

        public virtual IBooleanParameter SuspendParameter
        {
            get { return m_suspendParameter; }
            set { m_suspendParameter = value; }
        }

        public virtual IBooleanParameter ResumeParameter
        {
            get { return m_resumeParameter; }
            set { m_resumeParameter = value; }
        }

        public virtual IBooleanParameter AbortParameter
        {
            get { return m_abortParameter; }
            set { m_abortParameter = value; }
        }

        public virtual IBooleanParameter SingleShotParameter
        {
            get { return m_singleShotParameter; }
            set { m_singleShotParameter = value; }
        }

        public virtual IBooleanParameter RefreshHardwareSettingsParameter
        {
            get { return m_updateSettingsParameter; }
            set { m_updateSettingsParameter = value; }
        }

        public virtual IStateDatabase ISDB
        {
            get { return m_isdb; }
            set { m_isdb = value; }
        }

        #endregion

        #region Protected/virtual methods

        protected virtual void ConnectingToSource(SourceInfo srcInfo)
        {
            srcInfo.Settings.InternalSettingsChanged +=
                new System.EventHandler(OnSourceInternalSettingsChanged);
        }

        protected virtual void DisconnectingFromSource(SourceInfo srcInfo)
        {
            srcInfo.Settings.InternalSettingsChanged -=
                new System.EventHandler(OnSourceInternalSettingsChanged);
        }

        /// <summary>
        /// Add the measurement in the parent analysis's state machine thread.
        /// </summary>
        /// <param name="measurement">The measurement to be added.</param>
        /// <param name="makePrimary">If this is the primary measurement.</param>
        protected virtual void OnAddMeasurementHelper(IMeasurementInternal measurement, bool makePrimary)
        {
            if (measurement == null)
                return;

            bool addToCollection = false;
            MeasurementInfo measInfo = null;

            // Temporary lock on measurement collection.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                addToCollection = !m_measurements.ContainsKey(measurement.Type.MeasurementIdentifier);

                if (addToCollection)
                {
                    measInfo = new MeasurementInfo(measurement);
                    m_measurements.Add(measurement.Type.MeasurementIdentifier, measInfo);
                }
            }

            if (addToCollection)
            {
                if (measurement != null)
                    measurement.SetupChanged += OnMeasurementSetupChanged;
                measurement.SetupChangedSetupAndReanalysis += OnSetupChangedSetupAndReanalysis;
                measurement.DataSourcesUsedChanged += OnMeasurementDataSourcesUsedChanged;

                m_measurementsToBeActivated.Add(measInfo);

                if (makePrimary)
                    OnSetPrimaryMeasurement(measurement.Type.MeasurementIdentifier);

                measurement.CreationComplete();
            }
        }

        private void WaitMeasurementActivation(IMeasurementInternal measurement)
        {
            // No timeout: the loop exits only once MeasurementActivationComplete is set for this
            // measurement's identifier.
            while (true)
            {
                if (MeasurementActivated(measurement))
                    break;

                Thread.Sleep(20);
            }
        }

        private bool MeasurementActivated(IMeasurementInternal measurement)
        {
            bool measurementActivated = false;

            MeasurementInfo measInfo;

            // Temporary lock on measurement collection.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (measurement != null
                  && m_measurements.ContainsKey(measurement.Type.MeasurementIdentifier))
                {
                    measInfo = m_measurements[measurement.Type.MeasurementIdentifier];
                    if (measInfo != null)
                        measurementActivated = measInfo.MeasurementActivationComplete;
                }
            }

            return measurementActivated;
        }

        /// <summary>
        /// Remove the measurement in the parent analysis's state machine thread.
        /// </summary>
        /// <param name="measInfo">The measurement information to be removed.</param>
        /// <param name="removeDelegate">The remove delegate.</param>
        /// <param name="defaulting">If this measurement is removed as a part of the default sequence.</param>
        protected virtual void RemoveMeasurementHelper(MeasurementInfo measInfo,
            AddRemoveMeasurement removeDelegate, bool defaulting)
        {
            // Unsubscribe for setup changed events from this measurement.
            measInfo.Measurement.SetupChanged -= OnMeasurementSetupChanged;
            measInfo.Measurement.SetupChangedSetupAndReanalysis -=
                OnSetupChangedSetupAndReanalysis;
            measInfo.Measurement.DataSourcesUsedChanged -= OnMeasurementDataSourcesUsedChanged;

            //Tell acq sources to stop sending the data to the measurement
            DisconnectAcqSourcesFromMeasurement(measInfo);

            //Stop sending data to the measurement
            DisconnectDataSourcesFromMeasurement(measInfo);

            // The primary reference is cleared, but m_primaryMeasurementId keeps the old
            // identifier.
            if (m_primaryMeasurement != null
              && (measInfo.Measurement == m_primaryMeasurement.Measurement))
            {
                m_primaryMeasurement = null;
            }

            // Remove this measurement
            if (removeDelegate != null)
            {
                removeDelegate(Analysis.ID, measInfo.Measurement, defaulting);
            }

            // Forced collection after removal, to release the memory the measurement held.
            System.GC.Collect();

            // Set the readyForSetup flag
            ReadyForSetupFlag = ReadyForSetup();
        }

        /// <summary>
        /// Set the primary measurement in the parent analysis's thread.
        /// </summary>
        /// <param name="measurement">The measurement to be made primary.</param>
        protected virtual void SetPrimaryMeas(IMeasurementInternal measurement)
        {
        }

        /// <summary>
        /// Connecting acqSource to a measurement
        /// </summary>
        /// <param name="measInfo">The measurement info to which the source should get connect.</param>
        /// <param name="srcInfo">The Acq Source information that needs to get connected.</param>
        /// <param name="settings">The acqSource settings.</param>
        protected virtual void ConnectAcqSourceToMeasurement(MeasurementInfo measInfo,
            SourceInfo srcInfo, ISourceSettings settings)
        {
            measInfo.Measurement.AddSource(srcInfo.AcqSource, settings);
        }

        /// <summary>
        /// Disonnect acqSource from a measurement
        /// </summary>
        /// <param name="measInfo">The measurement info to which the source should get connect.</param>
        /// <param name="srcInfo">The Acq Source information that needs to get connected.</param>
        protected virtual void DisconnectAcqSourceFromMeasurement(MeasurementInfo measInfo,
            SourceInfo srcInfo)
        {
            measInfo.Measurement.RemoveSource(srcInfo.AcqSource);
        }

        protected virtual void SourceRunEvent(object sender, System.EventArgs e)
        {
        }

        protected virtual void SourceStopEvent(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The primary is set up first, then the other activated measurements.
        /// measInfoForMemoryFull tracks which measurement was in setup when memory ran out, so the
        /// status condition lands on that measurement.
        /// </summary>
        protected virtual void MeasurementsSetup()
        {
            bool memoryFull;
            MeasurementInfo measInfoForMemoryFull;

            // Temporary lock on measurement collection.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                memoryFull = false;
                measInfoForMemoryFull = null;

                // Catch exceptions that occur not in the measurements' threads.
                try
                {
                    if (m_primaryMeasurement != null)
                    {
                        measInfoForMemoryFull = m_primaryMeasurement;
                        if (m_primaryMeasurement.MeasurementActivated)
                            m_primaryMeasurement.Measurement.Setup();
                    }

                    foreach (KeyValuePair<string, MeasurementInfo> item in m_measurements)
                    {
                        if (item.Value.MeasurementActivated && item.Value != m_primaryMeasurement)
                        {
                            measInfoForMemoryFull = item.Value;
                            item.Value.Measurement.Setup();
                        }
                    }
                }
                catch (System.OutOfMemoryException)
                {
                    memoryFull = true;
                }
                catch (Exception e)
                {
                    // There must be a bug somewhere
                    new Error(e, AcsmNormalCategory).Fire();
                    RunStopParameter.Value = false;
                }

                if (measInfoForMemoryFull != null)
                {
                    if (memoryFull)
                    {
                        // Add an error for this measurement's status bar indicator.
                        measInfoForMemoryFull.MeasStatusConditions.AddStatusCondition(
                            MeasurementsSetupOutOfMemoryErrorStatus);

                        // There was an exception, force a garbage collection to clean up the memory.
                        System.GC.Collect();
                    }
                }
            }
        }

        protected virtual void MeasurementsSetupComplete()
        {
            // Temporary lock on measurement collection.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                // Catch exceptions that occur not in the measurements' threads
                if (m_primaryMeasurement != null
                    && m_primaryMeasurement.MeasurementActivated)
                    m_primaryMeasurement.Measurement.SetupComplete();

                try
                {
                    foreach (KeyValuePair<string, MeasurementInfo> item in m_measurements)
                    {
                        if (item.Value.MeasurementActivated && item.Value != m_primaryMeasurement)
                            item.Value.Measurement.SetupComplete();
                    }
                }
                catch (Exception e)
                {
                    // There must be a bug somewhere
                    new Error(e, AcsmNormalCategory).Fire();
                    RunStopParameter.Value = false;
                }
            }
        }

        /// <summary>
        /// Disable multiple re-analysis for non primary measurements or if the measurement needs multiple acquisitions.
        /// </summary>
        /// <param name="measInfo">The measurement info.</param>
        /// <returns>True if needs to disable multiple reanalysis.</returns>
        protected virtual bool MultiAcqReanalysisDisable(MeasurementInfo measInfo)
        {
            // When running, multiple reanalysis is never disabled. When stopped, it is disabled
            // only if more than one acquisition is needed, for example 2 or more.
            return !RunRcvFlag && measInfo.Measurement.NumberAcquisitionsNeeded > 1;
        }

        protected override void Disposing()
        {
            ManagedThreads.Threads.Remove(StateMachineThread);
            base.Disposing();
        }

        protected virtual AnalysisDataStateMachine CreateDataMachine(IDataSource dataSource,
            ISourceSettings settings, int dataSourceIndex, IResultsCollectionParameter resultsParameter)
        {
            AnalysisDataStateMachine dataMachine = new AnalysisDataStateMachine(m_isdb, this);
            dataMachine.Initialize(dataSource, settings, Analysis, dataSourceIndex, resultsParameter);
            return dataMachine;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// This is a thread-specific version of Initialize() - there is a version without
        /// any arguments, but it should not be used - this version must be called if one
        /// wants to use the functionality of the ModuleBase class.
        /// </summary>
        /// <param name="parent">Analysis object that is the parent of this statemachine</param>
        /// <param name="index">Index of this statemachine for general bookkeeping purposes</param>
        /// <param name="analysisConfig">The analysis configuration of the parent analysis object.</param>
        /// <returns>true if dispatch state machine is successfully initialized, false otherwise</returns>
        public virtual bool Initialize(
            IAnalysisInternal parent,
            int index,
            IAnalysisConfiguration analysisConfig)
        {
            Index = index;
            m_analysis = parent;
            SetMyIdentifier(parent.ID);
            m_analysisConfig = analysisConfig;

            // Initialize delegates that sit in the queue.
            m_connectSrcDelegate = OnConnectSource;
            m_disconnectSrcDelegate = OnDisconnectSource;
            m_addMeasDelegate = OnAddMeasurement;
            m_removeMeasDelegate = OnRemoveMeasurement;
            m_setPrimaryMeasDelegate = OnSetPrimaryMeasurement;
            m_srcRunStartedDelegate = OnSourceRun;
            m_srcStoppedDelegate = OnSourceStop;

            InitializationIsComplete();

            // Initialize thread
            bool initialized = Initialize();
            if (initialized)
                ManagedThreads.Threads.Add(StateMachineThread);

            return initialized;
        }

        /// <summary>
        /// Connect an AcquisitionSource using the Analysis thread.
        /// </summary>
        /// <param name="src">AcquisitionSource being connected.</param>
        public void ConnectAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                Invoke(m_connectSrcDelegate, new object[] { src, false });
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Connect AcquisitionSource that was NOT being used by the Analysis via the Analysis thread.
        /// </summary>
        /// <param name="src">AcquisitionSource being connected.</param>
        public void ConnectOtherAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                Invoke(m_connectSrcDelegate, new object[] { src, true });
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Disconnect an AcquisitionSource using the Analysis thread.
        /// </summary>
        /// <param name="src">AcquisitionSource being disconnected.</param>
        public void DisconnectAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                Invoke(m_disconnectSrcDelegate, new object[] { src, false });
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Disconnect AcquisitionSource that was NOT being used by the Analysis via the Analysis thread.
        /// </summary>
        /// <param name="src">AcquisitionSource being disconnected.</param>
        public void DisconnectOtherAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                Invoke(m_disconnectSrcDelegate, new object[] { src, true });
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Adding a measurement to the ACSM
        /// </summary>
        /// <param name="measurement">The measurement to be added.</param>
        /// <param name="addMeasDelegate">A delegate for the parent analysis object
        /// to add a measurement object to it's collection.</param>
        /// <param name="makePrimary">A flag indicating whether the measurement should
        /// be made the primary measurement.</param>
        /// <param name="defaulting">A flag indicating whether the measurement is being added as a
        /// part of defaulting application.</param>
        public void AddMeasurement(IMeasurementInternal measurement,
          AddRemoveMeasurement addMeasDelegate, bool makePrimary, bool defaulting)
        {
            try
            {
                measurement = Invoke(m_addMeasDelegate,
                    new object[] { measurement, addMeasDelegate, makePrimary, defaulting }) as
                    IMeasurementInternal;

                // Polls every 20 ms until ActivateAddedMeasurements marks the measurement complete
                // during MeasSetup. Activation runs only when MeasSetup is reached, so a caller
                // blocks for as long as the state machine stays out of setup. A null result is
                // never activated, so it is not waited on.
                if (measurement != null)
                    WaitMeasurementActivation(measurement);
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Removing a measurement from the ACSM
        /// </summary>
        /// <param name="request">The measurement creation request (measurement
        /// object actually created in the parent analysis' thread).</param>
        /// <param name="removeMeasDelegate">A delegate for the parent analysis object
        /// to remove the measurement object from it's collection.</param>
        public void RemoveMeasurement(MeasurementAddRemoveRequest request,
            AddRemoveMeasurement removeMeasDelegate)
        {
            try
            {
                Invoke(m_removeMeasDelegate, new object[] { request, removeMeasDelegate });

                // Loops on the event because it is an AutoResetEvent shared by all removals. A Set
                // for another removal can wake this thread while its own request is still queued.
                while (!IsMeasurementRemoved(request))
                    m_measurementsRemoved.WaitOne();

                // Pass the wake-up on to the next blocked caller, if any.
                m_measurementsRemoved.Set();
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        /// <summary>
        /// Attempt to set a measurement to being the primary.  Returns false if the specified
        /// measurement id isn't in the m_measurements collection.
        /// </summary>
        /// <param name="measurementIdentifier">ID of the measurement to be made primary.</param>
        /// <returns>False if the specified id isn't found or if an exception occurs.</returns>
        public bool SetPrimaryMeasurement(string measurementIdentifier)
        {
            try
            {
                return (bool)Invoke(m_setPrimaryMeasDelegate, new object[] { measurementIdentifier });
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
                return false;
            }
        }

        /// <summary>
        /// Mark the rerun required flag on the measurement.
        /// </summary>
        public sealed override void ScheduleRerunStateMachine()
        {
            base.ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Indicate that the analysis needs to be reanalysed due to a change in its setup.
        /// </summary>
        public void SetupHasChanged()
        {
            // Setup has changed so clear the measurements
            ImpersonateParameterChangeNotify(true, true);

            ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Setting the Record Set Information of a particular data source.
        /// </summary>
        /// <param name="sourceId">ID of the source.</param>
        /// <param name="startRecordSetId">The start record set id in the analysis.</param>
        /// <param name="endRecordSetId">The end record set id in the analysis.</param>
        public virtual bool SetReanalysisRecordSetInformation(Identifier sourceId, int startRecordSetId, int endRecordSetId)
        {
            bool result = false;

            lock (DataMachines.SyncRoot)
            {
                foreach (DataMachinesInfo info in DataMachines)
                {
                    AnalysisDataStateMachine machine = info.Machine as AnalysisDataStateMachine;
                    if (machine != null)
                    {
                        if (machine.DataSource.ID == sourceId)
                        {
                            machine.SetReanalysisRecordSetInformation(startRecordSetId, endRecordSetId);
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        #region Private/protected properties

        public bool Enabled
        {
            get
            {
                // Stored as an int through ThreadSafeGet/ThreadSafeSet so that threads other than
                // the state machine can read it.
                return ThreadSafeGet(ref m_enable);
            }
            set
            {
                bool oldEnabled = Enabled;
                ThreadSafeSet(ref m_enable, value);

                // The ReadyForSetup flag must be accurate so that
                // initializing is set true when the measurement is made
                // Primary, and Primary when the measurement is deleted.
                ReadyForSetupFlag = ReadyForSetup();

                // When the measurement machine is enabled, need to rerun
                // the analysis in order to get reanalysis to run.
                if (value && !oldEnabled)
                {
                    ImpersonateParameterChangeNotify();
                    ScheduleRerunStateMachine();
                }
            }
        }

        public IAnalysisConfiguration AnalysisConfiguration
        {
            get { return m_analysisConfig; }
        }

        #endregion

        #region Private methods

        #region Isdb notify methods.

        /// <summary>
        /// Indicate the start of TA condensing of ISDB notifications
        /// </summary>
        private void OnBeginNotifies(object send, EventArgs arg)
        {
            OnBeginNotify();
        }

        /// <summary>
        /// Indicate the completion of TA condensing of ISDB notifications
        /// </summary>
        private void OnEndNotifies(object send, EventArgs arg)
        {
            ClientNotifyArgs notifyArgs = arg as ClientNotifyArgs;

            if (notifyArgs != null)
            {
                OnEndNotify(notifyArgs.TransactionID);
            }
            else
            {
                OnEndNotify(0);
            }

            RunStateMachine();
        }


        /// <summary>
        /// RunStop parameter value changed.
        /// </summary>
        private void OnRunStopValueChanged(object sender, System.EventArgs e)
        {
            bool isStarting = GetBoolNotifyValue(sender, e);
            OnRunStopNotify(isStarting);
        }

        /// <summary>
        /// Suspend parameter value changed.
        /// </summary>
        private void OnSuspendValueChanged(object sender, System.EventArgs e)
        {
            // Reads the parameter directly and ignores any notify argument, unlike the other
            // handlers, which use GetBoolNotifyValue.
            OnSuspendNotify(m_suspendParameter.Value);
        }

        /// <summary>
        /// Resume parameter value changed.
        /// </summary>
        private void OnResumeValueChanged(object sender, System.EventArgs e)
        {
            bool isResuming = GetBoolNotifyValue(sender, e);
            OnResumeNotify(isResuming);
        }

        /// <summary>
        /// Abort parameter value changed.
        /// </summary>
        private void OnAbortValueChanged(object sender, System.EventArgs e)
        {
            bool simulateAbort = GetBoolNotifyValue(sender, e);
            OnAbortNotify(simulateAbort);
        }

        /// <summary>
        /// SingleShot parameter value changed.
        /// </summary>
        private void OnSingleShotValueChanged(object sender, System.EventArgs e)
        {
            // The notify carries continuous mode, the inverse of SingleShot. Like the suspend
            // handler, it ignores the notify argument.
            bool isContinuous = !(sender as IBooleanParameter).Value;
            OnSingleShotNotify(isContinuous);
        }

        /// <summary>
        /// The restart reanalysis notify has come.
        /// </summary>
        private void OnReAnalyseStart(object sender, System.EventArgs e)
        {
            IReAnalyze reAnalyzeCommands = Analysis.SystemParameters as IReAnalyze;
            if (reAnalyzeCommands != null)
            {
                OnReAnalysisActive(reAnalyzeCommands.ReanalyseWhat.Value);
            }
        }

        /// <summary>
        /// Update the hardware after settings change, if the
        /// instrument is stopped.
        /// </summary>
        private void OnRefreshHardwareSettingsChanged(object sender, System.EventArgs e)
        {
            // Only while stopped
            if (!RunRcvFlag)
            {
                m_updateSettingsWhenStopped = true;
                ImpersonateParameterChangeNotify();
            }
        }

        #endregion

        #region Meas state machine methods

        /// <summary>
        /// Exit as soon as possible.
        /// </summary>
        protected override void MeasExit()
        {
            // Synchronize with any access to the removal list.
            lock (m_measurementsToBeRemoved.SyncRoot)
            {
            }

            // Call dispose on each measurement.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach (KeyValuePair<string, MeasurementInfo> meas in m_measurements)
                {
                    // Dispose errors are swallowed so that one failing measurement cannot stop the
                    // others from being disposed.
                    try
                    {
                        meas.Value.Measurement.Dispose();
                    }
                    catch
                    {
                    }
                }
            }

            base.MeasExit();
        }

        /// <summary>
        /// Dispatch can stop the measurements.
        /// </summary>
        protected override void MeasDispatch()
        {
            base.MeasDispatch();

            // Stopping record or changing run/stop behavior, just
            // stop the sources
            if (!RunRcvFlag || RunChangedFlag)
            {
                // Stop all of the sources, but don't un-ready
                // the ASMs.
                SourcesStop(AbortFlag);
                InformMeasurementsEnteringStoppedState();
                MeasurementsReanalysis(ReAnalysisActiveFlag);
            }
        }

        /// <summary>
        /// Setup before run or ReAnalyze.
        /// </summary>
        /// <returns>The next state.</returns>
        protected override ControlAnState MeasSetup()
        {
            // Order matters. Removals run first so a removed measurement cannot be re-made
            // primary, activation follows, and data sources are rewired last, once the measurement
            // set is final.
            RemoveMeasurements();
            ActivateAddedMeasurements();
            MakePrimaryMeasurement();
            ChangeDataSourceConnections();

            // If ACSM not enabled, primary not activated,
            // or nothing connected, stay here, i.e. in Dispatch.
            if (!Enabled
                || SuspendFlag
                || NumberOfConnectedAcqSources == 0
                || NumberOfMeasurements == 0
                || !ReadyForSetupFlag
                || ExitRcvFlag)
            {
                SourcesStop(false);
                return ControlStateMachine.ControlAnState.Dispatch;
            }

            bool leavingStoppedState = false;
            if (RunRcvFlag)
            {
                // Returns true only on the transition out of stopped state. That transition, a
                // setup change or reanalysis is what forces Setup and SetupComplete on the
                // measurements.
                leavingStoppedState = InformMeasurementsLeavingStoppedState();
            }
            MeasurementsReanalysis(ReAnalysisActiveFlag);
            if (SetupParameterHasChanged || leavingStoppedState || ReAnalysisActiveFlag)
            {
                MeasurementsSetup();
                MeasurementsSetupComplete();
            }

            if (m_primaryMeasurement != null)
            {
                // Multiple-acquisition status follows the primary measurement. For example, a
                // primary needing 3 acquisitions sets it true, and one needing 1 sets it false.
                Analysis.SystemParameters.StatusManager.SourceMultipleAcquisitionsEnd(true);
                int numAcqNeeded = m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded;
                Analysis.SystemParameters.StatusManager.SourceMultipleAcquisitions = numAcqNeeded > 1;
            }

            InformSystemOfNewPrimaryMeasurement();
            // Settings are pushed before sources run, so a run starts with current settings.
            SourcesUpdate(false);
            if (RunRcvFlag)
            {
                SourcesRun(ResumeFlag);
            }

            return ControlStateMachine.ControlAnState.Setup;
        }

        /// <summary>
        /// Wait for sources stopped.
        /// </summary>
        /// <returns>The next state.</returns>
        protected override ControlAnState MeasWaitSourcesStopped()
        {
            if (SourcesStopped)
            {
                return ControlAnState.Dispatch;
            }

            SourcesStop(AbortFlag);
            return ControlAnState.WaitSourcesStopped;
        }

        /// <summary>
        /// Actions taken when entering states.
        /// </summary>
        protected override void MeasOnEnterState(AnState state)
        {
            base.MeasOnEnterState(state);

            switch ((ControlAnState)state)
            {
                case ControlAnState.Dispatch:

                    // In Dispatch the state is never Playback. Leaving Dispatch sets Playback if
                    // reanalysis is active. The client type is cleared here, so auto-reanalysis is
                    // allowed again.
                    SourcesReanalysis(RunRcvFlag ? ReanalysisState.Actual : ReanalysisState.Synthetic);
                    m_reanalysisClientType = null;
                    break;

                case ControlAnState.WaitSourcesStopped:

                    SourcesStop(AbortFlag);
                    break;
            }
        }

        /// <summary>
        /// Actions taken when leaving states.
        /// </summary>
        protected override void MeasOnExitState(AnState state)
        {
            base.MeasOnExitState(state);

            switch ((ControlAnState)state)
            {
                case ControlAnState.Dispatch:

                    ReanalysisState reanalysis;
                    if (ReAnalysisActiveFlag)
                        reanalysis = ReanalysisState.Playback;
                    else if (RunRcvFlag)
                        reanalysis = ReanalysisState.Actual;
                    else
                        reanalysis = ReanalysisState.Synthetic;

                    SourcesReanalysis(reanalysis);
                    break;
            }
        }

        /// <summary>
        /// Despite its name, "ignored" carries the data stream instance and is passed on to the
        /// lookup. Returns null if no data machine matches.
        /// </summary>
        public ITimeContext GetTimeContext(int id)
        {
            string datatype;
            int ignored;
            m_analysisConfig.GetDataStreamInformation(id, out datatype, out ignored);

            // Find the specified AnalysisDataStateMachine and return its
            // time context.
            return GetDataMachine(datatype, ignored);
        }


        /// <summary>
        /// State machine routine: Determines if access to rerun caching is allowed
        /// </summary>
        /// <returns>true or false the if caching operation can cause a re-run of SM processing</returns>
        public override bool ReAnalysisEnabledFlag
        {
            get
            {
                // Reanalysis is allowed only when no needed source is running and the last setup
                // change did not come from a remote client.
                return SourcesStopped && AutoReanalysisClient;
            }
        }
        #endregion

        #region Protected properties

        protected int SettingsVersion { get { return m_settingsVersion; } set { m_settingsVersion = value; } }

        protected Dictionary<string, MeasurementInfo> MeasurementCollection
        {
            get { return m_measurements; }
        }

        /// <summary>
        /// return a handle to the measurement specific analysis object
        /// </summary>
        public IAnalysisInternal Analysis { get { return m_analysis; } }

        /// <summary>
        /// return a handle to the primary measurement object
        /// </summary>
        public IMeasurement PrimaryMeasurement
        {
            get
            {
                if (m_primaryMeasurement != null)
                {
                    return m_primaryMeasurement.Measurement;
                }
                else
                {
                    return null;
                }
            }
        }

        protected void Stop()
        {
            RunRcvFlag = false;
            RunStopParameter.Value = false;
            SourcesStop(false);
        }

        #endregion

        private int GetSettingsVersion(IAcquisitionSource acqSource)
        {
            int version = -1;

            lock (((ICollection)m_sources).SyncRoot)
            {
                if (m_sources.ContainsKey(acqSource.ID))
                {
                    version = m_sources[acqSource.ID].SettingsVersion;
                }
            }

            return version;
        }

        /// <summary>
        /// Creates a machine only when create is true. Otherwise a missing machine stays null and
        /// the caller skips it.
        /// </summary>
        private AnalysisDataStateMachine GetDataMachine(IDataSource dataSource,
          bool create)
        {
            AnalysisDataStateMachine ret = null;

            // Attempt to find the AnalysisDataStateMacine for this data source
            foreach (DataMachinesInfo info in DataMachines)
            {
                AnalysisDataStateMachine asm = info.Machine as AnalysisDataStateMachine;

                if (asm != null && asm.DataSource == dataSource)
                {
                    ret = asm;
                    break;
                }
            }

            if (ret == null)
            {
                if (create)
                {
                    int dsindex = m_analysisConfig.GetDataStreamIndexForDataSource(
                        dataSource.Info.SourceType, dataSource.InstanceNumber);
                    IResultsCollectionParameter results =
                        Analysis.SystemParameters.ResultsConsumedParameters[dsindex];

                    ret = CreateDataMachine(dataSource, GetSourceSettings(dataSource),
                        dsindex, results);
                    AddDataMachine(ret);
                }
            }

            return ret;
        }

        private AnalysisDataStateMachine GetDataMachine(string dataSourceType,
          int dataSourceInstance)
        {
            AnalysisDataStateMachine ret = null;

            // Attempt to find the AnalysisDataStateMacine for this data source
            foreach (DataMachinesInfo info in DataMachines)
            {
                AnalysisDataStateMachine asm = info.Machine as AnalysisDataStateMachine;

                if (asm != null && asm.DataSource.Info.SourceType == dataSourceType
                  && asm.DataSource.InstanceNumber == dataSourceInstance)
                {
                    ret = asm;
                    break;
                }
            }

            return ret;
        }

        private int NumberOfMeasurements
        {
            get
            {
                int count;

                // Temporary lock on measurement collection.
                lock (((ICollection)m_measurements).SyncRoot)
                {
                    count = m_measurements.Count;
                }

                return count;
            }
        }

        private int NumberOfConnectedAcqSources
        {
            // A compare-exchange that writes nothing new gives an atomic read.
            get { return Interlocked.CompareExchange(ref m_numConnectedSources, 0, 0); }
        }

        private void IncrementNumberOfConnectedAcqSources()
        {
            Interlocked.Increment(ref m_numConnectedSources);
        }

        private void DecrementNumberOfConnectedAcqSources()
        {
            Interlocked.Decrement(ref m_numConnectedSources);
        }
        
        private int NumberOfMeasurementsToBeRemoved
        {
            get
            {
                int count;

                // Temporary lock on measurement collection.
                lock (m_measurementsToBeRemoved.SyncRoot)
                {
                    count = m_measurementsToBeRemoved.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Determines whether a specific measurement has been removed.
        /// </summary>
        /// <param name="requested">The request.</param>
        /// <returns>True if the specific measurement has been removed.</returns>
        private bool IsMeasurementRemoved(MeasurementAddRemoveRequest requested)
        {
            bool removed = true;

            // Temporary lock on measurement collection.
            lock (m_measurementsToBeRemoved.SyncRoot)
            {
                string id = MeasurementViewParser.MeasurementIdentifier(requested.MeasurementView);
                foreach (MeasurementToBeRemoved item in m_measurementsToBeRemoved)
                {
                    if (item.MeasInfo.MeasurementId == id)
                    {
                        removed = false;
                        break;
                    }
                }
            }

            return removed;
        }

        #region Analysis State Machine methods

        /// <summary>
        /// Runs on the state machine thread through Invoke. It returns null both on a duplicate
        /// identifier and on an exception, and returns the measurement on success or when it is
        /// null. AddMeasurement then polls activation for whatever came back.
        /// </summary>
        private IMeasurementInternal OnAddMeasurement(IMeasurementInternal measurement,
          AddRemoveMeasurement addDelegate, bool makePrimary, bool defaulting)
        {
            IMeasurementInternal newMeasurement = measurement;
            try
            {
                if (measurement == null)
                {
                    return newMeasurement;
                }

                lock (((ICollection)m_measurements).SyncRoot)
                {
                    // Duplicate identifier: the measurement is not added and addDelegate is never
                    // called, so the parent analysis collection stays unchanged.
                    if (m_measurements.ContainsKey(measurement.Type.MeasurementIdentifier))
                    {
                        return null;
                    }
                }

                if (addDelegate != null)
                {
                    // The parent collection is updated before the ACSM's own dictionary. If this
                    // throws, the ACSM never records the measurement and the caller gets null.
                    addDelegate(Analysis.ID, measurement, defaulting);
                }

                OnAddMeasurementHelper(measurement, makePrimary);

                // Set the readyForSetup flag
                ReadyForSetupFlag = ReadyForSetup();
                ImpersonateParameterChangeNotify();
                ScheduleRerunStateMachine();
                return newMeasurement;
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
                return null;
            }
        }

        /// <summary>
        /// Runs on the state machine thread. The entry leaves m_measurements at once. If the
        /// measurement was never activated, its remove delegate is called right away. If it was
        /// activated, the real teardown is queued for RemoveMeasurements in the next MeasSetup.
        /// </summary>
        private IMeasurementInternal OnRemoveMeasurement(MeasurementAddRemoveRequest request,
          AddRemoveMeasurement removeDelegate)
        {
            IMeasurementInternal measurement = null;
            MeasurementInfo measInfo = null;
            MeasurementInfo toBeRemoved = null;
            try
            {
                if (request == null)
                {
                    return measurement;
                }

                string id = MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);
                lock (((ICollection)m_measurements).SyncRoot)
                {
                    if (m_measurements.ContainsKey(id))
                    {
                        measInfo = m_measurements[id];
                        if (measInfo != null)
                        {
                            // Start with it removed from the list, regardless
                            m_measurements.Remove(id);
                            measurement = measInfo.Measurement;

                            // If the measurement hasn't been activated yet, it's not in the
                            // meas-to-be-removed collection, so nothing to fire the thread.
                            if (!measInfo.MeasurementActivated)
                            {
                                // Handle sudden removal of measurement.
                                if (m_measurementsToBeActivated.Contains(measInfo))
                                {
                                    m_measurementsToBeActivated.Remove(measInfo);
                                }

                                // The measurement is not activated.  So just calling
                                // the remove delegate directly
                                removeDelegate(Analysis.ID, measInfo.Measurement, request.Defaulting);
                            }
                            else
                            {
                                measInfo.MeasurementActivated = false;
                                toBeRemoved = measInfo;

                                // Data machines stop feeding the measurement now, before
                                // RemoveMeasurementHelper disconnects them in the next setup pass.
                                SendDeactivateMeasurementToDataMachines(measInfo.Measurement);
                            }
                        }
                    }
                }

                if (toBeRemoved != null)
                {
                    // The flag is recomputed while the removal list is locked, so ReadyForSetup
                    // sees this pending removal in its count.
                    lock (m_measurementsToBeRemoved.SyncRoot)
                    {
                        m_measurementsToBeRemoved.Add(
                            new MeasurementToBeRemoved(
                            toBeRemoved,
                            removeDelegate,
                            request.Defaulting));

                        // Set the readyForSetup flag
                        ReadyForSetupFlag = ReadyForSetup();
                        ImpersonateParameterChangeNotify();
                        ScheduleRerunStateMachine();
                    }
                }

                return measurement;
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
                return null;
            }
        }

        /// <summary>
        /// A source already in m_sources is ignored, so a second connect does not double-subscribe
        /// or double-count.
        /// </summary>
        private void OnConnectSource(IAcquisitionSourceInternal acqSrc, bool otherSource)
        {
            if (acqSrc == null)
            {
                return;
            }

            try
            {
                bool contains = false;
                lock (((ICollection)m_sources).SyncRoot)
                {
                    contains = m_sources.ContainsKey(acqSrc.ID);
                }
                if (!contains)
                {
                    acqSrc.RegisterAnalysis(m_analysis);

                    // Add the run and stop notify handlers.
                    acqSrc.RunStarted += this.OnSourceRunStarted;
                    acqSrc.RunStopped += this.OnSourceRunStopped;

                    IncrementNumberOfConnectedAcqSources();

                    SourceInfo srcInfo = new SourceInfo(acqSrc,
                        acqSrc.GetSourceSettingsObject(Analysis.ID), otherSource);
                    lock (((ICollection)m_sources).SyncRoot)
                    {
                        m_sources.Add(acqSrc.ID, srcInfo);
                    }

                    ConnectingToSource(srcInfo);
                    ConnectAcqSourceToMeasurements(srcInfo);
                    AcqSourceConnected = true;

                    // If the analysis machines need data from this AcqSource, then start it.
                    // Otherwise, stop it.
                    if (NumberDataMachinesForSource(srcInfo) > 0)
                    {
                        SourceRun(srcInfo, false);
                    }
                    else
                    {
                        SourceStop(srcInfo, false);
                    }

                    // Set the readyForSetup flag
                    ReadyForSetupFlag = ReadyForSetup();
                    ImpersonateParameterChangeNotify();
                    ScheduleRerunStateMachine();
                }
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        private void OnDisconnectSource(IAcquisitionSourceInternal acqSrc, bool otherSource)
        {
            try
            {
                if (acqSrc == null) {
                    return;
                }

                SourceInfo toBeRemoved = null;
                {
                    lock (((ICollection)m_sources).SyncRoot)
                    {
                        if (m_sources.ContainsKey(acqSrc.ID))
                        {
                            toBeRemoved = m_sources[acqSrc.ID];
                        }
                    }
                }

                // Do not make *any* calls to SourceRun() or SourceStop() after this
                // point!  The source will be removed from the list of sources and
                // will not be connected, hence any calls to SourceRun() or Stop() would
                // silently fail to run or stop the source.
                if (toBeRemoved != null)
                {
                    // Remove the source from the list...
                    lock (((ICollection)m_sources).SyncRoot)
                    {
                        m_sources.Remove(toBeRemoved.AcqSource.ID);
                    }

                    // ...then disconnect it
                    DisconnectAcqSourceFromMeasurements(toBeRemoved);
                    DisconnectingFromSource(toBeRemoved);
                    DisconnectFromDataSources(toBeRemoved);

                    // Remove the run and stop notify handlers.
                    acqSrc.RunStarted -= this.OnSourceRunStarted;
                    acqSrc.RunStopped -= this.OnSourceRunStopped;

                    DecrementNumberOfConnectedAcqSources();

                    acqSrc.UnRegisterAnalysis(m_analysis.ID);

                    // Check if there are any sources left.  If not, indicate we're
                    // not ready for setup
                    ReadyForSetupFlag = ReadyForSetup();
                    ImpersonateParameterChangeNotify();
                    ScheduleRerunStateMachine();
                }
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
            }
        }

        private bool OnSetPrimaryMeasurement(string measurementIdentifier)
        {
            try
            {
                if (measurementIdentifier == null)
                {
                    return false;
                }

                bool ret = false;
                lock (((ICollection)m_measurements).SyncRoot)
                {
                    ret = m_measurements.ContainsKey(measurementIdentifier);
                    if (!ret)
                    {
                        measurementIdentifier = String.Empty;
                    }
                }

                // Queues a primary change only when it actually differs. An unknown identifier was
                // replaced by String.Empty above, which later clears the primary in
                // SetPrimaryMeas.
                if (m_primaryMeasurement == null || measurementIdentifier != m_primaryMeasurement.MeasurementId ||
                    (m_measToBeMadePrimary != null && measurementIdentifier != m_measToBeMadePrimary))
                {
                    m_measToBeMadePrimary = measurementIdentifier;
                    ImpersonateParameterChangeNotify();
                    ScheduleRerunStateMachine();
                }

                return ret;
            }
            catch (Exception x)
            {
                new Error(x, AcsmNormalCategory, s_errorMessage).Fire(Analysis.ID);
                return false;
            }
        }

        private void OnSetupChangedSetupAndReanalysis(object sender, EventArgs e)
        {
            m_reanalysisClientType = null;
            ClientNotifyArgs notifyArgs = e as ClientNotifyArgs;
            if (notifyArgs != null)
            {
                ClientContext clientContext = notifyArgs.OriginatingClientID as ClientContext;
                if (clientContext != null)
                {
                    m_reanalysisClientType = clientContext.TypeOfClient;
                }
            }
            OnReAnalysisActive(ReanalysisSelection.All);
        }

        private void OnMeasurementSetupChanged(object sender, EventArgs e)
        {
            // Setup changes during reanalysis are ignored, because reanalysis itself can raise
            // them.
            bool abortMeasurements = false;
            // Only process the message if not in reanalysis mode.  There are
            // some instances in which the re-analysis algorithm will cause setup changed
            // to be hit.
            if (!ReAnalysisActiveFlag)
            {
                // Default to clearing the measurement
                abortMeasurements = true;
                ClientNotifyArgs notifyArgs = e as ClientNotifyArgs;

                if (notifyArgs != null)
                {
                    int transId = notifyArgs.TransactionID;

                    SetupChangedArgs setupChangedArgs = notifyArgs.Argument as SetupChangedArgs;
                    if (setupChangedArgs != null)
                    {
                        // NOTE: It's possible that Argument != null, and abortMeasurements will
                        // be set by the SetupChangedArgs object as well.
                        abortMeasurements = setupChangedArgs.AbortMeasurements;
                    }
                }

                ImpersonateParameterChangeNotify(true, abortMeasurements);
            }
        }

        private void OnMeasurementDataSourcesUsedChanged(object sender, EventArgs e)
        {
            IMeasurementInternal measurement = sender as IMeasurementInternal;
            if (measurement != null)
            {
                MeasurementDataSourcesUsedChanged = true;
                ImpersonateParameterChangeNotify();
                ScheduleRerunStateMachine();
            }
        }

        /// <summary>
        /// Connect an AcqSource to each of the measurements (that want it).
        /// </summary>
        /// <param name="srcInfo">An AcqSource that's been connected to the Analysis.</param>
        private void ConnectAcqSourceToMeasurements(SourceInfo srcInfo)
        {
            // Temporary lock on measurement collection.
            // Attempt to connect the acqSource if the collection isn't being
            // used.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (ConnectThisAcqSourceToMeasurements(srcInfo))
                {
                    foreach (KeyValuePair<string, MeasurementInfo> item in m_measurements)
                    {
                        if (item.Value.MeasurementActivated)
                        {
                            ConnectAcqSourceToMeasurement(item.Value, srcInfo, srcInfo.Settings);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Connect all existing acq sources to a measurement.
        /// </summary>
        /// <param name="measInfo">A measurement information object that has been connected to the Analysis.</param>
        private void ConnectAcqSourcesToMeasurement(MeasurementInfo measInfo)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> kvp in m_sources)
                {
                    if (kvp.Value != null && ConnectThisAcqSourceToMeasurements(kvp.Value)
                        && measInfo.MeasurementActivated)
                    {
                        ConnectAcqSourceToMeasurement(measInfo, kvp.Value, kvp.Value.Settings);
                    }
                }    
            }
        }

        /// <summary>
        /// Disconnect an AcqSource from each of the measurements (that it was connected to).
        /// </summary>
        /// <param name="srcInfo">An AcqSource that's going to be disconnected from the Analysis.</param>
        private void DisconnectAcqSourceFromMeasurements(SourceInfo srcInfo)
        {
            // Temporary lock on measurement collection.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach(KeyValuePair<string, MeasurementInfo> item in m_measurements)
                {
                    DisconnectAcqSourceFromMeasurement(item.Value, srcInfo);
                }
            }

            // Check if the measurement being removed should disconnect the source.
            lock (m_measurementsToBeRemoved.SyncRoot)
            {
                MeasurementInfo measurement;
                foreach(MeasurementToBeRemoved item in m_measurementsToBeRemoved)
                {
                    measurement = item.MeasInfo;
                    if (measurement != null)
                    {
                        DisconnectAcqSourceFromMeasurement(measurement, srcInfo);
                    }
                }
            }

        }

        /// <summary>
        /// Disconnect all existing acq sources from a measurement.
        /// </summary>
        /// <param name="measInfo">A measurement information object that's going
        /// to be removed from the Analysis.</param>
        private void DisconnectAcqSourcesFromMeasurement(MeasurementInfo measInfo)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> kvp in m_sources)
                {
                    if (kvp.Value != null)
                    {
                        DisconnectAcqSourceFromMeasurement(measInfo, kvp.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Signals each measurement machine that the data sources it is connected to have changed.
        /// </summary>
        private void UpdateDataSourcesForMeasurements()
        {
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach (KeyValuePair<string, MeasurementInfo> info in m_measurements)
                {
                    ConnectDataSourcesToMeasurement(info.Value.Measurement);
                }
            }
        }

        /// <summary>
        /// Connect a measurement to an AnalysisDataStateMachine.
        /// </summary>
        /// <param name="dataMachine">AnalysisDataStateMachine to connect to on behalf of the measurement.</param>
        /// <param name="measurement">Measurement being connected.</param>
        private void ConnectMeasurementToDataStream(AnalysisDataStateMachine dataMachine,
          IMeasurementInternal measurement)
        {
            // The measurement finds the machine's time context through its data stream index.
            measurement.DataStreamIndex = dataMachine.Index;
            dataMachine.AddMeasurement(measurement);
        }

        /// <summary>
        /// Disconnect a measurement from an AnalysisDataStateMachine.
        /// </summary>
        /// <param name="dataMachine">AnalysisDataStateMachine to connect to on behalf of the measurement.</param>
        /// <param name="measurement">Measurement being connected.</param>
        /// <returns>true if data machine is still used</returns>
        private bool DisconnectMeasurementFromDataStream(AnalysisDataStateMachine dataMachine,
            IMeasurementInternal measurement)
        {
            // Returns false for a null or non-data machine too.
            // DisconnectDataSourcesFromMeasurement then queues that entry for removal.
            bool bDataMachineStillUsed = false;
            if (dataMachine != null)
            {
                dataMachine.RemoveMeasurement(measurement);
                
                //Number of measurements are zero - meaning the data machine is not needed by any measurement
                bDataMachineStillUsed = dataMachine.NumberMeasurements != 0;
            }
            return bDataMachineStillUsed;
        }

        /// <summary>
        /// This connects the specified measurement to its associated acquisition source, or remove its
        /// association.
        /// </summary>
        /// <param name="measurement">The measurement whose data source connections are updated.</param>
        private void ConnectDataSourcesToMeasurement(IMeasurementInternal measurement)
        {
            ArrayList dataSources = GetDataSourcesForMeasurement(measurement);

            foreach (IDataSource dataSource in dataSources)
            {
                // Determine if the Measurement uses this source or not.
                bool datasourceIsBeingUsed = MeasurementUsingDataSource(dataSource, measurement);

                // Fetch the datamachine that corresponds with this particular source.  If we're
                // adding the measurement to that machine, create the machine, otherwise just
                // fetch it.  If it doesn't already exist, we can safely ignore it all together.
                //
                // Note: measurements typically won't be added or removed from datamachines
                // at the same time - however, it's possible to remove a measurement at the same time
                // as its removing its data source.  So, check to ensure that machine is valid before
                // operating on it.
                AnalysisDataStateMachine dataMachine = GetDataMachine(dataSource, datasourceIsBeingUsed);
                if (dataMachine != null)
                {
                    if (datasourceIsBeingUsed)
                    {
                        ConnectMeasurementToDataStream(dataMachine, measurement);
                    }
                    else
                    {
                        // The machine is removed as soon as no measurement still uses it.
                        if (!DisconnectMeasurementFromDataStream(dataMachine, measurement))
                        {
                            //Number of measurements are zero - meaning the data machine is not needed by any measurement
                            RemoveDataMachine(dataMachine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether a measurement specifies whether it uses the data source.
        /// </summary>
        private bool MeasurementUsingDataSource(IDataSource dataSource, IMeasurementInternal measurement)
        {
            bool datasourceIsBeingUsed = false;
            if (measurement != null && measurement.DataSourcesUsed != null)
            {
                foreach (DataSourceInstance anInstance in measurement.DataSourcesUsed)
                {
                    if (anInstance.DataSourceType == dataSource.Info.SourceType &&
                        anInstance.Instance == dataSource.InstanceNumber)
                    {
                        datasourceIsBeingUsed = true;
                        break;
                    }
                }
            }

            return datasourceIsBeingUsed;
        }

        /// <summary>
        /// This disconnects the measurement from any related data sources, typically happens when
        /// the measurement needs to be removed during run time.
        /// </summary>
        /// <param name="measInfo">The measurement information to disconnect.</param>
        private void DisconnectDataSourcesFromMeasurement(MeasurementInfo measInfo)
        {
            //List that will have the machines that needs to be removed
            ArrayList machineList=null;

            //Indicate the want to disconnect from data source for each data machine
            foreach (DataMachinesInfo info in DataMachines)
            {
                if (!DisconnectMeasurementFromDataStream(info.Machine as AnalysisDataStateMachine, measInfo.Measurement))
                {
                    //Number of measurements are zero - meaning the data machine is not needed by any measurement
                    //Add to the list of machines ot be deleted.
                    if (machineList == null)
                    {
                        //Create machine list only witht he deallocation is to be made
                        machineList = new ArrayList();
                    }
                    machineList.Add(info.Machine);
                }
            }

            //REMOVE DATAMACHINES not needed any more
            if (machineList != null)
            {
                foreach (AnalysisDataStateMachine theMachine in machineList)
                {
                    RemoveDataMachine(theMachine);
                }
            }


        }

        /// <summary>
        /// Disconnect the existing data streams from the source
        /// </summary>
        /// <param name="srcToBeRemoved">The src info object to be removed</param>
        private void DisconnectFromDataSources(SourceInfo srcToBeRemoved)
        {
            // Uninitialize/destroy the DataStateMachine for any of the datasources it provides
            foreach (IDataSourceInformation info in srcToBeRemoved.AcqSource.Info.SupportedDataSources)
            {
                // Removes a machine for every possible instance of each supported data type from
                // this source, whether or not one was created.
                for (int i = 0; i < info.MaxInstances; ++i)
                {
                    AnalysisDataStateMachine dataMachine = GetDataMachine(info.SourceType, i);
                    if (dataMachine != null)
                    {
                        RemoveDataMachine(dataMachine);
                    }
                }
            }
        }

        private void SendDeactivateMeasurementToDataMachines(IMeasurementInternal measurement)
        {
            // Let each of this Analysis SM's DataStateMachines
            // know that this measurement is no longer active.
            foreach (DataMachinesInfo info in DataMachines)
            {
                AnalysisDataStateMachine dataMachine = info.Machine as AnalysisDataStateMachine;
                if (dataMachine != null)
                {
                    dataMachine.DeactivateMeasurementAndStop(measurement);
                }
            }
        }

        private void SetSourceSettingsVersion(IAcquisitionSourceInternal src, int settingsVersion)
        {
            SourceInfo info = GetSourceInfo(src);
            if (info != null)
            {
                info.SettingsVersion = settingsVersion;
            }
        }

        internal int GetSourceSettingsVersion(IAcquisitionSourceInternal src)
        {
            int version = -1;

            SourceInfo info = GetSourceInfo(src);
            if (info != null)
            {
                version = info.SettingsVersion;
            }

            return version;
        }

        private ISourceSettings GetSourceSettings(IDataSource dataSource)
        {
            ISourceSettings settings = null;

            // Need the ID of the parent source of src
            if (m_sources.ContainsKey(dataSource.ParentSource.ID))
            {
                SourceInfo info = m_sources[dataSource.ParentSource.ID];
                settings = info.Settings;
            }

            return settings;
        }

        private void SourcesRun(bool resume)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> info in m_sources)
                {
                    if (NumberDataMachinesForSource(info.Value) == 0)
                        SourceStop(info.Value, false);
                    else
                        SourceRun(info.Value, resume);
                }
            }
        }

        private void SourcesStop(bool abort)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> info in m_sources)
                {
                    // Force sources to stop
                    if (NumberDataMachinesForSource(info.Value) == 0)
                        SourceStop(info.Value, false);
                    else
                        SourceStop(info.Value, abort);
                }
            }
        }

        private bool SourcesStopped
        {
            get
            {
                bool stopped = true;

                lock (((ICollection)m_sources).SyncRoot)
                {
                    foreach (KeyValuePair<Identifier, SourceInfo> info in m_sources)
                    {
                        // A running source with no data machine does not count as running here.
                        if (NumberDataMachinesForSource(info.Value) > 0 && info.Value.Running)
                        {
                            stopped = false;
                            break;
                        }
                    }
                }

                return stopped;
            }
        }

        private void SourceRun(SourceInfo srcInfo, bool resume)
        {
            // Run is re-sent while a stop is pending, so a run can override a stop in flight.
            if (!srcInfo.Running || srcInfo.ToldToStop)
            {
                srcInfo.AcqSource.Run(Analysis.ID, resume);
                srcInfo.ToldToRun = true;
            }
        }

        private void SourceStop(SourceInfo srcInfo, bool abort)
        {
            if (srcInfo.Running)
            {
                srcInfo.AcqSource.Stop(Analysis.ID, abort);
                srcInfo.ToldToStop = true;
            }
        }

        private void SourceRunning(SourceInfo info)
        {
            if (info == null)
            {
                return;
            }
            info.Running = true;
            info.ToldToRun = false;
            info.ToldToStop = false;
        }

        private void SourceStopped(SourceInfo info)
        {
            if (info == null)
            {
                return;
            }
            info.Running = false;
            info.ToldToStop = false;
            info.ToldToRun = false;
        }

        public void SourcesUpdate(bool force)
        {
            // The main use of this method is to cause suppressed SourceSettingsChanged
            // events to propagate.  This should only be called when when sources are
            // employing deferred server-to-client updates.
            if (RunRcvFlag || m_updateSettingsWhenStopped || force)
            {
                lock (((ICollection)m_sources).SyncRoot)
                {
                    foreach (KeyValuePair<Identifier, SourceInfo> info in m_sources)
                    {
                        // For Analysis, this call forces the update of
                        // SourceSettingsChanged events.
                        int version = info.Value.Settings.UpdateSettings();

                        // Save the version of the acquisition after settings are updated
                        info.Value.SettingsVersion = version;
                    }
                }

                // Cleared only after a pass that actually pushed updates.
                m_updateSettingsWhenStopped = false;
            }
        }

        private void SourcesReanalysis(ReanalysisState reanalysis)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> info in m_sources)
                {
                    info.Value.Settings.Reanalysis = reanalysis;
                }
            }
        }

        private void MeasurementsReanalysis(bool reanalysis)
        {
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach (KeyValuePair<string, MeasurementInfo> info in m_measurements)
                {
                    info.Value.Measurement.Reanalyzing = reanalysis;
                }
            }
        }

        private SourceInfo GetSourceInfo(IAcquisitionSourceInternal src)
        {
            SourceInfo info = null;

            lock (((ICollection)m_sources).SyncRoot)
            {
                if (m_sources.ContainsKey(src.ID))
                    info = m_sources[src.ID];
            }

            return info;
        }

        /// <summary>
        /// Helper method to set the primary measurement; sets m_primaryMeasurementID,
        /// m_primaryMeasurement, and notifies DataStateMachines.
        /// </summary>
        /// <param name="measurementIdentifier">ID of the new primary measurement.</param>
        private void SetPrimaryMeas(string measurementIdentifier)
        {
            MeasurementInfo oldMeas = null;
            IMeasurementInternal meas;
            lock (((ICollection)m_measurements).SyncRoot)
            {
                oldMeas = m_primaryMeasurement;

                if (m_measurements.ContainsKey(measurementIdentifier))
                {
                    m_primaryMeasurementId = measurementIdentifier;
                    m_primaryMeasurement = m_measurements[m_primaryMeasurementId];
                    meas = m_primaryMeasurement.Measurement;
                }
                else
                {
                    m_primaryMeasurementId = String.Empty;
                    m_primaryMeasurement = null;
                    meas = null;
                }
            }

            // The old primary flag is cleared before the new one is set, so at most one
            // measurement reports Primary when the same one is re-selected.
            if ((oldMeas != null) && (oldMeas.Measurement != null))
            {
                oldMeas.Measurement.Primary = false;
            }
            if (meas != null)
            {
                meas.Primary = true;
            }

            SetPrimaryMeas(meas);

            // Tell all of the data machines the name of the primary measurement.
            foreach (DataMachinesInfo info in DataMachines)
            {
                AnalysisDataStateMachine dataSM = info.Machine as AnalysisDataStateMachine;
                if (dataSM != null)
                {
                    dataSM.SetPrimaryMeasurement(meas);
                }
            }
        }

        /// <summary>
        /// Runs only on the state machine thread during MeasSetup. The list has no lock of its own
        /// here, unlike the removal list.
        /// </summary>
        private void ActivateAddedMeasurements()
        {
            foreach (MeasurementInfo info in m_measurementsToBeActivated)
            {
                info.MeasurementActivated = true;

                // The only way we can get here is if MeasurementActivated was false,
                // so there's nothing connected, so just connect everything associated
                // with this acq source
                ConnectAcqSourcesToMeasurement(info);
                ConnectDataSourcesToMeasurement(info.Measurement);

                // Set the readyForSetup flag
                ReadyForSetupFlag = ReadyForSetup();

                // A measurement added while stopped starts in stopped state. One added while
                // running starts in running state.
                info.Measurement.InitializeStopState(!RunRcvFlag);

                // Must be set last. AddMeasurement's wait returns as soon as this is true, so the
                // measurement has to be fully connected before then.
                info.MeasurementActivationComplete = true;
            }

            m_measurementsToBeActivated.Clear();
            m_measurementsActivated.Set();
        }

        /// <summary>
        /// Runs under the removal-list lock. IsMeasurementRemoved waits on that same lock, so
        /// waiting callers see either the full queue or an empty one.
        /// </summary>
        private void RemoveMeasurements()
        {
            // Temporary lock on measurement collection.
            lock (m_measurementsToBeRemoved.SyncRoot)
            {
                MeasurementInfo measurement;
                foreach (MeasurementToBeRemoved item in m_measurementsToBeRemoved)
                {
                    measurement = item.MeasInfo;
                    if (measurement != null)
                    {
                        RemoveMeasurementHelper(measurement, item.RemoveDelegate,
                            item.Defaulting);
                    }
                }

                m_measurementsToBeRemoved.Clear();
                // Wakes all blocked RemoveMeasurement callers once per pass. Each caller re-checks
                // its own request.
                m_measurementsRemoved.Set();
            }
        }

        private void MakePrimaryMeasurement()
        {
            // null means no change is pending, while String.Empty means clear the primary.
            if (m_measToBeMadePrimary != null)
            {
                m_primaryMeasurementChanged = true;
                SetPrimaryMeas(m_measToBeMadePrimary);
                m_measToBeMadePrimary = null;
            }
        }

        private void InformSystemOfNewPrimaryMeasurement()
        {
            if (m_primaryMeasurementChanged)
            {
                IAnalysisParametersInternal systemParameters = Analysis.SystemParameters
                    as IAnalysisParametersInternal;
                if (systemParameters != null)
                {
                    IMeasurementInternal measure =
                        m_primaryMeasurement == null ? null : m_primaryMeasurement.Measurement;
                    systemParameters.PrimaryMeasurementChanged(measure);
                }

                m_primaryMeasurementChanged = false;
            }
        }

        private void ChangeDataSourceConnections()
        {
            if (MeasurementDataSourcesUsedChanged || AcqSourceConnected)
            {
                UpdateDataSourcesForMeasurements();
                MeasurementDataSourcesUsedChanged = false;
                AcqSourceConnected = false;
            }
        }

        #endregion

        #region Threading

        protected override bool InitializeThread()
        {
            bool initializeSucceeded = false;
            if (base.InitializeThread())
            {
                try
                {
                    ConnectIsdbNotify();
                    initializeSucceeded = true;
                }
                catch (Exception ex)
                {
                    // The error is created here but never fired, unlike the other error paths.
                    new Error(ex, AcsmNormalCategory);
                    CloseAnalysisThread();
                }
            }

            return initializeSucceeded;
        }

        protected override void CloseAnalysisThread()
        {
            base.CloseAnalysisThread();
            DisconnectIsdbNotify();
        }

        #endregion

        #region Notify connections

        private void ConnectIsdbNotify()
        {
            m_isdb.RegisterForNotifies();
            m_analysisIsdbNotify.Add(ISDB, "BeginNotifies", OnBeginNotifies, false);
            m_analysisIsdbNotify.Add(ISDB, "EndNotifies", OnEndNotifies, false);
            m_analysisIsdbNotify.Add(RunStopParameter, OnRunStopValueChanged, true);
            m_analysisIsdbNotify.Add(SuspendParameter, OnSuspendValueChanged, true);
            m_analysisIsdbNotify.Add(ResumeParameter, OnResumeValueChanged, true);
            m_analysisIsdbNotify.Add(AbortParameter, OnAbortValueChanged, true);
            m_analysisIsdbNotify.Add(SingleShotParameter, OnSingleShotValueChanged, true);
            m_analysisIsdbNotify.Add(RefreshHardwareSettingsParameter,
                OnRefreshHardwareSettingsChanged, false);

            IReAnalyze reAnalyzeCommands = Analysis.SystemParameters as IReAnalyze;
            if (reAnalyzeCommands != null)
            {
                m_analysisIsdbNotify.Add(reAnalyzeCommands.Start, OnReAnalyseStart, false);
            }

            m_analysisIsdbNotify.Initialize();
        }

        private void DisconnectIsdbNotify()
        {
            m_analysisIsdbNotify.Dispose();
            ISDB.UnregisterForNotifies();
        }

        #endregion

        /// <summary>
        /// True while anything is still pending or attached. A queued removal alone keeps setup
        /// going, so RemoveMeasurements gets a chance to run.
        /// </summary>
        private bool ReadyForSetup()
        {
            return NumberOfMeasurementsToBeRemoved != 0 || NumberOfConnectedAcqSources != 0
                || NumberOfMeasurements != 0;
        }

        private void InformMeasurementsEnteringStoppedState()
        {
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (!m_inStoppedState)
                {
                    foreach (KeyValuePair<string, MeasurementInfo> info in m_measurements)
                    {
                        if(info.Value.MeasurementActivated)
                        {
                            try
                            {
                                info.Value.Measurement.EnteringStoppedState();
                            }
                            catch
                            {
                            }
                        }
                    }

                    m_inStoppedState = true;
                }
            }
        }

        /// <summary>
        /// Tell the meas that we're leaving stopped state.
        /// </summary>
        /// <returns>Whether or not the ACSM left a stopped state.</returns>
        private bool InformMeasurementsLeavingStoppedState()
        {
            bool leftStoppedState = false;
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (m_inStoppedState)
                {
                    leftStoppedState = true;

                    foreach (KeyValuePair<string, MeasurementInfo> info in m_measurements)
                    {
                        if(info.Value.MeasurementActivated)
                        {
                            try
                            {
                                info.Value.Measurement.LeavingStoppedState(ResumeFlag);
                            }
                            catch
                            {
                            }
                        }
                    }

                    m_inStoppedState = false;
                }
            }

            return leftStoppedState;
        }

        /// <summary>
        /// With no configuration, every source connects. Otherwise only the configured source types
        /// connect.
        /// </summary>
        private bool ConnectThisAcqSourceToMeasurements(SourceInfo srcInfo)
        {
            bool connect = true;
            if (m_analysisConfig != null)
            {
                connect = false;
                foreach (string sourceType in m_analysisConfig.AcqSourceTypes)
                {
                    if (srcInfo.AcqSource.Info.SourceType == sourceType)
                    {
                        connect = true;
                        break;
                    }
                }
            }

            return connect;
        }

        /// <summary>
        /// Gets one data source object for each of the data sources indicated as associated with
        /// the specified measurement.
        /// </summary>
        /// <param name="measurement">The measurement for which the data sources are sought.</param>
        /// <returns>A collection of data sources associated with the measurement.</returns>
        private ArrayList GetDataSourcesForMeasurement(IMeasurementInternal measurement)
        {
            // We use an arraylist rather than a hashtable (dictionary) because
            // the IAcquistionSource* interface objects are not hashable.

            ArrayList arrayList = new ArrayList();

            // This retrieves the datatypes and corresponding indicies associated with the specified
            // measurement, through the dataStreamsConsumed mapping file.
            int[] indicies = m_analysisConfig.GetDataStreamIndicesForMeasurement(measurement.Type.MeasurementIdentifier);

            foreach (int offset in indicies)
            {
                string dataType;
                int dataIndex;

                if (m_analysisConfig.GetDataStreamInformation(offset, out dataType, out dataIndex))
                {
                    // For every stream index, each matching source adds its own data source
                    // object, so the list can hold several entries.
                    foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                    {
                        // For each of the sources, determine which datatypes it supports.
                        foreach (IDataSourceInformation info in pair.Value.AcqSource.Info.SupportedDataSources)
                        {
                            // If this is a match, fetch the corresponding data source object from
                            // the source and add it to the collection.
                            if (dataType == info.SourceType && dataIndex < info.MaxInstances)
                            {
                                // GetDataSourceObject returns null if the data source is unavailable.
                                // i.e. The 'Average' source will return null if it has been turned off.
                                IDataSource dataSource = pair.Value.AcqSource.GetDataSourceObject(dataType, dataIndex);
                                if (dataSource != null)
                                {
                                    arrayList.Add(dataSource);
                                }
                            }
                        }
                    }
                }
            }

            return arrayList;
        }

        private void OnSourceRunStarted(object sender, System.EventArgs e)
        {
            // Source events arrive on the source's thread. They are marshalled to the state
            // machine thread without waiting.
            BlindInvoke(m_srcRunStartedDelegate, new object[] { sender, e });
        }

        private void OnSourceRunStopped(object sender, System.EventArgs e)
        {
            BlindInvoke(m_srcStoppedDelegate, new object[] { sender, e });
        }

        private void OnSourceRun(object sender, System.EventArgs e)
        {
            // Find the acqSrc in the list of sources
            IAcquisitionSourceInternal acqSrc = sender as IAcquisitionSourceInternal;
            SourceInfo srcInfo = GetSourceInfo(acqSrc);

            if (srcInfo == null)
            {
                return;
            }

            //Internally, let ACSM know that the source is running
            SourceRunning(srcInfo);
            SourceRunEvent(sender, e);
            RunStateMachine();

        }

        private void OnSourceStop(object sender, System.EventArgs e)
        {
            SourceInfo srcInfo = null;

            // Find the acqSrc in the list of sources
            IAcquisitionSourceInternal acqSrc = sender as IAcquisitionSourceInternal;

            srcInfo = GetSourceInfo(acqSrc);

            if (srcInfo == null)
            {
                // The only way w can rcv acqsrcStopped notify is if 
                // at least one ASM is indicating that it has stopped
                // the source. This means that there should at least be 
                // 1 data machine for an acqsrc.
                return;
            }

            bool acquisitionSourceNeeded = false;
            // If the analysis machines need data from this AcqSource, then
            // restart the source.  Otherwise, just leave it stopped
            foreach (DataMachinesInfo info in DataMachines)
            {
                AnalysisDataStateMachine dataMachine = info.Machine as AnalysisDataStateMachine;
                if (dataMachine != null && dataMachine.DataSource.ParentSource ==
                    srcInfo.AcqSource)
                {
                    acquisitionSourceNeeded = true;
                    break;
                }
            }

            // A needed source that stopped without being told to stops the whole analysis.
            if (acquisitionSourceNeeded && !srcInfo.ToldToStop && srcInfo.Running)
            {
                StopOurself();
            }

            //Internally, let ACSM know that the source is stopped
            SourceStopped(srcInfo);
            SourceStopEvent(sender, e);
            RunStateMachine();
        }

        private void OnSourceInternalSettingsChanged(object sender, System.EventArgs e)
        {
            ImpersonateParameterChangeNotify();
            this.ScheduleRerunStateMachine();
        }

        private bool MeasurementDataSourcesUsedChanged
        {
            get
            {
                return ThreadSafeGet(ref m_updateDataSourcesToMeasurements);
            }
            set
            {
                ThreadSafeSet(ref m_updateDataSourcesToMeasurements, value);
            }
        }

        private bool AcqSourceConnected
        {
            get
            {
                return ThreadSafeGet(ref m_acqSourceConnected);
            }
            set
            {
                ThreadSafeSet(ref m_acqSourceConnected, value);
            }
        }

        /// <summary>
        /// Get the number of DataMachines that have indicated they are dependent on
        /// the specified acqSource.
        /// </summary>
        /// <param name="acqSource">The AcquisitionSource for what to check.</param>
        /// <returns>num dependent dataMAchines.</returns>
        private int NumberDataMachinesForSource(SourceInfo acqSource)
        {
            int clients = 0;
            foreach (DataMachinesInfo info in DataMachines)
            {
                AnalysisDataStateMachine dataMachine = info.Machine as AnalysisDataStateMachine;
                if (dataMachine != null && dataMachine.DataSource.ParentSource == acqSource.AcqSource)
                {
                    clients++;
                }
            }

            return clients;
        }

        private bool AutoReanalysisClient
        {
            get
            {
                bool enableReanalysis = true;

                if (m_reanalysisClientType.HasValue)
                {
                    // Only a remote client turns off automatic reanalysis. Local and OpenVxic
                    // clients leave it on.
                    switch (m_reanalysisClientType.Value)
                    {
                        case ClientType.Remote:
                            enableReanalysis = false;
                            break;
                        case ClientType.OpenVxic:
                        case ClientType.Local:
                            // Do not disable reanalysis, considered part of the same client.
                            break;
                    }
                }

                return enableReanalysis;
            }
        }

        private bool GetBoolNotifyValue(object sender, EventArgs e)
        {
            bool value;
            ClientNotifyArgs notifyArgs = e as ClientNotifyArgs;
            // A non-null notify argument takes precedence over the parameter's current value. The
            // argument must be a bool, or the cast throws.
            if (notifyArgs != null && notifyArgs.Argument != null)
            {
                value = (bool)notifyArgs.Argument;
            }
            else
            {
                value = (sender as IBooleanParameter).Value;
            }
            return value;
        }
        #endregion

        #region Private/protected Fields

        /// <summary>
        /// Error category used for all errors raised by this state machine.
        /// </summary>
        private const int AcsmNormalCategory = 117;

        /// <summary>
        /// Status condition raised when a measurement setup runs out of memory.
        /// </summary>
        private const int MeasurementsSetupOutOfMemoryErrorStatus = 127;

        /// <summary>
        /// The error message for all receivable errrors
        /// </summary>
        private static string s_errorMessage = "Analysis State Machine error";

        /// <summary>
        /// Dictionary of the AcqSources connected to the analysis, and their settings and version.
        /// </summary>
        private Dictionary<Identifier, SourceInfo> m_sources = new Dictionary<Identifier, SourceInfo>();

        /// <summary>
        /// Dictionary of the measurements attached to the analysis.
        /// </summary>
        private Dictionary<string, MeasurementInfo> m_measurements = new Dictionary<string, MeasurementInfo>();

        /// <summary>
        /// List of the measurements that need activation
        /// </summary>
        private ArrayList m_measurementsToBeActivated = new ArrayList();

        /// <summary>
        /// List of the measurements that need to be removed.
        /// </summary>
        private ArrayList m_measurementsToBeRemoved = new ArrayList();

        /// <summary>
        /// Modify the Reanalysis behavior based on the client type.
        /// </summary>
        private ClientType? m_reanalysisClientType = null;

        /// <summary>
        /// The analysis object, in charge of running this state machine.
        /// </summary>
        private IAnalysisInternal m_analysis;

        /// <summary>
        /// ID of the primary measurement.
        /// </summary>
        private string m_primaryMeasurementId = String.Empty;

        /// <summary>
        /// Whether or not the data sources used by the measurements have changed.
        /// </summary>
        private int m_updateDataSourcesToMeasurements = StateMachineBase.AsInteger(false);

        /// <summary>
        /// Whether or not an acquisition source has been connected since the last data source update.
        /// </summary>
        private int m_acqSourceConnected = StateMachineBase.AsInteger(false);

        /// <summary>
        /// AutoResetEvent to block while the activating measurements.
        /// </summary>
        private AutoResetEvent m_measurementsActivated = new AutoResetEvent(false);

        /// <summary>
        /// AutoResetEvent to block while removing the measurement.
        /// </summary>
        AutoResetEvent m_measurementsRemoved = new AutoResetEvent(false);

        /// <summary>
        /// Whether or not the ACSM is enabled.  The ACSM does not take any
        /// action when Analysis is using this ACSM as control while it is disabled.
        /// </summary>
        private int m_enable = StateMachineBase.AsInteger(false);

        /// <summary>
        /// Whether or not the meas is in an end-of-acquisition stopped state.
        /// </summary>
        private bool m_inStoppedState = true;

        /// <summary>
        /// Number of AcqSources connected to the parent Analysis object
        /// </summary>
        private int m_numConnectedSources;

        /// <summary>
        /// Whether or not the source settings must be updated while stopped.
        /// </summary>
        private bool m_updateSettingsWhenStopped = false;

        /// <summary>
        /// ID of a measurement that's being made primary
        /// </summary>
        private string m_measToBeMadePrimary;

        /// <summary>
        /// An object representing the primary measurement; this is used in place of a reference to
        /// MeasurementStateMachine
        /// </summary>
        private MeasurementInfo m_primaryMeasurement;

        /// <summary>
        /// Indicates the primary measurement changed
        /// </summary>
        private bool m_primaryMeasurementChanged;

        #region Used parameters

        /// <summary>
        /// ISDB and notify connections
        /// </summary>
        private IsdbNotifyHelper m_analysisIsdbNotify = new IsdbNotifyHelper();

        /// <summary>
        /// IBooleanParameter indicating active run state
        /// </summary>
        private IBooleanParameter m_runParameter;

        /// <summary>
        /// IBooleanParameter indicating active suspend state
        /// </summary>
        private IBooleanParameter m_suspendParameter;

        /// <summary>
        /// IBooleanParameter indicating active resume state
        /// </summary>
        private IBooleanParameter m_resumeParameter;

        /// <summary>
        /// IBooleanParameter indicating active abort state
        /// </summary>
        private IBooleanParameter m_abortParameter;

        /// <summary>
        /// IBooleanParameter indicating single shot mode
        /// </summary>
        private IBooleanParameter m_singleShotParameter;

        /// <summary>
        /// IBooleanParameter indicating request to update settings
        /// </summary>
        private IBooleanParameter m_updateSettingsParameter;

        /// <summary>
        /// The database being used to hold measurement settings.
        /// </summary>
        private IStateDatabase m_isdb;

        /// <summary>
        /// Version of the source's settings
        /// </summary>
        private int m_settingsVersion;

        #endregion

        /// <summary>
        /// Configuration object containing data-stream metadata from startup file.
        /// </summary>
        private IAnalysisConfiguration m_analysisConfig;

        /// <summary>
        /// Delegates
        /// </summary>
        private delegate IMeasurementInternal AddMeasurementDelegate(IMeasurementInternal measurement,
          AddRemoveMeasurement addDelegate, bool makePrimary, bool defaulting);

        private delegate IMeasurementInternal RemoveMeasurementDelegate(MeasurementAddRemoveRequest request,
          AddRemoveMeasurement removeDelegate);

        private delegate bool SetPrimaryMeasurementDelegate(string measurementIdentifier);

        private delegate void SourceDelegate(IAcquisitionSourceInternal src, bool otherSource);

        private delegate void SrcEventDel(object sender, System.EventArgs e);

        /// <summary>
        /// Connect acq source Delegate
        /// </summary>
        private SourceDelegate m_connectSrcDelegate;

        /// <summary>
        /// Disconnect acq source Delegate
        /// </summary>
        private SourceDelegate m_disconnectSrcDelegate;

        /// <summary>
        /// Add Measurement Delegate
        /// </summary>
        private AddMeasurementDelegate m_addMeasDelegate;

        /// <summary>
        /// Remove Measurement Delegate
        /// </summary>
        private RemoveMeasurementDelegate m_removeMeasDelegate;

        /// <summary>
        /// Make a measurement Primary Delegate
        /// </summary>
        private SetPrimaryMeasurementDelegate m_setPrimaryMeasDelegate;

        /// <summary>
        /// The delegates that handle the acqSrc events (Run/Stop)
        /// </summary>
        private SrcEventDel m_srcRunStartedDelegate;
        private SrcEventDel m_srcStoppedDelegate;

        #endregion
    }
}
