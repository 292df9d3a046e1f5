/*
 * Keeps the system's analysis chains in step with the analyses and acquisition sources they need,
 * reacting to change notifications from the chain collection and from each chain. When chains are
 * flagged for adding or removal, it creates or tears down the matching analysis, subscribes to
 * that chain's requests for sources, measurement views and primary status, and reports each
 * outcome back to the chain. It keeps its own map of which source identifiers each analysis is
 * connected to, and uses it to decide which analyses are primary and which sources control
 * hardware. Changes to connections or selection rerun MakeChainPrimary, which recomputes those
 * decisions for all instantiated analyses. ConnectNotificationHandler must be called before any
 * chain events are handled, and Dispose removes every chain.
 */
namespace Zalrotor.RF.RSA.RTL {
    using System;
    using System.Xml.Schema;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer;

    /// <summary>
    /// Every lookup of chains, analyses and sources goes through the properties in the loaders
    /// region, which read from the system passed to the constructor.
    /// </summary>
    public class AnalysisChainSettings : IDisposable {
        /// <summary>
        /// The system all loader properties read from; Dispose skips chain removal when it is null.
        /// </summary>
        private IRSASystem sys = null;
        /// <summary>
        /// Identifier last passed to MakeChainPrimary. AddAcqSource and RemoveAcqSource reuse it to
        /// recompute primaries, and ReevaluatePrimaryAnalyses replaces it when it no longer
        /// resolves to an analysis.
        /// </summary>
        private Identifier m_mainPrimaryAnalysis = null;
        /// <summary>
        /// Set once Dispose has run, so a second call does nothing.
        /// </summary>
        private bool m_dispose = false;

        /// <summary>
        /// Holds the two subscriptions on the chain collection made in ConnectNotificationHandler
        /// and releases them in Dispose.
        /// </summary>
        private IsdbNotifyHelper  m_isdbNotifyHelper = new IsdbNotifyHelper();

        // keyed by ID*(analysis)*, stores IAcquisitionSourceInternal *(source)*
        private ListDictionary m_analysisConnectedSources;
        /// <summary>
        /// Last diagnostics state pushed to the source plugins. PublishDiagnosticsStatus compares
        /// against it, so SetDiagnosticsState is called only when the state changes; it starts at
        /// ALLOW.
        /// </summary>
        private DiagnosticsState m_diagnosticsState = DiagnosticsState.ALLOW;

        // keyed by IAcquisitionSourceInternal, stores bool
        private ListDictionary m_sourcesHWControl = new ListDictionary();

        //keyed by ID*(analysis)*, stores bool
        private ListDictionary m_analysesPrimary = new ListDictionary();

        /// <summary>
        /// Only stores the system; no subscriptions exist until ConnectNotificationHandler is
        /// called.
        /// </summary>
        public AnalysisChainSettings (IRSASystem system) {
            sys = system;
            this.m_analysisConnectedSources = new ListDictionary();
            m_dispose = false;
        }

        /// <summary>
        /// Setups our isdb notify object and and sinks for change events
        /// </summary>
        public void ConnectNotificationHandler() {    
            // Additions and removals arrive as one notification; the handler works out which
            // chains changed by reading each chain's ToBeAdded and ToBeRemoved flags.
            this.m_isdbNotifyHelper.Add((IDisposed2)this.AnalysisChains,
                "AnalysesToBeAddedRemoved", new EventHandler(AnalysisChainToBeAddedRemoved_ValueChanged), false);
            this.m_isdbNotifyHelper.Add((IDisposed2)this.AnalysisChains,
                "ActiveAnalysisChanged", new EventHandler(ActiveAnalysisChanged), true);
            this.m_isdbNotifyHelper.Initialize();
        }

        /// <summary>
        /// Dispose() override added to perform any necessary tasks to clean up when the service is unloaded
        /// </summary>
        public void Dispose() {
            if (!m_dispose) {
                if (Sys != null) {
                    // AnalysisIdentifiers yields an array read once before the loop, so
                    // RemoveChain reporting each removal back to the collection does not disturb
                    // the iteration.
                    foreach (Identifier id in this.AnalysisChains.AnalysisIdentifiers) {
                        this.RemoveChain(id);
                    }
                }

                // The helper is disposed after the chains are handled, and also when Sys is null.
                m_isdbNotifyHelper.Dispose();
                m_dispose = true;
            }
        }

        /// <summary>
        /// Value changed handler for analysis chain added event
        /// </summary>
        /// <param name="send">Null</param>
        /// <param name="arg">Event arguments (empty)</param>
        public void AnalysisChainToBeAddedRemoved_ValueChanged(object send, EventArgs arg) {
            // Runs in two passes. The first adds every chain flagged ToBeAdded; toBeRemoved is
            // read before AddChain so the flag is taken as it stood when the event fired. For a
            // chain flagged both ways, AddChain returns before creating an analysis but still
            // reports it added, and RemoveChain then finds no analysis and only reports it
            // removed. The second pass removes every chain still flagged ToBeRemoved.
            IAnalysisChainInternal chain;
            Identifier[] ids = this.AnalysisChains.AnalysisIdentifiers;

            foreach (Identifier id in ids) {
                chain = GetChain(id);
                bool toBeRemoved = chain.ToBeRemoved;
                if (chain.ToBeAdded) {
                    AddChain(id);
                    if(toBeRemoved) {
                        // clean up of temp chains
                        RemoveChain(id);
                    }
                }
            }

            ids = this.AnalysisChains.AnalysisIdentifiers; // update ids with any changes that may have occured while add/remove was processed above
            foreach (Identifier id in ids) {
                chain = GetChain(id);
                if (chain.ToBeRemoved) {
                    RemoveChain(id);
                }
            }
        }

