/*
 * Keeps the analysis chain cells of the instrument state database, keyed by identifier, and runs
 * their two-step lifecycle. The Request methods mark a chain to be added, removed or replaced and
 * queue its identifier. The chain later confirms through AnalysisChainIsAdded or
 * AnalysisChainIsRemoved, which empties those queues and raises the matching change reasons. A
 * removed chain that was the last of its analysis type is kept as a zombie, keyed by type, so its
 * views and sources can seed a later chain of that type. Adding a diagnostics analysis puts the
 * non-diagnostics chains up for removal and remembers them, and removing the last diagnostics
 * chain requests them again. Most public entry points wrap their work in an implicit transaction
 * and keep the active analysis on a chain that exists and is not removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class AnalysisChainsCell : Cell, IAnalysisChainsParameter, IAnalysisChainsInternal
    {
        /// <summary>
        /// Each value is a separate bit so values can be combined. Only AnalysisAdded and
        /// AnalysisRemoved are used in this class, where CallChanged casts them into ChangeReason.
        /// </summary>
        [Flags]
        public enum changeReason
        {
            AnalysisChanged = 32,
            AnalysisAdded = 64,
            AnalysisRemoved = 128,
            AnalysisReplaced = 256,
            AnalysesToBeAddedRemoved = 524288,
            PendingAnalysisAdditionsCompleted = 2097152,
            PendingAnalysisRemovalsCompleted = 4194304,
            ActiveAnalysisChanged = 8388608,
            AllPendingChangesCompleted = 1048576,
        }

        // Events
        public event EventHandler AnalysesToBeAddedRemoved
        {
            // Handlers are registered under ChangeReason.Change15, which this class raises
            // whenever a chain is marked to be added or removed, and also from Touch.
            add
            {
                addEvent(value, ChangeReason.Change15);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change15);
            }
        }

        public event EventHandler AnalysisChainAdded
        {
            add
            {
                addEvent(value, ChangeReason.Change2);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change2);
            }
        }
        public event EventHandler AnalysisChainRemoved
        {
            add
            {
                addEvent(value, ChangeReason.Change3);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change3);
            }
        }
        /// <summary>
        /// Change4 is raised by CallChanged once both halves of a pending replacement have
        /// confirmed, with the old and new identifiers passed together.
        /// </summary>
        public event EventHandler AnalysisChainReplaced
        {
            add
            {
                addEvent(value, ChangeReason.Change4);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change4);
            }
        }
        /// <summary>
        /// Change17 is raised by AnalysisChainIsAdded when the last queued addition confirms.
        /// </summary>
        public event EventHandler PendingAdditionsCompleted
        {
            add
            {
                addEvent(value, ChangeReason.Change17);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change17);
            }
        }
        /// <summary>
        /// Change18 is raised by AnalysisChainIsRemoved whenever the removal queue is empty after a
        /// confirmation.
        /// </summary>
        public event EventHandler PendingRemovalsCompleted
        {
            add
            {
                addEvent(value, ChangeReason.Change18);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change18);
            }
        }
        /// <summary>
        /// Change19 is raised only by SetActiveAnalysis, after the active identifier has been
        /// updated.
        /// </summary>
        public  event EventHandler ActiveAnalysisChanged
        {
            add
            {
                addEvent(value, ChangeReason.Change19);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change19);
            }
        }
        /// <summary>
        /// Change16 is raised by CheckAllChangesComplete whenever PendingChanges reports false.
        /// </summary>
        public event EventHandler PendingChangesCompleted
        {
            add
            {
                addEvent(value, ChangeReason.Change16);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change16);
            }
        }
        #region Constants
        /// <summary>
        /// initialize stores this in m_cellType as the type name of this cell.
        /// </summary>
        private const string s_chainsCellTypeName = "AnalysisChains";
        /// <summary>
        /// The element name for the active analysis identifier. Save writes it only in the non-User
        /// path, and Restore reads it back in the same path.
        /// </summary>
        private const string s_activeAnalysisElementName = "Active";
        #endregion

        /// <summary>
        /// This is the analysis chain cells that we are currently managing..
        /// </summary>
        private ListDictionary m_analysisChains = new ListDictionary();
        /// <summary>
        /// Keyed by analysis type string, not by identifier, so it holds at most one removed chain
        /// per type. It seeds new chains of that type in AddChain and
        /// InternalRequestAddAnalysisChain, and it backs GetSelectedMeasurementViews.
        /// </summary>
        private ListDictionary m_zombieAnalysisChains = new ListDictionary();
        /// <summary>
        /// Identifier.Empty when no chain is active. SetActiveAnalysis turns null into Empty, so it
        /// stores no null itself.
        /// </summary>
        private Identifier m_activeAnalysis;
        /// <summary>
        /// True from construction until DoneInitializing. While it is true,
        /// CreateRestoreInstructions gives new chains NoRestore.
        /// </summary>
        private bool m_initializing;

        // Structures to let us track changes to the analysis chain cells
        private ArrayList m_waitingForAdditionToComplete = new ArrayList();
        /// <summary>
        /// The removal counterpart. InternalRequestRemoveAnalysisChain also reads it to tell a swap
        /// still in progress from a user closing the final chain.
        /// </summary>
        private ArrayList m_waitingForRemovalToComplete = new ArrayList();

        /// <summary>
        /// Snapshots of non-diagnostics chains removed when a diagnostics analysis was added.
        /// AddAnalysesClosedForDiagnostics requests them again and then clears the list.
        /// </summary>
        private List<NonDiagsAnalysisInfo> m_analysesRemovedForDiags = new List<NonDiagsAnalysisInfo>();
        /// <summary>
        /// Set by SetDefaultAnalysisChain. It supplies the type, init param, views and sources for
        /// default chains and is dereferenced directly, so it must be set before any default
        /// request.
        /// </summary>
        private DefaultAnalysisChainState m_defaultChainState;

        // Structures to support Remove/Replace
        #region Internal Classes
        private class ChainReplacement
        {
            public Identifier OldChain;
            public Identifier NewChain;
            public bool OldChainRemoved;
            public bool NewChainAdded;

            /// <summary>
            /// A null old chain makes this a plain add, so the removal half counts as done.
            /// CallChanged then raises Change4 as soon as the new chain confirms.
            /// </summary>
            public ChainReplacement(Identifier oldChain, Identifier newChain)
            {
                this.OldChain = oldChain;
                this.NewChain = newChain;
                if (oldChain != null)
                {
                    this.OldChainRemoved = false;
                }
                else
                {
                    this.OldChainRemoved = true;
                }
            }
        }

        /// <summary>
        /// Holds just enough of a closed chain to request it again under the same identifier, type,
        /// init param and sources.
        /// </summary>
        private class NonDiagsAnalysisInfo
        {
            public Identifier AnalysisId;
            public string AnalysisType;
            public string InitParam;
            public AcquisitionSourceInformation[] Sources;

            public NonDiagsAnalysisInfo(AnalysisChainCell cell)
            {
                this.AnalysisId = cell.AnalysisIdentifier;
                this.AnalysisType = cell.AnalysisType;
                this.InitParam = cell.InitParam;
                this.Sources = cell.Sources;
            }
        }

        #endregion

        /// <summary>
        /// ChainReplacement records whose add and remove halves have not both confirmed.
        /// CallChanged removes each record once its second half arrives.
        /// </summary>
        private ArrayList m_waitingForReplaceToComplete = new ArrayList();

        /// <summary>
        /// Constructor for Cell Named being created fresh, not restored from an archive
        /// </summary>
        /// <param name="db"> The database this cell is to go into</param>
        /// <param name="name"> The name of this cell.</param>
        public AnalysisChainsCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Sets m_initializing, so chains added before DoneInitializing get no clone or
            // default-state restore.
            initialize();
        }

        /// <summary>
        /// Constructor for Cell Named being created fresh, not restored from an archive
        /// And specifies a priority for notication handling
        /// </summary>
        /// <param name="db"> The database this cell is to go into</param>
        /// <param name="name"> The name of this cell.</param>
        /// <param name="priority"> Notification priority for handling change events</param>
        public AnalysisChainsCell(InstrumentStateDatabase db, string name, NotifyPriority priority)
            : base(db, name)          
        {    
            initialize();
            this.ConstraintPriority = priority;
        }



        /// <summary>
        /// Returns null when no live chain has that identifier. Zombies are not searched.
        /// </summary>
        public IAnalysisChainParameter GetAnalysisChain(Identifier identifier)
        {
            IAnalysisChainParameter chain;
            using (ISDB.BeginImplicitTransaction())
            {
                chain = InternalGetAnalysisChain(identifier);
            }

            return chain;
        }

        /// <summary>
        /// Only set the active analysis to a valid, instantiated if nothing has recently been removed from the list.
        /// </summary>
        public SetVal SetActiveAnalysis(Identifier activeAnalysisId)
        {
            SetVal result;
            bool doit;
            AnalysisChainCell cell;

            using (ISDB.BeginImplicitTransaction())
            {
                // Starts as OutOfRange. An unknown or removed identifier, or Empty while live
                // chains remain, returns this unchanged.
                result = SetVal.OutOfRange;

                doit = false;
                // Asking for the current value returns Stale and raises nothing.
                if (activeAnalysisId != m_activeAnalysis)
                {
                    // Empty or null is accepted only when no chain remains that isn't marked
                    // removed, and null is stored as Identifier.Empty. Example: with two chains,
                    // one of them IsRemoved, the count is 1, so Empty is refused.
                    if ((activeAnalysisId == Identifier.Empty || activeAnalysisId == null) && NumNotRemovedAnalysisChains() == 0)
                    {
                        activeAnalysisId = Identifier.Empty;
                        doit = true;
                    }
                    else
                    {
                        cell = InternalGetAnalysisChain(activeAnalysisId);
                        if (cell != null && !cell.IsRemoved) // if Cell.IsRemoved, the IAnalyses object has been dispose()'d
                        {
                            doit = true;
                        }
                    }
                }
                else
                {
                    result = SetVal.Stale;
                }

                if (doit)
                {
                    // The field is updated before Change19 is raised, so ActiveAnalysisChanged
                    // handlers read the new value.
                    m_activeAnalysis = activeAnalysisId;
                    Changed(ChangeReason.Change19);
            
                    result = SetVal.OK;
                }
            }

            return result;
        }

        public Identifier[] AnalysisIdentifiers
        {
            get
            {
                Identifier[] identifiers;

                using (ISDB.BeginImplicitTransaction())
                {
                    // Returns a copy of the keys in the dictionary's own order. MakeDefaultCurrent
                    // treats the last entry as the chain to keep.
                    ICollection collection = m_analysisChains.Keys;
                    Identifier[] chainIdentifiers = new Identifier[collection.Count];
                    m_analysisChains.Keys.CopyTo(chainIdentifiers, 0);
                    identifiers = chainIdentifiers;
                }

                return identifiers;
            }
        }

        public bool PendingAdditions
        {
            get
            {
                bool pending;
                using (ISDB.BeginImplicitTransaction())
                {
                    pending = !(m_waitingForAdditionToComplete.Count == 0);
                }

                return pending;
            }
        }

        public bool PendingRemovals
        {
            get
            {
                bool pending;
                using (ISDB.BeginImplicitTransaction())
                {
                    pending = !(m_waitingForRemovalToComplete.Count == 0);
                }

                return pending;
            }
        }

        public Identifier ActiveAnalysis
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_activeAnalysis;                    
                }
            }
            set
            {
                // The setter discards the SetVal result, so a refused value leaves ActiveAnalysis
                // as it was without any signal.
                SetActiveAnalysis(value);
            }
        }

        public bool PendingChanges
        {
            get
            {
			
                bool pending = false;
                // Pending is true when any of the three queues is non-empty. Otherwise each live
                // chain is asked whether its own changes are complete, and the loop stops at the
                // first one that isn't. Zombies are not consulted.
                if (m_waitingForAdditionToComplete.Count != 0 ||
                    m_waitingForRemovalToComplete.Count != 0 ||
                    m_waitingForReplaceToComplete.Count != 0)
                {
                    pending = true;
                }
                else
                {
                    AnalysisChainCell chain;
                    using (ISDB.BeginImplicitTransaction())
                    {
                        foreach (DictionaryEntry de in m_analysisChains)
                        {
                            chain = de.Value as AnalysisChainCell;
                            if (!chain.PendingChangesComplete)
                            {
                                pending = true;
                                break;
                            }
                        }
                    }
                }

                return pending;
            }
        }

        //
        // ***********************************************************************************************
        // Big, Public, Exposed methods
        // ***********************************************************************************************
        //
        #region Mark for add/remove

        public IAnalysisChainParameter RequestAddAnalysisChain(Identifier identifier, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect)
        {
            IAnalysisChainParameter cell;
            using (ISDB.BeginImplicitTransaction())
            {
                // A public add is never a restore and never a default chain. It returns null if
                // the identifier is already managed.
                cell = InternalRequestAddAnalysisChain(identifier, analysisType, initParam, sourceToConnect, false, false);
            }

            return cell;
        }

        public void RequestRemoveAnalysisChain(Identifier identifier)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                InternalRequestRemoveAnalysisChain(identifier, false /* not restoring */, false /* not default chain */);
            }
        }

        public IAnalysisChainParameter RequestReplaceAnalysisChain(Identifier oldChain, Identifier newChain, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect)
        {
            IAnalysisChainParameter cell;
            using (ISDB.BeginImplicitTransaction())
            {
                // Returns null if newChain already exists or if a non-null oldChain is not
                // managed. A null oldChain makes this an add that is tracked as a replacement.
                cell = InternalRequestReplaceAnalysisChain(oldChain, newChain, analysisType, initParam, sourceToConnect, false);
            }

            return cell;
        }

        public IAnalysisChainParameter RequestDefaultAnalysisChain(Identifier identifier)
        {
            IAnalysisChainParameter cell;
            using (ISDB.BeginImplicitTransaction())
            {
                // Depends on SetDefaultAnalysisChain having supplied the default state first.
                cell = InternalRequestDefaultAnalysisChain(identifier);

            }

            return cell;
        }

        public IAnalysisChainParameter RequestReplaceWithDefaultAnalysisChain(Identifier oldChain, Identifier newChain)
        {
            IAnalysisChainParameter cell;
            using (ISDB.BeginImplicitTransaction())
            {
                cell = InternalRequestReplaceWithDefaultAnalysisChain(oldChain, newChain);
            }

            return cell;
        }

        public string[] GetSelectedMeasurementViews(string analysisType)
        {
            string[] views;

            using (ISDB.BeginImplicitTransaction())
            {
                // Tries a live chain of that type first, preferring the active one, and then that
                // type's zombie, so views chosen in a closed analysis still apply. It returns a
                // copy, or an empty array when neither exists.
                IAnalysisChainParameter chain = InternalGetAnalysisChain(analysisType);
                if (chain == null)
                {
                    chain = InternalGetZombieAnalysisChain(analysisType);
                }

                if (chain != null)
                {
                    views = new string[chain.MeasurementViews.Length];
                    chain.MeasurementViews.CopyTo(views, 0);
                }
                else
                {
                    views = new string[0];
                }
            }

            return views;
        }

        #endregion

        //
        // ************************************************************************************************
        // Methods called by the analysis chain itself
        // ************************************************************************************************
        //
        public void AnalysisChainIsAdded(Identifier identifier)
        {
            AnalysisChainCell cell;

            using (ISDB.BeginImplicitTransaction())
            {
                // Unknown identifiers are ignored, so no events fire for them.
                cell = (FindChild(identifier) as AnalysisChainCell);
                if (cell != null)
                {
                    // AddComplete runs only while the chain is still marked ToBeAdded. A repeat
                    // confirmation still reaches CallChanged.
                    if (cell.ToBeAdded)
                    {
                        cell.AddComplete();
                    }

                    // CallChanged may silence the added notification while this is the first half
                    // of an unfinished replacement.
                    CallChanged(true, identifier);

                    // Change17 fires only when the queue turns empty. A confirmation for an
                    // identifier not being waited on raises nothing further.
                    if (m_waitingForAdditionToComplete.Contains(identifier))
                    {
                        m_waitingForAdditionToComplete.Remove(identifier);
                        if (m_waitingForAdditionToComplete.Count == 0)
                        {
                            Changed(ChangeReason.Change17);
                            CheckAllChangesComplete();
                        }
                    }
                }
            }
        }

        public void AnalysisChainIsRemoved(Identifier identifier)
        {
            AnalysisChainCell cell;

            using (ISDB.BeginImplicitTransaction())
            {
                cell = (FindChild(identifier) as AnalysisChainCell);
                if (cell != null)
                {
                    // RemoveChain takes the chain out of m_analysisChains, may file it as its
                    // type's zombie, and disposes it.
                    if (cell.ToBeRemoved)
                    {
                        cell.RemoveComplete();
                    }
                    RemoveChain(cell);
                    cell.Dispose();
                    
                    {
                        CallChanged(false, identifier);

                        if (m_waitingForRemovalToComplete.Contains(identifier))
                        {
                            m_waitingForRemovalToComplete.Remove(identifier);
                        }

                        // Unlike the addition path, Change18 fires whenever the queue is empty
                        // after this confirmation, even if the identifier was not in it.
                        if (m_waitingForRemovalToComplete.Count == 0)
                        {
                            Changed(ChangeReason.Change18);
                            CheckAllChangesComplete();
                        }
                        
                        // If the removed chain was active, the first remaining chain that
                        // SetActiveAnalysis accepts becomes active. Chains marked removed are
                        // skipped because they return OutOfRange.
                        if (m_activeAnalysis == identifier)
                        {
                            if (m_analysisChains.Count != 0)
                            {
                                bool found = false;
                                foreach (DictionaryEntry de in m_analysisChains)
                                {
                                    cell = (AnalysisChainCell)de.Value;
                                    if (SetActiveAnalysis(cell.AnalysisIdentifier) == SetVal.OK)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                // Reaching here means every remaining chain is marked removed, so
                                // NumNotRemovedAnalysisChains is 0 and Empty is accepted.
                                if (!found)
                                {
                                    SetActiveAnalysis(Identifier.Empty);
                                }
                            }
                            else
                            {
                                // No chains are left, so Empty is accepted.
                                SetActiveAnalysis(Identifier.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the template used by every later default-chain request. Existing chains are not
        /// changed.
        /// </summary>
        public void SetDefaultAnalysisChain(DefaultAnalysisChainState defaultChainState)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_defaultChainState = defaultChainState;
            }
        }

        public override void MakeDefaultCurrent()
        {
            // Marks every chain except the last for removal, then turns the last into the default
            // chain. Example: with ids [A,B,C], A and B are marked removed and C is replaced by a
            // new default chain; with no ids, the default is simply added.
            Identifier[] identifiers = AnalysisIdentifiers;
            int i;
            // Stops one short so the last chain stays. Removing a lone chain with no removal
            // pending would take the shutdown branch in InternalRequestRemoveAnalysisChain.
            for (i = 0; i < (identifiers.Length - 1); i++)
            {
                this.RequestRemoveAnalysisChain(identifiers[i]);
            }

            Identifier defaultId = Identifier.NewIdentifier();
            if (identifiers.Length > 0)
            {
                Identifier id = identifiers[identifiers.Length - 1];
                IAnalysis analysis = ISDB.System.Analyses.GetAnalysisInstance(id);
                if (analysis != null && analysis.Info != null && analysis.Info.Diagnostics)
                {
                    // For a diagnostics chain the default is added first, so the count is above
                    // one when the diagnostics chain is marked. Passing defaultChain true stops
                    // the displaced non-diagnostics analyses from being requested again.
                    this.RequestDefaultAnalysisChain(defaultId);
                    this.InternalRequestRemoveAnalysisChain(id, false, true);
                }
                else
                {
                    this.RequestReplaceWithDefaultAnalysisChain(id, defaultId);
                }
            }
            else
            {
                this.RequestDefaultAnalysisChain(defaultId);
            }
            // If the last chain already had the default type, it was reused and defaultId was
            // never added. This call then returns OutOfRange and the active analysis stays as it
            // was.
            SetActiveAnalysis(defaultId);
        }
		
        //
        // ***********************************************************************************************
        // Methods used just to support the database semantics (touch, save, restore, etc.)
        // ***********************************************************************************************
        //
        #region Support for Database Semantics
        public override void Touch()
        {
            // The cell is touched whenever one of its offspring calls Changed(), but this is never
            // a restrictive type of change for the cell itself. Thus it need never be part of a
            // rollback.
            base.Touch();
            // Raising Change15 here means AnalysesToBeAddedRemoved handlers also fire whenever the
            // cell is touched, not only on add or remove requests.
            Changed(ChangeReason.Change1 | ChangeReason.Change15);
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);

            // The User subset writes only the active chain (see SaveChildren), with no active
            // element and no zombies. The full path writes the active id, then the live chains,
            // then the zombies, and Restore reads them back in that same order.
            if ((saveWhat & SaveSubset.User) != 0)
            {
                SaveChildren(archive, saveWhat, m_analysisChains);
            }
            else
            {
                archive.Writer.WriteElementString(AnalysisChainsCell.s_activeAnalysisElementName, m_activeAnalysis.ToString());
                SaveChildren(archive, saveWhat, m_analysisChains);
                SaveChildren(archive, saveWhat, m_zombieAnalysisChains);

            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // For the User subset the current active identifier is kept, and the archived chain is
            // restored into it.
            Identifier activeAnalysisId = m_activeAnalysis;

            if ((restoreWhat & SaveSubset.User) != 0)
            {
                RestoreInstanceChildren(archive, restoreWhat, activeAnalysisId);
            }
            else
            {
                string id = archive.Reader.ReadElementString(AnalysisChainsCell.s_activeAnalysisElementName);
                activeAnalysisId = new Identifier(id);
                RestoreInstanceChildren(archive, restoreWhat, activeAnalysisId);
                RestoreZombieChildren(archive, restoreWhat);
            }
            
            // Applies the restored active id after the children exist. With the User subset it
            // equals the current value, so the call returns Stale. An id naming no live, unremoved
            // chain is refused.
            SetActiveAnalysis(activeAnalysisId);
        }

        public override void Update()
        {
            base.Update();
            // Gives Change16 a chance after each update, which covers chains whose own pending
            // changes finished without any confirmation call here.
            CheckAllChangesComplete();
        }

        #endregion

        /// <summary>
        /// Until this is called, newly added chains get RestoreType.NoRestore instead of a clone or
        /// default state.
        /// </summary>
        public void DoneInitializing()
        {
            m_initializing = false;
        }

        #region Private Methods

        private void initialize()
        {
            m_initializing = true;
            m_cellType = AnalysisChainsCell.s_chainsCellTypeName;
            m_activeAnalysis = Identifier.Empty;
        }

        private IAnalysisChainParameter InternalRequestAddAnalysisChain(Identifier analysisId, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect, bool restoring, bool defaultChain)
        {
            // A duplicate identifier is refused with null, and nothing is marked or queued.
            if (m_analysisChains.Contains(analysisId))
            {
                return null;
            }

            // RestoreInstanceChildren passes a null type and init param here, then restores the
            // cell's contents from the archive.
            AnalysisChainCell cell = new AnalysisChainCell(ISDB, analysisId, analysisType, initParam, null);

            // When info is null, no sources are gathered and none are connected.
            IAnalysisMeasurementsInformation info = ISDB.System.Analyses.GetAnalysisInformation(analysisType);
            ArrayList list = new ArrayList();
            if (info != null)
            {   // There are no analysis plug-ins that can work with any source of data, so generically all have to have at least
                // one source. If this is not a default chain, don't need to create one - it will come from the already
                // existing analysis. If it is a default chain, have to add it from legacy "default" chain state.                
                if (!defaultChain && sourceToConnect == null)
                {
                    // The active chain is the template. Each of its source types that was not
                    // internally added is copied under a fresh identifier.
                    IAnalysisChainParameter chainParam = this.GetAnalysisChain(m_activeAnalysis);
                    if (chainParam != null)
                    {
                        // The primary analysis probably exists - so clone the sources (single source for now) from it.
                        // However, don't clone an internally added source; if the primary analysis is a Quick
                        // Analysis, having the new analysis start with a Quick Acquisition would not work.
                        foreach (AcquisitionSourceInformation asi in chainParam.Sources)
                        {
                            _AcquisitionSourceInformation _asi = (_AcquisitionSourceInformation)asi;
                            if (!_asi.InternallyAdded)
                            {
                                AcquisitionSourceInformation info2 = new AcquisitionSourceInformation(Identifier.NewIdentifier(), _asi.AcquisitionSourceType);
                                list.Add(info2);
                            }
                        }

                        // We still don't have a new acquisition chain, because the old analysis may have only been quick
                        // analyses.  Retrieve an appropriate acquisitions..
                        if (list.Count == 0)
                        {
                            AnalysisChainCell zombie = this.InternalGetZombieAnalysisChain(analysisType);
                            // Only the first source type of the zombie is borrowed.
                            if (zombie != null && zombie.Sources.Length > 0)
                            {
                                AcquisitionSourceInformation info3 = new AcquisitionSourceInformation(Identifier.NewIdentifier(), zombie.Sources[0].AcquisitionSourceType);
                                list.Add(info3);
                            }
                        }
                    }
                    else
                    {
                        // This is the first time we've added an analysis to the chain cell.. start with the first source
                        // type in the plug-in analysis.
                        if (this.ISDB.System != null
                            && this.ISDB.System.Analyses != null
                            && info.CompatibleSourceTypes != null
                            && info.CompatibleSourceTypes.Length > 0)
                        {
                            // Only the first compatible type is used. For example,
                            // CompatibleSourceTypes [X,Y] gives a single new source of type X.
                            string compatibleSourceType = info.CompatibleSourceTypes[0];
                            if (compatibleSourceType != null)
                            {
                                AcquisitionSourceInformation info4 = new AcquisitionSourceInformation(Identifier.NewIdentifier(), compatibleSourceType);
                                list.Add(info4);
                            }
                        }
                    }
                }
                else if (sourceToConnect != null)
                {
                    list.Add(sourceToConnect);
                }
            }
            // A gathered source is connected only if its type appears in CompatibleSourceTypes.
            // Others are dropped without notice, such as a cloned source type the new analysis
            // cannot use.
            foreach (AcquisitionSourceInformation information3 in list)
            {
                if (((info != null) && (info.CompatibleSourceTypes != null)) && (information3 != null))
                {
                    string[] compatibleSourceTypes = info.CompatibleSourceTypes;
                    for (int i = 0; i < compatibleSourceTypes.Length; i++)
                    {
                        if (compatibleSourceTypes[i] == information3.AcquisitionSourceType)
                        {
                            cell.RequestAddSource(information3);
                            break;
                        }
                    }
                }
            }
            // AddChain may copy views from a live chain of the same type or use up that type's
            // zombie before the chain is registered and made dependent.
            this.AddChain(cell, defaultChain);
            cell.Parent = this;
            Identifier cloneAnalysisId;
            // This runs after AddChain because GetInstanceSameType looks the new chain up by
            // identifier to learn its type.
            RestoreType restore = this.CreateRestoreInstructions(analysisId, restoring, out cloneAnalysisId);
            // Marks the chain ToBeAdded. Its confirmation comes back through AnalysisChainIsAdded,
            // which removes the queue entry added below.
            cell.MarkToBeAdded(restore, cloneAnalysisId);
            this.Changed(ChangeReason.Change15);
            this.m_waitingForAdditionToComplete.Add(analysisId);

            // After registration, a diagnostics analysis puts every live non-diagnostics chain up
            // for removal and records it for later.
            if (info != null && info.Diagnostics)
            {
                RemoveNonDiagnosticsAnalyses(restoring);
            }

            return cell;
        }

        private IAnalysisChainParameter InternalRequestReplaceAnalysisChain(Identifier oldChain, Identifier newChain, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect, bool defaultChain)
        {
            // Both checks run before anything is recorded, so a refused replace leaves no
            // ChainReplacement behind.
            if (m_analysisChains.Contains(newChain))
            {
                return null;
            }

            if (oldChain != null && !m_analysisChains.Contains(oldChain))
            {
                return null;
            }

            // Recorded before the add and remove so that CallChanged can pair the two
            // confirmations into a single Change4.
            m_waitingForReplaceToComplete.Add(new ChainReplacement(oldChain, newChain));
            IAnalysisChainParameter cell = null;
            {
                // The add comes first so the chain count is above one when the old chain is
                // marked. That keeps the shutdown branch from firing when the old chain was the
                // only one.
                cell = InternalRequestAddAnalysisChain(newChain, analysisType, initParam, sourceToConnect, false /* not restoring */, defaultChain);
                if (oldChain != null)
                {
                    // defaultChain is passed on, so replacing a diagnostics chain with a default
                    // does not request the displaced analyses again.
                    InternalRequestRemoveAnalysisChain(oldChain, false /* not restoring */, defaultChain);

                }
            }
            return cell;
        }

        private IAnalysisChainParameter InternalRequestDefaultAnalysisChain(Identifier identifier)
        {
            // No source is passed, so the chain starts without one. FinishDefaultChain then sets
            // its views and sources from m_defaultChainState.
            IAnalysisChainParameter cell = InternalRequestAddAnalysisChain(identifier, m_defaultChainState.AnalysisType, m_defaultChainState.InitParam, null, false /* not restoring */, true /* default chain */);
            FinishDefaultChain(cell);
            return cell;
        }

        private IAnalysisChainParameter InternalRequestReplaceWithDefaultAnalysisChain(Identifier oldChain, Identifier newChain)
        {
            IAnalysisChainParameter chain = null;
            AnalysisChainCell cell = FindChild(oldChain) as AnalysisChainCell;
            // A chain that already has the default type is reused and only reset to the default
            // views and sources. newChain is then never created.
            if (cell != null && cell.AnalysisType == m_defaultChainState.AnalysisType)
            {
                chain = cell;
            }
            else
            {
                chain = InternalRequestReplaceAnalysisChain(oldChain, newChain, m_defaultChainState.AnalysisType, m_defaultChainState.InitParam, null, true);
            }

            if (chain != null)
            {
                FinishDefaultChain(chain);
            }
            return chain;
        }

        private void InternalRequestRemoveAnalysisChain(Identifier analysisId, bool restoring, bool defaultChain)
        {
            // Unknown identifiers are ignored.
            if (!m_analysisChains.Contains(analysisId))
            {
                return;
            }

            AnalysisChainCell cell = (AnalysisChainCell)m_analysisChains[analysisId];
            if (cell != null)
            {
                IAnalysisMeasurementsInformation info = ISDB.System.Analyses.GetAnalysisInformation(cell.AnalysisType);
                // Removing a diagnostics chain first requests again the non-diagnostics analyses
                // it displaced, unless another diagnostics chain still remains.
                if (info != null && info.Diagnostics)
                {
                    AddAnalysesClosedForDiagnostics(restoring, cell, defaultChain);
                }

                // If this analysis chain is the only one, and we aren't in the middle of
                // doing an atomic add/remove, then the user is closing the final analysis,
                // and the RSA is expected to shutdown.
                if (m_analysisChains.Count == 1 && m_waitingForRemovalToComplete.Count == 0)
                {
                    // The chain is not marked and nothing is queued, because the shutdown takes
                    // the place of the removal.
                    ISDB.System.Shutdown.ShutdownTheSystem();
                    return;
                }

                // Decides whether the chain's state is kept so its type can be reopened later.
                SaveType save = CreateSaveInstructions(analysisId, restoring);
                cell.MarkToBeRemoved(save);
                Changed(ChangeReason.Change15);
                // A repeat request queues the chain only once, but still marks it again and raises
                // Change15.
                if (!m_waitingForRemovalToComplete.Contains(analysisId))
                {
                    m_waitingForRemovalToComplete.Add(analysisId);
                }
            }
        }

        private RestoreType CreateRestoreInstructions(Identifier analysisId, bool restoring, out Identifier cloneAnalysisId)
        {
            RestoreType instruction = RestoreType.NoRestore;
            cloneAnalysisId = null;

            // Restores from an archive, and chains added before DoneInitializing, get NoRestore.
            // Otherwise the chain clones a chain of the same type, preferring the active one, or
            // starts from default state.
            if (!restoring && !m_initializing)
            {
                cloneAnalysisId = GetInstanceSameType(analysisId);
                if (cloneAnalysisId != null)
                {
                    instruction = RestoreType.RestoreByClone;
                }
                else
                {
                    instruction = RestoreType.RestoreWithDefaultState;
                }
            }

            return instruction;
        }

        private SaveType CreateSaveInstructions(Identifier analysisId, bool restoring)
        {
            SaveType instruction = SaveType.SaveToBeDeleted;
            // During a restore or a shutdown the result is always SaveToBeDeleted. Otherwise it
            // depends on whether another live chain shares the type.
            if (!restoring && !ISDB.System.Shutdown.ShuttingDown)
            {
                if (GetInstanceSameType(analysisId) == null)
                {
                    // This is not during a restore, or a shutdown, and this cell is the
                    // last instance of its analysis type. I.e. someone has closed this analysis
                    // manually, but could start it again.
                    instruction = SaveType.SaveWithoutBackupCellIfNecesary;
                }
            }

            return instruction;
        }

        // Find another analysis cell, in the chains being managed here, that share the type of the 
        // cell being looked at. Used when creating a new analysis instance, or restoring, to assist
        // that operation if there is a similar analysis being stored.
        private Identifier GetInstanceSameType(Identifier analysisId)
        {
            // analysisId must be a managed chain, since its type is read without a null check.
            IAnalysisChainParameter cell = GetAnalysisChain(analysisId);
            string analysisType = cell.AnalysisType;
            Identifier foundSimilarIdentifier = null;

            foreach (DictionaryEntry de in m_analysisChains)
            {
                AnalysisChainCell match = (AnalysisChainCell)de.Value;

                // A candidate must have a different identifier, the same type and be IsAvailable.
                // The active chain wins outright; otherwise the first match in dictionary order is
                // used. Example: for A with type T, where B(T) is active and C(T) is not, the
                // result is B.
                if (match.AnalysisIdentifier != analysisId &&
                    match.AnalysisType == analysisType &&
                    match.IsAvailable)
                {
                    if (match.AnalysisIdentifier == m_activeAnalysis)
                    {
                        foundSimilarIdentifier = match.AnalysisIdentifier;
                        break;
                    }
                    else if (foundSimilarIdentifier == null)
                    {
                        foundSimilarIdentifier = match.AnalysisIdentifier;
                    }
                }
            }

            return foundSimilarIdentifier;
        }

        // find the cell with the indicated name
        private Cell FindChild(Identifier id)
        {
            Cell result = null;
            // Searches live chains only, not zombies.
            if (m_analysisChains.Contains(id))
            {
                result = m_analysisChains[id] as Cell;
            }

            return result;
        }

        /// <summary>
        /// Counts the live chains that are not IsRemoved. SetActiveAnalysis uses it to decide
        /// whether Empty is allowed.
        /// </summary>
        private int NumNotRemovedAnalysisChains()
        {
            int result = 0;
            foreach (DictionaryEntry de in m_analysisChains)
            {
                AnalysisChainCell chain = (AnalysisChainCell)de.Value;
                if (!chain.IsRemoved)
                {
                    ++result;
                }
            }

            return result;
        }

        private void CallChanged(bool adding, Identifier identifier)
        {
            // Starts from the plain added or removed bit. For a pending replacement, the first
            // half to confirm is silenced with NoChange and the second raises Change4 with both
            // ids. Example: replace A with B; B confirms first and nothing is raised; A's removal
            // then raises Change4 with [A,B].
            ChangeReason reason = adding ? (ChangeReason)changeReason.AnalysisAdded : (ChangeReason)changeReason.AnalysisRemoved;
            ChainReplacement chainRep = null;
            // Only the first record matching the identifier is updated.
            foreach (ChainReplacement rep in m_waitingForReplaceToComplete)
            {
                if (adding)
                {
                    if (identifier == rep.NewChain)
                    {
                        rep.NewChainAdded = true;

                        if (rep.OldChainRemoved)
                        {
                            reason = ChangeReason.Change4; // analysisReplaced
                            chainRep = rep;
                        }
                        else
                        {
                            reason = ChangeReason.NoChange;
                        }

                        break;
                    }
                }
                else
                {
                    if (identifier == rep.OldChain)
                    {
                        rep.OldChainRemoved = true;

                        if (rep.NewChainAdded)
                        {
                            reason = ChangeReason.Change4; // analysisReplaced
                            chainRep = rep;
                        }
                        else
                        {
                            reason = ChangeReason.NoChange;
                        }

                        break;
                    }
                }
            }

            if (reason != ChangeReason.NoChange)
            {
                if (chainRep != null)
                {
                    // With a null old chain, the add alone completes the record, so the ids passed
                    // are null and the new identifier.
                    Identifier[] ids = { chainRep.OldChain, chainRep.NewChain };
                    Changed(ids, reason);
                }
                else
                {
                    Changed(identifier, reason);
                }
            }

            // The finished record is dropped, and dropping the last one may complete all pending
            // changes.
            if (chainRep != null)
            {
                m_waitingForReplaceToComplete.Remove(chainRep);
                if (m_waitingForReplaceToComplete.Count == 0)
                {
                    CheckAllChangesComplete();
                }
            }
        }

        private void FinishDefaultChain(IAnalysisChainParameter chain)
        {
            // Every default view is requested, then any view the chain already had that isn't in
            // the default list is removed, so the chain ends with exactly the default set.
            // Example: chain [v1,v2] with defaults [v2,v3] adds v2 and v3, then removes v1.
            ArrayList list = new ArrayList(chain.MeasurementViews);
            foreach (MeasurementViewInformation view in m_defaultChainState.Measurements)
            {

                string id = MeasurementViewParser.MeasurementViewIdentifier(view.MeasurementIdentifier, view.ViewIdentifier);
                chain.RequestAddMeasurementView(id, true);
                list.Remove(id);
            }
            foreach (string str2 in list)
            {
                chain.RequestRemoveMeasurementView(str2, true);
            }

            // Sources are reconciled the same way, by identifier. Each default source is added by
            // ref and its Identifier is read back afterwards, and any earlier identifier left
            // unmatched is removed. The chain must be an AnalysisChainCell.
            AnalysisChainCell cell = chain as AnalysisChainCell;
            list.Clear();
            foreach (AcquisitionSourceInformation information in chain.Sources)
            {
                list.Add(information.Identifier);
            }
            foreach (AcquisitionSourceInformation information2 in m_defaultChainState.Sources)
            {
                AcquisitionSourceInformation information3 = new AcquisitionSourceInformation(information2);
                cell.RequestAddSource(ref information3);
                list.Remove(information3.Identifier);
            }
            foreach (Identifier identifier in list)
            {
                chain.RequestRemoveSource(identifier);
            }

        }

        // Find us an analysis chain of the specified type. Don't use this to distinguish between multiple
        // instances of the same plugin - for that, use the other functions.
        private AnalysisChainCell InternalGetAnalysisChain(string analysisType)
        {
            AnalysisChainCell result = null;

            // A null type returns null.
            if (analysisType == null)
            {
                return result;
            }

            // Among live chains of the type, the active one wins and ends the search. Otherwise
            // the last IsPrimaryAnalysis chain wins, else the first match. Example: A(T), B(T,
            // primary), C(T), none active, gives B.
            foreach (DictionaryEntry de in m_analysisChains)
            {
                AnalysisChainCell cell = de.Value as AnalysisChainCell;
                if (cell != null && cell.AnalysisType == analysisType)
                {
                    if (cell.AnalysisIdentifier == this.ActiveAnalysis)
                    {
                        result = cell;
                        break;
                    }
                    else if (cell.IsPrimaryAnalysis)
                    {
                        result = cell;
                    }
                    else if (result == null)
                    {
                        result = cell;
                    }
                }
            }

            return result;
        }

        // find us a zombie analysis chain of the specified type. Don't use this to distinguish between multiple
        // instances of the same plugin - for that, use the other functions.
        private AnalysisChainCell InternalGetZombieAnalysisChain(string analysisType)
        {
            AnalysisChainCell result = null;

            // Zombies are keyed by type, so there is at most one per type.
            if (analysisType != null)
            {
                if (m_zombieAnalysisChains.Contains(analysisType))
                {
                    result = m_zombieAnalysisChains[analysisType] as AnalysisChainCell;
                }
            }

            return result;
        }

        // find us an analysis chain with specific identifier
        private AnalysisChainCell InternalGetAnalysisChain(Identifier identifier)
        {
            AnalysisChainCell result = null;
            if (m_analysisChains.Contains(identifier))
            {
                result = m_analysisChains[identifier] as AnalysisChainCell;
            }

            return result;
        }

        private void AddChain(AnalysisChainCell cell, bool defaultChain)
        {
            // A non-default chain copies its views from the preferred live chain of its type or,
            // failing that, from that type's zombie, which is taken out of the zombie list here.
            // Default chains skip this because FinishDefaultChain sets their views.
            if (!defaultChain && cell.AnalysisType != null)
            {
                AnalysisChainCell existingInstance = InternalGetAnalysisChain(cell.AnalysisType);
                if (existingInstance == null)
                {
                    existingInstance = InternalGetZombieAnalysisChain(cell.AnalysisType);
                    if (existingInstance != null)
                    {
                        m_zombieAnalysisChains.Remove(cell.AnalysisType);
                    }
                }
                if (existingInstance != null)
                {
                    cell.RequestAddMeasurementViews(existingInstance.MeasurementViews);
                }
            }
            // ListDictionary.Add throws on an existing key. Callers check Contains first.
            m_analysisChains.Add(cell.AnalysisIdentifier, cell);
            MakeDependentOn(cell);
        }

        private void RemoveChain(AnalysisChainCell cell)
        {
            m_analysisChains.Remove(cell.AnalysisIdentifier);
            RemoveDependencyOn(cell);
            // This lookup runs after the removal, so the chain becomes its type's zombie only when
            // no other live chain shares the type.
            AnalysisChainCell existing = InternalGetAnalysisChain(cell.AnalysisType);
            if (existing == null)
            {
                AddToZombies(cell);
            }
            cell.Dispose();
        }

        private void SaveChildren(CellArchive archive, SaveSubset saveWhat, ListDictionary cells)
        {
            // With the User subset, only the entry whose key equals m_activeAnalysis is written.
            bool saveFullState = ((saveWhat & SaveSubset.User) != 0);

            archive.WriteStartCollectionCellCollection();

            foreach (DictionaryEntry de in cells)
            {
                // Zombie dictionaries are keyed by type strings, so identifier is null for them.
                // Only the full path passes zombies, and that path does not compare it.
                Identifier identifier = de.Key as Identifier;

                // If we're supposed to save a reduced state - only save the currenly active analysis type
                if (saveFullState && identifier != m_activeAnalysis) continue;
            
                AnalysisChainCell cell = de.Value as AnalysisChainCell;

                IAnalysisMeasurementsInformation info = ISDB.System.Analyses.GetAnalysisInformation(cell.AnalysisType);

                if (info != null && info.Diagnostics)
                {                            
                    // don't save diagnostic analyses
                    continue;
                }
                else if (cell.Savable && (cell.SaveSubsetMembership & saveWhat) != SaveSubset.None)
                {
                    cell.Save(archive, saveWhat);
                    cell.EndSave(archive);
                }
            }
            archive.WriteEndCollectionCellCollection();

        }

        private void RestoreInstanceChildren(CellArchive archive, SaveSubset restoreWhat, Identifier activeAnalysisId)
        {
            // Full restore matches archived chains by name, creates missing ones through the
            // restoring add path, and then marks live chains absent from the archive for removal.
            // User restore applies each archived entry to the active chain, whose type must match
            // the archive attribute.
            bool restoringStateAndExternalUIModel = ((restoreWhat & SaveSubset.User) != 0);

            ArrayList chains = new ArrayList();
            // Collects the names of live chains before the restore. Each one found in the archive
            // is struck off.
            if (!restoringStateAndExternalUIModel)
            {
                foreach (DictionaryEntry de in m_analysisChains)
                {
                    Cell c = de.Value as Cell;
                    chains.Add(c.Name);
                }
            }

            if (archive.SkipToCollectionCellCollection())
            {
                string typeName, cellName;
                string attributeValue;
                while (archive.ReadStartCell(out typeName, out cellName, AnalysisChainCell.AnalysisTypeAttributeName, out attributeValue))
                {
                    Identifier identifier = new Identifier(cellName);
                    Cell retrievedCell = FindChild(restoringStateAndExternalUIModel?activeAnalysisId:identifier);
                    if (retrievedCell == null)
                    {
                        // restoring true gives NoRestore, so the archive alone supplies the new
                        // chain's state.
                        IAnalysisChainParameter parameter = InternalRequestAddAnalysisChain(identifier, null, null, null, true, false);
                        retrievedCell = parameter as Cell;
                    }

                    if (restoringStateAndExternalUIModel)
                    {
                        // Only restore the currently active analysis in un-saved states files and in External UI Models.
                        AnalysisChainCell chainCell = retrievedCell as AnalysisChainCell;
                        if (chainCell != null && chainCell.AnalysisType != attributeValue)
                        {
                            archive.ThrowRestoreError("Analysis type restoring from doesnt match current analysis type");
                        }
                    }

                    // The type check runs before any content is read.
                    if (retrievedCell.CellTypeName != typeName)
                    {
                        archive.ThrowRestoreError("Cell being restored does not match found in archive");
                    }

                    // An element with no content is skipped, but the cell still counts as present
                    // in the archive.
                    if (archive.SkipToElementContent())
                    {
                        retrievedCell.Restore(archive, restoreWhat);
                        archive.SkipToEndElement(typeName);
                        archive.Reader.ReadEndElement();
                    }

                    if (!restoringStateAndExternalUIModel)
                    {
                        chains.Remove(retrievedCell.Name);
                    }

                }
            }
            if (!restoringStateAndExternalUIModel)
            {
                foreach (string s in chains)
                {
                    Identifier identifier = new Identifier(s);
                    Cell retrievedCell = FindChild(identifier);
                    if (retrievedCell != null)
                    {
                        // restoring true makes the save instruction SaveToBeDeleted for these
                        // chains.
                        InternalRequestRemoveAnalysisChain(identifier, true, false);
                    }
                }
            }
        }

        private void RestoreZombieChildren(CellArchive archive, SaveSubset restoreWhat)
        {
            if (archive.SkipToCollectionCellCollection())
            {
                string attributeValue, typeName;

                // Restore zombie measurements. If a removed measurements is being used for the same
                // page as the active measurement, it is a candidate to pick again.
                while (archive.ReadStartCell(out typeName, out attributeValue))
                {
                    // Each archived zombie is rebuilt into a fresh cell with an empty identifier
                    // and type, restored, and marked complete so it reports no pending changes.
                    AnalysisChainCell cell = new AnalysisChainCell(this.ISDB, Identifier.Empty, string.Empty, string.Empty, null);
                    if (cell.CellTypeName != typeName)
                    {
                        archive.ThrowRestoreError("Cell being restored does not match type expected");
                    }
                    if (archive.SkipToElementContent())
                    {
                        cell.Restore(archive, restoreWhat);
                        cell.MarkAllChangesCompleted();
                        archive.SkipToEndElement(typeName);
                        archive.Reader.ReadEndElement();
                    }
                    // Filed by the type the cell holds after restore, replacing any earlier zombie
                    // of that type.
                    AddToZombies(cell);
                }
            }
        }

        private void AddToZombies(AnalysisChainCell cell)
        {
            // A cell with a null type is not filed. Removing before adding keeps the newest cell
            // per type, since ListDictionary.Add throws on an existing key.
            if (cell.AnalysisType != null)
            {
                if (m_zombieAnalysisChains.Contains(cell.AnalysisType))
                {
                    m_zombieAnalysisChains.Remove(cell.AnalysisType);
                }

                m_zombieAnalysisChains.Add(cell.AnalysisType, cell);
            }
        }

        private void CheckAllChangesComplete()
        {
            // Change16 is raised every time nothing is pending, so handlers can hear it more than
            // once for the same state, for example from repeated Update calls.
            if (!PendingChanges)
            {
                Changed(ChangeReason.Change16);
            }
        }

        private void RemoveNonDiagnosticsAnalyses(bool restoring)
        {
            foreach (DictionaryEntry de in this.m_analysisChains)
            {
                AnalysisChainCell cell = de.Value as AnalysisChainCell;
                IAnalysisMeasurementsInformation info = ISDB.System.Analyses.GetAnalysisInformation(cell.AnalysisType);
                // Chains are only marked for removal here, not taken out of the dictionary, so the
                // enumeration stays valid. The new diagnostics chain is left alone because of its
                // Diagnostics flag.
                if (cell != null && info != null && !info.Diagnostics)
                {
                    InternalRequestRemoveAnalysisChain(cell.AnalysisIdentifier, restoring, false /* not default */);
                    this.m_analysesRemovedForDiags.Add(new NonDiagsAnalysisInfo(cell));
                }
            }
        }
        private void AddAnalysesClosedForDiagnostics(bool restoring, AnalysisChainCell beingRemoved, bool defaultChain)
        {
            if (this.AnyDiagsAnalyses(beingRemoved))
            {   // Another diagnotics analysis exists.  Don't add the non-diagnostics analysis.
                return;
            }

            if (!defaultChain)
            {   // Adding default analysis, not the state's analysis, so don't add back only the analysis that was 
                // removed because of diagnostics. Adding defaults will happen during SetDefaultAnalysisChain().
                AcquisitionSourceInformation info;
                IAnalysisChainParameter parameter;
                foreach (NonDiagsAnalysisInfo nondiag in m_analysesRemovedForDiags)
                {
                    info = null;
                    // The first saved source goes into the add request so it is connected to the
                    // new chain, and the rest are requested afterwards. The same identifier is
                    // reused, so one still live is refused with null and gets no extra sources.
                    if (nondiag.Sources != null && nondiag.Sources.Length > 0)
                    {
                        info = nondiag.Sources[0];
                    }

                    parameter = this.InternalRequestAddAnalysisChain(nondiag.AnalysisId,
                                                                     nondiag.AnalysisType,
                                                                     nondiag.InitParam,
                                                                     info,
                                                                     restoring,
                                                                     false /* not default chain */);
                    if (parameter != null && nondiag.Sources != null)
                    {
                        for (int i = 1; i < nondiag.Sources.Length; i++)
                        {
                            parameter.RequestAddSource(nondiag.Sources[i]);
                        }
                    }
                }
            }
            // Cleared in every path that gets here, including default-chain removals, so the
            // snapshots are used at most once.
            m_analysesRemovedForDiags.Clear();
        }

        private bool AnyDiagsAnalyses(AnalysisChainCell dontInclude)
        {
            bool anyDiagnostics = false;
            foreach (DictionaryEntry de in this.m_analysisChains)
            {
                AnalysisChainCell cell = de.Value as AnalysisChainCell;
                // The chain being removed is excluded, and a diagnostics chain still waiting for
                // removal doesn't count. Example: D1 is being removed and D2 is also queued, so
                // the result is false and the displaced analyses come back.
                if (dontInclude == cell)
                {
                    continue;
                }

                IAnalysisMeasurementsInformation info = ISDB.System.Analyses.GetAnalysisInformation(cell.AnalysisType);
                if (cell != null && info != null && info.Diagnostics)
                {
                    bool waiting = false;
                    foreach (Identifier id in this.m_waitingForRemovalToComplete)
                    {
                        if (id == cell.AnalysisIdentifier)
                        {   // the only diagnostics analysis exists and is being removed, and since
                            // restoreing diag mode requires ut last analysis be a diags analysis, etc.
                            // don't re-add
                            waiting = true;
                            break;
                        }
                    }

                    if (!waiting)
                    {
                        anyDiagnostics = true;
                        break;
                    }
                }
            }

            return anyDiagnostics;
        }

        #endregion

    }

}
