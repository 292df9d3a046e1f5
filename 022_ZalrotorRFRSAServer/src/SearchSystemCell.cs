#region Using directives

using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Defines the search system for an RSP waveform record.
    /// </summary>
    public class SearchSystemCell : CompositeCell, ISearchSystemInternal
    {
        #region Defines

        // STADelegator to do not-morph-interface-dependendent operations
        private delegate void SubscribeDelegate(IDelayedSubscription subscription, bool initialize);

        /// <summary>
        /// Subscription change reasons
        /// </summary>
        public enum changeReason
        {
            /// <summary>
            /// The sources available to search changed
            /// </summary>
            SourcesChanged = 1 << 5
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construct an instance
        /// </summary>
        /// <param name="db">the ISDB</param>
        /// <param name="name">the cell name</param>
        /// <param name="analysisId">The analysis id</param>
        public SearchSystemCell(InstrumentStateDatabase db,
                                string name,
                                Identifier analysisId)
            : base(db, name)
        {
            // The search operations are built here, but the child cells wait for Setup.
            Initialize(analysisId);
        }
        #endregion
        
        #region Internal properties

        /// <summary>
        /// Returns the search system settings cell.
        /// </summary>
        public BooleanCell SearchEnabledCell
        {
            get
            {
                return m_enabled;
            }
        }

        /// <summary>
        /// Returns the current search settings cell.
        /// </summary>
        public SearchDefinitionCell SearchDefinitionCell
        {
            get
            {
                return m_searchDefinition;
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Set up the search system.
        /// </summary>
        /// <param name="searchSources">the function that delivers trace sources</param>
        /// <param name="getResult">the function to get a result</param>
        /// <param name="createOp">the dyn dll instantiation function</param>
        /// <param name="measFrequency">the reference frequency parameter</param>
        public void Setup(SearchSourcesDelegate searchSources,
                          GetResultDelegate getResult,
                          CreateSearchOperationDelegate createOp,
                          INumericParameter measFrequency)
        {
            // These delegates may be null; the calls that use them then return null instead of
            // throwing.
            m_searchSources = searchSources;
            m_getResult = getResult;
            m_createSearchOp = createOp;
            m_measFreq = measFrequency;
            // The delegator is captured here; before Setup, Subscribe returns null and Unsubscribe
            // does nothing.
            m_delegator = ClientContext.ClientID.Delegator;

            // Children are built only now, so SearchEnabledCell and SearchDefinitionCell stay null
            // until Setup has run.
            CreateChildren();
        }

        /// <summary>
        /// Fire change event to notify the client about new sources.
        /// </summary>
        public void FireSourcesChangedEvent()
        {

            using (ISDB.BeginImplicitTransaction())
            {
                // SourcesChanged is raised as Change1, the same reason the SourcesChanged event
                // listens on.
                Changed(ChangeReason.Change1); // == SourcesChanged
            }
        }

        #endregion

        #region ISearchSystemInternal

        /// <summary>
        /// Get the analysis id.
        /// </summary>
        public Identifier AnalysisId
        {
            get
            {
                return m_analysisId;
            }
        }

        /// <summary>
        /// Gets the current value of the current user analysis center frequency.
        /// This is the MeasCenterFrequency constrained by the value of the FrequencyDisplayCenter
        /// </summary>
        public INumericParameter ReferenceFrequency
        {
            get
            {
                return m_measFreq;
            }
        }

        /// <summary>
        /// Subscribe to changes in a COM object, does not have to run in STA
        /// </summary>
        /// <param name="item">the binding source to monitor</param>
        /// <param name="eventName">the event to subscribe to</param>
        /// <param name="handler">the function to call</param>
        /// <param name="initialize">if true the ISA will be called to initialize the search panel data</param>
        public object Subscribe(object item, string eventName, EventHandler handler, bool initialize)
        {
            object result = null;

            // Only item and handler are checked; eventName is passed on as given.
            if (item == null || handler == null)
            {
                throw new ArgumentException("null args");
            }

            if (m_delegator != null)
            {
                // do the subscribe in the STA
                IDelayedSubscription subscription = m_notifyHelper.AddDelayed(item, eventName, handler, initialize);

                // The subscription is made on the UI thread through BlindInvoke, and the handle is
                // returned to the caller at once.
                m_delegator.BlindInvoke(m_subscribeDelegate, new object[]{subscription, initialize});

                // Pass this handle to Unsubscribe to remove it later.
                result = subscription;
            }

            return result;
        }

        /// <summary>
        /// Unsubscribe from changes in a COM object, does not have to run in STA
        /// </summary>
        /// <param name="subscription">the subscription returned by Subscribe</param>
        public void Unsubscribe(object subscription)
        {
            // Failures are swallowed because the caller has no way to handle an unsubscribe error.
            try
            {
                if (m_delegator != null && subscription != null)
                {
                    // The second argument is ignored by UnsubscribeHandler; it only matches the
                    // shared delegate type.
                    m_delegator.BlindInvoke(m_unsubscribeDelegate, new object[]{subscription, false});
                }
            }
            catch
            {
                // no safe place to notify this
            }
        }

        /// <summary>
        /// Gets the result with the specified measurement and result IDs if available.
        /// </summary>
        /// <param name="measurementId">measurement id</param>
        /// <param name="resultId">result id</param>
        /// <returns> IResult object or null if not available</returns>
        public IResult GetResult(string measurementId, int resultId)
        {
            // The result delegate runs inside an implicit transaction so it sees consistent
            // database state.
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_getResult != null)
                {
                    return m_getResult(measurementId, resultId);
                }

                return null;
            }
        }

        /// <summary>
        /// Create a search operation.
        /// </summary>
        /// <param name="searchOpTypeName">type name of the search operation</param>
        /// <param name="searchOutput">the search output</param>
        /// <returns>the search op created</returns>
        public ISearchOperationInternal CreateSearchOperation(string searchOpTypeName, string searchOutput)
        {
            if (m_createSearchOp != null)
            {
                return m_createSearchOp(searchOpTypeName, searchOutput);
            }

            return null;
        }

        /// <summary>
        /// Invokes the action operations after search has completed.
        /// </summary>
        /// <param name="matches">the found search results</param>
        public void PerformMatchActions(ISearchResult[] matches)
        {
            // m_actions exists only after Setup, so this throws if called before it.
            m_actions.PerformActions(matches);
        }

        #endregion

        #region ISearchSystem

        /// <summary>
        /// Gets the sources available for this search system.
        /// </summary>
        public ResultLimitInformation[] Sources
        {
            get
            {
                return GetSources();
            }
        }

        /// <summary>
        /// Gets the current search system configuration.
        /// </summary>
        public ISearchDefinition CurrentSearch
        {
            get
            {
                return m_searchDefinition;
            }
        }

        /// <summary>
        /// Gets the current configuration of whether to search on the current data.
        /// </summary>
        public IBooleanParameter SearchEnabled
        {
            get
            {
                return m_enabled;
            }
        }

        /// <summary>
        /// Gets the search system actions.
        /// </summary>
        public ISearchActions SearchActions
        {
            get
            {
                return m_actions;
            }
        }

        /// <summary>
        /// Returns the search operations applicable to the source; without a source only
        /// a copy of the first available operation is returned.
        /// </summary>
        /// <param name="source">the source to test if applicable</param>
        /// <returns>search operations applicable to this source</returns>
        public ISearchOperation[] GetOperations(ResultLimitInformation source)
        {
            ISearchOperation[] result = null;

            // With no source, the caller gets a clone, not a shared instance; with no operations
            // the result is null.
            if (source == null)
            {
                if (m_availableSearchOperations.Length > 0)
                {
                    result = new ISearchOperation[1];
                    result[0] = m_availableSearchOperations[0].Clone();
                }
            }
            else
            {
                // filter all available search operations by source
                List<ISearchOperation> list = new List<ISearchOperation>();
                foreach (ISearchOperationInternal searchOp in m_availableSearchOperations)
                {
                    if (searchOp.ApplicableToSource(source))
                    {
                        // With a source, the shared instances are returned, not copies, and no
                        // match gives an empty array.
                        list.Add((ISearchOperation)searchOp);
                    }
                }

                result = list.ToArray();
            }

            return result;
        }

        /// <summary>
        /// The sources available to search changed.
        /// </summary>
        public event EventHandler SourcesChanged
        {
            add
            {
                // Subscribers hear Change1, which FireSourcesChangedEvent raises.
                this.addEvent(value, ChangeReason.Change1);
            }

            remove
            {
                this.removeEvent(value, ChangeReason.Change1);
            }
        }

        #endregion

        /// <summary>Method for creating the child cells</summary>
        public override void CreateChildren()
        {
            // insert new children
            base.CreateChildren();

            // Children are added with notification suppressed and owned by this cell.
            m_enabled = new BooleanCell(ISDB, "enabled", false, false);
            AddChild(m_enabled);

            m_actions = new SearchActionsCell(ISDB, "actions", m_analysisId);
            AddChild(m_actions);

            m_searchDefinition = new SearchDefinitionCell(ISDB, "searchDef", this);
            AddChild(m_searchDefinition);
        }

        /// <summary>
        /// Override to restore the search definition in place of the search result set.
        /// </summary>
        /// <param name="archive">the cell archive source</param>
        /// <param name="restoreWhat">the restore subset</param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // if restoring the result set, restore the search definition instead
            if ((restoreWhat & SaveSubset.SearchResultSet) != 0)
            {
                // Asking for the result set restores the search definition instead; other bits are
                // kept.
                restoreWhat &= ~SaveSubset.SearchResultSet;
                restoreWhat |= SaveSubset.SearchDefinition;
            }

            base.Restore(archive, restoreWhat);
        }

        private void Initialize(Identifier analysisId)
        {
            m_analysisId = analysisId;

            // initialize the STA delegate to the UI thread
            m_subscribeDelegate = new SubscribeDelegate(SubscribeHandler);
            // Both handlers share one delegate shape so BlindInvoke can pass the same argument
            // array.
            m_unsubscribeDelegate = new SubscribeDelegate(UnsubscribeHandler);

            InitializeSearchOperations();
        }

        private void InitializeSearchOperations()
        {
            ISearchOperation search;

            // The array is sized from NumSearchOps, and every slot must be filled below; an empty
            // slot would break GetOperations.
            m_availableSearchOperations = new ISearchOperationInternal[(int)SearchOp.NumSearchOps];

            // scalars
            search = new ScalarLimitCheckOperationCell(ISDB, "sc");
            ((ScalarLimitCheckOperationCell)search).SearchSystem = this;
            ((ScalarLimitCheckOperationCell)search).Comparison = ScalarLimitComparison.GreaterThanOrEqual;
            // Each operation is stored by its SearchOp index, so the enum order sets the order of
            // the array.
            this.m_availableSearchOperations[(int)SearchOp.ScalarGE] = (ScalarLimitCheckOperationCell)search;

            search = new ScalarLimitCheckOperationCell(ISDB, "sc");
            ((ScalarLimitCheckOperationCell)search).SearchSystem = this;
            ((ScalarLimitCheckOperationCell)search).Comparison = ScalarLimitComparison.LessThanOrEqual;
            this.m_availableSearchOperations[(int)SearchOp.ScalarLE] = (ScalarLimitCheckOperationCell)search;

            search = new ScalarLimitCheckOperationCell(ISDB, "sc");
            ((ScalarLimitCheckOperationCell)search).SearchSystem = this;
            ((ScalarLimitCheckOperationCell)search).Comparison = ScalarLimitComparison.Equal;
            this.m_availableSearchOperations[(int)SearchOp.ScalarEqual] = (ScalarLimitCheckOperationCell)search;

            search = new ScalarLimitCheckOperationCell(ISDB, "sc");
            ((ScalarLimitCheckOperationCell)search).SearchSystem = this;
            ((ScalarLimitCheckOperationCell)search).Comparison = ScalarLimitComparison.NotEqual;
            this.m_availableSearchOperations[(int)SearchOp.ScalarNotEqual] = (ScalarLimitCheckOperationCell)search;

            search = new ScalarLimitCheckOperationCell(ISDB, "sc");
            ((ScalarLimitCheckOperationCell)search).SearchSystem = this;
            ((ScalarLimitCheckOperationCell)search).Comparison = ScalarLimitComparison.Changed;
            this.m_availableSearchOperations[(int)SearchOp.ScalarChanged] = (ScalarLimitCheckOperationCell)search;

            // arrays
            search = new ArrayLimitCheckOperationCell(ISDB, "ar");
            ((ArrayLimitCheckOperationCell)search).SearchSystem = this;
            ((ArrayLimitCheckOperationCell)search).Comparison = ArrayLimitComparison.InsideMask;
            this.m_availableSearchOperations[(int)SearchOp.ArrayLT] = (ArrayLimitCheckOperationCell)search;

            search = new ArrayLimitCheckOperationCell(ISDB, "ar");
            ((ArrayLimitCheckOperationCell)search).SearchSystem = this;
            ((ArrayLimitCheckOperationCell)search).Comparison = ArrayLimitComparison.OutsideMask;
            this.m_availableSearchOperations[(int)SearchOp.ArrayGT] = (ArrayLimitCheckOperationCell)search;

            // passfail
            search = new PassFailLimitCheckOperationCell(ISDB, "pf");
            ((PassFailLimitCheckOperationCell)search).SearchSystem = this;
            ((PassFailLimitCheckOperationCell)search).Comparison = PassFailLimitComparison.HasChanged;
            this.m_availableSearchOperations[(int)SearchOp.PassFailChanged] = (PassFailLimitCheckOperationCell)search;

            search = new PassFailLimitCheckOperationCell(ISDB, "pf");
            ((PassFailLimitCheckOperationCell)search).SearchSystem = this;
            ((PassFailLimitCheckOperationCell)search).Comparison = PassFailLimitComparison.Fail;
            this.m_availableSearchOperations[(int)SearchOp.PassFailIsFail] = (PassFailLimitCheckOperationCell)search;
        }

        private ResultLimitInformation[] GetSources()
        {
            if (m_searchSources != null)
            {
                // Null when Setup has not run or no source delegate was given.
                return m_searchSources();
            }

            return null;
        }

        private void SubscribeHandler(IDelayedSubscription subscription, bool initialize)
        {
            if (subscription != null)
            {
                subscription.Subscribe(initialize);
            }
        }

        private void UnsubscribeHandler(IDelayedSubscription subscription, bool unused)
        {
            if (subscription != null)
            {
                subscription.Dispose();
            }
        }

        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        private BooleanCell m_enabled;
        private SearchActionsCell m_actions;
        private ISearchOperationInternal[] m_availableSearchOperations;
        private SearchDefinitionCell m_searchDefinition;
        private Identifier m_analysisId;
        private SubscribeDelegate m_subscribeDelegate;
        private SubscribeDelegate m_unsubscribeDelegate;
        private INumericParameter m_measFreq;

        // delegates
        private GetResultDelegate m_getResult;
        private CreateSearchOperationDelegate m_createSearchOp;
        private STADelegator m_delegator;
        private SearchSourcesDelegate m_searchSources;
    }
}