        /// <summary>
        /// Recomputes primaries with the newly active chain as the main one, then copies the same
        /// identifier to the analysis plugins' ActiveAnalysis so both collections agree.
        /// </summary>
        public void ActiveAnalysisChanged(object sender, EventArgs arg) {
            this.MakeChainPrimary(this.AnalysisChains.ActiveAnalysis);
            this.Sys.Analyses.ActiveAnalysis = this.AnalysisChains.ActiveAnalysis;
        }

        /// <summary>
        /// Subscribes to IAnalysisChain's Source To Be Added event. Creates
        /// an acquisition source if to be added.
        /// </summary>
        /// <param name="sender"> An IAnalysisChainInterface object</param>
        /// <param name="arg"> Null</param>
        public void Chain_SourceToBeAdded(object sender, EventArgs arg) {
            // Each pending source is reused or created and then connected by AddAcqSource, and the
            // chain receives the success flag for each source separately.
            IAnalysisChainInternal chain = sender as IAnalysisChainInternal;
            if (chain == null) {
                throw new ArgumentException("Invalid chain argument");
            }
            bool created;

            foreach (AcquisitionSourceInformation sourceInfo in chain.SourcesToBeAdded) {
                created = AddAcqSource(chain.AnalysisIdentifier, sourceInfo);
                chain.SourceIsAdded(sourceInfo.Identifier, created);
            }
        }

        /// <summary>
        /// Subscribes to IAnalysisChain's Source To Be Removed event.
        /// Removes the acquisition source if to be removed
        /// </summary>
        /// <param name="sender"> An IAnalysisChainInterface object</param>
        /// <param name="arg"> Null</param>
        public void Chain_SourceToBeRemoved(object sender, EventArgs arg) {
            // Removal is reported to the chain for every pending source with no success flag;
            // RemoveAcqSource tolerates an analysis or source that cannot be found.
            IAnalysisChainInternal chain = sender as IAnalysisChainInternal;
            if (chain == null) {
                throw new ArgumentException("Invalid chain argument");
            }           

            foreach (AcquisitionSourceInformation sourceInfo in chain.SourcesToBeRemoved) {
                RemoveAcqSource(chain.AnalysisIdentifier, sourceInfo.Identifier);
                chain.SourceIsRemoved(sourceInfo.Identifier);
            }    
        }

        /// <summary>
        /// Subscribes to IAnalysisChain's MeasurementViewToBeAdded event.
        /// Adds Measurement view when measurement to be added.
        /// </summary>
        /// <param name="sender"> An IAnalysisChainInterface object</param>
        /// <param name="arg"> Null</param>
        public void Chain_MeasurementViewToBeAdded(object sender, EventArgs arg) {
            // AddMeasurement returns null when the chain has no analysis instance, and that null
            // identifier is still passed back to the chain.
            IAnalysisChainInternal chain = sender as IAnalysisChainInternal;
            if (chain == null) {
                throw new ArgumentException("Invalid chain argument");
            }
            Identifier viewID;
           
            foreach (MeasurementAddRemoveRequest request in chain.MeasurementViewsToBeAdded) {
                viewID = AddMeasurement(chain, request);
                chain.MeasurementViewIsAdded(request.MeasurementView, viewID);                    
            }             
        }

        /// <summary>
        /// Subscribes to IAnalysisChain's MeasurementViewToBeRemoved event.
        /// Removes measurement view when measurement to be removed
        /// </summary>
        /// <param name="sender"> An IAnalysisChainInterface object</param>
        /// <param name="arg"> Null</param>
        public void Chain_MeasurementViewToBeRemoved(object sender, EventArgs arg) {
            // As with adding, a null identifier comes back when the chain has no analysis instance
            // and is still reported to the chain.
            IAnalysisChainInternal chain = sender as IAnalysisChainInternal;
            if (chain == null) {
                throw new ArgumentException("Invalid chain argument");
            }
            Identifier viewID;

            foreach (MeasurementAddRemoveRequest request in chain.MeasurementViewsToBeRemoved) {
                viewID = RemoveMeasurement(chain, request);
                chain.MeasurementViewIsRemoved(request.MeasurementView, viewID);
            }          
        }

        /// <summary>
        /// Subscribes to IAnalysisChain's ToBeMadePrimaryAnalysis event.
        /// Sets the primary analysis
        /// </summary>
        /// <param name="sender"> An IAnalysisChainInterface object</param>
        /// <param name="arg"> Null</param>
        public void Chain_ToBeMadePrimaryAnalysis(object sender, EventArgs arg) {
            // Skipped when the chain already reports itself primary; otherwise all primary flags
            // are recomputed with this chain as the main one, and the chain's own flag is then set
            // true.
            IAnalysisChainInternal chain = sender as IAnalysisChainInternal;
            if (chain == null) {
                ArgumentException exception = new ArgumentException("Invalid chain argument");
                throw exception;
            }

            if (!chain.IsPrimaryAnalysis) {
                this.MakeChainPrimary(chain.AnalysisIdentifier);
                chain.SetPrimaryAnalysis(true);
            }
        }

        /// <summary>
        /// Subscribes to IAnalysisChain's PrimaryMeasurementViewChanged event.
        /// Changes the measurement view that is primary
        /// </summary>
        /// <param name="sender"> An IAnalysisChainInterface object</param>
        /// <param name="e"> Null</param>
        public void Chain_PrimaryMeasurementViewChanged(object sender, EventArgs e) {
            // The view to promote is read from the chain itself; ChangePrimaryMeasurementView may
            // replace it with a fallback when it does not name a usable measurement.
            IAnalysisChainInternal chain = sender as IAnalysisChainInternal;
            if (chain == null) {
                throw new ArgumentException("Invalid chain argument");
            }

            ChangePrimaryMeasurementView(chain, chain.MeasurementViewToBeMadePrimary);
        }

