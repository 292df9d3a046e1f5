/*
 * Keeps the state of one analysis chain, meaning its sources, its measurement views and which view
 * is primary, as a cell in an instrument state database. Changes happen in two steps. A Request
 * method checks the change, queues it and raises a "to be" change reason. Another part of the
 * server then carries it out and calls back with SourceIsAdded, MeasurementViewIsAdded,
 * SetPrimaryMeasurementView and similar methods, which dequeue the request and raise the matching
 * done reason. Almost every read or write runs inside an implicit database transaction. Once all
 * queues and client waits are empty, PendingChangesCompleteChanged fires. Save and Restore write
 * and read the chain as XML elements in a fixed order.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Implements the client-facing and internal chain interfaces on top of Cell. Each event here
    /// is stored by the base class under a ChangeReason bit, and that bit is raised through
    /// Changed.
    /// </summary>
    public class AnalysisChainCell : Cell, IAnalysisChainParameter, IAnalysisChainInternal
    {
        /// <summary>
        /// Passes the identifier text to Cell as the cell name. All field setup, including queuing
        /// the optional first source, happens in initialize.
        /// </summary>
        public AnalysisChainCell(InstrumentStateDatabase db, Identifier identifier, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect, NotifyPriority priority)
            : base(db, identifier.ToString())
        {
            initialize(identifier, analysisType, initParam, sourceToConnect, priority);
        }

        /// <summary>
        /// Same as the other constructor, but uses NotifyPriority.StatePriority as the constraint
        /// priority.
        /// </summary>
        public AnalysisChainCell(InstrumentStateDatabase db, Identifier identifier, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect)
            : base(db, identifier.ToString())
        {
            initialize(identifier, analysisType, initParam, sourceToConnect, NotifyPriority.StatePriority);
        }

        /// <summary>
        /// Records how the chain is to be restored, then sets the toBeAdded flag. boolSet opens its
        /// own transaction and raises availability and completion changes only if the flag actually
        /// flips.
        /// </summary>
        public void MarkToBeAdded(RestoreType restoreType, Identifier cloneAnalysisId)
        {
            m_restoreInstructions.TypeOfRestore = restoreType;
            m_restoreInstructions.CloneAnalysisId = cloneAnalysisId;
            boolSet(boolAttributes.toBeAdded, true);
        }

        /// <summary>
        /// Stores the save type and sets toBeRemoved, which makes IsAvailable and IsRemoved change.
        /// RemoveComplete later resets the save type to Initial.
        /// </summary>
        public void MarkToBeRemoved(SaveType saveType)
        {
            m_typeOfSave = saveType;
            boolSet(boolAttributes.toBeRemoved, true);
        }

        /// <summary>
        /// Treats every queued request as carried out. It loops over the arrays returned by the
        /// pending-list properties, not over the live lists, so each completion callback can remove
        /// its entry without disturbing the loop. View completions pass a null measurement id, so
        /// any client waits are created with a null id.
        /// </summary>
        public void MarkAllChangesCompleted()
        {
            foreach (MeasurementAddRemoveRequest request in MeasurementViewsToBeAdded)
            {
                MeasurementViewIsAdded(request.MeasurementView, null);
            }

            foreach (MeasurementAddRemoveRequest request in MeasurementViewsToBeRemoved)
            {
                MeasurementViewIsRemoved(request.MeasurementView, null);
            }

            foreach (_AcquisitionSourceInformation sourceInfo in SourcesToBeAdded)
            {
                SourceIsAdded(sourceInfo.Identifier, true);
            }

            foreach (_AcquisitionSourceInformation sourceInfo in SourcesToBeRemoved)
            {
                SourceIsRemoved(sourceInfo.Identifier);
            }
        }

        /// <summary>
        /// Queues several views in one outer transaction. Each per-view call opens its own nested
        /// implicit transaction. Each view is requested with defaulting false, and the per-view
        /// SetVal results are discarded.
        /// </summary>
        public void RequestAddMeasurementViews(string[] measurementViews)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                foreach (string measViewId in measurementViews)
                {
                    RequestAddMeasurementView(measViewId, false);
                }
            }
        }

        /// <summary>
        /// Queues a source and, through the ref parameter, hands back an equivalent source the
        /// chain already holds, so the caller sees that source's identifier and data instead of its
        /// own.
        /// </summary>
        public SetVal RequestAddSource(ref AcquisitionSourceInformation srcInfo)
        {
            SetVal retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                retVal = InternalRequestAddSource(ref srcInfo, false);
            }

            return retVal;
        }

        #region IAnalysisChainInternal Members

        /// <summary>
        /// The "AnalysisType" element name is exposed so that other code can find the analysis type
        /// that Save writes.
        /// </summary>
        public static string AnalysisTypeAttributeName
        {
            get { return s_analysisTypeElementName; }
        }

        /// <summary>
        /// True only when the chain is neither being added nor removed, all four request queues are
        /// empty, no primary view change is pending, and no registered client still owes an add or
        /// remove acknowledgement. CheckAllChangesCompleted raises Change14 whenever this holds.
        /// </summary>
        public bool PendingChangesComplete
        {
            get 
            {
                return !m_toBeAdded && !m_toBeRemoved && m_sourcesToBeAdded.Count == 0 && m_sourcesToBeRemoved.Count == 0
                    && m_measViewsToBeAdded.Count == 0 && m_measViewsToBeRemoved.Count == 0 && m_measurementViewToBeMadePrimary == null
                    && !m_waitForClients.PendingWaits;
            }
        }

        #endregion

        #region IAnalysisChainBase Members

        /// <summary>
        /// Looks the source up by identifier in m_sources. A hit returns a new
        /// _AcquisitionSourceInformation built from the stored entry, and an unknown identifier
        /// returns null.
        /// </summary>
        public AcquisitionSourceInformation GetSourceInformation(Identifier identifier)
        {
            AcquisitionSourceInformation retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                _AcquisitionSourceInformation sourceInfo = (_AcquisitionSourceInformation)m_sources[identifier];

                if (sourceInfo != null)
                {
                    retVal = new _AcquisitionSourceInformation(sourceInfo);
                }
                else
                {
                    retVal = null;
                }
            }

            return retVal;
        }

        // IParameter members
        new public void Dispose()
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                base.Dispose();
                m_disposed = true;
            }
        }

        // IAnalysisInformation members
        public Identifier AnalysisIdentifier
        {
            get
            {
                Identifier retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_id;
                }
                return retVal;
            }
        }

        public string AnalysisType 
        {
            get
            {
                string retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_type;
                }
                return retVal;
            }
        }

        public int Index 
        {
            get
            {
                int retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_index;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Returns a new array filled from the dictionary values, in the order m_sources keeps.
        /// SourceIsAdded keeps RFInputSource entries first.
        /// </summary>
        public AcquisitionSourceInformation[] Sources 
        {
            get
            {
                AcquisitionSourceInformation[] retVal;

                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    _AcquisitionSourceInformation[] tmpSources = new _AcquisitionSourceInformation[m_sources.Count];
                    m_sources.Values.CopyTo(tmpSources, 0);
                    retVal = tmpSources;
                }

                return retVal;
            }
        }
    
        /// <summary>
        /// Returns a new array of the applied view identifiers in insertion order. Views that are
        /// only queued for adding do not appear until MeasurementViewIsAdded runs.
        /// </summary>
        public string [] MeasurementViews 
        {
            get
            {
                string [] retVal;

                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    string[] measIds = new string[m_measurements.Count];
                    m_measurements.CopyTo(measIds, 0);
                    retVal = measIds;
                }

                return retVal;
            }
        }

        /// <summary>
        /// The getter returns the applied primary view. The setter does not assign it directly: it
        /// only queues a request, and the value changes once SetPrimaryMeasurementView is called
        /// back.
        /// </summary>
        public string PrimaryMeasurementView 
        {
            get
            {
                string retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_primaryMeasurement;
                }
                return retVal;
            }
            set
            {
                RequestSetPrimaryMeasurementView(value);
            }
        }

        /// <summary>
        /// Holds the view last carried over from a pending primary request when
        /// SetPrimaryMeasurementView ran. InternalRequestPrimaryMeasurementView can also set it
        /// when a repeated request names the current primary.
        /// </summary>
        public string RequestedPrimaryMeasurementView
        {
            get
            {
                string retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_requestedPrimaryMeasurement;
                }
                return retVal;
            }
        }

        public bool IsPrimaryAnalysis 
        {
            get { return boolGet(boolAttributes.isPrimary); }
        }

        public bool IsAvailable
        {
            get { return boolGet(boolAttributes.isAvailable); }
        }

        /// <summary>
        /// True while removal is pending, after RemoveComplete, or after Dispose, as combined in
        /// boolGet.
        /// </summary>
        public bool IsRemoved
        {
            get { return boolGet(boolAttributes.isRemoved); }
        }

        public bool IsDisposed
        {
            get { return boolGet(boolAttributes.isDisposed); }
        }

        /// <summary>
        /// Plain value. initialize never sets it, so it stays DateTime's default until the setter
        /// is called.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                DateTime retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_creationTime;
                }
                return retVal;
            }
            set
            {
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    m_creationTime = value;
                }
            }
        }

        /// <summary>
        /// These event accessors do not keep delegates of their own. Each one registers with the
        /// base cell under a ChangeReason bit, and Changed with that bit notifies the subscribers.
        /// </summary>
        public event EventHandler SourceAdded
        {
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }

        public event EventHandler SourceRemoved
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }

        public event EventHandler IsAvailableChanged
        {
            add { addEvent(value, ChangeReason.Change3); }
            remove { removeEvent(value, ChangeReason.Change3); }
        }

        public event EventHandler MeasurementViewAdded
        {
            add { addEvent(value, ChangeReason.Change4); }
            remove { removeEvent(value, ChangeReason.Change4); }
        }

        public event EventHandler MeasurementViewRemoved
        {
            add { addEvent(value, ChangeReason.Change5); }
            remove { removeEvent(value, ChangeReason.Change5); }
        }

        public event EventHandler PrimaryMeasurementViewChanged
        {
            add { addEvent(value, ChangeReason.Change6); }
            remove { removeEvent(value, ChangeReason.Change6); }
        }

        /// <summary>
        /// Uses Change15, the same bit that SetPrimaryMeasurementView and
        /// InternalRequestPrimaryMeasurementView raise when the requested primary view changes.
        /// </summary>
        public event EventHandler RequestedPrimaryMeasurementViewChanged
        {
            add { addEvent(value, ChangeReason.Change15); }
            remove { removeEvent(value, ChangeReason.Change15); }
        }

        public event EventHandler IsPrimaryAnalysisChanged 
        {
            add { addEvent(value, ChangeReason.Change7); }
            remove { removeEvent(value, ChangeReason.Change7); }
        }
        #endregion

        #region IAnalysisChainBase Members

        /// <summary>
        /// Always asks for this chain to become primary. It only raises Change13 when the chain is
        /// not primary already, and the flag itself changes later through SetPrimaryAnalysis.
        /// </summary>
        public SetVal RequestPrimaryAnalysis()
        {
            SetVal retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                retVal = InternalRequestPrimaryAnalysis(true);
            }

            return retVal;
        }

        /// <summary>
        /// By-value form of RequestAddSource. The ref inside still replaces the local copy, but the
        /// caller never sees the substituted source.
        /// </summary>
        public SetVal RequestAddSource(AcquisitionSourceInformation srcInfo)
        {
            SetVal retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                retVal = InternalRequestAddSource(ref srcInfo, false);
            }

            return retVal;
        }

        /// <summary>
        /// Calls with internallyAdded false, so a source that is stored with InternallyAdded set is
        /// refused with NotAvailableInState.
        /// </summary>
        public SetVal RequestRemoveSource(Identifier identifier)
        {
            SetVal retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                retVal = InternalRequestRemoveSource(identifier, false);
            }

            return retVal;
        }

        /// <summary>
        /// Wraps the identifier and defaulting flag in a request object that stays in the queue
        /// until MeasurementViewIsAdded matches it by view identifier.
        /// </summary>
        public SetVal RequestAddMeasurementView(string measurementViewIdentifier, bool defaulting)
        {
            SetVal retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                MeasurementAddRemoveRequest request = new MeasurementAddRemoveRequest(measurementViewIdentifier, defaulting);
                retVal = InternalRequestAddMeasurementView(request);
            }

            return retVal;
        }

        public SetVal RequestRemoveMeasurementView(string measurementViewIdentifier, bool defaulting)
        {
            SetVal retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                MeasurementAddRemoveRequest request = new MeasurementAddRemoveRequest(measurementViewIdentifier, defaulting);
                retVal = InternalRequestRemoveMeasurementView(request);
            }

            return retVal;
        }

        /// <summary>
        /// Returns NotAvailableInState for a view that is neither usable nor pending, NMOD if it is
        /// already primary, and Success when a change is queued.
        /// </summary>
        public SetVal RequestSetPrimaryMeasurementView(string measurementViewIdentifier)
        {
            SetVal retVal;

            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                retVal = InternalRequestPrimaryMeasurementView(measurementViewIdentifier);
            }

            return retVal;
        }

        /// <summary>
        /// Registration is keyed by ClientContext.ClientID of the calling context, and registering
        /// twice has no extra effect. Only clients registered at the moment a view add or remove
        /// completes get a wait entry for it.
        /// </summary>
        public void RegisterClient()
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.Register();
            }
        }

        public void UnregisterClient()
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.Unregister();
            }
        }

        /// <summary>
        /// Clears one matching add-wait for the calling client, then checks whether the chain has
        /// become complete. An acknowledgement that matches no wait only triggers the check.
        /// </summary>
        public void MeasurementViewAddedByClient(string measurementViewId, Identifier measId)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.ClientAdded(measurementViewId, measId);
                CheckAllChangesCompleted();
            }
        }

        public void MeasurementViewRemovedByClient(string measurementViewId, Identifier measId)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                m_waitForClients.ClientRemoved(measurementViewId, measId);
                CheckAllChangesCompleted();
            }
        }

        public event EventHandler PendingChangesCompleteChanged
        {
            add { addEvent(value, ChangeReason.Change14); }
            remove { removeEvent(value, ChangeReason.Change14); }
        }
        #endregion

        #region IAnalysisChainInternal Members

        /// <summary>
        /// Clears toBeAdded, which can make the chain available and raise Change3. It does not
        /// touch the source or view queues.
        /// </summary>
        public void AddComplete()
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                boolSet(boolAttributes.toBeAdded, false);
            }
        }

        /// <summary>
        /// Marks the chain for disposal, which keeps IsRemoved true and isAvailable false even
        /// after toBeRemoved is cleared. The save type is reset to Initial.
        /// </summary>
        public void RemoveComplete()
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                m_toBeDisposed = true;
                m_typeOfSave = SaveType.Initial;
                boolSet(boolAttributes.toBeRemoved, false);
            }
        }

        /// <summary>
        /// Applies the primary-analysis flag asked for through RequestPrimaryAnalysis. Change7
        /// fires only if the flag changes.
        /// </summary>
        public void SetPrimaryAnalysis(bool primary)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                boolSet(boolAttributes.isPrimary, primary);
            }
        }

        /// <summary>
        /// Called once a primary-view change has been applied. It sets the applied value and raises
        /// Change6 if it differs, copies the pending request into the requested value with Change15
        /// if that differs, then clears the pending value so PendingChangesComplete can become
        /// true. For example, with pending "B", calling this with "B" leaves primary and requested
        /// both "B" and pending null.
        /// </summary>
        public void SetPrimaryMeasurementView(string measurementViewIdentifier)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                if (m_primaryMeasurement != measurementViewIdentifier)
                {
                    m_primaryMeasurement = measurementViewIdentifier;
                    Changed(ChangeReason.Change6);
                }

                if (m_requestedPrimaryMeasurement != m_measurementViewToBeMadePrimary)
                {
                    m_requestedPrimaryMeasurement = m_measurementViewToBeMadePrimary;
                    Changed(ChangeReason.Change15);
                }

                m_measurementViewToBeMadePrimary = null;
                CheckAllChangesCompleted();
            }
        }

        public void SetIndex(int index)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                m_index = index;
            }
        }

        /// <summary>
        /// Turning diagnostics on also makes the cell not savable. Turning it off clears the flag
        /// but leaves Savable as it is.
        /// </summary>
        public void SetDiagnostics(bool diags)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                m_diagnostics = diags;
				if (diags)
				{
					Savable = false;
				}
            }
        }

        /// <summary>
        /// Completes a queued source add. An identifier that is not queued is ignored. On failure
        /// the request is still dequeued, but the source is not stored and Change1 is not raised.
        /// </summary>
        public void SourceIsAdded(Identifier sourceIdentifier, bool succesful)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                _AcquisitionSourceInformation sourceInfo = QueuedToBeAdded(sourceIdentifier);
                if (sourceInfo != null)
                {
                    if (succesful)
                    {
                        // Stores the queued object itself under its identifier. Adding an
                        // RFInputSource then rebuilds m_sources so all RFInputSource entries come
                        // first, with relative order kept. For example, [A:other, B:RFInputSource]
                        // becomes [B, A].
                        m_sources[sourceIdentifier] = sourceInfo;
                        if (sourceInfo.AcquisitionSourceType == "RFInputSource")
                        {
                            System.Collections.Specialized.ListDictionary results = new ListDictionary();

                            foreach (DictionaryEntry entry in m_sources)
                            {
                                if(((_AcquisitionSourceInformation)entry.Value).AcquisitionSourceType == "RFInputSource")
                                {
                                    results.Add(entry.Key, entry.Value);
                                }
                            }

                            foreach (DictionaryEntry entry in m_sources)
                            {
                                if (((_AcquisitionSourceInformation)entry.Value).AcquisitionSourceType != "RFInputSource")
                                {
                                    results.Add(entry.Key, entry.Value);
                                }
                            }

                            // The rebuild relies on ListDictionary keeping insertion order.
                            // Clearing and re-adding from the ordered copy is what moves the RF
                            // inputs to the front.
                            m_sources.Clear();
                            foreach (DictionaryEntry entry in results)
                            {
                                m_sources.Add(entry.Key, entry.Value);
                            }
                        }
                    }
                    m_sourcesToBeAdded.Remove(sourceInfo);

                    if (succesful)
                    {
                        Changed(ChangeReason.Change1);
                    }
                    CheckAllChangesCompleted();
                }
            }
        }

        /// <summary>
        /// Removes the first queued removal with this identifier from both the stored sources and
        /// the queue. The loop breaks right after changing the list it walks over. An identifier
        /// that was never queued does nothing.
        /// </summary>
        public void SourceIsRemoved(Identifier sourceIdentifier)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                foreach (_AcquisitionSourceInformation sourceInfo in m_sourcesToBeRemoved)
                {
                    if (sourceInfo.Identifier == sourceIdentifier)
                    {
                        m_sources.Remove(sourceInfo.Identifier);
                        m_sourcesToBeRemoved.Remove(sourceInfo);
                        Changed(ChangeReason.Change2);
                        CheckAllChangesCompleted();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Completes only the first queued add for this view. The view is added to m_measurements
        /// once, one wait entry per registered client is created, and Change4 is raised with the
        /// view and measurement id. An unqueued view is ignored.
        /// </summary>
        public void MeasurementViewIsAdded(string measurementViewIdentifier, Identifier measId)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                foreach (MeasurementAddRemoveRequest request in m_measViewsToBeAdded)
                {
                    if (request.MeasurementView == measurementViewIdentifier)
                    {
                        m_measViewsToBeAdded.Remove(request);
                        if (!m_measurements.Contains(measurementViewIdentifier))
                        {
                            m_measurements.Add(measurementViewIdentifier);
                        }
                        
                        // Waits must be registered before CheckAllChangesCompleted runs, or the
                        // chain could report completion before clients acknowledge the new view.
                        m_waitForClients.WaitForAdd(measurementViewIdentifier, measId);

                        MeasurementsNotifyArgs args = new MeasurementsNotifyArgs(measurementViewIdentifier, measId);
                        Changed(args, ChangeReason.Change4);
                        CheckAllChangesCompleted();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Completes only the first queued removal for this view, the same way as adds but with
        /// remove waits and Change5.
        /// </summary>
        public void MeasurementViewIsRemoved(string measurementViewIdentifier, Identifier measId)
        {
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                foreach (MeasurementAddRemoveRequest request in m_measViewsToBeRemoved)
                {
                    if (request.MeasurementView == measurementViewIdentifier)
                    {
                        m_measViewsToBeRemoved.Remove(request);
                        if (m_measurements.Contains(measurementViewIdentifier))
                        {
                            m_measurements.Remove(measurementViewIdentifier);
                        }
                    
                        m_waitForClients.WaitForRemove(measurementViewIdentifier, measId);

                        MeasurementsNotifyArgs args = new MeasurementsNotifyArgs(measurementViewIdentifier, measId);
                        Changed(args, ChangeReason.Change5);
                        CheckAllChangesCompleted();
                        break;
                    }
                }

                // This check runs even when no removal was queued. If the view named is the
                // current primary, the first remaining view is requested as primary, or the empty
                // string when none remain.
                if (measurementViewIdentifier == m_primaryMeasurement)
                {
                    if (m_measurements.Count > 0)
                    {
                        RequestSetPrimaryMeasurementView(m_measurements[0]);
                    }
                    else
                    {
                        RequestSetPrimaryMeasurementView(string.Empty);
                    }
                }
            }
        }
        #endregion

        #region IAnalysisChainInternal Members

        public bool ToBeAdded
        {
            get { return boolGet(boolAttributes.toBeAdded); }
        }

        public bool ToBeRemoved
        {
            get { return boolGet(boolAttributes.toBeRemoved); }
        }

        /// <summary>
        /// Tells whoever carries out the removal which kind of save was asked for in
        /// MarkToBeRemoved. It reads Initial again after RemoveComplete.
        /// </summary>
        public SaveType TypeOfSave
        {
            get
            {
                SaveType retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_typeOfSave;
                }
                return retVal;
            }
        }

        public RestoreInstructions RestoreInstructions
        {
            get
            {
                RestoreInstructions retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_restoreInstructions;
                }
                return retVal;
            }
        }

        public bool Diagnostics
        {
            get
            {
                bool retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_diagnostics;
                }
                return retVal;
            }
        }

        public string InitParam
        {
            get
            {
                string retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_initParam;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Snapshot array of the add queue. MarkAllChangesCompleted iterates over it, so
        /// completions can change the live ArrayList while the loop runs.
        /// </summary>
        public AcquisitionSourceInformation[] SourcesToBeAdded
        {
            get
            {
                AcquisitionSourceInformation[] retVal;

                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    _AcquisitionSourceInformation[] sources = new _AcquisitionSourceInformation[m_sourcesToBeAdded.Count];
                    m_sourcesToBeAdded.CopyTo(sources);
                    retVal = sources;
                }

                return retVal;
            }
        }

        public AcquisitionSourceInformation[] SourcesToBeRemoved
        {
            get
            {
                AcquisitionSourceInformation[] retVal;

                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    _AcquisitionSourceInformation[] sources = new _AcquisitionSourceInformation[m_sourcesToBeRemoved.Count];
                    m_sourcesToBeRemoved.CopyTo(sources);
                    retVal = sources;
                }

                return retVal;
            }
        }

        /// <summary>
        /// ToArray returns a new array, so callers may loop over it while MeasurementViewIsAdded
        /// removes entries from the live list.
        /// </summary>
        public MeasurementAddRemoveRequest[] MeasurementViewsToBeAdded
        {
            get
            {
                MeasurementAddRemoveRequest[] retVal;

                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_measViewsToBeAdded.ToArray();
                }

                return retVal;
            }
        }

        public MeasurementAddRemoveRequest[] MeasurementViewsToBeRemoved
        {
            get
            {
                MeasurementAddRemoveRequest[] retVal;

                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_measViewsToBeRemoved.ToArray();
                }

                return retVal;
            }
        }

        /// <summary>
        /// Null when no primary change is pending. PendingChangesComplete treats any other value,
        /// including the empty string, as pending.
        /// </summary>
        public string MeasurementViewToBeMadePrimary
        {
            get
            {
                string retVal;
                using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
                {
                    retVal = m_measurementViewToBeMadePrimary;
                }
                return retVal;
            }
        }

        public event EventHandler SourceToBeAdded
        {
            add { addEvent(value, ChangeReason.Change8); }
            remove { removeEvent(value, ChangeReason.Change8); }
        }

        public event EventHandler SourceToBeRemoved
        {
            add { addEvent(value, ChangeReason.Change9); }
            remove { removeEvent(value, ChangeReason.Change9); }
        }

        public event EventHandler MeasurementViewToBeAdded
        {
            add { addEvent(value, ChangeReason.Change10); }
            remove { removeEvent(value, ChangeReason.Change10); }
        }

        public event EventHandler MeasurementViewToBeRemoved
        {
            add { addEvent(value, ChangeReason.Change11); }
            remove { removeEvent(value, ChangeReason.Change11); }
        }

        public event EventHandler PrimaryMeasurementViewToBeChanged
        {
            add { addEvent(value, ChangeReason.Change12); }
            remove { removeEvent(value, ChangeReason.Change12); }
        }

        public event EventHandler ToBeMadePrimaryAnalysis
        {
            add { addEvent(value, ChangeReason.Change13); }
            remove { removeEvent(value, ChangeReason.Change13); }
        }
        #endregion

        // Cell member functions
        public override void Touch()
        {
            base.Touch();
            Changed(ChangeReason.Change3 | ChangeReason.Change6 | ChangeReason.Change7);
        }

        /// <summary>
        /// The base save gets the analysis type as a tuple. The elements after it must keep this
        /// exact order, because Restore reads them back one after another by name.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            Save(archive, saveWhat, new StringTuple(s_analysisTypeElementName, m_type));

            // Save the analysis type name
            archive.Writer.WriteElementString(s_analysisTypeElementName, m_type);
            // XmlConvert writes the index in invariant format, matching the XmlConvert.ToInt32
            // call in Restore.
            archive.Writer.WriteElementString(s_primaryMeasurementElementName, m_primaryMeasurement);
            archive.Writer.WriteElementString(s_indexElementName, XmlConvert.ToString(m_index));
            archive.Writer.WriteElementString(s_initParamElementName, m_initParam);

            // Save the measurements
            SaveMeasurementViews(archive);

            // Save the sources
            SaveSources(archive);
        }

        //NOTE: it is assumed that the ident and cellType are currently in the XmlReader.
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // restore the analysis type and skip past it
            m_type = archive.Reader.ReadElementString(s_analysisTypeElementName);
            // The primary view is only read here. It is requested after views and sources are
            // restored, so a view that has just been queued for adding passes the pending-add
            // test.
            string primaryMeasurement = archive.Reader.ReadElementString(s_primaryMeasurementElementName);
            m_index = XmlConvert.ToInt32(archive.Reader.ReadElementString(s_indexElementName));
            m_initParam = archive.Reader.ReadElementString(s_initParamElementName);

            // Restore the measurements
            RestoreMeasurementViews(archive);

            // Restore the sources
            RestoreSources(archive);

            // The result is ignored. If the saved primary is neither present nor pending, the
            // request is refused and the primary stays as it was.
            InternalRequestPrimaryMeasurementView(primaryMeasurement);
        }
        //---------------------------------------------------------------------
        // Private Members
        //---------------------------------------------------------------------
        void initialize(Identifier identifier, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect, NotifyPriority priority)
        {
            // Starts the chain in the to-be-added state, so it is unavailable until AddComplete. A
            // null initParam keeps the field's empty-string default.
            m_cellType = s_chainCellTypeName;

            m_toBeAdded = true;
            m_toBeRemoved = false;
            m_toBeDisposed = false;
            m_isPrimaryAnalysis = false;
            m_disposed = false;

            m_id = identifier;
            m_type = analysisType;
            if (initParam != null)
            {
                m_initParam = initParam;
            }
            m_index = 0;

            // m_sources is keyed by Identifier and ordered by insertion. m_measurements holds the
            // applied view identifiers. The primary view starts as the empty string, not null.
            m_sources = new ListDictionary();

            m_measurements = new StringCollection();
            m_primaryMeasurement = string.Empty;

            m_restoreInstructions.CloneAnalysisId = null;
            m_restoreInstructions.TypeOfRestore = RestoreType.Create;

            m_typeOfSave = SaveType.Initial;

            // The chain belongs to every save subset. The constraint priority comes from the
            // constructor, which is StatePriority when none is given.
            SaveSubsetMembership = SaveSubset.All;
            ConstraintPriority = priority;

            // A given first source is queued right away, which raises Change8 during construction.
            // It is only stored once SourceIsAdded is called back.
            if(sourceToConnect != null)
            {
                InternalRequestAddSource(ref sourceToConnect, false);
            }
        }

        /// <summary>
        /// Selectors for boolGet and boolSet. isAvailable and isRemoved are computed from other
        /// flags rather than stored, and isDisposed is stored only in m_disposed.
        /// </summary>
        enum boolAttributes
        {
            isAvailable,
            isRemoved,
            isDisposed,
            isPrimary,
            toBeAdded,
            toBeRemoved
        };


        /// <summary>
        /// Reads a flag inside a transaction. isRemoved combines three fields. For example, after
        /// RemoveComplete, toBeRemoved is false but toBeDisposed is true, so IsRemoved still
        /// returns true.
        /// </summary>
        bool boolGet(boolAttributes which)
        {
            bool retVal;
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                switch (which)
                {
                    case boolAttributes.isAvailable:
                        retVal = isAvailable();
                        break;
                    case boolAttributes.isDisposed:
                        retVal = m_disposed;
                        break;
                    case boolAttributes.isRemoved:
                        retVal = m_toBeRemoved | m_toBeDisposed | m_disposed;
                        break;
                    case boolAttributes.toBeAdded:
                        retVal = m_toBeAdded;
                        break;
                    case boolAttributes.toBeRemoved:
                        retVal = m_toBeRemoved;
                        break;
                    case boolAttributes.isPrimary:
                        retVal = m_isPrimaryAnalysis;
                        break;
                    default:
                        retVal = false;
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only toBeAdded, toBeRemoved and isPrimary can be set. Other selectors return NMOD
        /// unchanged. A value that is already set also returns NMOD and raises nothing.
        /// </summary>
        SetVal boolSet(boolAttributes which, bool val)
        {
            SetVal retVal = SetVal.NMOD;
            using (ITransaction curTrans = ISDB.BeginImplicitTransaction())
            {
                switch (which)
                {
                    case boolAttributes.toBeAdded:
                        if (m_toBeAdded != val)
                        {
                            // Availability is sampled before and after the change so that Change3
                            // fires only on a real transition. Completion is checked because both
                            // flags are part of PendingChangesComplete.
                            bool availablePrev = isAvailable();
                            m_toBeAdded = val;
                            retVal = SetVal.Success;
                            if (availablePrev != isAvailable())
                            {
                                isAvailableChanged(isAvailable());
                            }
                            CheckAllChangesCompleted();
                        }
                        break;
                    case boolAttributes.toBeRemoved:
                        if (m_toBeRemoved != val)
                        {
                            bool availablePrev = isAvailable();
                            m_toBeRemoved = val;
                            retVal = SetVal.Success;
                            if (availablePrev != isAvailable())
                            {
                                isAvailableChanged(isAvailable());
                            }
                            CheckAllChangesCompleted();
                        }
                        break;
                    case boolAttributes.isPrimary:
                        if (m_isPrimaryAnalysis != val)
                        {
                            m_isPrimaryAnalysis = val;
                            retVal = SetVal.Success;
                            Changed(ChangeReason.Change7);
                        }
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The new value is not passed along, because subscribers read IsAvailable again after
        /// Change3.
        /// </summary>
        void isAvailableChanged(bool newValue)
        {
            Changed(ChangeReason.Change3);
        }

        /// <summary>
        /// Available means not being added, not being removed, not waiting for disposal and not
        /// disposed. A freshly constructed chain is therefore unavailable.
        /// </summary>
        bool isAvailable()
        {
            return (!m_toBeAdded && !m_toBeRemoved && !m_toBeDisposed && !m_disposed);
        }

        /// <summary>
        /// A view that the analysis type does not offer is refused. A view that is already present
        /// can be re-added only while a removal for it is pending. A view that is absent is queued
        /// once. When there is neither a current primary nor a pending one, a primary is picked,
        /// even if this request was refused.
        /// </summary>
        SetVal InternalRequestAddMeasurementView(MeasurementAddRemoveRequest request)
        {
            SetVal retVal = SetVal.NotAvailableInState;

            // An analysis type whose information cannot be found makes every view fail this
            // lookup.
            if (GetMeasViewInformation(MeasurementViewParser.MeasurementIdentifier(request.MeasurementView)) == null)
            {
                // nothing is queued: the analysis has no measurement to make for it
            }
            else if (m_measurements.Contains(request.MeasurementView))
            {
                if (IsMeasurementInList(request.MeasurementView,m_measViewsToBeRemoved))
                {
                    retVal = SetVal.Success;
                    m_measViewsToBeAdded.Add(request);
                    Changed(ChangeReason.Change10);
                }
            }
            else if(!IsMeasurementInList(request.MeasurementView, m_measViewsToBeAdded))
            {
                retVal = SetVal.Success;
                m_measViewsToBeAdded.Add(request);
                Changed(ChangeReason.Change10);
            }

            // Both values go through the parser, and a primary is chosen only when both come out
            // empty. A null pending value must give string.Empty here for this check to see "no
            // pending primary".
            string primaryId = MeasurementViewParser.MeasurementIdentifier(m_primaryMeasurement);
            string pendingPrimaryId = MeasurementViewParser.MeasurementIdentifier(m_measurementViewToBeMadePrimary);

            if (primaryId == string.Empty && pendingPrimaryId == string.Empty)
            {
                PickNewPrimaryMeasurement();
            }

            return retVal;
        }

        /// <summary>
        /// A view that is not applied yet is queued for removal every time, with no duplicate
        /// check, which can cancel a pending add. An applied view is queued once. If the view is
        /// the current or pending primary, a replacement primary is picked.
        /// </summary>
        SetVal InternalRequestRemoveMeasurementView(MeasurementAddRemoveRequest request)
        {
            SetVal retVal = SetVal.NotAvailableInState;

            if (!m_measurements.Contains(request.MeasurementView))
            {
                retVal = SetVal.Success;
                m_measViewsToBeRemoved.Add(request);
                Changed(ChangeReason.Change11);
            }
            else if(!IsMeasurementInList(request.MeasurementView, m_measViewsToBeRemoved))
            {
                retVal = SetVal.Success;
                m_measViewsToBeRemoved.Add(request);
                Changed(ChangeReason.Change11);
            }

            if (m_primaryMeasurement == request.MeasurementView ||
                m_measurementViewToBeMadePrimary == request.MeasurementView)
            {
                PickNewPrimaryMeasurement();
            }

            return retVal;
        }

        /// <summary>
        /// Looks for a stored source with the same identifier or an equivalent type and init
        /// parameter. A match replaces srcInfo and is re-queued only when it is pending removal,
        /// and otherwise the call returns NotAvailableInState. A new source is queued unless its
        /// identifier is already queued.
        /// </summary>
        SetVal InternalRequestAddSource(ref AcquisitionSourceInformation srcInfo, bool internalOnly)
        {
            SetVal retVal = SetVal.NotAvailableInState;

            _AcquisitionSourceInformation currentSource = FindEquivelantSource(srcInfo, internalOnly);

            if (currentSource != null)
            {
                srcInfo = currentSource;
                _AcquisitionSourceInformation toBeRemoved = QueuedToBeRemoved(currentSource.Identifier);
                if (toBeRemoved != null)
                {
                    m_sourcesToBeAdded.Add(currentSource);
                    Changed(ChangeReason.Change8);

                    retVal = SetVal.Success;
                }
            }
            else
            {
                // not currently in list, new need add it
                _AcquisitionSourceInformation newSource = new _AcquisitionSourceInformation(srcInfo, internalOnly);
                _AcquisitionSourceInformation alreadyQueued = QueuedToBeAdded(srcInfo.Identifier);
                if (alreadyQueued == null)
                {
                    m_sourcesToBeAdded.Add(newSource);
                    Changed(ChangeReason.Change8);

                    retVal = SetVal.Success;
                }
            }

            return retVal;
        }

        /// <summary>
        /// A stored source marked InternallyAdded can be removed only when the caller passes
        /// internallyAdded true. A source that is only queued for adding can be queued for removal.
        /// A stored source is queued for removal at most once.
        /// </summary>
        SetVal InternalRequestRemoveSource(Identifier identifier, bool internallyAdded)
        {
            SetVal retVal = SetVal.NotAvailableInState;

            _AcquisitionSourceInformation currentSource = (_AcquisitionSourceInformation)m_sources[identifier];
            bool internalOnlySource = (currentSource != null) && (currentSource.InternallyAdded) && !internallyAdded;

            // if the the source is not 'internally added' then the client can't request it's removal
            // because it may be 'timebase' or some other timing source upon which the sweep measurement
            // is running. Clients should adjust the timing source to timebase.internal to avoid allowing
            // valid measurements to be marked to be removed.
            
            if (!internalOnlySource)
            {
                if (currentSource == null)
                {
                    _AcquisitionSourceInformation sourceInfo = QueuedToBeAdded(identifier);
                    if (sourceInfo != null)
                    {
                        m_sourcesToBeRemoved.Add(sourceInfo);
                        Changed(ChangeReason.Change9);
                        retVal = SetVal.Success;
                    }
                }
                else
                {
                    _AcquisitionSourceInformation sourceInfo = QueuedToBeRemoved(identifier);
                    if (sourceInfo == null)
                    {
                        m_sourcesToBeRemoved.Add(currentSource);
                        Changed(ChangeReason.Change9);
                        retVal = SetVal.Success;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Accepts a view that is applied and not pending removal, a view that is pending add, or
        /// the empty string when no views exist. For example, with no views the empty string is
        /// accepted, and it returns NMOD when the primary is already empty.
        /// </summary>
        SetVal InternalRequestPrimaryMeasurementView(string mvId)
        {
            SetVal retVal = SetVal.NotAvailableInState;

            if ((m_measurements.Contains(mvId) && !IsMeasurementInList(mvId,m_measViewsToBeRemoved)) ||
                ((m_measurements.Count == 0 && mvId == string.Empty) || IsMeasurementInList(mvId,m_measViewsToBeAdded)))
            {
                retVal = SetVal.NMOD;

                if (m_primaryMeasurement != mvId)
                {
                    retVal = SetVal.Success;
                    m_measurementViewToBeMadePrimary = mvId;
                    Changed(ChangeReason.Change12);
                }
                else if (m_requestedPrimaryMeasurement != mvId)
                {
                    // if they've changed their request to the current value
                    // eg they first request the change for the primary measurement
                    // before its added/removed and then again after it's added
                    // then the requestedPrimaryMeasurement needs updated to indicate
                    // that it's gotten all it's changes.
                    m_requestedPrimaryMeasurement = mvId;
                    Changed(ChangeReason.Change15);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Picks the first applied view that is not pending removal, and otherwise the first
        /// pending add that is not also pending removal. If neither exists, null is passed on.
        /// </summary>
        void PickNewPrimaryMeasurement()
        {
            string newPrimaryMeasId = null;

            foreach (string measView in m_measurements)
            {
                if (!IsMeasurementInList(measView, m_measViewsToBeRemoved)) 
                {
                    newPrimaryMeasId = measView;
                    break;
                }
            }

            if (newPrimaryMeasId == null)
            {
                foreach (MeasurementAddRemoveRequest added in m_measViewsToBeAdded)
                {
                    if (!IsMeasurementInList(added.MeasurementView, m_measViewsToBeRemoved))
                    {
                        newPrimaryMeasId = added.MeasurementView;
                        break;
                    }
                }
            }

            InternalRequestPrimaryMeasurementView(newPrimaryMeasId);
        }

        /// <summary>
        /// Raises the request reason only. The flag stays unchanged until SetPrimaryAnalysis is
        /// called back.
        /// </summary>
        SetVal InternalRequestPrimaryAnalysis(bool primary)
        {
            if (primary != m_isPrimaryAnalysis)
            {
                Changed(ChangeReason.Change13);
                return SetVal.Success;
            }
            return SetVal.NMOD;
        }

        /// <summary>
        /// Writes only applied views. Views still queued for adding or removing are saved as their
        /// applied state.
        /// </summary>
        void SaveMeasurementViews(CellArchive archive)
        {
            archive.Writer.WriteStartElement(s_measurementsElementName);

            foreach (string measView in m_measurements)
            {
                archive.Writer.WriteElementString(s_measurementElementName, measView);
            }

            archive.Writer.WriteEndElement();
        }

        /// <summary>
        /// Starts from the views currently applied. Restored views that are refused, for example
        /// because they are already present, are dropped from the list and kept. Whatever remains,
        /// mostly current views missing from the archive, gets a removal request.
        /// </summary>
        void RestoreMeasurementViews(CellArchive archive)
        {
            ArrayList measurementsToBeRemoved = new ArrayList(m_measurements);
            
            // Restore the measurements
            archive.SkipToElement(s_measurementsElementName);
            while (true)
            {
                if (!archive.SkipToNextChildInComplexElement(s_measurementsElementName, s_measurementElementName))
                {
                    break;
                }
                string measView = archive.Reader.ReadElementString(s_measurementElementName);
                if (RequestAddMeasurementView(measView, false) != SetVal.Success)
                {
                    measurementsToBeRemoved.Remove(measView);
                }
            }

            // Skip past the end element
            if (archive.AtEndElement(s_measurementsElementName))
                archive.Reader.ReadEndElement();

            foreach (string measView in measurementsToBeRemoved)
            {
                RequestRemoveMeasurementView(measView, false);
            }
        }

        /// <summary>
        /// Writes every stored source except internally added ones, each with its identifier as an
        /// attribute and its type and init parameter as child elements.
        /// </summary>
        void SaveSources(CellArchive archive)
        {
            archive.Writer.WriteStartElement(s_sourcesElementName);

            foreach (DictionaryEntry entry in m_sources)
            {
                Identifier sourceId = entry.Key as Identifier;
                _AcquisitionSourceInformation srcInfo = entry.Value as _AcquisitionSourceInformation;

                if (sourceId != null && srcInfo != null && srcInfo.InternallyAdded == false)
                {
                    archive.Writer.WriteStartElement(s_sourceElementName);

                    archive.Writer.WriteAttributeString(s_sourceIdAttributeName, sourceId.ToString());
                    archive.Writer.WriteElementString(s_sourceTypeElementName, srcInfo.AcquisitionSourceType);
                    archive.Writer.WriteElementString(s_sourceInitParamElementName, srcInfo.InitializationParameter);

                    archive.Writer.WriteEndElement();
                }
            }

            archive.Writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the sources the archive needs and adds defaults for older documents. Equivalent
        /// sources that are already held are left alone. Stored sources that match nothing in the
        /// archive by identifier or equivalence are queued for removal, and all removals are queued
        /// before the missing sources are queued for adding.
        /// </summary>
        void RestoreSources(CellArchive archive)
        {
            List<_AcquisitionSourceInformation> sourcesWeNeed = new List<_AcquisitionSourceInformation>();

            // Restore the sources
            archive.SkipToElement(s_sourcesElementName);
            while (true)
            {
                if (!archive.SkipToNextChildInComplexElement(s_sourcesElementName, s_sourceElementName))
                {
                    break;
                }
                // The id attribute must be read before ReadStartElement moves the reader past the
                // Source start tag.
                Identifier sourceId = new Identifier(archive.Reader.GetAttribute(s_sourceIdAttributeName));
                archive.Reader.ReadStartElement(s_sourceElementName);
                string sourceType = archive.Reader.ReadElementString(s_sourceTypeElementName);
                string initParam = archive.Reader.ReadElementString(s_sourceInitParamElementName);

                _AcquisitionSourceInformation sourceInfo = new _AcquisitionSourceInformation(sourceId, sourceType);
                sourceInfo.InitializationParameter = initParam;

                sourcesWeNeed.Add(sourceInfo);
            }

            // Skip past the end element
            if (archive.AtEndElement(s_sourcesElementName))
                archive.Reader.ReadEndElement();

            AddNeededSources(archive, sourcesWeNeed);

            // now find the needed sources we don't have yet
            List<_AcquisitionSourceInformation> sourcesToRequestAdd = new List<_AcquisitionSourceInformation>();
            foreach (_AcquisitionSourceInformation sourceInfo in sourcesWeNeed)
            {
                if (FindEquivelantSource(sourceInfo, false) == null)
                {
                    sourcesToRequestAdd.Add(sourceInfo);
                }
            }

            // now remove any sources we have already that we don't need
            List<_AcquisitionSourceInformation> sourcesToRequestRemove = new List<_AcquisitionSourceInformation>();
            foreach (DictionaryEntry entry in m_sources)
            {
                bool found = false;
                _AcquisitionSourceInformation currentSource = entry.Value as _AcquisitionSourceInformation;


                foreach (_AcquisitionSourceInformation needed in sourcesWeNeed)
                {
                    if (needed.Identifier == currentSource.Identifier ||
                        Equivelant(needed,currentSource))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    sourcesToRequestRemove.Add(currentSource);
                }
            }

            // Internally added sources are never saved, so they land here, but
            // InternalRequestRemoveSource refuses them when internallyAdded is false, so they stay
            // connected.
            foreach (_AcquisitionSourceInformation sourceInfo in sourcesToRequestRemove)
            {
                InternalRequestRemoveSource(sourceInfo.Identifier, false);
            }

            foreach (_AcquisitionSourceInformation sourceInfo in sourcesToRequestAdd)
            {
                // A separate AcquisitionSourceInformation variable is needed because
                // InternalRequestAddSource takes it by ref and may replace it.
                AcquisitionSourceInformation newSourceInfo = new AcquisitionSourceInformation(sourceInfo);
                InternalRequestAddSource(ref newSourceInfo, false);
            }
        }

        /// <summary>
        /// Runs only for documents with version 1.0. For each source type the analysis type lists
        /// as compatible that no needed source already has, a source with a new identifier and no
        /// init parameter is added.
        /// </summary>
        void AddNeededSources(CellArchive archive, List<_AcquisitionSourceInformation> sourcesWeNeed)
        {
            // This is a hack to resolve a problem introduced by DataFiles with version 1.0
            // and no source sections. When an analysis is created in 1.8, any needed aSources
            // will be added at that time. However, in version 1.0  we create the analysis
            // without any sources and then add the sources as needed later.
            //
            // In order to properly restore these analyses, we need to add the needed sources
            // and then remove any that are not needed.

            // abort if it's not version 1.0.0
            if (archive.DocumentMajorVersion != 1 ||
                archive.DocumentMinorVersion != 0)
            {
                return;
            }

            IAnalysisMeasurementsInformation info = ISDB.System.Analyses.GetAnalysisInformation(AnalysisType);
            foreach (string srcType in info.CompatibleSourceTypes)
            {
                bool found = false;
                foreach (_AcquisitionSourceInformation src in sourcesWeNeed)
                {
                    if (src.AcquisitionSourceType == srcType)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    sourcesWeNeed.Add(new _AcquisitionSourceInformation(Identifier.NewIdentifier(), srcType));
                }
            }
        }

        /// <summary>
        /// Linear search of stored sources by exact type string, with no normalizing of the type
        /// name.
        /// </summary>
        bool IsSourceTypeConnected(string sourceType)
        {
            bool retVal = false;

            foreach (DictionaryEntry entry in m_sources)
            {
                _AcquisitionSourceInformation sourceInfo = entry.Value as _AcquisitionSourceInformation;
                if (sourceInfo.AcquisitionSourceType == sourceType)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the view information whose measurement identifier matches exactly. It returns
        /// null when the analysis type is unknown or has no such view.
        /// </summary>
        IMeasurementViewInformation GetMeasViewInformation(string measurementId)
        {
            IMeasurementViewInformation retViewInfo = null;

            IAnalysisMeasurementsInformation info = ISDB.System.Analyses.GetAnalysisInformation(m_type);
            if (info != null)
            {
                foreach (IMeasurementViewInformation viewInfo in info.MeasurementViews)
                {
                    if (viewInfo.MeasurementIdentifier == measurementId)
                    {
                        retViewInfo = viewInfo;
                        break;
                    }
                }
            }

            return retViewInfo;
        }

        /// <summary>
        /// Each call creates a new identifier, so the source is queued unless an equivalent one is
        /// already stored.
        /// </summary>
        void AddSourceType(string sourceType, bool internallyAdded)
        {
            AcquisitionSourceInformation srcInfo = new AcquisitionSourceInformation(Identifier.NewIdentifier(), sourceType);
            InternalRequestAddSource(ref srcInfo, internallyAdded);
        }

        /// <summary>
        /// A null identifier is ignored here rather than looked up in m_sources.
        /// </summary>
        void RemoveSource(Identifier sourceId, bool internallyAdded)
        {
            if(sourceId != null)
            {
                InternalRequestRemoveSource(sourceId, internallyAdded);
            }
        }

        // note these should be called inside an implicit transaction
        _AcquisitionSourceInformation QueuedToBeAdded(Identifier sourceId)
        {
            _AcquisitionSourceInformation retVal = null;

            foreach (_AcquisitionSourceInformation sourceInfo in m_sourcesToBeAdded)
            {
                if(sourceInfo.Identifier == sourceId)
                {
                    retVal = sourceInfo;
                    break;
                }
            }
            return retVal;
        }

        _AcquisitionSourceInformation QueuedToBeRemoved(Identifier sourceId)
        {
            _AcquisitionSourceInformation retVal = null;

            foreach (_AcquisitionSourceInformation sourceInfo in m_sourcesToBeRemoved)
            {
                if (sourceInfo.Identifier == sourceId)
                {
                    retVal = sourceInfo;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// An identifier match returns a new object built from the caller's source, not the stored
        /// one. Otherwise the first stored source that is equivalent is used, built with the given
        /// internalOnly flag.
        /// </summary>
        _AcquisitionSourceInformation FindEquivelantSource(AcquisitionSourceInformation srcInfo, bool internalOnly)
        {
            _AcquisitionSourceInformation retVal = null;

            if (m_sources.Contains(srcInfo.Identifier))
            {
                retVal = new _AcquisitionSourceInformation(srcInfo, internalOnly);
            }
            else
            {
                foreach (DictionaryEntry entry in m_sources)
                {
                    _AcquisitionSourceInformation tmpSrcInfo = entry.Value as _AcquisitionSourceInformation;
                    if (tmpSrcInfo != null && Equivelant(tmpSrcInfo, srcInfo))
                    {
                        retVal = new _AcquisitionSourceInformation(tmpSrcInfo, internalOnly);
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only the text after the last dot of each type name is compared. For example, "X.Y" and
        /// "Y" match. Init parameters match when they are equal, or when one is null and the other
        /// is empty.
        /// </summary>
        bool Equivelant(AcquisitionSourceInformation src1, AcquisitionSourceInformation src2)
        {
            if (src1 == null || src1.AcquisitionSourceType == null || src2 == null || src2.AcquisitionSourceType == null)
            {
                return false;
            }

            //Normalize for source types with multiple names for the same source
            string[] thisNormalizeSourcesNames = src1.AcquisitionSourceType.Split('.');
            string[] otherNormalizeSourcesNames = src2.AcquisitionSourceType.Split('.');
            bool sourceEq = thisNormalizeSourcesNames[thisNormalizeSourcesNames.Length - 1] == otherNormalizeSourcesNames[otherNormalizeSourcesNames.Length - 1];

            bool initParamEq = src1.InitializationParameter == src2.InitializationParameter ||
                           src1.InitializationParameter == null && src2.InitializationParameter == string.Empty ||
                           src1.InitializationParameter == string.Empty && src2.InitializationParameter == null;

            if (sourceEq && initParamEq)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises Change14 on every call made while the chain is complete, even if it was already
        /// complete.
        /// </summary>
        void CheckAllChangesCompleted()
        {
            if (PendingChangesComplete)
            {
                Changed(ChangeReason.Change14);
            }
        }

        /// <summary>
        /// Compares view identifiers with string equality, and the first hit ends the search.
        /// </summary>
        bool IsMeasurementInList(string measurementView, List<MeasurementAddRemoveRequest> list)
        {
            bool retVal = false;
            foreach (MeasurementAddRemoveRequest request in list)
            {
                if (request.MeasurementView == measurementView)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// These element names set the archive layout. Changing any of them breaks reading archives
        /// saved earlier. "Init" appears both at chain level and inside each Source element.
        /// </summary>
        const string s_chainCellTypeName = "AnalysisChain";
        const string s_analysisTypeElementName = "AnalysisType";
        const string s_sourcesElementName = "Sources";
        const string s_sourceElementName = "Source";
        const string s_sourceIdAttributeName = "id";
        const string s_sourceTypeElementName = "SourceType";
        const string s_sourceInitParamElementName = "Init";

        const string s_measurementsElementName = "Measurements";
        const string s_measurementElementName = "Meas";
        const string s_primaryMeasurementElementName = "ActiveMeas";

        const string s_indexElementName = "Index";
        const string s_initParamElementName = "Init";

        /// <summary>
        /// m_toBeDisposed is set only by RemoveComplete and keeps the chain unavailable and marked
        /// removed from then on.
        /// </summary>
        bool m_toBeAdded;
        bool m_toBeRemoved;
        bool m_toBeDisposed;
        bool m_isPrimaryAnalysis;
        bool m_disposed;
        bool m_diagnostics;

        Identifier m_id;
        string m_type;
        int m_index;
        DateTime m_creationTime;
        /// <summary>
        /// Applied sources keyed by Identifier, in insertion order, with RFInputSource entries
        /// moved to the front by SourceIsAdded.
        /// </summary>
        ListDictionary m_sources;
        StringCollection m_measurements;
        string m_primaryMeasurement;
        string m_requestedPrimaryMeasurement;
        /// <summary>
        /// The pending primary view. It is null when nothing is pending and is cleared by
        /// SetPrimaryMeasurementView.
        /// </summary>
        string m_measurementViewToBeMadePrimary;

        string m_initParam = string.Empty;
        
        SaveType m_typeOfSave;
        /// <summary>
        /// Queues of sources waiting for the completion callbacks. They hold the same objects that
        /// get stored in m_sources, and FindEquivelantSource returns new objects, so lookups in
        /// these queues go by identifier.
        /// </summary>
        ArrayList m_sourcesToBeAdded = new ArrayList();
        ArrayList m_sourcesToBeRemoved = new ArrayList();
        List<MeasurementAddRemoveRequest> m_measViewsToBeAdded = new List<MeasurementAddRemoveRequest>();
        List<MeasurementAddRemoveRequest> m_measViewsToBeRemoved = new List<MeasurementAddRemoveRequest>();
        RestoreInstructions m_restoreInstructions;

        /// <summary>
        /// Tracks which calling contexts must acknowledge each view add or remove before the chain
        /// counts as complete. Each registered client gets one wait entry per completed change.
        /// </summary>
        class Clients
        {
            public Clients()
            { }

            public void Register()
            {
                object client = ClientContext.ClientID;
                if (!m_registered.Contains(client))
                {
                    m_registered.Add(client);
                }
            }

            /// <summary>
            /// Drops the calling client and all of its waits. It loops over a copy of the wait list
            /// so entries can be removed from the live list.
            /// </summary>
            public void Unregister()
            {
                object client = ClientContext.ClientID;
                if (m_registered.Contains(client))
                {
                    m_registered.Remove(client);

                    ArrayList removes = new ArrayList(m_waiting);
                    foreach (ClientWait wait in removes)
                    {
                        if (wait.Client == client)
                        {
                            m_waiting.Remove(wait);
                        }
                    }
                }
            }

            /// <summary>
            /// One entry per registered client. For example, two registered clients and one added
            /// view give two waits, and both clients must call MeasurementViewAddedByClient.
            /// </summary>
            public void WaitForAdd(string measViewId, Identifier id)
            {
                foreach (object client in m_registered)
                {
                    m_waiting.Add(new ClientWait(client, measViewId, id, true));
                }
            }

            public void WaitForRemove(string measViewId, Identifier id)
            {
                foreach (object client in m_registered)
                {
                    m_waiting.Add(new ClientWait(client, measViewId, id, false));
                }
            }

            /// <summary>
            /// Removes only the first wait that matches the caller, view, id and add direction,
            /// then stops. The break right after the removal ends the loop over the list it
            /// changed.
            /// </summary>
            public void ClientAdded(string measViewId, Identifier id)
            {
                object client = ClientContext.ClientID;
                foreach (ClientWait wait in m_waiting)
                {
                    if (wait.Match(client, measViewId, id,true))
                    {
                        // found it;
                        m_waiting.Remove(wait);
                        break;
                    }
                }
            }

            public void ClientRemoved(string measViewId, Identifier id)
            {
                object client = ClientContext.ClientID;
                foreach (ClientWait wait in m_waiting)
                {
                    if (wait.Match(client, measViewId, id, false))
                    {
                        // found it;
                        m_waiting.Remove(wait);
                        break;
                    }
                }
            }

            public bool PendingWaits
            {
                get { return m_waiting.Count == 0 ? false : true; }
            }

            ArrayList               m_waiting = new ArrayList();
            ArrayList               m_registered = new ArrayList();
        }

        /// <summary>
        /// A single outstanding acknowledgement. The add flag tells an add wait apart from a remove
        /// wait for the same view and id.
        /// </summary>
        class ClientWait
        {
            public ClientWait(object clientContext, string measViewId, Identifier id, bool add)
            {
                this.clientContext = clientContext;
                this.measViewId = measViewId;
                this.id = id;
                this.add = add;
            }

            public object Client
            {
                get { return clientContext; }
            }

            /// <summary>
            /// The client is compared with Equals on the stored context, and the identifier with
            /// ==.
            /// </summary>
            public bool Match(object clientContext, string measViewId, Identifier id, bool add)
            {
                return this.clientContext.Equals(clientContext) &&
                        this.measViewId == measViewId &&
                        this.id == id &&
                        this.add == add;
            }

            object          clientContext;
            string          measViewId;
            Identifier      id;
            bool            add;
        }

        Clients     m_waitForClients = new Clients();

        /// <summary>
        /// Flag values on distinct bits from 5 to 19. AllReasons combines the availability,
        /// primary-view and primary-analysis bits.
        /// </summary>
        [Flags]
        public enum changeReason
        {
            SourceAdded = 1 << 5,
            SourceRemoved = 1 << 6,
            IsAvailableChanged = 1 << 7,
            MeasurementViewAdded = 1 << 8,
            MeasurementViewRemoved = 1 << 9,
            PrimaryMeasurementChanged = 1 << 10,
            IsPrimaryAnalysisChanged = 1 << 11,
            AllReasons = IsAvailableChanged | PrimaryMeasurementChanged | IsPrimaryAnalysisChanged,
            SourceToBeAdded = 1 << 12,
            SourceToBeRemoved = 1 << 13,
            MeasurementViewToBeAdded = 1 << 14,
            MeasurementViewToBeRemoved = 1 << 15,
            PrimaryMeasurementViewToBeChanged = 1 << 16,
            ToBeMadePrimaryAnalysis = 1 << 17,
            AllPendingChangesComplete = 1 << 18,
            RequestedPrimaryMeasurementChanged = 1 << 19,
        }
    }
}
