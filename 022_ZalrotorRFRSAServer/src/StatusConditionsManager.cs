namespace Zalrotor.RF.RSA.Server
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using Zalrotor.RF.RSA.Shared;
    using System.Diagnostics;

    /// <summary>
    /// This class is used to manipulate StatusConditions pass interfaces to clients.
    /// This class will have instances of its StatusConditions class returned to the clients.
    /// </summary>
    public class StatusConditionsManager : RemotableObject, IStatusConditionsManager
    {
        #region Inner Classes
        internal class StatusConditions : IStatusConditions, IDisposable
        {
            #region Private Members
            private StatusConditionsManager m_parent;
            private SourceOfStatusCondition m_source;
            private string m_measurementId;
            private Identifier m_sourceId;
            #endregion

            #region Constructor
            /// <summary>
            /// Constructor for instances that deal with IDataConditions and IMeasurementResultConditions.
            /// </summary>
            /// <param name="parent">data used to access the status condition info.</param>
            /// <param name="source">identifies the source (data or measurement)</param>
            public StatusConditions(StatusConditionsManager parent, SourceOfStatusCondition source, string measurementId)
            {
                m_parent = parent;
                m_source = source;
                m_measurementId = measurementId;
            }
            
            /// <summary>
            /// Constructor for instances that deal with ISourceConditions.
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="source">identifies the source</param>
            /// <param name="sourceId">the source ID</param>
            public StatusConditions(StatusConditionsManager parent, SourceOfStatusCondition source, Identifier sourceId)
            {
                m_parent = parent;
                m_source = source;
                m_sourceId = sourceId;
            }
            #endregion

            #region Interface IStatusConditions
            public void AddStatusCondition(StatusConditionInformation statusConditionInfo)
            {
                ((IStatusConditions)this).AddStatusCondition(((this.NewStatusCondition(statusConditionInfo)) as StatusCondition));
            }

            public void AddStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage)
            {
                ((IStatusConditions)this).AddStatusCondition(((this.NewStatusCondition(statusConditionInfo, additionalMessage)) as StatusCondition));
            }

            public void AddStatusCondition(int piErrorNumber)
            {
                StatusConditionInformation statusConditionInfo = new StatusConditionInformation(piErrorNumber);
                ((IStatusConditions)this).AddStatusCondition((this.NewStatusCondition(statusConditionInfo) as StatusCondition));
            }

            public void AddStatusCondition(int piErrorNumber, string additionalMessage)
            {
                StatusConditionInformation statusConditionInfo = new StatusConditionInformation(piErrorNumber);
                ((IStatusConditions)this).AddStatusCondition((this.NewStatusCondition(statusConditionInfo, additionalMessage) as StatusCondition));
            }
            
            public void AddStatusCondition(IStatusCondition statusCondition)
            {
                // A condition that is not a StatusCondition becomes null and is ignored by
                // InternalAddCondition.
                m_parent.AddStatusCondition(statusCondition as StatusCondition);
            }

            public void RemoveStatusCondition(int statusIdentifier)
            {
                // Goes through InternalRemoveStatusCondition, so during a series a retained
                // condition may only be marked.
                m_parent.RemoveStatusCondition(m_source, m_sourceId, m_measurementId, statusIdentifier);
            }
            
            public void ReplaceStatusConditions(params IStatusCondition[] statusConditions)
            {
                ArrayList storeArray = PrepareConditions(statusConditions);
                m_parent.ReplaceStatusConditions(m_source, m_sourceId, m_measurementId, storeArray);
            }

            public IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo)
            {
                StatusCondition condition = new StatusCondition();
                SetupCondition(ref condition, statusConditionInfo, null);
                return condition;
            }

            public IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage)
            {
                StatusCondition condition = new StatusCondition();
                SetupCondition(ref condition, statusConditionInfo, additionalMessage);
                return condition;
            }

            /// <summary>
            /// Calls Replace with no conditions, so retained conditions may only be marked during a
            /// series.
            /// </summary>
            public void RemoveAllStatusConditions()
            {
                ((IStatusConditions)this).ReplaceStatusConditions();
            }
            #endregion

            #region Interface IDisposable
            public void Dispose()
            {
                // Disposing removes this interface's conditions at once, even retained ones, and
                // also disposes the filters that match its measurement or source ID.
                m_parent.RemoveAllStatusConditions(m_source, m_sourceId, m_measurementId);
                m_parent.RemoveAllFilters(m_source, m_sourceId, m_measurementId);
            }
            #endregion

            #region Private Methods
            /// <summary>
            /// Sets up For Add or Replace
            /// </summary>
            /// <param name="condition">condition being set up.</param>
            /// <param name="statusConditionInfo">information identifying the status condition.</param>
            /// <param name="additionalMessage">a message that describes this instance of the status condition.</param>
            void SetupCondition(ref StatusCondition condition, StatusConditionInformation statusConditionInfo, string additionalMessage)
            {
                switch (m_source)
                {
                    case SourceOfStatusCondition.SourceSpecific:
                        condition.SetSourceCondition(statusConditionInfo, m_sourceId, additionalMessage );
                        // Every new condition is stamped with the current series count, so the
                        // end-of-series sweep treats it as reported in this series.
                        condition.MultiAcqCount = m_parent.m_sourceMultiAcqCount;
                        break;

                    case SourceOfStatusCondition.DataProcessing:
                        condition.SetDataCondition(statusConditionInfo, m_measurementId, additionalMessage );
                        condition.MultiAcqCount = m_parent.m_sourceMultiAcqCount;
                        break;

                    case SourceOfStatusCondition.Measurement:
                        condition.SetMeasurementCondition(statusConditionInfo, m_measurementId, additionalMessage);
                        condition.MultiAcqCount = m_parent.m_sourceMultiAcqCount;
                        break;
                }
            }
            
            /// <summary>
            /// Emsures that each condition has been adjusted to the proper criteria.
            /// </summary>
            /// <param name="conditions">conditions to prepare</param>
            /// <returns>array list of conditions to add to the parent.</returns>
            ArrayList PrepareConditions(IStatusCondition[] conditions)
            {
                ArrayList conditionsList = null;
                // A null or empty array gives a null list, which the parent treats as removing all
                // conditions.
                if ( conditions != null && conditions.Length > 0 )
                {
                    conditionsList = new ArrayList();

                    switch ( m_source )
                    {
                        case SourceOfStatusCondition.DataProcessing:
                            foreach ( IStatusCondition statusCondition in conditions )
                            {
                                StatusCondition condition = statusCondition as StatusCondition;
                                if ( condition != null )
                                {
                                    StatusCondition cond = condition;
                                    // A data condition reported under another measurement is
                                    // copied and re-tagged, so the caller's object is left
                                    // unchanged. A matching one is used as is.
                                    if ( condition.MeasurementIdentifier != m_measurementId )
                                    {
                                        cond = new StatusCondition(condition);
                                        cond.MeasurementIdentifier = m_measurementId;
                                        cond.MultiAcqCount = m_parent.m_sourceMultiAcqCount;
                                    }
                                    conditionsList.Add(cond);
                                }
                            }
                            break;

                        case SourceOfStatusCondition.SourceSpecific:
                            foreach ( IStatusCondition statusCondition in conditions )
                            {
                                StatusCondition condition = statusCondition as StatusCondition;
                                // Source conditions for another source are silently dropped.
                                // Matching ones are stamped with the current series count in
                                // place.
                                if ( condition != null && condition.SourceIdentifier == m_sourceId )
                                {
                                    condition.MultiAcqCount = m_parent.m_sourceMultiAcqCount;
                                    conditionsList.Add(condition);
                                }
                            }
                            break;

                        case SourceOfStatusCondition.Measurement:
                            foreach ( IStatusCondition statusCondition in conditions )
                            {
                                StatusCondition condition = statusCondition as StatusCondition;
                                // Measurement conditions keep their own MultiAcqCount. Conditions
                                // for another measurement are dropped.
                                if ( condition != null && condition.MeasurementIdentifier == m_measurementId )
                                {
                                    conditionsList.Add(condition);
                                }
                            }
                            break;
                    }
                }
                
                return conditionsList;
            }
            
            [Conditional("DEBUG")]
            void CheckPIStatusCondition(StatusConditionInformation statusConditionInfo)
            {
            }
            #endregion
        }

        /// <summary>
        /// This is a class returned to the client that encapsulates all of the status condition information.
        /// </summary>
        public class FilteredStatusConditions : Cell, IFilteredStatusConditions, IDisposable
        {
            #region Inner Classes
            /// <summary>
            /// An IComparer that sorts IStatusCondition objects by Priority
            /// </summary>
            class StatusConditionComparer : IComparer
            {
                public int Compare(object x, object y)
                {
                    StatusCondition sc1 = x as StatusCondition;
                    StatusCondition sc2 = y as StatusCondition;
                    if ( sc1 != null && sc2 != null )
                    {
                        // Ascending priority, so the lowest Priority value is first and becomes
                        // CurrentCondition. ArrayList.Sort is not stable, so the order among equal
                        // priorities is not guaranteed.
                        if ( sc1.Priority < sc2.Priority )
                            return -1;
                        if ( sc1.Priority > sc2.Priority )
                            return 1;
                        else
                            return 0;
                    }
                    else
                    {
                        // The list holds only StatusCondition objects, so any other type is
                        // treated as an error.
                        throw new ArgumentException("x and y are unexpected types");
                    }
                }
            }

            /// <summary>
            /// Reasons for change notifications raised by this cell.
            /// </summary>
            private enum changeReason : int
            {
                /// <summary>
                /// These values are cast to ChangeReason and passed to Cell's change notification,
                /// so they must not clash with reasons the base class uses.
                /// </summary>
                ConditionsChanged = 32,
                ConditionChanged = 64,
            }
            #endregion	

            #region Private Members
            StatusConditionsManager m_parent;
            private string m_measurementIdFilter = string.Empty;
            private Identifier m_sourceIdFilter = Identifier.Empty;
            private int m_groupFilterMinimum;
            private int m_groupFilterMaximum = int.MaxValue;
            private ArrayList m_conditions = new ArrayList();
            private StatusConditionComparer m_comparer = new StatusConditionComparer();
            private bool m_disposed = false;
            /// <summary>
            /// Static counter used to give each filter cell a distinct name.
            /// </summary>
            private static int s_id = 0;
            #endregion
        
            #region Constructor
            /// <summary>
            /// Constructor for this class that ensures that the status conditions property is up to date after
            /// the class is constructed.
            /// </summary>
            /// <param name="db">InstrumentStateDatabase that is used to ensure that ExecuteState/State updates don't happen
            /// when executing this method.</param>
            public FilteredStatusConditions(InstrumentStateDatabase db, StatusConditionsManager parent) : base(db, "StatusFilter:" + s_id++)
            {
                m_parent = parent;
                ParentCollectionChanged();
            }
            #endregion
        
            #region internal functions
            /// <summary>
            /// Property for parent to check whether this object is disposed yet.
            /// parent may or may not be disposed after this, depending on the objects involved.
            /// </summary>
            public bool IsDisposed { get { return m_disposed; } }

            /// <summary>
            /// Notification from the parent that the status condition array has been changed.
            /// </summary>
            public void ParentCollectionChanged()
            {
                // The conditions view is rebuilt inside a database transaction so that it does not
                // interleave with updates from other threads.
                using (ISDB.BeginImplicitTransaction())
                {
                    ChangeConditionArray(m_parent.Conditions);
                }
            }

            /// <summary>
            /// Accessor for the Measurment ID filter property.
            /// </summary>
            internal string MeasurementFilter
            {
                get
                {
                    string filter;
                    using (ISDB.BeginImplicitTransaction())
                    {
                        filter = m_measurementIdFilter;
                    }
                    return filter;
                }
            }

            /// <summary>
            /// Accessor for the data or source ID filter property.
            /// </summary>
            internal Identifier SourceIdFilter
            {
                get
                {
                    Identifier id;
                    using (ISDB.BeginImplicitTransaction())
                    {
                        id = m_sourceIdFilter;
                    }
                    return id;
                }
            }

            /// <summary>
            /// Property that returns the current conditions that match the filter(s). 
            /// </summary>
            public IStatusCondition[] CurrentConditions
            {
                get
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        // The array is a copy, so callers can keep it while the filter changes.
                        IStatusCondition[] conditions = new IStatusCondition[m_conditions.Count];
                        m_conditions.CopyTo(conditions, 0);
                        return conditions;
                    }
                }
            }

            /// <summary>
            /// Property that returns the current conditions that match the filter(s). 
            /// </summary>
            public IStatusCondition CurrentCondition
            {
                get
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        if (m_conditions.Count > 0)
                        {
                            return m_conditions[0] as IStatusCondition;
                        }
                        return null;
                    }
                }
            }
            #endregion

            #region IFilteredStatusConditions Interface
            /// <summary>
            /// Sets the measurement ID filter.
            /// If set to null, no conditions will be returned.
            /// If set to an empty string, all conditions will be returned.
            /// If set to a non-empty string, then only conditions from the specific measurement will be returned.
            /// </summary>
            /// <param name="measurementId">The messageID for the measurement that will be considered.</param>
            public void SetMeasurementFilter(string measurementId)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // A filter that has not changed skips the rebuild, so no events are raised.
                    if ( m_measurementIdFilter != measurementId )
                    {
                        m_measurementIdFilter = measurementId;
                        ChangeConditionArray(m_parent.Conditions);
                    }
                }
            }

            /// <summary>
            /// Sets the source ID filter.
            /// If set to Identifier.Empty, all conditions will be returned.
            /// If set to any other identifier, conditions for the specified identifier will be returned.
            /// </summary>
            /// <param name="sourceId"></param>
            public void SetSourceFilter(Identifier sourceId)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if ( m_sourceIdFilter != sourceId )
                    {
                        m_sourceIdFilter = sourceId;
                        ChangeConditionArray(m_parent.Conditions);
                    }
                }
            }
            
            /// <summary>
            /// Sets the condition group filter.
            /// </summary>
            /// <param name="minGroupNumber">minimum group number.</param>
            /// <param name="maxGroupNumber">maximum group number.</param>
            public void SetGroupFilter(int minGroupNumber, int maxGroupNumber)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if ( m_groupFilterMinimum != minGroupNumber || m_groupFilterMaximum != maxGroupNumber)
                    {
                        m_groupFilterMinimum = minGroupNumber;
                        m_groupFilterMaximum = maxGroupNumber;
                        ChangeConditionArray(m_parent.Conditions);
                    }
                }
            }
            
            /// <summary>
            /// An event to notify the client that the conditions have changed.
            /// </summary>
            public event EventHandler CurrentConditionsChanged
            {
                add
                {
                    addEvent(value, (ChangeReason)changeReason.ConditionsChanged);
                }
                remove
                {
                    removeEvent(value, (ChangeReason)changeReason.ConditionsChanged);
                }
            }

            /// <summary>
            /// An event to notify the client that the first condition has changed.
            /// </summary>
            public event EventHandler CurrentConditionChanged
            {
                add
                {
                    addEvent(value, (ChangeReason)changeReason.ConditionChanged);
                }
                remove
                {
                    removeEvent(value, (ChangeReason)changeReason.ConditionChanged);
                }
            }
            #endregion

            #region IDisposable Interface
            public override void Dispose()
            {
                // Removing the filter from the parent stops further notifications. IsDisposed
                // covers the time while the parent is still iterating its list.
                base.Dispose();
                m_parent.RemoveFilter(this);
                m_disposed = true;
            }
            #endregion

            #region Private Methods/member

            void ChangeConditionArray(ArrayList conditions)
            {
                bool conditionsChanged = false;
                // The previous first entry is kept so that a change to the top-priority condition
                // can be detected after the list is rebuilt.
                StatusCondition saveFirstCondition = m_conditions.Count > 0 ? m_conditions[0] as StatusCondition : null;

                // Everything currently shown is a removal candidate until a matching parent
                // condition that passes the filter is found.
                ArrayList removeConditions = new ArrayList(m_conditions);
                foreach ( StatusCondition condition in conditions )
                {
                    if ( PassFilter(condition) )
                    {
                        // Existing entries are kept as they are rather than replaced, so only the
                        // Changed flag shows an in-place update.
                        StatusCondition c = GetCondition(condition);
                        if ( c != null )
                        {
                            removeConditions.Remove(c);
                            if (c.Changed)
                            {
                                conditionsChanged = true;
                            }
                        }
                        else
                        {
                            m_conditions.Add(condition);
                            conditionsChanged = true;
                        }
                    }   
                }

                foreach ( StatusCondition condition in removeConditions )
                {
                    m_conditions.Remove(condition);
                    conditionsChanged = true;
                }
                
                // we'll only sort conditions when we know that the list changed
                if ( conditionsChanged )
                {
                    SortConditions();
                }

                bool currentConditionChanged = false;
                if ( saveFirstCondition != null && m_conditions.Count > 0 )
                {
                    // The first condition counts as changed if it was updated in place or if a
                    // different condition now comes first after sorting.
                    currentConditionChanged = saveFirstCondition.Changed || !StatusCondition.Match( saveFirstCondition, m_conditions[0] as StatusCondition );
                }
                else if ( saveFirstCondition == null && m_conditions.Count > 0 )
                {
                    currentConditionChanged = true;
                }
                else if ( saveFirstCondition != null && m_conditions.Count == 0)
                {
                    currentConditionChanged = true;
                }
                
                if ( conditionsChanged )
                {
                    Changed( (ChangeReason)changeReason.ConditionsChanged );
                }

                if (currentConditionChanged)
                {
                    Changed( (ChangeReason)changeReason.ConditionChanged );
                }
            }

            StatusCondition GetCondition( StatusCondition c )
            {
                foreach ( StatusCondition condition in m_conditions )
                {
                    if ( StatusCondition.Match( c, condition ) )
                    {
                        return condition;
                    }
                }
                return null;
            }

            /// <summary>
            /// Returns true if the passed in condition passes the filter.
            /// </summary>
            /// <param name="condition">condition being considered.</param>
            /// <returns>true if passes.</returns>
            bool PassFilter(StatusCondition condition)
            {
                bool pass = true;

                // This applies to data and measurement conditions. A null filter hides them and an
                // empty filter shows all of them. A condition with an empty measurement ID passes
                // any non-empty filter. The source filter is not applied to them.
                if ( condition.SourceOfCondition != SourceOfStatusCondition.SourceSpecific )
                {
                    if ( m_measurementIdFilter == null )
                    {
                        pass = false;
                    }
                    else if (m_measurementIdFilter == string.Empty)
                    {
                        pass = true;
                    }
                    else if ( condition.MeasurementIdentifier != string.Empty && condition.MeasurementIdentifier != m_measurementIdFilter )
                    {
                        pass = false;
                    }
                }
                else if ( m_measurementIdFilter != null && m_measurementIdFilter != string.Empty )
                {
                    // here need to check if measurement is considering conditions from source, if so pass.
                    ArrayList sources = m_parent.GetSourcesForMeasurement(m_measurementIdFilter);
                    if ( sources != null && sources.Count > 0 )
                    {
                        pass = false;
                        foreach ( Identifier sourceId in sources )
                        {
                            if ( condition.SourceIdentifier == Identifier.Empty || sourceId == condition.SourceIdentifier )
                            {
                                pass = PassSourceFilter( condition.SourceIdentifier );
                                if ( pass )
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    pass = PassSourceFilter(condition.SourceIdentifier);    
                }

                // The group range is inclusive at both ends. The defaults of 0 to int.MaxValue
                // exclude negative groups.
                pass &= PassGroupFilter(condition.Group);
                
                return pass;
            }

            /// <summary>
            /// Returns true if the passed in condition should pass to the client based on the source ID filter.
            /// </summary>
            /// <param name="sourceId">Source ID of the condition being considered.</param>
            /// <returns>true if the condition should pass.</returns>
            bool PassSourceFilter(Identifier sourceId)
            {
                // An empty source filter accepts all source IDs.
                return m_sourceIdFilter == Identifier.Empty || m_sourceIdFilter == sourceId;
            }

            bool PassGroupFilter(int group)
            {
                // Both bounds are included, so setting the minimum above the maximum hides every
                // condition.
                return group >= m_groupFilterMinimum && group <= m_groupFilterMaximum;
            }

            /// <summary>
            /// Orders the status conditions by priority.
            /// </summary>
            void SortConditions()
            {
                m_conditions.Sort(m_comparer);
            }
            #endregion
        }
        #endregion

        #region Private Members
        ArrayList m_conditions = new ArrayList();
        /// <summary>
        /// Filters handed out to clients. Each one removes itself on Dispose.
        /// </summary>
        ArrayList m_filters = new ArrayList();
        /// <summary>
        /// Scratch lists reused by ReplaceStatusConditions and by the sweep. They are only valid
        /// inside a transaction, and the two callers must not nest.
        /// </summary>
        ArrayList m_workingArray = new ArrayList();
        ArrayList m_toBeAdded = new ArrayList();
        ArrayList m_toBeRemoved = new ArrayList();
        ListDictionary m_sourceByMeasurement = new ListDictionary();
        InstrumentStateDatabase m_db;
        IAnalysisInternal m_analysis;
        /// <summary>
        /// Series counter that stamps conditions. It starts at 0 and wraps to 1.
        /// </summary>
        int m_sourceMultiAcqCount = 0;
        bool m_sourceMultiAcq = false;
        #endregion

        #region Constructors
        public StatusConditionsManager(InstrumentStateDatabase db, IAnalysisInternal analysis)
        {
            m_db = db;
            m_analysis = analysis;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Try and Add a status condition, ignores duplicates.
        /// Note: condition added takes over control of the condition object. 
        /// The user of this method should never refer to this object or make changes to it.
        /// </summary>
        /// <param name="condition"></param>
        internal void AddStatusCondition(StatusCondition condition)
        {
            using (m_db.BeginImplicitTransaction())
            {
                if ( InternalAddCondition(condition) )
                {
                    ConditionsChanged();
                }
            }
        }

        /// <summary>
        /// Removes a condition from the list
        /// </summary>
        /// <param name="conditionSrc">indicates approprite source for this condition to be removed</param>
        /// <param name="sourceId">ID for source specific condition</param>
        /// <param name="measurementId">ID for measurement specific condition</param>
        /// <param name="conditionId">ID for condition to be removed</param>
        internal void RemoveStatusCondition(SourceOfStatusCondition conditionSrc, Identifier sourceId, string measurementId, int conditionId)
        {
            using (m_db.BeginImplicitTransaction())
            {
                StatusCondition condition = GetCondition(conditionSrc, sourceId, measurementId, conditionId);
                if ( condition != null )
                {
                    InternalRemoveStatusCondition(condition);
                    ConditionsChanged();
                }
            }
        }

        /// <summary>
        /// Replaces the status conditions of the specified source (based on the given parameters).
        /// </summary>
        /// <param name="conditionSrc">The kind of source of the conditions being replaced.</param>
        /// <param name="sourceId">The source of the conditions being replaced.</param>
        /// <param name="measurementId">The measurement whose conditions are being replaced.</param>
        /// <param name="conditions">The new conditions.</param>
        internal void ReplaceStatusConditions(SourceOfStatusCondition conditionSrc, Identifier sourceId, string measurementId, ArrayList conditions)
        {
            using (m_db.BeginImplicitTransaction())
            {
                bool notificationRequired = false;

                // add all conditions that are for the particular source/measurement to the working array.
                m_workingArray.Clear();
                // Conditions are matched on source kind, source ID and measurement ID. A
                // conditionId of -1 means any condition.
                foreach ( StatusCondition condition in m_conditions )
                {
                    if ( StatusCondition.Match(conditionSrc, sourceId, measurementId, -1, condition) )
                    {
                        m_workingArray.Add(condition);
                    }
                }

                m_toBeRemoved.Clear();
                m_toBeAdded.Clear();
                
                // Every existing condition starts as a removal candidate and every new one as an
                // addition. Any pair with the same ConditionIdentifier is taken out of both lists,
                // so it is kept and only its MultiAcqCount is updated.
                foreach ( StatusCondition oldCondition in m_workingArray )
                {
                    m_toBeRemoved.Add(oldCondition);
                }

                // A null list, for example from RemoveAllStatusConditions on the interface,
                // removes or marks every matching condition and adds nothing.
                if ( conditions != null )
                {
                    foreach ( StatusCondition newCondition in conditions )
                    {
                        m_toBeAdded.Add(newCondition);
                    }

                    // find those conditions that are already there
                    // Set the MultiAcqCount to the appropriate value.
                    foreach ( StatusCondition oldCondition in m_workingArray )
                    {
                        foreach ( StatusCondition newCondition in conditions )
                        {
                            if ( newCondition.ConditionIdentifier == oldCondition.ConditionIdentifier)
                            {
                                m_toBeRemoved.Remove(oldCondition);
                                m_toBeAdded.Remove(newCondition);
                                oldCondition.MultiAcqCount = newCondition.MultiAcqCount;
                            }
                        }
                    }
                }
                
                // now remove the condition that are not there.
                foreach ( StatusCondition oldCondition in m_toBeRemoved )
                {
                    // if we're in a multiple acquisition series we won't 
                    // actually delete it now, but mark it for deletion later.
                    if ( MarkForRemoval(oldCondition) )
                    {
                        oldCondition.m_toBeRemoved = true;
                    }
                    else
                    {
                        InternalRemoveStatusCondition(oldCondition);
                        notificationRequired = true;
                    }
                }
                
                // the ones that are not there add.
                foreach ( StatusCondition newCondition in m_toBeAdded )
                {
                    InternalAddCondition(newCondition);
                    notificationRequired = true;
                }
                
                if ( notificationRequired )
                {
                    ConditionsChanged();
                }       
            }
        }

        /// <summary>
        /// Gets the sources that the specified measurement is considering.
        /// </summary>
        /// <param name="measurementId">ID of the measurement whose sources are being gotten.</param>
        /// <returns>ArrayList of Identifiers</returns>
        internal ArrayList GetSourcesForMeasurement(string measurementId)
        {
            ArrayList matchingSources = null;
            if ( measurementId != null )
            {
                using (m_db.BeginImplicitTransaction())
                {
                    if ( m_sourceByMeasurement.Contains(measurementId) )
                    {
                        ArrayList sources = m_sourceByMeasurement[ measurementId ] as ArrayList;
                        // A copy is returned so callers can iterate it without holding the
                        // transaction or seeing later changes.
                        matchingSources = new ArrayList(sources);
                    }
                }
            }
            return matchingSources;
        }

        /// <summary>
        /// Removes all status conditions from the specified source (based on the given parameters).
        /// </summary>
        /// <param name="conditionsSrc">The source of the conditions being removed.</param>
        /// <param name="sourceId">The ID of the source of the conditions being removed.</param>
        /// <param name="measurementId">The measurement whose conditions are being removed.</param>
        internal void RemoveAllStatusConditions(SourceOfStatusCondition conditionsSrc, Identifier sourceId, string measurementId)
        {
            using (m_db.BeginImplicitTransaction())
            {
                bool notificationRequired = false;

                StatusCondition condition = null;
                // Lookup starts again from the beginning after each removal, because m_conditions
                // changes. Conditions are removed at once, even retained ones during a series,
                // since this path calls RemoveCondition directly.
                do
                {
                    condition = GetCondition(conditionsSrc, sourceId, measurementId, -1);
                    if ( condition != null )
                    {
                        RemoveCondition(condition);
                        notificationRequired = true;
                    }

                } while ( condition != null );
                
                if ( notificationRequired )
                {
                    ConditionsChanged();
                }       
            }
        }
        
        /// <summary>
        /// Gets called by a filter when it's going to try and dispose of itself.
        /// </summary>
        ///<param name="filter">filter being removed.</param>
        internal void RemoveFilter(FilteredStatusConditions filter)
        {
            using (m_db.BeginImplicitTransaction())
            {
                m_filters.Remove(filter);
            }
        }

        /// <summary>
        /// Removes all current filters from the specific source/measurement.
        /// </summary>
        /// <param name="conditionsSrc">indentifies the source.</param>
        /// <param name="sourceId">The ID of the source of the filters being removed.</param>
        /// <param name="measurementId">The measurement whose filters are being removed.</param>
        internal void RemoveAllFilters(SourceOfStatusCondition conditionsSrc, Identifier sourceId, string measurementId)
        {
            using (m_db.BeginImplicitTransaction())
            {
                FilteredStatusConditions filter = null;
                // Filter.Dispose removes the filter from m_filters through RemoveFilter, so the
                // loop ends once no filter matches. A filter that did not remove itself would be
                // returned again and again.
                do
                {
                    filter = GetFilter(conditionsSrc, sourceId, measurementId);
                    if ( filter != null )
                    {
                        filter.Dispose();
                    }

                } while ( filter != null );
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Accessor for the internal conditions collection
        /// </summary>
        internal ArrayList Conditions 
        { 
            get 
            {
                return m_conditions;
            }
        }
        #endregion

        // public interface
        #region Interface IStatusConditionsManager
        /// <summary>
        /// Accessor for the IStatusConditions that deals solely with data conditions.
        /// </summary>
        /// <param name="measurementId">ID of the measurement.</param>
        /// <returns>the requested interface</returns>
        public IStatusConditions GetInterfaceForDataConditions(string measurementId)
        {
            if (measurementId != null )
            {
                return new StatusConditions( this, SourceOfStatusCondition.DataProcessing, measurementId);
            }
            return null;
        }

        /// <summary>
        /// Accessor for the IStatusConditions that deals solely with measurement conditions.
        /// </summary>
        /// <returns>the interface in question</returns>
        public IStatusConditions GetInterfaceForMeasurementConditions(string measurementId)
        {
            if (measurementId != null )
            {
                return new StatusConditions( this, SourceOfStatusCondition.Measurement, measurementId);
            }
            return null;
        }

        /// <summary>
        /// Accessor for the IStatusConditions that deals solely with source conditions.
        /// </summary>
        /// <param name="sourceId">the ID of the source object being considered</param>
        /// <returns>the requested interface</returns>
        public IStatusConditions GetInterfaceForSourceConditions(Identifier sourceId)
        {
            // Identifier is compared with null here, so this guard applies only if Identifier is a
            // reference type.
            if ( sourceId != null )
            {
                return new StatusConditions( this, SourceOfStatusCondition.SourceSpecific, sourceId );
            }
            return null;
        }

        /// <summary>
        /// Accessor for the interface that allows a client to filter and disposition StatusConditions.
        /// </summary>
        /// <returns>the requested interface</returns>
        public IFilteredStatusConditions GetFilteredConditionsInterface()
        {
            // The filter reads the parent's conditions in its constructor before it is added to
            // m_filters. It therefore starts populated and gets later updates through
            // ConditionsChanged.
            FilteredStatusConditions fscs = new FilteredStatusConditions(m_db, this);
            using (m_db.BeginImplicitTransaction())
            {
                m_filters.Add(fscs);
            }
            return fscs;
        }

        /// <summary>
        /// This allows an object to communicate to this object that it's running in multiple acquisition mode.
        /// If set to true (true means the module is in multiple acquisiton mode), 
        /// this object will then keep conditions and mark them for deletion later.
        /// </summary>
        public bool SourceMultipleAcquisitions
        {
            set
            {
                using (m_db.BeginImplicitTransaction())
                {
                    m_sourceMultiAcq = value;
                    // Leaving multi-acquisition mode removes every marked condition, because no
                    // stored count is -1.
                    if (!value)
                    {
                        // remove all conditions marked for removal with MultiAcqCount == -1, these are marked there because they 
                        // should be removed on the next multiple acquisition series which starts right now.
                        RemoveConditionsMarkedForRemoval(-1);
                    }
                }
            }
        }

        /// <summary>
        /// This is called when the multiple acquisition series is ended.
        /// </summary>
        /// <param name="forceRemoval">force removal if true, ignore the result otherwise.</param>
        public void SourceMultipleAcquisitionsEnd(bool forceRemoval)
        {
            using (m_db.BeginImplicitTransaction())
            {
                // if forceRemoval is true, we're here because RemoveConditionsForWaveformCapture is being called
                // thus we don't want to increment the count so that we'll be able to remove the conditions no matter what
                // the result (the count for other multi acq series is incremented to protect those).
                if ( forceRemoval )
                {
                    IncrementMultiAcqCount();
                }

                RemoveConditionsMarkedForRemoval(m_sourceMultiAcqCount);
                
                // if we're not forcing the removal this is the normal case and the count should be incremented
                // at the end here so that pending removal events won't occur since the other conditions will match
                // again when this is called.
                if ( !forceRemoval )
                {
                    IncrementMultiAcqCount();
                }
            }
        }

        /// <summary>
        /// Accessor to register a source for a specific measurement.
        /// </summary>
        /// <param name="measurementId">ID of the measurement the source is being added to.</param>
        /// <param name="sourceId">the source ID of the source being considered.</param>
        public void AddSourceForMeasurement(string measurementId, Identifier sourceId)
        {
            ArrayList sources = null;
            using (m_db.BeginImplicitTransaction())
            {
                if ( !m_sourceByMeasurement.Contains(measurementId) )
                {
                    sources = new ArrayList();
                    m_sourceByMeasurement.Add(measurementId, sources);
                }
                else
                {
                    sources = m_sourceByMeasurement[ measurementId ] as ArrayList;
                }
                
                if ( !sources.Contains(sourceId) )
                {
                    sources.Add(sourceId);
                    // Filters are re-evaluated because source-specific conditions pass a
                    // measurement filter based on this mapping.
                    ConditionsChanged();
                }
            }
        }
        
        /// <summary>
        /// Accessor to unregister a source for a specific measurement.
        /// </summary>
        /// <param name="measurementId">ID of the measurement the source is being removed from.</param>
        /// <param name="sourceId">the source ID of the source being considered.</param>
        public void RemoveSourceForMeasurement(string measurementId, Identifier sourceId)
        {
            using (m_db.BeginImplicitTransaction())
            {
                if ( m_sourceByMeasurement.Contains(measurementId) )
                {            
                    ArrayList sources = m_sourceByMeasurement[ measurementId ] as ArrayList;
                    if ( sources.Contains(sourceId) )
                    {
                        sources.Remove(sourceId);
                        ConditionsChanged();
                    }

                    // The entry for a measurement is dropped once it has no sources, so
                    // GetSourcesForMeasurement then returns null.
                    if ( sources.Count == 0 )
                    {
                        m_sourceByMeasurement.Remove(measurementId);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the array of PI Errors here into the status conditions manager.
        /// </summary>
        /// <param name="errors">collection of PI Errors.</param>
        public static void SetPIErrors(IPIErrorCollection errors)
        {
            // This is static, so the collection is shared by all managers.
            StatusCondition.SetPIErrorCollection(errors);
        }

        #endregion

        #region Interface Event Declaration
        /// <summary>
        /// Something about a status condition changed and the client has asked to be notified.
        /// </summary>
        public event StatusConditionDelegate StatusConditionChanged
        {
            add
            {
                using (m_db.BeginImplicitTransaction())
                {
                    // A new subscriber is immediately told about every existing condition as
                    // added, so it starts with the full set.
                    this.m_internalStatusConditionChanged += value;
                    foreach ( IStatusCondition condition in m_conditions )
                    {
                        value(this, condition, true );
                    }
                }
            }
            remove
            {
                using (m_db.BeginImplicitTransaction())
                {
                    m_internalStatusConditionChanged -= value;
                }
            }
        }
        #endregion
        
        /// <summary>
        /// ID of the measurement or source that this conditions manager is associated with.
        /// </summary>
        public Identifier AnalysisID
        {
            get 	
            {
                return m_analysis.ID;
            }
        }
        /// <summary>
        /// Subscribers to status condition changes.
        /// </summary>
        private event StatusConditionDelegate m_internalStatusConditionChanged;
    
        #region Private Methods/member
        /// <summary>
        /// Returns a condition based on the passed in parameters.
        /// </summary>
        /// <param name="conditionSrc">indentifies the source of the condition sought.</param>
        /// <param name="sourceId">ID of the source object</param>
        /// <param name="measurementId">ID of the measurement object</param>
        /// <param name="conditionId">ID of the condition itself</param>
        /// <returns>condition or null if there is none.</returns>
        StatusCondition GetCondition(SourceOfStatusCondition conditionSrc, Identifier sourceId, string measurementId, int conditionId)
        {
            if (m_conditions.Count > 0 )
            {
                foreach ( StatusCondition condition in m_conditions )
                {
                    if ( StatusCondition.Match( conditionSrc, sourceId, measurementId, conditionId, condition ) )
                    {
                        return condition;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Gets an existing filter based on the criteria passde in.
        /// </summary>
        /// <param name="conditionsSrc">The source of the condition being considered.</param>
        /// <param name="sourceId">ID of the source of the condition.</param>
        /// <param name="measurementId">ID of the measurement that is associated with the condition.</param>
        /// <returns>filter.</returns>
        FilteredStatusConditions GetFilter(SourceOfStatusCondition conditionsSrc, Identifier sourceId, string measurementId)
        {
            foreach ( FilteredStatusConditions filter in m_filters )
            {
                // Measurement and data interfaces match filters by measurement ID only. Source
                // interfaces match by source ID only.
                switch ( conditionsSrc )
                {                        
                    case SourceOfStatusCondition.DataProcessing:
                    case SourceOfStatusCondition.Measurement:
                        if ( filter.MeasurementFilter == measurementId)
                        {
                            return filter;
                        }
                        break;
                        
                    case SourceOfStatusCondition.SourceSpecific:
                        if ( filter.SourceIdFilter == sourceId )
                        {
                            return filter;
                        }
                        break;
                }
            }
            return null;
        }
            
        /// <summary>
        /// Adds the condition to the list directly, checking for duplication.
        /// </summary>
        /// <param name="condition">the condition to add.</param>
        /// <returns>true if condition added.</returns>
        bool InternalAddCondition(StatusCondition condition)
        {
            bool conditionAdded = false;
            if ( condition != null )
            {                
                StatusCondition cond = GetCondition( condition.SourceOfCondition, 
                                                     condition.SourceIdentifier, 
                                                     condition.MeasurementIdentifier, 
                                                     condition.ConditionIdentifier );
                if ( cond == null )
                {
                    AddCondition(condition);
                    conditionAdded = true;
                }
                else if ( cond.m_toBeRemoved )
                {
                    cond.m_toBeRemoved = false;
                    cond.MultiAcqCount = m_sourceMultiAcqCount;
                }
                
                // this is specifically to deal with PIP Error codes within our internal
                // exception mechanism.
                if (!conditionAdded && cond.AdditionalMessage != condition.AdditionalMessage)
                {
                    cond.AdditionalMessage = condition.AdditionalMessage;
                    cond.Changed = true;
                    FireStatusChanged(cond, true);
                    conditionAdded = true;
                }
            }
            return conditionAdded;
        }
        
        /// <summary>
        /// Removes a condition from the list or marks it for removal depending on the circumstances.
        /// </summary>
        /// <param name="c">condition to remove.</param>
        void InternalRemoveStatusCondition( StatusCondition c )
        {
            if ( MarkForRemoval(c) )
            {
                c.m_toBeRemoved = true;
            }
            else
            {
                RemoveCondition(c);
            }
        }

        void AddCondition( StatusCondition c )
        {
            // Subscribers are notified only for conditions that are actually stored.
            m_conditions.Add(c);
            FireStatusChanged( c, true );
        }

        void RemoveCondition( StatusCondition c )
        {
            // A removal notification is sent even if the condition was not in the list.
            m_conditions.Remove(c);
            FireStatusChanged( c, false );
        }

        /// <summary>
        /// Returns true if a multiple acquisition series is curretly running and the 
        /// condition is not reset. (i.e. the latching conditions requirement)
        /// </summary>
        /// <param name="c">condition being removed.</param>
        /// <returns>true if it should be marked for removal instead of being removed.</returns>
        bool MarkForRemoval( StatusCondition c )
        {
            // Only conditions whose information asks to be retained are kept, and only while a
            // multi-acquisition series is active. Otherwise removal happens at once.
            return c.ConditionInformation.RetainForMultiAcq && m_sourceMultiAcq;
        }

        void ConditionsChanged()
        {
            using (m_db.BeginImplicitTransaction())
            {                
                foreach ( FilteredStatusConditions filter in m_filters )
                {
                    // A filter is skipped if it has been disposed but not yet removed from the
                    // list.
                    if ( ! filter.IsDisposed )
                    {
                        filter.ParentCollectionChanged();
                    }
                }
                
                // Changed flags are cleared only after every filter has seen them. Clearing them
                // earlier would hide in-place updates from the filters that run later.
                foreach ( StatusCondition condition in m_conditions )
                {
                    condition.Changed = false;
                }            
            }
        }

        /// <summary>
        /// Removes all conditions marked for removal that don't have the passed in count (someone else will remove those conditions later).
        /// </summary>
        /// <param name="count">don't remove conditions with this count.</param>
        void RemoveConditionsMarkedForRemoval(int count)
        {
            bool notificationRequired = false;

            // The matches are collected into m_workingArray first because RemoveCondition changes
            // m_conditions, and changing an ArrayList while enumerating it throws.
            m_workingArray.Clear();
            foreach ( StatusCondition condition in m_conditions )
            {
                // Conditions whose MultiAcqCount equals count were re-reported during the current
                // series, so they survive. Every other condition marked for removal is dropped.
                // Example: the count is 5, so a marked condition stamped 4 is removed and one
                // stamped 5 is kept.
                if ( condition.m_toBeRemoved && condition.MultiAcqCount != count )
                {
                    m_workingArray.Add(condition);
                }
            }
            foreach ( StatusCondition condition in m_workingArray )
            {
                RemoveCondition(condition);
                notificationRequired = true;
            }

            if ( notificationRequired )
            {
                ConditionsChanged();
            }
        }

        /// <summary>
        /// increments the multi acqusisition count and gets within the size of an int.
        /// </summary>
        void IncrementMultiAcqCount()
        {
            ++m_sourceMultiAcqCount;
            // Wraps to 1, not 0 or a negative value, well before int.MaxValue, so the counter
            // never overflows and never equals -1, the count that SourceMultipleAcquisitions uses
            // for a pending series.
            if ( m_sourceMultiAcqCount > int.MaxValue - 100 )
            {
                m_sourceMultiAcqCount = 1;
            }
        }
        
        /// <summary>
        /// Fires the status changed event.
        /// </summary>
        /// <param name="condition">the condition involved.</param>
        /// <param name="added">true if condition was added or updated, false if it was removed.</param>
        void FireStatusChanged(IStatusCondition condition, bool added)
        {
            if (m_internalStatusConditionChanged != null)
            {
                // Subscribers are called one at a time so that one failure does not stop the rest.
                Delegate[] invocationList = m_internalStatusConditionChanged.GetInvocationList();
                foreach ( Delegate del in invocationList)
                {
                    StatusConditionDelegate sc = del as StatusConditionDelegate;
                    // A subscriber that throws is unsubscribed and the remaining subscribers are
                    // still called. The invocation list was copied first, so removing a subscriber
                    // does not disturb this loop.
                    try
                    {
                        sc(this, condition, added);
                    }
                    catch
                    {
                        m_internalStatusConditionChanged = Delegate.Remove(m_internalStatusConditionChanged, sc) as StatusConditionDelegate;
                    }
                }
            }
        }
        #endregion
    }
}