        /// <summary>
        /// Adds a new analysis chain, analysis and so forth 
        /// </summary>
        /// <param name="id">Chain ID to attempt to add</param>
        public void AddChain(Identifier id) {
            // Steps run in order: create the analysis and its source bookkeeping, subscribe to the
            // chain's requests, copy the diagnostics flag, make the chain the main primary one,
            // stamp the creation time, then finish creation. Whatever happens, the finally block
            // reports the chain as added; on any failure it also asks the system to remove the
            // chain and fires an error carrying the message and any caught exception.
            bool error = false;
            IAnalysisInternal analysis = null;            
            string msg = string.Empty;
            Exception ex = null;
            IAnalysisChainInternal chain = null;

            try {
                chain = this.GetChain(id);
                if (chain == null) {
                    error = true;
                    msg = "AddChain cant get analysis chain from ID";
                    return; // finally block below will kick in
                }

                // A chain already marked for removal is reported added without creating anything;
                // error stays false, so no removal request or error follows.
                if (chain.ToBeRemoved) {
                    return;
                }

                analysis = CreateAnalysis(chain.AnalysisType, chain.AnalysisIdentifier);
                if (analysis == null) {
                    error = true;
                    msg = "AddChain cant CreateAnalysis";
                    return; // finally block below will kick in
                }

                // Subscribing after the analysis exists means the handlers' GetAnalysis lookups
                // for this chain can succeed from the first event.
                this.SubscribeChainEventsAndInitialize(chain);

                chain.SetDiagnostics(analysis.Info.Diagnostics);
                // Also sets m_mainPrimaryAnalysis to this id, so the newest chain becomes the main
                // primary one.
                this.MakeChainPrimary(id);

                chain.CreationTime = DateTime.Now;

                // FinishCreateAnalysis fires its own error on failure; this path adds the analysis
                // type to the message and lets the finally block fire a second error and request
                // removal.
                if (!FinishCreateAnalysis(id)) {
                    msg = "Error in FinishCreateAnalysis: " + chain.AnalysisType;
                    error = true;
                }

            } catch (Exception e) {
                error = true;
                msg = "Error in adding analysis chain";
                ex = e;
            } finally {
                // Reported before error handling, so the collection sees the chain as added even
                // when a removal request follows.
                this.AnalysisChains.AnalysisChainIsAdded(id);

                if (error) {
                    if (chain != null) {
                        // Without a chain there is nothing to request removal for, and the message
                        // gets no analysis type.
                        this.Sys.AnalysisChains.RequestRemoveAnalysisChain(chain.AnalysisIdentifier);
                        msg += "\nAnalysisType: " + chain.AnalysisType;
                    }

                    RtlInvalidOperationError err= 
                        new RtlInvalidOperationError(msg, ex);
                    err.Fire(null);
                }
            }
        }

        /// <summary>
        /// Leads to the removal of an analysis chain and all related elements. 
        /// </summary>
        /// <param name="analysisID">The id of the analysis chain to remove</param>
        public void RemoveChain(Identifier analysisID) {

            // Teardown order: mark the analysis as disposing, disconnect and drop its sources,
            // remove the analysis using the chain's save type, then unregister it from the source
            // plugins. The finally block re-picks a primary analysis and reports the chain
            // removed, even when there was no analysis or a step threw. A missing chain is ignored
            // entirely.
            IAnalysisChainInternal chain = GetChain(analysisID);
            if (chain != null) {
                try {                    
                    IAnalysisInternal analysis = this.GetAnalysis(analysisID);
                    if (analysis != null) {
                        analysis.Disposing = true;
                        // Sources are disconnected while the analysis still exists, because
                        // RemoveSourceIfUnused decides by scanning the instantiated analyses'
                        // recorded connections.
                        DisconnectAndRemoveConnectedAcqSources(analysisID);
                        SaveType saveType = chain.TypeOfSave;
                        this.iAnalyses.RemoveAnalysis(analysisID, saveType);
                        this.iAcqSources.UnregisterAnalysis(analysisID);
                    }
                } catch (Exception e) {
                    string msg = "Error in removing analysis chain";
                    if (chain != null) {
                        msg += "\nAnalysisType: " + chain.AnalysisType;
                    }
                    RtlInvalidOperationError err = new RtlInvalidOperationError(msg, e);
                    err.Fire(null);
                } finally {
                    // When the main primary identifier no longer resolves to an analysis,
                    // ReevaluatePrimaryAnalyses picks a replacement.
                    ReevaluatePrimaryAnalyses();
                    this.AnalysisChains.AnalysisChainIsRemoved(analysisID);
                }
            }
        }

        /// <summary>
        /// Adds a new measurement view 
        /// </summary>
        /// <param name="chain">The analysis chain current selected</param>
        /// <param name="request">Contains the active analysis and the new measurement to add</param>
        /// <return>The measurement View identifier to be added</return>
        public Identifier AddMeasurement(IAnalysisChainInternal chain, MeasurementAddRemoveRequest request) {
            // The last argument tells the plugins whether this view is the one the chain wants
            // primary, by comparing the view strings. Returns null without adding when the chain
            // has no analysis instance.
            Identifier viewID = null;
            IAnalysisInternal analysis = this.GetAnalysis(chain.AnalysisIdentifier);
            if (analysis != null) {
                viewID = this.iAnalyses.AddMeasurement(chain.AnalysisIdentifier, request,chain.MeasurementViewToBeMadePrimary == request.MeasurementView);                
            }

            return viewID;
        }

        /// <summary>
        /// Removes a measurement from the chosen analysis chain 
        /// </summary>
        /// <param name="chain">The analysis chain current selected</param>
        /// <param name="request">Contains the active analysis and the measurement to remove</param>
        /// <return>The id of the measurement to be removed</return>
        public Identifier RemoveMeasurement(IAnalysisChainInternal chain, MeasurementAddRemoveRequest request) {
            Identifier viewID = null;
            IAnalysisInternal analysis = this.GetAnalysis(chain.AnalysisIdentifier);
            if (analysis != null) {
                // The measurement identifier is taken from the view string and used after removal
                // to find and dispose that measurement's measurement and data status-condition
                // interfaces; either may be absent.
                string measIdentifier = MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);
                viewID = this.iAnalyses.RemoveMeasurement(chain.AnalysisIdentifier, request);

                IStatusConditions statusConditions =
                    analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(measIdentifier);
                if (statusConditions != null) {
                    statusConditions.Dispose();
                }

                statusConditions =
                    analysis.SystemParameters.StatusManager.GetInterfaceForDataConditions(measIdentifier);
                if (statusConditions != null) {
                    statusConditions.Dispose();
                }

            }

