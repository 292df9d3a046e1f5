#region Using directives

using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;


#endregion

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>Composite for ISDB Cell Model</summary>
    ///
    /// <remarks>This class implements the composite. The "leaves" of the "tree" are ValueCell</remarks>
    public class CompositeCell : Cell
    {
        #region Constructors

        /// <summary>Simplified constructor for simple condition</summary>
        ///
        /// <remarks>
        ///		This constructor is used to simplify the creation in that the usual parameters for
        ///		a composite have already been set, consequently we only have to pass in the name
        /// </remarks>
        ///
        /// <param name="db">ISDB</param>
        /// <param name="name">Name</param>
        public CompositeCell(InstrumentStateDatabase db, string name) :
            base(db, name)
        {
            // The short form takes the usual composite settings: notify the parent, state
            // priority, notify on every child change, and take ownership of added children.
            this.Initialize(true, NotifyPriority.StatePriority, CollectionNotifyPolicy.AllNotify, true);
        }

        /// <summary>Constructor with explicit composite settings</summary>
        ///
        /// <param name="db">ISDB</param>
        /// <param name="name">Name</param>
        /// <param name="notifyParent">parent notification</param>
        /// <param name="priority">how constraints will be prioritize, usually DatabasePriority</param>
        /// <param name="policy">notification policy, usually AllNotify</param>
        /// <param name="makeParent">
        /// Call the child constructor setting the parent when making the child, usually True
        /// </param>
        public CompositeCell(InstrumentStateDatabase db,
                             string name,
                             bool notifyParent,
                             NotifyPriority priority,
                             CollectionNotifyPolicy policy,
                             bool makeParent) :
            base(db, name)
        {
            // Every setting is fixed here at construction; nothing later changes the notify policy
            // or ownership flag.
            this.Initialize(notifyParent, priority, policy, makeParent);
        }

        #endregion

        #region Methods

        /// <summary>will populate the collection with the individual cells</summary>
        ///
        /// <remarks>
        ///		this method MUST be overridden by all derived classes. It creates the
        ///		children for the particular instance that derived this class.
        ///		While this is an abstract type method, it cannot be defined as
        ///		abstract due to the parent-child relationship existing in the
        ///		constructor, so this instance MUST be overridden.
        /// </remarks>
        public virtual void CreateChildren()
        {
        }

        /// <summary>Cause all the children to be changed and propogated if this cell changes</summary>
        ///
        /// <remarks>This method calls the MakeDependendOnChildren with 'this' as the target</remarks>
        public void MakeDependentOnChildren()
        {
            // Inverse of MakeChildrenDependentOn: here this collection depends on each child, so
            // any child change marks the collection changed.
            this.MakeDependentOnChildren(this);
        }

        /// <summary>
        /// will add the target cell as a dependent for all the children. This
        /// cell is changed if any of the children change. This is the inverse of the makeDependentOn
        /// </summary>
        ///
        /// <param name="cell">Cell to depend on the children</param>
        public void MakeChildrenDependentOn(Cell cell)
        {
            // Each child depends on the given cell, so a change to that cell reaches every current
            // child; children added later are not covered.
            foreach (KeyValuePair<string, Cell> kvp in Children)
            {
                kvp.Value.MakeDependentOn(cell);
            }
        }

        /// <summary>
        /// will add the target cell as a dependent for all the children. This
        ///	 cell  is changed if any of the children change
        /// </summary>
        ///
        /// <remarks>
        ///		this would be used to propogate a change in the collection to clents bound
        ///		to the collection cells. Caller must hold the monitor.
        /// </remarks>
        ///
        /// <param name="cell">Cell to depend on the children</param>
        public void MakeDependentOnChildren(Cell cell)
        {
            // Only children present now are wired; a child added afterwards needs its own
            // dependency.
            foreach (KeyValuePair<string, Cell> kvp in this.m_children)
            {
                cell.MakeDependentOn(kvp.Value);
            }
        }

        /// <summary>Determines if the cell is an element of the collection</summary>
        ///
        /// <param name="cell">Cell to check</param>
        ///
        /// <returns>true is the cell is in the collection</returns>
        public bool Contains(Cell cell)
        {
            bool result;

            // The lookup runs inside an implicit transaction so the child map is read under the
            // database's lock.
            using (ISDB.BeginImplicitTransaction())
            {
                // ContainsValue compares cell references by a linear scan, not by name, so a
                // different cell with the same name reports false.
                result = this.m_children.ContainsValue(cell);
            }

            return result;
        }

        /// <summary>will add a new cell with the collection</summary>
        ///
        /// <param name="cell">new child cell to add</param>
        public void AddChild(Cell cell)
        {
            // The default add suppresses notification and takes ownership when the collection
            // allows it.
            AddChild(cell, true, true);
        }

        /// <summary>will add a new cell with the collection</summary>
        ///
        /// <param name="cell">new child cell to add</param>
        ///  <param name="suppressNotification">do not notify the children of the change</param>
        public void AddChild(Cell cell, bool suppressNotification)
        {
            AddChild(cell, suppressNotification, true);
        }

        /// <summary>
        /// <param name="cell">new child cell to add</param>
        /// will add a new cell with the collection this cell does not become the parent
        /// </summary>
        public void AddChildNotParent(Cell cell)
        {
            // The cell joins the map but keeps its current parent, so RemoveChild and Dispose here
            // will not dispose it.
            AddChild(cell, true, false);
        }

        /// <summary>will remove all the children of the collection</summary>
        public void RemoveAllChildren()
        {
            // RemoveChild edits m_children, so the loop walks a snapshot; iterating the live
            // dictionary would throw on the first removal.
            Dictionary<string, Cell> t = new Dictionary<string, Cell>(this.m_children);

            foreach (KeyValuePair<string, Cell> kvp in t)
            {
                RemoveChild(kvp.Value);
            }
        }

        /// <summary>Will remove the child from the collection</summary>
        ///
        /// <remarks>
        ///		removes the child cell; a child owned by this collection is also disposed
        /// </remarks>
        ///
        /// <param name="cell">child to remove</param>
        ///
        /// <returns>child removed or null</returns>
        public Cell RemoveChild(Cell cell)
        {
            // A null cell is a no-op and returns null rather than throwing.
            if (cell == null)
            {
                return null;
            }

            Cell result = null;

            using (ISDB.BeginImplicitTransaction())
            {
                // Removal is by name, so a different cell with the same name as a member is
                // removed in its place and then returned.
                if (this.m_children.Remove(cell.Name))
                {
                    // Change2 is raised only when something was actually removed; a miss changes
                    // nothing and returns null.
                    this.Changed(ChangeReason.Change2);
                    result = cell;

                    // Only a child this collection owns is detached and disposed; a shared child
                    // added through AddChildNotParent stays alive.
                    if (this.m_makeParent && (cell.Parent == this))
                    {
                        // Parent is cleared before Dispose so the disposing child no longer points
                        // back at this collection.
                        cell.Parent = null;
                        cell.Dispose();
                    }
                }
            }

            return result;
        }

        #endregion

        #region Properties

        /// <summary>Controls membership of new children in to the default save subset</summary>
        ///
        /// <remarks>
        ///    This affects *new* children only
        /// </remarks>
        public bool ChildrenInheritSaveSubsetMembership
        {
            get
            {
                // Defaults to false, so new children keep their own subset membership unless this
                // is turned on.
                return this.m_childrenAlwaysSave;
            }

            set
            {
                this.m_childrenAlwaysSave = value;
            }
        }

        #endregion

        /// <summary>
        /// dependencies are created in any order and MUST be
        /// checked for being set*
        /// </summary>
        public override void CreateDependencies()
        {
            // The base dependencies are made first; then each owned child makes its own, and
            // shared children are left to their owner.
            base.CreateDependencies();

            if (m_makeParent)
            {
                foreach (KeyValuePair<string, Cell> cellpair in m_children)
                {
                    Cell cell = cellpair.Value;
                    // A child that belongs to another parent is skipped so its dependencies are
                    // not made twice.
                    if (cell.Parent == this)
                    {
                        cell.CreateDependencies();
                    }
                }
            }
        }

        /// <summary>dependencies will be destroyed in any order</summary>
        public override void DestroyDependencies()
        {
            // Mirrors CreateDependencies: only owned children are torn down here, so a shared
            // child keeps its links.
            base.DestroyDependencies();

            if (m_makeParent)
            {
                foreach (KeyValuePair<string, Cell> cellpair in m_children)
                {
                    Cell cell = cellpair.Value;
                    if (cell.Parent == this)
                    {
                        cell.DestroyDependencies();
                    }
                }
            }
        }

        // Sets current value to default value
        /// <summary>Causes the current state values to be all set to the default state</summary>
        public override void MakeDefaultCurrent()
        {
            // When this collection is not Defaultable, none of its children are reset either, even
            // defaultable ones.
            if (this.Defaultable)
            {
                foreach (KeyValuePair<string, Cell> cellpair in m_children)
                {
                    cellpair.Value.MakeDefaultCurrent();
                }
            }
        }

        // Sets default value to current value
        /// <summary>Will cause all the child Cells current values to be set as the default</summary>
        public override void MakeCurrentDefault()
        {
            // Unlike MakeDefaultCurrent, this runs for every child with no Defaultable check and
            // ignores ownership.
            foreach (KeyValuePair<string, Cell> cellpair in m_children)
            {
                cellpair.Value.MakeCurrentDefault();
            }
        }

        /// <summary>Sets the dependent cells to be notified when called</summary>
        ///
        /// <param name="userData">Cell's user data or null</param>
        /// <param name="reason">Reason for notification</param>
        /// <param name="notify">telling Dependenst to notify</param>
        public override void Changed(object userData, ChangeReason reason, bool notify)
        {
            // if we are currently restoring the state, we do not send notification because
            // the proper set of dependents will not be in the dependent state.
            if (!ISDB.RecordChanges)
            {
                // While changes are not recorded, neither this cell nor its parents are told, so a
                // restore queues no notices.
                return;
            }

            // if in ChildChanged mode and we wish to notify the parent. Hence one change by a child
            // will result in multiple "ChildChanged" notifications diowbe cascaded to the top most
            // level.
            if ((m_notifyPolicy == CollectionNotifyPolicy.AllNotify) || (reason != ChangeReason.ChildChanged))
            {
                // Under any policy other than AllNotify, a ChildChanged notice from below is not
                // queued here but still goes on upward to the parent.
                ISDB.NotifyListForConstraints.Add(Dependents, (Cell) this, userData, reason);
                ISDB.NotifyListForClients.AddByPriority((Cell) this, userData, reason);
            }

            // The parent is told with notify false, so only the first caller in the chain flushes
            // the constraint queue once at the end.
            if ((Parent != null) && NotifyParent)
            {
                // The child change climbs level by level, so a leaf change three levels down gives
                // three ChildChanged calls.
                Parent.Changed(null, ChangeReason.ChildChanged, false);
            }

            if (notify)
            {
                // Only the outermost call flushes, after every level has queued its notice.
                ISDB.NotifyListForConstraints.Notify();
            }
        }

        /// <summary>Sets the constraint priority of the cell to the passed one</summary>
        ///
        /// <param name="priority">new constraint priority</param>
        public override void PropogateContstraintPriority(NotifyPriority priority)
        {
            // This cell is set first, then every child, owned or not, takes the same priority.
            base.PropogateContstraintPriority(priority);

            foreach (KeyValuePair<string, Cell> cellpair in m_children)
            {
                cellpair.Value.PropogateContstraintPriority(priority);
            }
        }

        /// <summary>Sends a message to all the children</summary>
        ///
        /// <param name="msg">message id</param>
        /// <param name="lParam">message constant</param>
        /// <param name="wParam">additional parameter, may be complex</param>
        public override void PropogateMessage(uint msg, long lParam, object wParam)
        {
            // This cell handles the message before its children, so the walk is depth first,
            // parent before child.
            this.ProcessMessage(msg, lParam, wParam);

            foreach (KeyValuePair<string, Cell> cellpair in m_children)
            {
                cellpair.Value.PropogateMessage(msg, lParam, wParam);
            }
        }

        /// <summary>Propogates down the chain hitting all the children to flag them as have been changed</summary>
        public override void Touch()
        {
            // Touchable gates only the descent; this cell is always touched through base.Touch.
            base.Touch();

            if (Touchable)
            {
                foreach (KeyValuePair<string, Cell> cellpair in this.m_children)
                {
                    cellpair.Value.Touch();
                }
            }
        }

        /// <summary>returns the child as indicated by the string passed in, otherwise null</summary>
        ///
        /// <param name="child">name of the child</param>
        ///
        /// <returns>the child cell or null</returns>
        public override Cell FindChild(string child)
        {
            // An unknown name returns null; a null name makes the dictionary lookup throw.
            if (!m_children.ContainsKey(child))
            {
                return null;
            }

            return m_children[child];
        }

        /// <summary>Writes the collection and all its children to the dump stream</summary>
        ///
        /// <param name="o">Dump stream</param>
        /// <param name="reason">what to dump</param>
        /// <param name="level">tabbing or indention level</param>
        public override void Dump(System.IO.StreamWriter o, DumpReason reason, int level)
        {
            if (reason == DumpReason.DumpContents)
            {
                // The member names are written only for DumpContents, before the base dump and
                // before each child dumps itself.
                o.Write("{Composite: Elements: ");
                foreach (KeyValuePair<string, Cell> cellpair in m_children)
                {
                    o.Write("{0} ", cellpair.Value.Name);
                }

                o.Write("} ");
            }

            base.Dump(o, reason, level);

            foreach (KeyValuePair<string, Cell> cellpair in m_children)
            {
                cellpair.Value.Dump(o, reason, level);
            }
        }
        /// <summary>Destructor releases any resources and recursively deletes ALL child cells</summary>
        public override void Dispose()
        {

            // There is a lot of redundancy here because we need everything to be well-defined prior to
            // calling the base destructor, which sends out some messages to other cells that are
            // destroyed in several cases.

            if (this.m_makeParent)
            {
                // Owned children are disposed first because base.Dispose disconnects this cell and
                // sends messages that expect the children already gone.
                foreach (KeyValuePair<string, Cell> cellpair in m_children)
                {
                    Cell cell = cellpair.Value;
                    if (cell.Parent == this)
                    {
                        cell.Dispose();
                    }
                }
            }

            // This will disconnect us from the world which means that we must invoke the Dispose on
            // all children prior to invoking this collection's Dispose.
            base.Dispose();
        }
        /// <summary>Saves the cells current and future state for later restoration (if allowed)</summary>
        ///
        /// <param name="archive"></param>
        /// <param name="saveWhat"></param>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            // The collection's own state is written before the child block, and Restore expects
            // that same order.
            BaseSave(archive, saveWhat);

            // Save all the children
            archive.WriteStartCollectionCellCollection();

            foreach (KeyValuePair<string, Cell> cellpair in this.m_children)
            {
                Cell child = cellpair.Value;
                // Children outside the chosen subset or not Savable are left out of the archive,
                // and Restore skips what it cannot find.
                if (ChildShouldPersist(child, saveWhat))
                {
                    child.Save(archive, saveWhat);
                    // EndSave closes each child's element so Restore can skip or read it as a
                    // whole.
                    child.EndSave(archive);
                }
            }

            archive.WriteEndCollectionCellCollection();
        }
        /// <summary>Restores a cell (including collections and children to file specified)</summary>
        ///
        /// <remarks>
        ///		The children are restored onto the existing child cells found by name; children
        ///		that are not found or not persisted are skipped.
        /// </remarks>
        ///
        /// <param name="archive"></param>
        /// <param name="restoreWhat"></param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Without a child block in the archive nothing is restored and existing children keep
            // their values.
            if (archive.SkipToCollectionCellCollection())
            {
                string cellType;
                string cellId;

                while (archive.ReadStartCell(out cellType, out cellId))
                {
                    // Archive entries are matched to existing children by name; no child is
                    // created from the archive.
                    Cell child = FindChildForRestore(cellType, cellId, restoreWhat);

                    // Unknown or excluded entries are skipped whole so the reader stays on the
                    // next sibling.
                    if ((child == null) || !ChildShouldPersist(child, restoreWhat))
                    {
                        archive.Reader.Skip();
                        continue;
                    }

                    // A name found with a different cell type stops the restore by throwing
                    // instead of loading mismatched data.
                    if (child.CellTypeName != cellType)
                    {
                        archive.ThrowRestoreError("Cell being restored does not match found in archive\n"
                                                  + "Archive: " + cellType
                                                  + " Cell: " + child.CellTypeName);
                    }

                    // An entry with no content is passed over, and the child keeps its current
                    // value.
                    if (archive.SkipToElementContent())
                    {
                        child.Restore(archive, restoreWhat);
                        // The reader moves to the matching end tag before consuming it, so data
                        // the child left unread does not shift the next entry.
                        archive.SkipToEndElement(cellType);
                        archive.Reader.ReadEndElement();
                    }
                }
            }
        }
        /// <summary>Property controls the subset that we become part of (bit mask)</summary>
        public override SaveSubset SaveSubsetMembership
        {
            get
            {
                return base.SaveSubsetMembership;
            }

            set
            {
                // When inheriting, owned children take the new mask before this cell does, minus
                // each child's DontInherit bits.
                if (m_makeParent && ChildrenInheritSaveSubsetMembership)
                {
                    foreach (KeyValuePair<string, Cell> cellpair in m_children)
                    {
                        Cell child = cellpair.Value;
                        if (child.Parent == this)
                        {
                            // With value 0b0111 and a DontInherit of 0b0010, the child gets
                            // 0b0101.
                            child.SaveSubsetMembership = value & ~child.SaveSubsetMembershipDontInherit;
                        }
                    }
                }
                base.SaveSubsetMembership = value;
            }
        }
        /// <summary>Returns the enumerator for the list of cells in the collection</summary>
        ///
        /// <returns>Enumerator for the collection</returns>
        public override IEnumerator<Cell> GetEnumerator()
        {
            // Children come back in dictionary order, which is not a promised order.
            return this.Children.Values.GetEnumerator();
        }

        /// <summary>List of the cells that comprise the collection</summary>
        protected Dictionary<string, Cell> Children
        {
            get
            {
                return this.m_children;
            }
        }

        /// <summary>Type for indicating the reason for a collection change</summary>
        [Flags]
        public enum changeReason
        {

            /// <summary>Cell was added to collection</summary>
            ChildAdded = 1 << 5,

            /// <summary>cell was removed from collection</summary>
            ChildRemoved = 1 << 6,

            /// <summary>A cell in the collection has changed</summary>
            ChildChanged = 1 << 3
        }

        /// <summary>policy indicating when notification should occur</summary>
        protected CollectionNotifyPolicy CollNotifyPolicy
        {
            get
            {
                return this.m_notifyPolicy;
            }
        }

        /// <summary>property indicating that cell will take ownership of children</summary>
        protected bool MakeParent
        {
            get
            {
                return this.m_makeParent;
            }
        }

        /// <summary>Will find a given cell to restore within the restore</summary>
        ///
        /// <param name="cellType">Kind of cell doing the restore</param>
        /// <param name="cellName">Cell name to look for</param>
        /// <param name="restoreWhat">Restore method choice</param>
        ///
        /// <returns>Cell or null</returns>
        protected virtual Cell FindChildForRestore(string cellType, string cellName, SaveSubset restoreWhat)
        {
            // The default lookup uses the name only; derived collections can override it to match
            // on cellType.
            return FindChild(cellName);
        }

        /// <summary>Will save the details of the instance of the collection</summary>
        ///
        /// <param name="archive">Archive receiving the data</param>
        /// <param name="saveWhat">Which method used to save</param>
        protected virtual void BaseSave(CellArchive archive, SaveSubset saveWhat)
        {
            // The cell's own state is written before the child block; an override changes only
            // that part.
            base.Save(archive, saveWhat);
        }

        /// <summary>Common initialization method used by all constructors</summary>
        ///
        /// <param name="notifyParent">notify parent</param>
        /// <param name="priority">notification priority</param>
        /// <param name="policy">notification policy</param>
        /// <param name="makeParent">become the parent of the children</param>
        private void Initialize(bool notifyParent, NotifyPriority priority, CollectionNotifyPolicy policy, bool makeParent)
        {
            // Every composite reports the type name "Composite", and Restore compares archived
            // types against that name.
            m_cellType = s_compCellType;

            m_isCollection = true;

            this.ConstraintPriority = priority;
            this.NotifyParent = notifyParent;
            this.m_notifyPolicy = policy;
            this.m_version = 0;
            this.m_makeParent = makeParent;

            // The map is keyed by cell name, so two children cannot share a name.
            this.m_children = new Dictionary<string, Cell>();
        }

        /// <summary>Determines if the child should be saved within the collection</summary>
        ///
        /// <remarks>
        ///    Implemented to facilitate persistence on hte basis of child cell membership in the
        ///    selected save subset.
        /// </remarks>
        ///
        /// <param name="child">Child cell in question</param>
        /// <param name="saveWhat">Subset selection</param>
        ///
        /// <returns>true if the cell is marked savable and the subset selection allows</returns>
        protected virtual bool ChildShouldPersist(Cell child, SaveSubset saveWhat)
        {
            // A child that is not Savable is never persisted, whatever subset is asked for.
            if (!child.Savable)
            {
                return false;
            }

            // Any shared bit is enough: membership 0b0101 with subset 0b0100 gives true.
            return ((child.SaveSubsetMembership & saveWhat) != 0);
        }
        /// <summary>common add routine used for both public methods</summary>
        ///
        /// <param name="cell">new cell</param>
        /// <param name="suppressNotification">should notification occur</param>
        /// <param name="makeParent">assume ownership of all children</param>
        protected virtual void AddChild(Cell cell, bool suppressNotification, bool makeParent)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Adding the same cell twice does nothing, and the early return also skips
                // notification.
                if (this.m_children.ContainsValue(cell))
                {
                    return;
                }

                // Add throws on a second cell with an existing name, so names must be unique
                // within the collection.
                this.m_children.Add(cell.Name, cell);

                // Ownership needs both the collection flag and the per-call flag, and the cell
                // must have no parent yet.
                if (m_makeParent)
                {
                    if (makeParent && (cell.Parent == null))
                    {
                        cell.Parent = this;

                        if (ChildrenInheritSaveSubsetMembership && cell.InheritSaveSubsetMembership)
                        {
                            // An inheriting child takes the parent's mask minus its own
                            // DontInherit bits, the same rule as the SaveSubsetMembership setter.
                            cell.SaveSubsetMembership = SaveSubsetMembership & ~cell.SaveSubsetMembershipDontInherit;
                        }

                        // The priority is pushed only on a mismatch, so a matching subtree is not
                        // walked again.
                        if (cell.ConstraintPriority != ConstraintPriority)
                        {
                            cell.PropogateContstraintPriority(ConstraintPriority);
                        }
                    }
                }

                if (!suppressNotification)
                {
                    this.Changed(ChangeReason.Change1);
                }
            }
        }

        #region Data

        private const string s_childNotFound = "***CompositeCell.RemoveChild Child {0} not found in {1}";
        private const string s_changeCalled = "Changed called on cell {0} for reason {1}";
        private const string s_compCellType = "Composite";

        /// <summary>Collection of cells</summary>
        protected Dictionary<string, Cell> m_children;

        /// <summary>Policy for notification</summary>
        protected CollectionNotifyPolicy m_notifyPolicy;

        /// <summary>flag indicating if we will take ownership of all the children</summary>
        private bool m_makeParent;

        private bool m_childrenAlwaysSave = false;

        #endregion
    }




}
