using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Proxy that forwards measurement calls to a MeasurementImplementation. Every forward is gated
    /// on ImplementationAvailable, so until an implementation is attached and initialized the
    /// facade answers with neutral defaults (null, -1, 0, RecordDone) instead of throwing.
    /// </summary>
    public abstract class MeasurementFacade : MeasurementBase
    {
        /// <summary>
        /// The Measurement Facade acts as a dummy proxy for the 
        /// measurement class defined in a V2 DLL. This is accomplished 
        /// by making the proxy inherit from the MeasurementBase class, 
        /// which is the same class that the measurement DLL inherits
        /// from (via Measurement - see VSA DLL).  The proxy methods
        /// also handle overhead such as subscribing to events.
        /// The heart of the proxy forwards each method call to the
        /// measurement DLL via the Measurement Interface.
        /// Not all methods in the Measurement Interface are proxied,
        /// because those dealing with Acquisition and Analysis facilitys
        /// are V3 only.
        /// </summary>

        #region Private Members

        private MeasurementImplementation m_impl;
        /// <summary>
        /// Set only by Setup and never cleared here, so Activated stays true after the first run
        /// transition.
        /// </summary>
        private bool m_setupCalled;
        /// <summary>
        /// Holds no value until something assigns LastResult; nothing in this class writes it.
        /// </summary>
        private ProcessDataResult m_lastResult;

        #endregion

        #region ScaffoldingMethod Declarations
        /// <summary>
        /// Derived classes turn the implementation's stored result into the value returned from the
        /// callback methods and CreationComplete.
        /// </summary>
        protected abstract ProcessDataResult ProcessResults(ProcessDataResult result);
#endregion

        #region MeasurementFacade Implementation

        /// <summary>
        /// Constructor that remoting uses to queue up for remote calls.
        /// </summary>
        /// <remarks>
        /// This constructor cannot have any side effects that would be incurred by a remote call since it comes from the remoting infrastructure.
        /// </remarks>
        public MeasurementFacade(IRSASystem system) : base(system)
        {
        }

        /// <summary>
        /// Allows a FluxPluginExec to attach the underlying implementation when the
        /// Measurment class is dynamically instatiated.
        /// </summary>
        public MeasurementImplementation Implementation
        {
            get { return m_impl; }
            set
            {
                // Assigning null throws on the next line, because AddFacade is called without a
                // null check.
                m_impl = value;
                m_impl.AddFacade(this);
            }
        }

        /// <summary>
        /// Confirm if a transition to run has been entered to execute the setup function. 
        /// </summary>
        public bool Activated 
        {
            get
            {
                return m_setupCalled;
            }
        }

        /// <summary>
        /// The last results from a call to ProcessRecord. Access
        /// is necessary to report metadata that is consumed by the
        /// SA.
        /// </summary>
        public ProcessDataResult LastResult
        {
            get { return m_lastResult; }
            set { m_lastResult = value; }
        }

        public override IAcquisitionDataProperties AcquisitionDataProperties
        {
            get
            {
                // Properties read before initialization return null, so callers must tolerate a
                // missing value.
                if (ImplementationAvailable)
                    return m_impl.AcquisitionDataProperties;
                
                return null;
            }
        }

        public override void Initialize(IAnalysis analysis)
        {
            // Initialized is checked so that several facades sharing one implementation initialize
            // it only once.
            if (m_impl != null && m_impl.Initialized == false)
            {
                m_impl.Initialize(analysis);
            }

            base.Initialize(analysis);
        }

        /// <summary>
        /// Called iteratively to allow this MeasurementBase object to opportunitistically process
        /// completed Records.
        /// </summary>
        public override void CreationComplete()
        {
            // Unlike ImplementationAvailable this is spelled out, but the rule is the same:
            // results are only read once the implementation is initialized.
            if (m_impl != null && m_impl.Initialized)
            {
                // Call it anyway just to make sure we have results available
                ProcessResults(m_impl.ProcessRecordResult);
            }

            base.CreationComplete();
        }

        /// <summary>
        /// Public accessor used by the UI for the Measurement
        /// </summary>
        public override DataSourceInstance[] DataSourcesUsed
        {
            get
            {
                if (ImplementationAvailable)
                    return m_impl.Request_DataSourcesUsed;
                
                return null;
            }
        }

        protected override void SubscribeDataSourcesUsedChangedEvent(EventHandler handler)
        {
            if (ImplementationAvailable)
                m_impl.Request_SubscribeDataSourcesUsedChangedEvent(this, handler);
        }

        protected override void UnsubscribeDataSourcesUsedChangedEvent(EventHandler handler)
        {
            if (ImplementationAvailable)
                m_impl.Request_UnsubscribeDataSourcesUsedChangedEvent(this, handler);
        }

        public override sealed int DataStreamIndex
        {
            get
            {
                if (ImplementationAvailable)
                    return m_impl.Request_DataStreamIndex;
                // -1 marks "no stream" while no initialized implementation exists.
                return -1;
            }
            set
            {
                // The setter only checks for null, not Initialized, so a value set early still
                // reaches an implementation that is not yet initialized.
                if (m_impl != null)
                    m_impl.Request_DataStreamIndex = value;
            }
        }

        /// <summary>
        /// How many Acquisitions (or records) are needed to build a single analysis (or view) result from data
        /// gathered from this Source.
        /// </summary>
        public override sealed int NumberAcquisitionsNeeded
        {
            get
            {
                if (ImplementationAvailable)
                    return m_impl.Request_NumberAcquisitionsNeeded;
                
                // -1 signals that the acquisition count is unknown.
                return -1;
            }
        }

        /// <summary>
        /// Measurement determined AnalysisLength value.
        /// </summary>
        public override double AnalysisLength
        {
            get
            {
                if (ImplementationAvailable)
                    return m_impl.Request_AnalysisLength;
                
                // -1 signals that the analysis length is unknown.
                return -1;
            }
        }

        /// <summary>
        /// Measurement determined MinimumAnalysisOffset value.
        /// </summary>
        public override double MinimumAnalysisOffset
        {
            get
            {
                if (ImplementationAvailable)
                    return m_impl.Request_MinimumAnalysisOffset;
                
                // Unlike the other numeric defaults this is 0, so callers get a neutral offset
                // rather than a sentinel.
                return 0;
            }
        }

        /// <summary>
        /// Iterates over all of the acquisition sources and remotes the call resulting in the plugin CreateProperties().
        /// </summary>
        /// <param name="source"></param>
        /// <param name="settings"></param>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings settings)
        {
            // The base class records the source before the implementation is told, so base state
            // is complete when the plugin reacts.
            base.AddSource(source, settings);

            if (ImplementationAvailable)
                m_impl.Request_AddSource(this, source, settings);
        }

        /// <summary>
        /// Iterates over all of the facades properties available so far and calls RemoveSource()
        /// any acquisition source removed on the UI side.
        /// The proxies succeed in causing the underlying Measurement instance in the plugin DLL
        /// to remove the source from the Analysis View by calling the V3 Source.Remove method.
        /// </summary>
        /// <param name="source"></param>
        public override void RemoveSource(IAcquisitionSourceInternal source)
        {
            base.RemoveSource(source);

            if (ImplementationAvailable)
                m_impl.Request_RemoveSource(this, source);
        }

        /// <summary>
        /// Called by the legacy infrastructure to allow the measurment to indicate to the framework that the properties
        /// that have accumulated via AddSource have been finalized and should be taken into account for analysis, etc.} 
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // Set before forwarding, so Activated is already true even when no implementation is
            // available to receive Setup.
            m_setupCalled = true;

            if (ImplementationAvailable)
                m_impl.Request_Setup(this);
        }

        /// <summary>
        /// Called in the m_thread context to process a new record that has been digitized
        /// by the hardware.  It corresponds roughly to ProcessAcquisition and the exclusive-side
        /// of the V2Measurement class's ProcessData() functions.
        /// </summary>
        /// <param name="dataSourceType"></param>
        /// <param name="dataSourceIndex"></param>
        /// <param name="recordSets"></param>
        /// <param name="recordInfo"></param>
        /// <param name="singleShotMode"></param>
        /// <param name="lastInRecordSet"></param>
        /// <returns></returns>
        public override sealed ProcessDataResult ProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet)
        {
            if (ImplementationAvailable)
            {
                return m_impl.Request_ProcessRecord(this, dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, out lastInRecordSet);
            }

            // With no implementation each record is treated as closing its set, so callers never
            // wait for more records.
            lastInRecordSet = true;

            // Just pretend that we successfully processed the record.
            return ProcessDataResult.RecordDone;
        }

        /// <summary>
        /// Called in the m_thread context to process a new set of records that has been digitized
        /// by the hardware.  It corresponds roughly to ProcessAcquisition and the exclusive-side
        /// of the V2Measurement class's ProcessData() functions.
        /// </summary>
        /// <param name="dataSourceType"></param>
        /// <param name="dataSourceIndex"></param>
        /// <param name="recordSets"></param>
        /// <param name="recordSetInfo"></param>
        public override sealed ProcessDataResult ProcessRecordSet(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            if (ImplementationAvailable)
            {
                return m_impl.Request_ProcessRecordSet(this, dataSourceType, dataSourceIndex, recordSets, recordSetInfo);
            }

            // Just pretend that we successfully processed the record.
            return ProcessDataResult.RecordDone;
        }
        /// <summary>
        /// Template pattern method that allows deathe class to provide implementation details.
        /// </summary>
        protected override sealed ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            // Sealed no-op: all real processing goes through the implementation's
            // Request_ProcessRecord and Request_ProcessRecordSet calls.
            lastInRecordSet = true;
            // Just pretend that we successfully processed the record.
            return ProcessDataResult.RecordDone;
        }


        /// <summary>
        /// Called to allow the measurement to set up its sources before the next
        /// repetitive acquisition
        /// </summary>
        public override void SetupForNextMultiAcquisition()
        {
            if (ImplementationAvailable)
                m_impl.Request_SetupForNextMultiAcquisition(this);
        }

        /// <summary>
        /// Proxied in that this Facade Method also calls Implementation.ClearResults
        /// because so the Measurement's underlying V2 counterpart gets an opportunity to 
        /// also reset its state, if it chooses.
        /// 
        /// The base MeasurementBase brings the Analysis Facility of the main V3 dll into play
        /// so the Measurement object on the proxy side can capture the last reference to analysis that 
        /// was given to it in this call in .Analysis and then pass it through to the Measurement in the
        /// legacy plugins.
        /// </summary>
        public override void ClearResults()
        {
            // Let the legacy Measurement reset the result I/Q cache
            base.ClearResults();

            // Then let our plugins reset whatever they have
            if (ImplementationAvailable)
                m_impl.Request_ClearResults(this);
        }

        /// <summary>
        /// Proxy's and forwards to Measurement if available.
        /// 
        /// The proxy has knowledge of the Analysis facility now that the Analysis
        /// Facility of the main V3 plugin is passed into the Initialize method.  As
        /// a result, the Proxy can also pass it along in the form of the Analysis property
        /// should it be set.
        /// </summary>
        public override void Abort()
        {
            base.Abort();

            if (ImplementationAvailable)
                m_impl.Request_Abort(this);
        }

        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            if (ImplementationAvailable)
                m_impl.Request_EnteringStoppedState(this);
        }

        /// <param name="resuming"></param>
        public override void LeavingStoppedState(bool resuming)
        {
            base.LeavingStoppedState(resuming);

            if (ImplementationAvailable)
                m_impl.Request_LeavingStoppedState(this, resuming);
        }

        public override Type[] SupportedSourcesSettings
        {
            get
            {
                if (ImplementationAvailable)
                    return m_impl.SupportedSourcesSettings;
                
                return null;
            }
        }

        public override void Save(System.Xml.XmlWriter writer, SaveSubset saveWhat)
        {
            // First save our properties given that the Measurement we're Implementing might not have been instantiated.
            // Be aware that in the presence of startup-instantiation during ApplicationMeasurementCommon.Initialize, even then the Implementation may not be available.
            base.Save(writer, saveWhat);

            if (ImplementationAvailable)
            {
                // Base properties are always saved; the implementation adds its part only when the
                // Measurements subset is requested.
                if ((saveWhat & SaveSubset.Measurements) != 0)
                    m_impl.Save(writer, saveWhat);
            }
        }

        public virtual ProcessDataResult ProcessRecordCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet)
        {
            // Implementation is dereferenced directly, so these callbacks require an attached
            // implementation and throw if none is set.
            lastInRecordSet = Implementation.LastInRecordSet;
            return ProcessResults(Implementation.ProcessRecordResult);
        }

        public virtual ProcessDataResult ProcessRecordSetCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            return ProcessResults(Implementation.ProcessRecordSetResult);
        }


        protected sealed override void SubscribeSetupChangedEvent(EventHandler handler)
        {
            base.SubscribeSetupChangedEvent(handler);

            // Handlers attached before the implementation becomes available are only added to the
            // base, so they never reach the implementation's SetupChanged.
            if (ImplementationAvailable)
                m_impl.SetupChanged += handler;
        }
        protected sealed override void UnsubscribeSetupChangedEvent(EventHandler handler)
        {
            base.UnsubscribeSetupChangedEvent(handler);

            if (ImplementationAvailable)
                m_impl.SetupChanged -= handler;
        }

        public override void FinishRestore(System.Xml.XmlReader reader, SaveSubset restoreWhat)
        {
            // First allow our properties to restore, this occurs before the facade exists so will not pass the event up to the Measurement DLL
            base.FinishRestore(reader, restoreWhat);

            if (ImplementationAvailable)
                m_impl.FinishRestore(reader, restoreWhat);
        }

        public override bool ParametersForSettingsChanged
        {
            get
            {
                // Check internal data
                bool result = base.ParametersForSettingsChanged;

                // Base state and implementation state are both consulted; either one reporting a
                // change counts as a change.
                bool implResult = false;

                // Check Implementation (measurement) data
                if (ImplementationAvailable)
                    implResult = m_impl.ParametersForSettingsChanged;

               // return the OR of the returns
                return result || implResult;
            }
        }

        public override TimeStamp LatestRecordProcessed
        {
            // A valid timestamp held by the base takes priority over the implementation's value.
            get
            {
                // First check whether the internal timestamp has been set by the wrapper/facade (Wrapper read from Measurement)
                if (base.LatestRecordProcessed.Valid)
                    return base.LatestRecordProcessed;

                // if not, access the wrapped measurements  (Flux could manipulate/set within measurements)
                if (ImplementationAvailable)
                    return m_impl.LatestRecordProcessed;

                // Default
                return new TimeStamp(0);
            }
        }

        /// <summary>
        /// This proxied property toggles the optimization, and also
        /// the underlying facade.  If the underlying facade is not
        /// yet present, this property will not get set.
        /// </summary>
        protected sealed override void SetOptimized(bool optimized)
        {
            // Only one target is set: with an implementation present the base's optimized flag is
            // left unchanged.
            if (ImplementationAvailable)
                m_impl.Request_SetOptimized(optimized);
            else
                base.SetOptimized(optimized);
        }

        public override bool Optimized
        {
            get
            {
                if (ImplementationAvailable)
                    return m_impl.Request_Optimized;
                else
                    return base.Optimized;
            }
        }
        
        /// <summary>
        /// This proxied property toggles the Primary property, and also
        /// the underlying facade.  Since Measurements will set themselves
        /// to be Non-Primary as needed, we take a small amount of responsibility
        /// here to make sure that no more than one Primary flag is set.
        /// If the underlying facade is not
        /// yet present, this property will not get set.
        /// </summary>
        public override bool Primary
        {
            // Primary is read from the base only, so the implementation's view is never consulted
            // on get.
            get { return base.Primary; }
            set 
            { 
                // Handle the proxy case
                base.Primary = value;

                // Proxy change to the measurement facade
                if (ImplementationAvailable)
                    m_impl.Request_SetPrimary(this, value);
            }
        }

        /// <summary>
        /// Ensure that we have unregistered from the underlying implementation (ExFacade).
        /// </summary>
        public override void Dispose()
        {
            // Removing the facade lets the implementation drop its reference to this object; this
            // is done even if the implementation is not initialized.
            base.Dispose();

            // Clean up our links to the ExFacade, which will allow it to be removed properly
            if (m_impl != null)
                m_impl.RemoveFacade(this);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Both attached and initialized, so no forwarding happens between assigning Implementation
        /// and Initialize.
        /// </summary>
        private bool ImplementationAvailable
        {
            get { return (m_impl != null && m_impl.Initialized); }
        }

        #endregion

    }


}