            return viewID;
        }

        /// <summary>
        /// Whenever a new chain is selected by the user the chain is set to primary.
        /// The Diagnostic plugin operates whenever its parent chain is made primary.
        /// </summary>
        /// <param name="analysisID">The id of the analysis chain to be made primary.</param>
        public void MakeChainPrimary(Identifier analysisID) {
            // A null id returns before touching m_mainPrimaryAnalysis. Otherwise the id is stored
            // even when no chain is found, but nothing is recomputed then. The recompute runs in
            // phases over the same maps: every analysis and source whose new value is false is
            // switched off, the diagnostics state is published, then every one whose new value is
            // true is switched on. Any exception is fired as an error tied to the id.
            if (analysisID == null) {
                return;
            }
            m_mainPrimaryAnalysis = analysisID;
            IAnalysisChainInternal chain = this.GetChain(analysisID);
            if (chain != null) {
                try {
                    // Both maps are the shared fields m_analysesPrimary and m_sourcesHWControl,
                    // rebuilt on each call; the hardware map is computed from the primary map, so
                    // it must come second.
                    ListDictionary analysesPrimary = this.GetPrimaryAnalyses(analysisID);
                    ListDictionary sources = this.GetSourcesControlHardware(analysesPrimary);

                    // Example: A is selected, B was primary but shares a source with A, C is
                    // non-primary with its own source type. The map is A true, B false, C true;
                    // this call switches B off, and the later call with true switches A and C on.
                    this.ChangeAnalysesPrimaryStatus(analysesPrimary, false);
                    this.ChangeSourcesControlHardware(sources, false);

                    this.PublishDiagnosticsStatus(analysesPrimary);

                    this.ChangeAnalysesPrimaryStatus(analysesPrimary, true);
                    this.ChangeSourcesControlHardware(sources, true);

                } catch (Exception e) {
                    new RtlInvalidOperationError("MakeChainPrimary error", e).Fire(analysisID);
                }
            }
        }

        /// <summary>
        /// Changes the primary measurement view 
        /// </summary>
        /// <param name="chain">The analysis chain current selected</param>
        /// <param name="primaryMeasView">The new primary measurement view</param>
        public void ChangePrimaryMeasurementView(IAnalysisChainInternal chain, string primaryMeasView) {
            // Falls back step by step: a view naming no measurement, or an overview measurement,
            // is replaced by view 0 of the analysis's current primary measurement. If after
            // setting the analysis has no primary measurement, the first non-overview measurement
            // becomes primary. The chosen view is then stored on the chain and announced to the
            // plugins. Nothing happens without an analysis or with a null view.
            IAnalysisInternal analysis = this.GetAnalysis(chain.AnalysisIdentifier);
            if (analysis != null && primaryMeasView != null) {
                IMeasurementInternal meas = 
                    analysis.GetMeasurement(MeasurementViewParser.MeasurementIdentifier(primaryMeasView));

                if (meas == null || meas.IsOverview) {
                    primaryMeasView = MeasurementViewParser.MeasurementViewIdentifier(analysis.PrimaryMeasurement, 0);
                }

                analysis.SetPrimaryMeasurement(MeasurementViewParser.MeasurementIdentifier(primaryMeasView));
                if (analysis.PrimaryMeasurement == null ||
                    analysis.PrimaryMeasurement == string.Empty) {

                    // Stays empty when every measurement is an overview, and view 0 of the empty
                    // identifier is then used.
                    string measID = string.Empty;
                    foreach (IMeasurementInternal measu in analysis.Measurements) {
                        if (!measu.IsOverview) {
                            measID = measu.Type.MeasurementIdentifier;
                            analysis.SetPrimaryMeasurement(measID);
                            break;
                        }
                    }
                    primaryMeasView =
                        MeasurementViewParser.MeasurementViewIdentifier(measID, 0);
                }

                if (primaryMeasView != null) {
                    chain.SetPrimaryMeasurementView(primaryMeasView);

                    // The plugins receive the measurement identifier parsed from the chosen view,
                    // not the view string itself.
                    iAnalyses.NewPrimaryMeasurement(chain.AnalysisIdentifier,
                        MeasurementViewParser.MeasurementIdentifier(primaryMeasView));
                }
            }
        }

        /// <summary>
        /// Returns false without connecting when the analysis or a new source cannot be obtained.
        /// An existing source instance with the requested identifier is reused, so one source can
        /// serve several analyses. Connecting changes which analyses conflict, so primaries are
        /// recomputed for the current main analysis.
        /// </summary>
        private bool AddAcqSource(Identifier analysisID, AcquisitionSourceInformation srcInfo) {
            IAcquisitionSourceInternal source = null;
            IAnalysisInternal analysis = this.GetAnalysis(analysisID);
            if (analysis == null) {
                return false;
            }
            source = this.GetSource(srcInfo.Identifier);
            if (source == null) {
                source = this.CreateAcqSource(analysisID, srcInfo);
                if (source == null) {
                    return false;
                }
            }
            this.ConnectAcquisitionSource(analysis, source);
            this.MakeChainPrimary(this.m_mainPrimaryAnalysis);
            return true;
        }

