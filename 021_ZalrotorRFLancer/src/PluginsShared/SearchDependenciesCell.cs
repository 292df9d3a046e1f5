/*
 * Connects an analysis's search system to the measurement results it searches, and runs match
 * actions on a separate thread with its own message loop. Initialize gives the search system three
 * delegates (SearchSources, GetResult, CreateSearchOp), then hooks OnDoSearch and
 * OnPerformMatchActions onto the results parameter of the analysis timing stream. On the
 * acquisition thread, OnDoSearch runs the search, and OnPerformMatchActions either completes the
 * delayed action at once or passes the matches to the match action thread. There,
 * OnDoDelayedPerformMatchActions runs the actions and then completes the delayed action.
 * RefreshSearchSources rebuilds the source array, the result lookup and the default result, all of
 * which the delegates read. It runs when the chain adds or removes a measurement view, or when a
 * measurement's sources change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// SearchDependenciesCell.
    /// This cell serves as an interface between the search system and 
    /// its dependencies.
    /// </summary>
    internal class SearchDependenciesCell : Cell
    {
        /// <summary>
        /// Target signature for m_doMatchActionsDelegate. Its parameters are, in order, the three
        /// items of the object array that OnPerformMatchActions passes: results, matches and the
        /// delayed action.
        /// </summary>
        private delegate void DoMatchActions(
            IResultsCollectionParameter results,
            ISearchResult[] matches,
            IDelayedAction action
            );

        /// <summary>
        /// Comes from the analysis cells. This cell sets it up with its delegates and makes it
        /// depend on the chain cell and on Run.
        /// </summary>
        private SearchSystemCell m_searchSystem;
        private IAnalysisInternal m_analysis;
        private AnalysisCells m_analysisCells;
        private AnalysisChainCell m_chainCell;
        /// <summary>
        /// Array returned by SearchSources; RefreshSearchSources replaces it with a new array, and
        /// it stays null until that first runs.
        /// </summary>
        private ResultLimitInformation[] m_searchResults;
        /// <summary>
        /// First result with limit information found by the last refresh. GetResult returns it for
        /// the empty id pair, and CreateSearchOp uses its information to build default operations.
        /// </summary>
        private IResult m_defaultResult;
        /// <summary>
        /// Holds the SourcesChanged subscriptions made by ChangeMeasurementSubscriptions, so they
        /// can all be dropped before being remade.
        /// </summary>
        private IsdbNotifyHelper m_measurementsEventHelper =
            new IsdbNotifyHelper();
        /// <summary>
        /// Maps ResultKey strings to results; only results that carry limit information are added.
        /// </summary>
        private Dictionary<string, IResult> m_resultsWithLimits =
            new Dictionary<string, IResult>();
        /// <summary>
        /// Created on the match action thread in InitializeThread; invoking it runs
        /// OnDoDelayedPerformMatchActions on that thread.
        /// </summary>
        private STADelegate m_doMatchActionsDelegate;
        /// <summary>
        /// Value read by both acquisition-thread callbacks; Update refreshes it from SearchEnabled.
        /// </summary>
        private bool m_searchEnabled;
        private Thread m_matchActionThread;
        /// <summary>
        /// Context whose message loop Application.Run pumps on the match action thread; OnExit ends
        /// that loop through it.
        /// </summary>
        private ApplicationContext m_loopContext = new ApplicationContext();
        /// <summary>
        /// Invoked from Dispose so that OnExit runs on the match action thread itself.
        /// </summary>
        private STADelegate m_matchActionThreadExitDelegate;

        public SearchDependenciesCell(
            InstrumentStateDatabase db,
            string name,
            IAnalysisInternal analysis,
            AnalysisCells analysisCells )
            : base( db, name )
        {
            // Initialize also starts the match action thread, so each constructed cell keeps a
            // running thread until Dispose closes it.
            Initialize( analysis, analysisCells );
        }

        /// <summary>
        /// Dispose of resources
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Notification subscriptions are dropped before the match action thread is asked to
            // exit.
            m_measurementsEventHelper.Dispose();
            // Waits at most 20 seconds for the thread's loop to end, then returns either way.
            CloseMatchActionThread();
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // If the chain parameter found for this analysis is not an AnalysisChainCell, the
            // search system gets no chain dependency and no immediate update.
            IAnalysisChainParameter chainParam =
                ISDB.System.AnalysisChains.GetAnalysisChain(
                m_analysis.ID );

            m_chainCell = chainParam as AnalysisChainCell;
            
            if ( m_chainCell != null )
            {
                m_searchSystem.MakeDependentOn( m_chainCell );
                // Applies the update logic right away, using the chain's current change reasons,
                // rather than waiting for the next update.
                UpdateSearchSystem( m_searchSystem );
            }

            // Makes this cell update whenever SearchEnabled changes, so Update can copy the value.
            MakeDependentOn( m_searchSystem.SearchEnabled );
            // The search system also updates when Run changes; UpdateSearchSystem uses that to
            // clear old results when Run is turned on by SCPI.
            m_searchSystem.MakeDependentOn( m_analysisCells.Run );
        }

        /// <summary>
        /// Hook Update
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Only a change that carries the SCPI reason is copied; other change reasons leave
            // m_searchEnabled as it was.
            if ( ISDB.ParameterChangeReasonIncludes(
                m_searchSystem.SearchEnabled, ChangeReason.SCPI ) )
            {
                m_searchEnabled = m_searchSystem.SearchEnabled.Value;
            }
        }

        /// <summary>
        /// Update search system.
        /// </summary>
        private void UpdateSearchSystem( Cell _cell )
        {
            // Sources are rebuilt when the chain has added or removed a measurement view (its
            // MeasurementViewAdded and MeasurementViewRemoved reasons), and only while a search
            // exists. Sources are refreshed before the subscriptions are remade.
            if ( ISDB.CellChangeReasonIncludes( m_chainCell,
                ChangeReason.Change4 | ChangeReason.Change5 ) &&
                m_searchSystem.CurrentSearch != null )
            {
                RefreshSearchSources();
                ChangeMeasurementSubscriptions();
            }

            // When Run is set true by SCPI, earlier search results are cleared, but only if the
            // current search is a SearchDefinitionCell.
            if ( ISDB.ParameterChangeReasonIncludes( m_analysisCells.Run,
                ChangeReason.SCPI ) && m_analysisCells.Run.Value )
            {
                SearchDefinitionCell searchDefinition =
                    m_searchSystem.CurrentSearch as SearchDefinitionCell;
                if ( searchDefinition != null )
                {
                    searchDefinition.ClearSearchResults();
                }
            }
        }

        /// <summary>
        /// Callback for PerformAnalysisActions
        /// Runs in acquisition thread.
        /// Runs the search when all data sources have the same timestamp.
        /// </summary>
        private object OnDoSearch(
            IResultsCollectionParameter results,
            bool completeResults )
        {
            ISearchResult[] matches = null;

            // A search runs only for complete result sets while search is enabled. Otherwise null
            // is returned, and OnPerformMatchActions completes the action with no matches.
            if ( completeResults && m_searchEnabled )
            {
                bool valid;
                matches = m_searchSystem.SearchDefinitionCell.Search( out valid );
                // An invalid search is turned into null, so it is handled the same way as no
                // search at all.
                if ( !valid )
                {
                    matches = null;
                }
            }

            return matches;
        }

        /// <summary>
        /// Callback for PerformAnalysisActions
        /// Runs in acquisition thread.
        /// </summary>
        private void OnPerformMatchActions(
            IResultsCollectionParameter results,
            object onDoSearchReturn,
            IDelayedAction action,
            bool completeResults )
        {
            // A null value, or one that is not an ISearchResult array, becomes null here and leads
            // to the branch that completes the action immediately.
            ISearchResult[] matches = onDoSearchReturn as ISearchResult[];

            if ( completeResults && m_searchEnabled &&
                matches != null && matches.Length > 0 )
            {
                // Arguments are given in the order DoMatchActions declares. On this path the match
                // action thread, not this thread, calls action.Completed after the actions run.
                m_doMatchActionsDelegate.BlindInvoke( new object[] {
                    results,
                    matches,
                    action } );
            }
            else
            {
                // no matches or not checking for matches,
                // allow analysis to complete:
                action.Completed();
            }
        }

        /// <summary>
        /// Callback for match action thread.
        /// Runs in match action thread.
        /// </summary>
        private void OnDoDelayedPerformMatchActions(
            IResultsCollectionParameter results,
            ISearchResult[] matches,
            IDelayedAction action )
        {
            // Completion is signaled only after the match actions return, so the analysis waits
            // for them.
            m_searchSystem.PerformMatchActions( matches );
            action.Completed();
        }

        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize(
            IAnalysisInternal analysis,
            AnalysisCells analysisCells )
        {
            m_searchSystem = analysisCells.SearchSystem as SearchSystemCell;
            m_analysis = analysis;
            m_analysisCells = analysisCells;
            Savable = false;

            SearchSourcesDelegate sourcesDelegate = this.SearchSources;
            GetResultDelegate resultDelegate = this.GetResult;
            CreateSearchOperationDelegate opDelegate =
                this.CreateSearchOp;

            // Through these delegates the search system reads sources, looks up results and builds
            // operations from this cell's current state.
            m_searchSystem.Setup(
                sourcesDelegate,
                resultDelegate,
                opDelegate,
                analysisCells.MeasurementFrequency as NumericCell );

            // UpdateSearchSystem ignores its cell argument and works from this cell's fields.
            m_searchSystem.UpdateFunction = this.UpdateSearchSystem;

            // The thread starts before the callbacks below are hooked up. Both STA delegates are
            // created on that thread in InitializeThread.
            CreateMatchActionThread();

            IAnalysisPluginsInternal analyses =
                ISDB.System.Analyses as IAnalysisPluginsInternal;

            if ( analyses != null )
            {
                IAnalysisConfiguration config =
                    analyses.GetConfiguration(
                    analysis.Info.AnalysisType );

                string analysisTimingStream;
                config.GetDataStreamForAnalysisTiming(
                    out analysisTimingStream );

                // Uses data source 0 of the timing stream to pick which consumed results parameter
                // drives the search. Only that parameter gets the two callbacks.
                int dataStreamIndex =
                    config.GetDataStreamIndexForDataSource(
                    analysisTimingStream, 0 );

                // An index that is negative or past the end of ResultsConsumedParameters leaves
                // the search hooked to no results.
                if ( dataStreamIndex >= 0 &&
                    dataStreamIndex <
                    analysisCells.ResultsConsumedParameters.Length )
                {
                    IResultsCollectionParameter resultsParameter =
                        analysisCells.ResultsConsumedParameters[
                        dataStreamIndex];
                    resultsParameter.SetResultChangedDelegate(
                        OnDoSearch );
                    resultsParameter.SetResultConsumedDelegate(
                        OnPerformMatchActions );
                }
            }
        }

        /// <summary>
        /// Returns the sources available to search.
        /// </summary>
        private ResultLimitInformation[] SearchSources()
        {
            // Returns the shared array itself, which is null until RefreshSearchSources has run.
            return m_searchResults;
        }

        /// <summary>
        /// GetResult
        /// </summary>
        private IResult GetResult( string measurementId, int resultId )
        {
            IResult result = null;

            // An empty measurement id together with result id 0 asks for the default result, which
            // is null when no source has limit information.
            if ( measurementId == string.Empty && resultId == 0 )
            {
                result = m_defaultResult;
            }
            else
            {
                string resultKey = ResultKey( measurementId, resultId );
                // A key that is not in the lookup gives null rather than an exception.
                if ( m_resultsWithLimits.ContainsKey( resultKey ) )
                {
                    result = m_resultsWithLimits[resultKey];
                }
            }

            return result;
        }

        /// <summary>
        /// CreateSearchOp
        /// </summary>
        private ISearchOperationInternal CreateSearchOp( string searchOpTypeName, string output )
        {
            ISearchOperationInternal op = null;
            
            // An empty type name and an empty output ask for a default operation. It is the first
            // operation the search system offers for the default result's information, or for null
            // when there is no default result.
            if( searchOpTypeName == string.Empty && output == string.Empty )
            {
                // we are creating a default operation, so use the parameters 
                // of the default operation
                ISearchOperation[] operations = null; 
                if( m_defaultResult != null )
                {
                    operations = m_searchSystem.GetOperations( m_defaultResult.ResultInformation );
                }
                else
                {
                    operations = m_searchSystem.GetOperations( null );
                }
                // If there are no operations, or the first one is not an ISearchOperationInternal,
                // the result is null.
                if( operations != null && operations.Length > 0 )
                {
                    op = operations[ 0 ] as ISearchOperationInternal;
                }
            }
            else if( searchOpTypeName == typeof( ScalarLimitCheckOperationCell ).ToString() )
            {
                ScalarLimitCheckOperationCell scalarOp = new ScalarLimitCheckOperationCell( ISDB, "op" );
                // The output string must name a ScalarLimitComparison member; otherwise Enum.Parse
                // throws ArgumentException.
                ScalarLimitComparison comparison = (ScalarLimitComparison)
                    Enum.Parse( typeof( ScalarLimitComparison ), output );
                scalarOp.SearchSystem = m_searchSystem;
                scalarOp.Comparison = comparison;
                op = scalarOp;
            }
            else if( searchOpTypeName == typeof( ArrayLimitCheckOperationCell ).ToString() )
            {
                ArrayLimitCheckOperationCell arrayOp = new ArrayLimitCheckOperationCell( ISDB, "op" );
                // Same pattern as the scalar case, with the output parsed as an
                // ArrayLimitComparison.
                ArrayLimitComparison comparison = (ArrayLimitComparison)
                    Enum.Parse( typeof( ArrayLimitComparison ), output );
                arrayOp.SearchSystem = m_searchSystem;
                arrayOp.Comparison = comparison;
                op = arrayOp;
            }
            else if( searchOpTypeName == typeof( PassFailLimitCheckOperationCell ).ToString() )
            {
                PassFailLimitCheckOperationCell passFailOp =
                    new PassFailLimitCheckOperationCell( ISDB, "op" );
                // Same pattern again, with the output parsed as a PassFailLimitComparison.
                PassFailLimitComparison comparison = (PassFailLimitComparison)
                    Enum.Parse( typeof( PassFailLimitComparison ), output );
                passFailOp.SearchSystem = m_searchSystem;
                passFailOp.Comparison = comparison;
                op = passFailOp;
            }

            // A type name that matches none of the three operation types returns null.
            return op;
        }        

        /// <summary>
        /// Refresh the sources used by search.
        /// </summary>
        private void RefreshSearchSources()
        {
            List<ResultLimitInformation> sourcesUsed =
                new List<ResultLimitInformation>();

            // The lookup and the default are reset before the rebuild, so the new default is the
            // first qualifying result in measurement order.
            m_resultsWithLimits.Clear();
            m_defaultResult = null;

            if ( m_analysis.Measurements != null )
            {
                // find results and add for dropdown
                foreach ( IMeasurementInternal m in m_analysis.Measurements )
                {
                    ISearchSources ss = m as ISearchSources;
                    if ( ss != null && ss.Sources != null )
                    {
                        foreach ( IResult result in ss.Sources )
                        {
                            // Results without limit information are skipped entirely: they go
                            // neither into the source list nor into the lookup.
                            if ( result.ResultInformation !=
                                (ResultLimitInformation) null )
                            {
                                sourcesUsed.Add(
                                    new ResultLimitInformation(
                                    result.ResultInformation ) );
                                
                                // add to dictionary for lookup 
                                m_resultsWithLimits.Add(
                                    ResultKey( result ), result );

                                if ( m_defaultResult == null )
                                {
                                    // set the default result to the 
                                    // first result we find:
                                    m_defaultResult = result;
                                }
                            }
                        }
                    }
                }
            }

            m_searchResults = sourcesUsed.ToArray();

            // Sources are checked against the rebuilt list before clients are told that they
            // changed.
            m_searchSystem.SearchDefinitionCell.ValidateSources();
            // inform clients
            m_searchSystem.FireSourcesChangedEvent();

            return;
        }

        /// <summary>
        /// Returns the lookup key for a particular result.
        /// </summary>
        private string ResultKey( IResult result )
        {
            return ResultKey( result.ResultInformation.MeasurementId,
                result.ResultInformation.Id );
        }

        /// <summary>
        /// Returns the lookup key for a particular measurement and result id.
        /// </summary>
        private string ResultKey( string measurementId, int resultId )
        {
            // Joins the id and the number as text; for example, measurement "Spec" with result 3
            // gives the key "Spec3".
            return measurementId + resultId.ToString();
        }

        /// <summary>
        /// Drops every earlier subscription, then subscribes to each measurement that implements
        /// ISearchSources, even one whose Sources is currently null.
        /// </summary>
        private void ChangeMeasurementSubscriptions()
        {
            m_measurementsEventHelper.RemoveAll();
            if ( m_analysis.Measurements != null )
            {
                // find results and add for dropdown
                foreach ( IMeasurementInternal m in m_analysis.Measurements )
                {
                    ISearchSources ss = m as ISearchSources;
                    if ( ss != null )
                    {
                        m_measurementsEventHelper.Add(
                            ss, "SourcesChanged",
                            new EventHandler( OnMeasurementSourcesChanged ),
                            false );
                    }
                }
            }
        }

        /// <summary>
        /// Any single measurement's source change rebuilds the full source list and lookup.
        /// </summary>
        private void OnMeasurementSourcesChanged( object sender, EventArgs e )
        {
            RefreshSearchSources();
        }

        #region Match Actions Thread Management

        /// <summary>
        /// Creates a thread to peform match actions.
        /// </summary>
        private void CreateMatchActionThread()
        {
            m_matchActionThread = new Thread( ThreadProc );
            m_matchActionThread.Name = "SearchMatchActions";
            m_matchActionThread.Start();
        }

        /// <summary>
        /// Closes the match actions thread.
        /// </summary>
        private void CloseMatchActionThread()
        {
            // Runs OnExit through its STA delegate, so the message loop is ended on the thread
            // that runs it.
            m_matchActionThreadExitDelegate.BlindInvoke( new object[] {
                this,
                EventArgs.Empty } );

            m_matchActionThread.Join( 20000 );
        }

        #endregion

        #region Match Action Thread

        /// <summary>
        /// Thread procedure to perform match actions
        /// </summary>
        private void ThreadProc()
        {
            // InitializeThread as shown always returns true.
            if ( InitializeThread() )
            {
                // The handler is attached only while the loop runs and is removed before
                // CloseThread.
                Application.ThreadException +=
                    new ThreadExceptionEventHandler(
                    Application_ThreadException );
                try
                {
                    // No form loaded, so we start the message pump rather
                    // than ShowDialog
                    Application.Run( m_loopContext );
                }
                catch ( Exception ex )
                {
                    (new Error( ex, 117 )).Fire( null );
                }
                Application.ThreadException -=
                    new ThreadExceptionEventHandler(
                    Application_ThreadException );
                CloseThread();
            }
        }

        /// <summary>
        /// Initialize thread local-storage.
        /// Called on worker thread.
        /// </summary>
        private bool InitializeThread()
        {
            // Client context and notify registration are set up here on the worker thread, as
            // thread-local state, not in the constructor.
            ClientContext.Initialize();

            ISDB.RegisterForNotifies();

            // this delegate will be invoked on the remote match action thread
            m_doMatchActionsDelegate = new STADelegate(
                ClientContext.ClientID.Delegator );
            m_doMatchActionsDelegate.Target = new DoMatchActions(
                OnDoDelayedPerformMatchActions );

            // thie delegate will be invoked on the STA exit thread
            m_matchActionThreadExitDelegate = new STADelegate(
                ClientContext.ClientID.Delegator );
            m_matchActionThreadExitDelegate.Target = new EventHandler(
                OnExit );

            return true;
        }

        /// <summary>
        /// Close thread
        /// </summary>
        private void CloseThread()
        {
            // Undoes, on the same thread, the RegisterForNotifies made in InitializeThread.
            ISDB.UnregisterForNotifies();

            // After clearing the targets, neither delegate has a target for match actions or for
            // exit.
            m_doMatchActionsDelegate.Target = null;
            m_matchActionThreadExitDelegate.Target = null;
        }

        /// <summary>
        /// Exits the application on the match action thread.
        /// </summary>
        private void OnExit( object sender, EventArgs e )
        {
            // Ends only this thread's message loop, which lets ThreadProc unsubscribe and run
            // CloseThread.
            ThreadStateMachine.ExitMessageLoop(m_loopContext);
        }

        /// <summary>
        /// Put up an appropriate dialog when an exception causes the search
        /// process to fail.
        /// </summary>
        private void Application_ThreadException(
            object sender,
            ThreadExceptionEventArgs e )
        {
            ( new Error(
                e.Exception, 117 ) ).Fire( null );
        }

        #endregion
    }
}