        /// <summary>
        /// Either lookup may fail; DisconnectAcquisitionSource then does nothing, and the source is
        /// still removed when no analysis lists it.
        /// </summary>
        private void RemoveAcqSource(Identifier analysisID, Identifier sourceID) {

            IAnalysisInternal analysis = this.GetAnalysis(analysisID);
            IAcquisitionSourceInternal source = GetSource(sourceID);

            //Remove Acq Source and Notification Handlers
            this.DisconnectAcquisitionSource(analysis, source);
            // After a successful disconnect this analysis's record no longer lists the source, so
            // it does not count as a user here.
            this.RemoveSourceIfUnused(sourceID);

            this.MakeChainPrimary(m_mainPrimaryAnalysis);
        }

        /// <summary>
        /// Creates a new analysis based on the type 
        /// </summary>
        /// <param name="type">Analysis type</param>
        /// <param name="analysisID">analysis ID</param>
        /// <returns>Analysis internal interface</returns>
        private IAnalysisInternal CreateAnalysis(string type, Identifier analysisID) {
            // Returns null when the chain is missing or the plugins create nothing. On success the
            // chain takes the index the analysis actually got, the analysis is registered with the
            // source plugins, and an empty connection list is added for it so later connections
            // can be recorded.
            IAnalysisInternal analysis = null;

            /**********************/
            // Create the analysis
            /**********************/
            IAnalysisChainInternal chain = this.GetChain(analysisID);
            if (chain != null) {
                RestoreInstructions restoreInstruction = chain.RestoreInstructions;
                analysis = this.iAnalyses.CreateAnalysis(type, analysisID, chain.Index, restoreInstruction, chain.InitParam);
                if (analysis == null) {
                    return null;
                }
                chain.SetIndex(analysis.Index);

                this.iAcqSources.RegisterAnalysis(analysisID);
                this.AddAnalysisForSources(analysisID);
            }

            return analysis;
        }

        /// <summary>
        /// Registers handlers for six chain events and initializes the helper; the helper is local,
        /// so each call builds a new one for the given chain.
        /// </summary>
        private void SubscribeChainEventsAndInitialize(IAnalysisChainInternal chain) {
            // subscribe to be added/removed lists
            IsdbNotifyHelper m_chainNotifyHelper = new IsdbNotifyHelper();
            m_chainNotifyHelper.Add((IDisposed2)chain, "SourceToBeAdded", new EventHandler(Chain_SourceToBeAdded), true);
            m_chainNotifyHelper.Add((IDisposed2)chain, "SourceToBeRemoved", new EventHandler(Chain_SourceToBeRemoved), true);
            m_chainNotifyHelper.Add((IDisposed2)chain, "MeasurementViewToBeAdded", new EventHandler(Chain_MeasurementViewToBeAdded), true);
            m_chainNotifyHelper.Add((IDisposed2)chain, "MeasurementViewToBeRemoved", new EventHandler(Chain_MeasurementViewToBeRemoved), true);
            m_chainNotifyHelper.Add((IDisposed2)chain, "PrimaryMeasurementViewToBeChanged", new EventHandler(Chain_PrimaryMeasurementViewChanged), true);
            m_chainNotifyHelper.Add((IDisposed2)chain, "ToBeMadePrimaryAnalysis", new EventHandler(Chain_ToBeMadePrimaryAnalysis), true);
            m_chainNotifyHelper.Initialize();    
        }

        /// <summary>
        /// Returns false without firing an error when the chain is missing; when the plugins report
        /// failure it fires an error tied to the analysis id.
        /// </summary>
        private bool FinishCreateAnalysis(Identifier analysisID) {

            IAnalysisChainInternal chain = this.GetChain(analysisID);
            bool success = false;
            if (chain != null) {
                RestoreInstructions restoreInstruction = chain.RestoreInstructions;

                success = this.iAnalyses.FinishCreateAnalysis(analysisID, restoreInstruction);
                if (!success) {
                    RtlInvalidOperationError rtlerror =
                        new RtlInvalidOperationError("Error in finishing creation of analysis: " + analysisID.ToString());
                    rtlerror.Fire(analysisID);
                    return success;
                }
            }

            return success;
        }

        /// <summary>
        /// Any exception from the plugins is reported as an error naming the source type and turned
        /// into a null result, which callers treat as failure.
        /// </summary>
        private IAcquisitionSourceInternal CreateAcqSource(Identifier analysisID, AcquisitionSourceInformation srcInfo) {
            string type = srcInfo.AcquisitionSourceType;
            Identifier sourdeId = srcInfo.Identifier;
            IAcquisitionSourceInternal source = null;

            try {
                source = this.iAcqSources.CreateSource(type, sourdeId, srcInfo.InitializationParameter);
            } catch(Exception e) {
                source = null;
                Error error = new Error(e, 117,
                   "Unable to create Acquisition Source: " + srcInfo.AcquisitionSourceType);
                error.Fire(null);
            }
            return source;
        }

        /// <summary>
        /// For each instantiated source: if no other instance shares its full type, it controls
        /// hardware unless a diagnostics analysis is primary; otherwise it controls hardware only
        /// when a primary analysis is connected to it. Example: S1 and S2 share a type, S1 serves
        /// primary A and S2 serves non-primary B, so S1 gets true and S2 false. Returns the shared
        /// field, cleared and refilled on every call.
        /// </summary>
        private ListDictionary GetSourcesControlHardware(ListDictionary analyses) {
            IAcquisitionSourceInternal[] sources = this.iAcqSources.GetInstantiatedSources();
            this.m_sourcesHWControl.Clear();
            bool control;
            foreach (IAcquisitionSourceInternal source in sources) {
                if (!MultipleInstancesOfSource(source)) {
                    control = !PrimaryDiagnosticsExists(analyses);
                } else {
                    control = ShouldControlHardware(analyses, source);
                }

                this.m_sourcesHWControl.Add(source, control);
            }
            return this.m_sourcesHWControl;
        }

        /// <summary>
        /// Applies only entries whose target equals control, and only when the source's current
        /// setting differs, so the false pass and the true pass in MakeChainPrimary touch disjoint
        /// sets of sources.
        /// </summary>
        private void ChangeSourcesControlHardware(ListDictionary sources, bool control) {

            IAcquisitionSourceInternal source = null;
            bool controlHW;
            foreach (DictionaryEntry entry in sources) {
                source = entry.Key as IAcquisitionSourceInternal;
                if (source != null) {
                    controlHW = (bool)entry.Value;
                    if (controlHW == control && controlHW != source.GetControlHardware()) {
                        source.SetControlHardware(controlHW);
                    }
                }
            }
        }

        /// <summary>
        /// GetConnectedSources returns a copy, so disconnecting, which edits the live list, does
        /// not disturb this loop.
        /// </summary>
        private void DisconnectAndRemoveConnectedAcqSources(Identifier analysisID) { 
            IAnalysisInternal analysis = this.GetAnalysis(analysisID);
            if (analysis != null) {
                Identifier[] ids = GetConnectedSources(analysisID);
                
                foreach (Identifier id in ids) {
                    IAcquisitionSourceInternal source =  this.GetSource(id);
                    DisconnectAcquisitionSource(analysis, source);
                    this.RemoveSourceIfUnused(id);
                }
            }
        }

        /// <summary>
        /// Compares the source type joined with the hardware identifier, and requires different IDs
        /// so a source never matches itself; a null input gives false.
        /// </summary>
        private bool DifferentInstanceSameType(IAcquisitionSourceInternal source1, IAcquisitionSourceInternal source2) {
            if (source1 == null || source2 == null) {
                return false;
            }

            bool sameType = (this.FullSourceType(source1) == this.FullSourceType(source2));            
            bool diffInstanceSameType = sameType &&  source1.ID != source2.ID;
            return diffInstanceSameType;
        }

        /// <summary>
        /// Removes the source from the plugins only when no instantiated analysis still lists it in
        /// its connections.
        /// </summary>
        private void RemoveSourceIfUnused(Identifier srcId) {
            if (!this.IsSourceConnectedToAnyAnalysis(srcId)) {
                IAcquisitionSourceInternal source = this.GetSource(srcId);
                this.iAcqSources.RemoveSource(srcId);
            }
            
        }

        /// <summary>
        /// Linear scan over every instantiated analysis's recorded connections, stopping at the
        /// first match; analyses with no instance are skipped.
        /// </summary>
        private bool IsSourceConnectedToAnyAnalysis(Identifier sourceId) {
            bool connectedSomwhere = false;
            IAnalysisInternal analysis = null;

            Identifier[] ids = this.iAnalyses.InstantiatedAnalyses;
            foreach (Identifier analysisID in ids) {
                analysis = this.GetAnalysis(analysisID);
                if (analysis != null) {
                    Identifier[] connSrc = GetConnectedSources(analysisID);
                    foreach (Identifier srcID in connSrc) {
                        if (srcID == sourceId) {
                            connectedSomwhere = true;
                            break;
                        }
                    }
                }

                if (connectedSomwhere) {
                    break;
                }
            }
            return connectedSomwhere;            
        }

        /// <summary>
        /// A primary analysis is either the currently selected one,
        /// or one that is not a diagnostic and shares neither a source
        /// nor a source type with the other primary analyses.
        /// </summary>        
        private ListDictionary GetPrimaryAnalyses(Identifier primaryAnalysisId) {
            // Builds a map of every instantiated analysis to its new primary flag in the shared
            // field m_analysesPrimary. The selected analysis is set true. One already primary
            // keeps the flag only if compatible with the selected one; it is not checked against
            // other primaries and is not retried if rejected. Each analysis that was not primary
            // is then promoted if compatible with every analysis accepted so far, in order, so
            // earlier promotions can block later ones.
            this.m_analysesPrimary.Clear();
            ArrayList nonPrimaryAnalyses = new ArrayList();
            ArrayList primaryAnalyses = new ArrayList();
            
            Identifier[] ids = this.iAnalyses.InstantiatedAnalyses;
            IAnalysisInternal analysis = null;
            bool isPrimary = false;
            foreach (Identifier id in ids) {
                analysis = this.GetAnalysis(id);

                if (primaryAnalysisId == id) {
                    // the analysis chain that has been selected, is the primary one
                    isPrimary = true;
                } else {
                    isPrimary = analysis.PrimaryAnalysis;
                    if (isPrimary) {
                        isPrimary = this.CanBePrimaryAnalysis(primaryAnalysisId, id);
                    } else {
                        nonPrimaryAnalyses.Add(id);
                    }
                }

                m_analysesPrimary.Add(id, isPrimary);
                if (isPrimary) { 
                    primaryAnalyses.Add(id); //to test any non primary analysis chain, against all primary chains
                }                
            }
            // now for all non primary Analyses we evaluate if they must be primary
            // if the analyses don't have different sources from primary ones
            foreach (Identifier id in nonPrimaryAnalyses) {

                // Example: primaries are A only; D and E are non-primary and share a source. D
                // passes against A and is added, so E is then tested against A and D and fails.
                isPrimary = true;
                foreach (Identifier idPrimary in primaryAnalyses) {
                    if (!this.CanBePrimaryAnalysis(idPrimary, id)) {
                        isPrimary = false;
                        break;
                    }
                }
                if (isPrimary) {
                    m_analysesPrimary[id] = true;
                    primaryAnalyses.Add(id);
                }
            }

            return m_analysesPrimary;
        }

        /// <summary>
        /// Two analyses can both be primary only when both exist, neither is a diagnostics
        /// analysis, and no pair of their connected sources is either the same source or two
        /// instances of the same full type. Analyses with no connected sources pass the source
        /// checks.
        /// </summary>
        private bool CanBePrimaryAnalysis(Identifier primaryAnalysisId, Identifier analysisID) {
            IAnalysisInternal analysis1 = GetAnalysis(primaryAnalysisId);
            IAnalysisInternal analysis2 = GetAnalysis(analysisID);
            if (analysis1 == null || analysis2 == null) {
                return false;
            }
            if (analysis1.Info.Diagnostics) {
                return false;
            }
            if (analysis2.Info.Diagnostics) {
                return false;
            }

            Identifier[] connSrc1 = this.GetConnectedSources(primaryAnalysisId);
            Identifier[] connSrc2 = this.GetConnectedSources(analysisID);
            IAcquisitionSourceInternal src1;
            IAcquisitionSourceInternal src2;
            foreach (Identifier id1 in connSrc1) {
                foreach (Identifier id2 in connSrc2) {
                    if (id1 == id2) {
                        return false;
                    }
                    src1 = GetSource(id1);
                    src2 = GetSource(id2);
                    if (this.DifferentInstanceSameType(src1, src2)) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Touches only entries whose new flag equals primary and whose analysis currently differs,
        /// and mirrors each change onto the matching chain.
        /// </summary>
        private void ChangeAnalysesPrimaryStatus(ListDictionary analyses, bool primary) {
            IAnalysisInternal analysis = null;
            IAnalysisChainInternal chain = null;

            foreach (DictionaryEntry entry in analyses) {
                if ((bool)entry.Value == primary) {
                    analysis = GetAnalysis(entry.Key as Identifier);
                    if (analysis != null && analysis.PrimaryAnalysis != primary) {
                        analysis.PrimaryAnalysis = primary;
                        chain = this.GetChain(analysis.ID);
                        if (chain != null) {
                            chain.SetPrimaryAnalysis(primary);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The state becomes INHIBIT when any diagnostics analysis is marked primary in the map,
        /// otherwise ALLOW; it is pushed to the source plugins only when it differs from the cached
        /// value.
        /// </summary>
        private void PublishDiagnosticsStatus(ListDictionary analyses) {

            DiagnosticsState diagnosticsState = DiagnosticsState.ALLOW;
            bool isPrimary;
            IAnalysisInternal analysis = null;
            foreach (DictionaryEntry entry in analyses) {
                analysis = GetAnalysis(entry.Key as Identifier);
                if (analysis != null) {
                    isPrimary = (bool)entry.Value;
                    if (analysis.Info.Diagnostics) {
                        if (isPrimary) {
                            diagnosticsState = DiagnosticsState.INHIBIT;
                            break;
                        }
                    }
                }
            }
            if (this.m_diagnosticsState != diagnosticsState) {
                this.iAcqSources.SetDiagnosticsState(diagnosticsState);
                this.m_diagnosticsState = diagnosticsState;
            }
        }

        /// <summary>
        /// True when any other instantiated source has the same full type; the scan stops at the
        /// first match.
        /// </summary>
        private bool MultipleInstancesOfSource(IAcquisitionSourceInternal source) {
            bool multipleInstancesOfSource = false;
            IAcquisitionSourceInternal[] sources = this.iAcqSources.GetInstantiatedSources();
            foreach (IAcquisitionSourceInternal src in sources) {
                if (this.DifferentInstanceSameType(src, source)) {
                    multipleInstancesOfSource = true;
                    break;
                }
            }
            return multipleInstancesOfSource;

        }

        /// <summary>
        /// True as soon as any analysis marked primary in the map lists this source among its
        /// connections; otherwise false.
        /// </summary>
        private bool ShouldControlHardware(ListDictionary analyses, IAcquisitionSourceInternal source) {

            bool control = false;
            Identifier analysisID;
            bool primary;
            IAnalysisInternal analysis = null;
            Identifier[] connectedSrcIds;
            foreach (DictionaryEntry entry in analyses) {
                analysisID = entry.Key as Identifier;
                primary = (bool)entry.Value;
                analysis = GetAnalysis(analysisID);
                if (analysis != null) {
                    connectedSrcIds = GetConnectedSources(analysisID);
                    foreach (Identifier connSrcId in connectedSrcIds) {
                        if (connSrcId == source.ID) {
                            if (primary) {
                                return true;
                            }
                        }
                    }
                }
            }
            return control;
        }

        /// <summary>
        /// Checks if currently primary analyses are primary
        /// If false, we select another analysis to be primary
        /// </summary>
        private void ReevaluatePrimaryAnalyses() {
            // Keeps the main primary analysis when it still resolves; otherwise picks the first
            // instantiated analysis already flagged primary, or failing that the first
            // instantiated analysis. With no analyses nothing is recomputed. MakeChainPrimary then
            // stores the choice as the new main id.
            Identifier idAnalysisToBePrimary = null;
            IAnalysisInternal analysis = this.GetAnalysis(m_mainPrimaryAnalysis);
            if (analysis != null) {
                idAnalysisToBePrimary = analysis.ID;
            } else {
                Identifier[] ids = this.iAnalyses.InstantiatedAnalyses;
                if (ids.Length > 0) {
                    idAnalysisToBePrimary = ids[0];
                }
                
                foreach (Identifier id in ids) {
                    analysis = this.GetAnalysis(id);
                    if (analysis != null) {
                        if (analysis.PrimaryAnalysis) {
                            idAnalysisToBePrimary = id;
                            break;
                        }
                    }                    
                }
            }
            if (idAnalysisToBePrimary != null) {
                this.MakeChainPrimary(idAnalysisToBePrimary);
            }
        }

        private bool AddSource(IAnalysisInternal analysis, ArrayList connectedSrc, AcquisitionSourceInformation srcInfo) {
            IAcquisitionSourceInternal source = null;
            source = this.CreateAcqSource(analysis.ID, srcInfo);
            if (source == null) {
                return false;
            }
            this.ConnectAcquisitionSource(analysis, source);
            connectedSrc.Add(source);
            return true;
        }

        /// <summary>
        /// The plugins make the connection and this class records it; the record is kept only if
        /// the analysis has a connection list, which CreateAnalysis sets up.
        /// </summary>
        private void ConnectAcquisitionSource(IAnalysisInternal analysis, IAcquisitionSourceInternal src) {
            // connect the analysis to the source         
            if (analysis != null) {
                iAnalyses.ConnectAcquisitionSource(analysis.ID, src);
                this.AddConnectedSource(analysis.ID, src.ID);                
            }
        }

        /// <summary>
        /// Besides undoing the connection and its record, disposes the analysis's status-condition
        /// interface for this source when one exists. A null analysis or source makes this do
        /// nothing.
        /// </summary>
        private void DisconnectAcquisitionSource(IAnalysisInternal analysis, IAcquisitionSourceInternal src) {
            // disconnect the analysis from the source
            if (analysis != null && src != null) {
                iAnalyses.DisconnectAcquisitionSource(analysis.ID, src);
                RemoveConnectedSource(analysis.ID, src.ID);
                IStatusConditions cond =
                    analysis.SystemParameters.StatusManager.GetInterfaceForSourceConditions(src.ID);
                if (cond != null) {
                    cond.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds an empty list only once per analysis, so an existing list of connections is kept.
        /// </summary>
        private void AddAnalysisForSources(Identifier analysisID) {
            if (!this.m_analysisConnectedSources.Contains(analysisID)) {
                this.m_analysisConnectedSources.Add(analysisID, new ArrayList());
            }
        }

        private void RemoveAnalysisForSources(Identifier analysisID) {
            if (this.m_analysisConnectedSources.Contains(analysisID)) {
                this.m_analysisConnectedSources.Remove(analysisID);
            }
        }

        /// <summary>
        /// Does nothing for an analysis without a list; a source connected twice is listed twice.
        /// </summary>
        private void AddConnectedSource(Identifier analysisID, Identifier srcID) {
            ArrayList conSources = this.ConnectedSources(analysisID);
            if (conSources != null) {
                conSources.Add(srcID);
            }
        }

        /// <summary>
        /// ArrayList.Remove drops only the first matching entry and ignores a missing one.
        /// </summary>
        private void RemoveConnectedSource(Identifier analysisID, Identifier srcID) {
            ArrayList conSources = this.ConnectedSources(analysisID);
            if (conSources != null) {
                conSources.Remove(srcID);
            }
        }       
        /// <summary>
        /// Returns an empty array for an unknown analysis and otherwise a copy, so callers can edit
        /// the live list while looping over the result.
        /// </summary>
        private Identifier[] GetConnectedSources(Identifier analysisID) {
            Identifier[] array = new Identifier[0];
            ArrayList ids = this.ConnectedSources(analysisID);
          
            if (ids != null) {
                array = new Identifier[ids.Count];
                ids.CopyTo(array, 0);
            }
            return array;
        }
        /// <summary>
        /// Returns the live list, so changes through it update the map; null for an unknown
        /// analysis.
        /// </summary>
        private ArrayList ConnectedSources(Identifier analysisID) {
            if (this.m_analysisConnectedSources.Contains(analysisID)) {
                ArrayList conSource = this.m_analysisConnectedSources[analysisID] as ArrayList;
                return conSource;
            }
            return null;
        }

        private string FullSourceType(IAcquisitionSourceInternal source) {
            return source.Info.SourceType + source.HardwareIdentifier;
        }

        /// <summary>
        /// Same test as in PublishDiagnosticsStatus: true when any diagnostics analysis is marked
        /// primary in the map.
        /// </summary>
        private bool PrimaryDiagnosticsExists(ListDictionary analyses) {
            bool primaryDiagnostics = false;
            Identifier analysisID;
            bool primary;
            IAnalysisInternal analysis = null;
            foreach (DictionaryEntry entry in analyses) {
                analysisID = entry.Key as Identifier;
                primary = (bool)entry.Value;
                analysis = this.iAnalyses.GetAnalysisInstance(analysisID) as IAnalysisInternal;
                if (analysis != null) {
                    if (analysis.Info.Diagnostics) {
                        if (primary) {
                            primaryDiagnostics = true;
                            break;
                        }
                    }
                }
            }
            return primaryDiagnostics;
        }

        private ILancerAnalysisParameters GetSystemParameters(IAnalysisInternal analysis) {
            ILancerAnalysisParameters lancerParams = null;
            if (analysis != null) {
                lancerParams = analysis.SystemParameters as ILancerAnalysisParameters;
            }
            return lancerParams;
        }

        #region loaders
        private IRSASystem Sys {
            get { return this.sys; }
        }

        /// <summary>
        /// These loader properties cast with as, so a system member lacking the internal interface
        /// yields null.
        /// </summary>
        private IAnalysisPluginsInternal iAnalyses {
            get {
                return this.Sys.Analyses as IAnalysisPluginsInternal;
            }
        }

        private IAcquisitionSourcePluginsInternal iAcqSources {
            get {
                return this.Sys.Sources as IAcquisitionSourcePluginsInternal;
            }
        }

        private IAnalysisChainsInternal AnalysisChains {
            get {
                return this.Sys.AnalysisChains as IAnalysisChainsInternal;
            }
        }

        /// <summary>
        /// The lookup helpers return null when the object is missing or lacks the internal
        /// interface, which is why callers check their results.
        /// </summary>
        private IAnalysisChainInternal GetChain(Identifier id) {
            return this.AnalysisChains.GetAnalysisChain(id) as IAnalysisChainInternal;
        }

        private IAnalysisInternal GetAnalysis(Identifier id) {
            return this.iAnalyses.GetAnalysisInstance(id) as IAnalysisInternal;
        }

        private IAcquisitionSourceInternal GetSource(Identifier id) {
            return this.Sys.Sources.GetSourceInstance(id) as IAcquisitionSourceInternal;
        }

        private Identifier[] GetAnalysisIdentifiers() {
            return this.iAnalyses.InstantiatedAnalyses;
        }

        #endregion
    }
}
