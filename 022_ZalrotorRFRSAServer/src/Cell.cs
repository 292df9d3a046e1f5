using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

#region Hookup to parameters package

using Zalrotor.RF.RSA.Shared;

#endregion


namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Supplies the result limits a search can draw its sources from.
    /// </summary>
    public delegate ResultLimitInformation[] SearchSourcesDelegate();

    /// <summary>
    /// Indicates why a CellChanged notification was fired.
    /// </summary>
    [Flags]
    public enum ChangeReason
    {
        /// <summary>
        /// Nothing funny happened, all the same or 
        /// incorrect change was made.
        /// </summary>
        NoChange = 1,
        /// <summary>
        /// The cell value changed.
        /// </summary>
        ValueChanged = (1 << 1),
        /// <summary>
        /// The default value changed.
        /// </summary>
        DefaultChanged = (1 << 2),
        /// <summary>
        /// A child cell changed
        /// </summary>
        ChildChanged = (1 << 3),
        /// <summary>
        /// The cell is being disposed.
        /// </summary>
        Disposed = (1 << 4),
        /// <summary>
        /// These are for allowing cells to create their
        /// own change reasons
        /// 
        /// i.e.
        /// 
        /// public static ChangeReason OpenFileChanged = ChangeReason.Change1;
        /// </summary>
        Change1 = (1 << 5),
        /// <summary>
        /// Change1 through Change19 occupy bits 5 to 23 and are free for cell-specific reasons.
        /// </summary>
        Change2 = (1 << 6),
        Change3 = (1 << 7),
        Change4 = (1 << 8),
        Change5 = (1 << 9),
        Change6 = (1 << 10),
        Change7 = (1 << 11),
        Change8 = (1 << 12),
        Change9 = (1 << 13),
        Change10 = (1 << 14),
        Change11 = (1 << 15),
        Change12 = (1 << 16),
        Change13 = (1 << 17),
        Change14 = (1 << 18),
        Change15 = (1 << 19),
        Change16 = (1 << 20),
        Change17 = (1 << 21),
        Change18 = (1 << 22),
        Change19 = (1 << 23),

        /// <summary>
        /// Bit 24; Restored below takes bit 25.
        /// </summary>
        Incremented = (1 << 24),

        /// <summary>
        /// A value set while a setup is restored from an archive; it comes with ValueChanged.
        /// </summary>
        Restored = (1 << 25),

        // Names the callers use for a change of value.
        Value = ValueChanged,
        Set = ValueChanged,
        Touch = ValueChanged,
        Propagate = ValueChanged,
        Changed = ValueChanged,
        ChangeEvent = ValueChanged,
        CellValue = ValueChanged,
        NewValue = ValueChanged,
        ValueNew = ValueChanged,
        ValueChange = ValueChanged,
        SetToNewValue = ValueChanged,
        UserValue = ValueChanged,
        UserChanged = ValueChanged,
        Input = ValueChanged,
        Internal = ValueChanged,
        INTERNAL = ValueChanged,
        Update = ValueChanged,
        UPDATE = ValueChanged,
        SETTING = ValueChanged,
        Settings = ValueChanged,
        SettingUpdated = ValueChanged,
        DEPENDENCY = ValueChanged,
        Initialize = ValueChanged,
        OnSet = ValueChanged,
        Remote = ValueChanged,
        SCPI = ValueChanged,
        Start = ValueChanged,
        StateChanged = ValueChanged,
        DataChanged = ValueChanged,
        LimitChange = ValueChanged,
        ParameterSetLocally = ValueChanged,
        Acquisition = ValueChanged,
        Appeared = ValueChanged,
        Preset = ValueChanged,
        STATE_RECALLED = ValueChanged,
        ValueIncludesUnits = ValueChanged,
        ScaleManager = ValueChanged,
        RealTimeChanged = ValueChanged,
        CISPRCheckUpdated = ValueChanged,
        AutoScale = ValueChanged,
        ValidationChanged = ValueChanged,
        EnumerationChange = ValueChanged,
        Default = DefaultChanged,
        // Reasons of NumericCell (minimum, maximum, increment, range, units, auto).
        Minimum = Change1,
        Maximum = Change2,
        MaximumChanged = Change2,
        Range = Change4,
        RangeChanged = Change4,
        Limits = Change4,
        ValidRangesChanged = Change4,
        MinMaxIncrChanged = Change1 | Change2 | Change3 | Change4,
        DisplayAttributes = Change5,
        Auto = Change6,
        AutoChanged = Change6,
        ChangeToAuto = Change6,
        Autoset = Change6,
        AutosetDisable = Change6,
        AutoUpdate = Change6,
        // Reasons of collections (child added, removed, changed).
        Child = ChildChanged,
        ChildChange = ChildChanged,
        ElementChange = ChildChanged,
        CollectionPropertyChanged = ChildChanged,
        ChildAdd = Change1,
        ElementAdd = Change1,
        ChildRemove = Change2,
        ElementRemove = Change2,
        CollectionStructure = Change1 | Change2,
        // Reasons a cell defines for itself.
        CellSpecific = Change1,
        InternalReason1 = Change1,
        Differs = Change2,
        // Reasons of the spectrogram waveform.
        TriggerLineNumberChanged = Change1,
        RangeOfLinesChanged = Change2,
        NewLines = Change3,
        SelectedLineNumberChanged = Change4,
        SelectedLineNumberTimeChanged = Change5,
        RequestRangeOfLines = Change6,
        RequestMarkerLine = Change8,
        TraceEnabledChanged = Change9,
        Recalled = Change10,
        ValidTimeRangeChanged = Change11,
        PostFetchNew = Change2,
        PostMeasureNew = Change3,
        PostSelectedLineNumberNew = Change4,

    }

    /// <summary>
    /// Priority level of Cell change events
    /// </summary>
    public enum NotifyPriority : int
    {
        /// <summary>
        /// A Cell internal to the library - use discouraged
        /// </summary>
        StatePriority = 150,
        /// <summary>
        /// Priority for timed-out or cancelled operations.
        /// </summary>
        CutoffPriority = 100,
        /// <summary>
        /// Priority for a UI event
        /// </summary>
        UIPriority = 50,
        /// <summary>
        /// The maximum priority value
        /// </summary>
        MaxPriority = 200,
        /// <summary>
        /// The minimum priority value
        /// </summary>
        MinPriority = 1,
        /// <summary>
        /// The default priority for a state event - use discouraged
        /// </summary>
        UseDefaultStatePriority = 150,
        /// <summary>
        /// The default priority for a UI event
        /// </summary>
        UseDefaultUIPriority = 50,
        Highest = MaxPriority,
        Connector = MaxPriority,
        Normal = StatePriority,
        ATTRIBUTES = StatePriority,
        PhaseNoiseSpecific = StatePriority,
        ACPRCollection = StatePriority,
        Late = CutoffPriority,
        POST_NOTIFIES_ATTRIBUTES = CutoffPriority,
        Fallback = UIPriority,
    }

    /// <summary>
    /// Notification scheduling Policy for Cell change events.
    /// </summary>
    public enum NotifyPolicy : int
    {
        /// <summary>
        /// No events are notified - Not part of future state
        /// </summary>
        NotifyNone = 0,
        /// <summary>
        /// Events are notified to all listeners immediately (upon change).
        /// Part of future state.
        /// </summary>
        NotifyImmediate = 1,
        /// <summary>
        /// Events are queued and notified all at once by the server - This is key to future state
        /// </summary>
        NotifyAll = 2,
    };

    /// <summary>
    /// Dump reason
    /// </summary>
    public enum DumpReason
    {
        /// <summary>
        /// Dumping out dependent cells
        /// </summary>
        DumpDependents,
        /// <summary>
        /// Dumping out depent cells
        /// </summary>
        DumpDependees,
        /// <summary>
        /// Dumping out the contents of the cell
        /// </summary>
        DumpContents,
        /// <summary>
        /// Dumping out the hierarchies 
        /// </summary>
        DumpHierarchy
    };

    /// <summary>
    /// Collection change notification cell Notification policy
    /// </summary>
    public enum CollectionNotifyPolicy : int
    {
        /// <summary>
        /// A Notification request will be sent when a cell is added or deleted.
        /// </summary>
        AddDeleteNotify = 0,

        /// <summary>
        /// A Notification request will be sent when a cell is Added or Deleted, along with
        /// all of its child cells (if any).
        /// </summary>
        AllNotify = 1
    };




    /// <summary>
    /// Base of every cell of the Instrument State Database.  A cell has a name, a parent,
    /// the cells that depend on it and the cells it depends on.  When it changes it puts
    /// itself on the database's constraint and client notify lists: its dependents are
    /// updated (Update, which runs the UpdateFunction) and the clients subscribed to the
    /// reason are told when the transaction ends.
    /// </summary>
    public abstract class Cell : RemotableObject, IParameter, IDisposed2, IDefaultable, IDisposable
    {
        #region Typedefs
        /// <summary>
        /// Called by Update when a cell this cell depends on has changed.
        /// </summary>
        public delegate void CellUpdateFunction(Cell cell);

        /// <summary>
        /// One client subscription: the handler is told, through the client's delegator, of
        /// the changes that include the reason.
        /// </summary>
        class Subscription
        {
            public object ClientID;
            public ChangeReason Reason;
            public EventHandler Handler;
        }
        #endregion

        #region Constants
        /// <summary>
        /// Attribute of a cell element that holds the cell's long name.
        /// </summary>
        public const string LongNameAttributeName = "name";
        protected const string ValueElementName = "Value";
        protected const string ParameterElementName = "Parameter";
        protected const string ResultElementName = "Result";
        protected const string UnitsElementName = "Units";
        protected const string ArrayItemElementName = "Item";
        private const string s_cellType = "Cell";
        #endregion

        #region Data
        protected string m_cellType = s_cellType;
        protected bool m_isCollection = false;
        protected int m_version = 0;

        InstrumentStateDatabase m_isdb;
        string m_name;
        string m_shortName;
        string m_longName;
        Cell m_parent = null;
        bool m_notifyParent = true;
        List<Cell> m_dependents = new List<Cell>();
        List<Cell> m_dependees = new List<Cell>();
        NotifyPriority m_constraintPriority = NotifyPriority.StatePriority;
        NotifyPriority m_clientNotifyPriority = NotifyPriority.UIPriority;
        bool m_readOnly = false;
        bool m_savable = true;
        bool m_defaultable = true;
        bool m_touchable = true;
        bool m_alwaysChanged = false;
        SaveSubset m_saveSubsetMembership = SaveSubset.All;
        SaveSubset m_saveSubsetMembershipDontInherit = SaveSubset.None;
        bool m_inheritSaveSubsetMembership = true;
        CellUpdateFunction m_updateFunction = null;
        List<Subscription> m_subscriptions = new List<Subscription>();
        bool m_disposed = false;
        #endregion

        #region Constructor
        protected Cell(InstrumentStateDatabase db, string name)
        {
            m_isdb = db;
            m_name = name;
            m_shortName = name;
            m_longName = name;
        }
        #endregion

        #region Identity
        public InstrumentStateDatabase ISDB
        {
            get { return m_isdb; }
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// The names of the parents and of this cell, e.g. "/root/analysis/span".
        /// </summary>
        public string PathName()
        {
            string path = FindSpec.PathSeparator + m_name;
            for (Cell c = m_parent; c != null; c = c.m_parent)
            {
                path = FindSpec.PathSeparator + c.m_name + path;
            }
            return path;
        }

        public string ShortName
        {
            get { return m_shortName; }
        }

        public string LongName
        {
            get { return m_longName; }
        }

        public string CellTypeName
        {
            get { return m_cellType; }
        }

        public bool IsCollection
        {
            get { return m_isCollection; }
        }

        public Cell Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        /// <summary>
        /// Whether a change of this cell is passed to its parent as ChildChanged.
        /// </summary>
        public bool NotifyParent
        {
            get { return m_notifyParent; }
            set { m_notifyParent = value; }
        }

        /// <summary>
        /// The topmost ancestor of this cell; null when it has no parent.
        /// </summary>
        public Cell FindRootAncestor()
        {
            Cell root = m_parent;
            while (root != null && root.Parent != null)
                root = root.Parent;
            return root;
        }
        #endregion

        #region Dependencies
        /// <summary>
        /// The cells whose Update runs when this cell changes.
        /// </summary>
        public List<Cell> Dependents
        {
            get { return m_dependents; }
        }

        public NotifyPriority ConstraintPriority
        {
            get { return m_constraintPriority; }
            set { m_constraintPriority = value; }
        }

        public NotifyPriority ClientNotifyPriority
        {
            get { return m_clientNotifyPriority; }
            set { m_clientNotifyPriority = value; }
        }

        /// <summary>
        /// The function Update calls; set by the owner of the cell to keep it consistent with
        /// the cells it depends on.
        /// </summary>
        public CellUpdateFunction UpdateFunction
        {
            get { return m_updateFunction; }
            set { m_updateFunction = value; }
        }

        public virtual void PropogateContstraintPriority(NotifyPriority priority)
        {
            m_constraintPriority = priority;
        }

        public virtual void PropogateMessage(uint msg, long lParam, object wParam)
        {
            ProcessMessage(msg, lParam, wParam);
        }

        public virtual void ProcessMessage(uint msg, long lParam, object wParam)
        {
        }

        /// <summary>
        /// Called by the constraint notify list when a cell this cell depends on has changed.
        /// The changes are in the database's constraint changed list while it runs.
        /// </summary>
        public virtual void Update()
        {
            if (m_updateFunction != null)
            {
                m_updateFunction(this);
            }
        }

        public virtual void CreateDependencies()
        {
        }

        public virtual void DestroyDependencies()
        {
            RemoveAllDependees();
        }

        /// <summary>
        /// Makes this cell a dependent of the parameter, so a change of it runs this cell's
        /// Update (a cell may depend on itself).  Parameters that are not cells have no dependents.
        /// </summary>
        public void MakeDependentOn(IParameter dependee)
        {
            Cell cell = dependee as Cell;
            if (cell == null)
                return;

            if (!cell.m_dependents.Contains(this))
                cell.m_dependents.Add(this);
            if (!m_dependees.Contains(cell))
                m_dependees.Add(cell);
        }

        public void RemoveDependencyOn(IParameter dependee)
        {
            Cell cell = dependee as Cell;
            if (cell == null)
                return;

            cell.m_dependents.Remove(this);
            m_dependees.Remove(cell);
        }

        public void RemoveAllDependees()
        {
            foreach (Cell cell in m_dependees)
            {
                cell.m_dependents.Remove(this);
            }
            m_dependees.Clear();
        }
        #endregion

        #region Attributes
        public virtual bool ReadOnly
        {
            get { return m_readOnly; }
            set { m_readOnly = value; }
        }

        public bool Savable
        {
            get { return m_savable; }
            set { m_savable = value; }
        }

        public bool Defaultable
        {
            get { return m_defaultable; }
            set { m_defaultable = value; }
        }

        public bool Touchable
        {
            get { return m_touchable; }
            set { m_touchable = value; }
        }

        /// <summary>
        /// True while the database restores a setup into its cells from an archive; defaulting
        /// (a preset, a new view) is not a setup restore.
        /// </summary>
        protected bool RestoringSetup
        {
            get { return ISDB.RestoreInProgress != SaveSubset.None && !ISDB.Defaulting; }
        }

        /// <summary>
        /// A cell that is always changed announces a set even of the value it already has.
        /// </summary>
        public bool AlwaysChanged
        {
            get { return m_alwaysChanged; }
            set { m_alwaysChanged = value; }
        }

        public virtual SaveSubset SaveSubsetMembership
        {
            get { return m_saveSubsetMembership; }
            set { m_saveSubsetMembership = value; }
        }

        public SaveSubset SaveSubsetMembershipDontInherit
        {
            get { return m_saveSubsetMembershipDontInherit; }
            set { m_saveSubsetMembershipDontInherit = value; }
        }

        public bool InheritSaveSubsetMembership
        {
            get { return m_inheritSaveSubsetMembership; }
            set { m_inheritSaveSubsetMembership = value; }
        }
        #endregion

        #region Change notification
        /// <summary>
        /// Marks the cell changed, so its dependents update, without changing its value.
        /// </summary>
        public virtual void Touch()
        {
            if (m_touchable)
            {
                Changed(ChangeReason.Touch);
            }
        }

        public void Changed()
        {
            Changed(null, ChangeReason.ValueChanged, true);
        }

        public void Changed(ChangeReason reason)
        {
            Changed(null, reason, true);
        }

        public void Changed(object userData, ChangeReason reason)
        {
            Changed(userData, reason, true);
        }

        /// <summary>
        /// Puts the cell on the constraint list (with its dependents) and on the client list,
        /// tells the parent that a child changed, and, when notify is set, runs the immediate
        /// constraint updates.  The clients are told when the outermost transaction ends.
        /// </summary>
        public virtual void Changed(object userData, ChangeReason reason, bool notify)
        {
            // While a restore does not record changes, nothing is queued.
            if (!ISDB.RecordChanges)
            {
                return;
            }

            // A value a setup restore sets is a restored value too.
            if (RestoringSetup && (reason & ChangeReason.ValueChanged) != 0)
            {
                reason |= ChangeReason.Restored;
            }

            using (ISDB.BeginImplicitTransaction())
            {
                ISDB.IncChangedCells();
                ISDB.AddChangedCell(this, m_dependents, userData, reason);

                if ((m_parent != null) && m_notifyParent)
                {
                    m_parent.Changed(null, ChangeReason.ChildChanged, false);
                }

                if (notify)
                {
                    ISDB.NotifyListForConstraints.Notify();
                }
            }
        }

        /// <summary>
        /// Merges the user data of two changes of this cell in one transaction; the later wins.
        /// </summary>
        public virtual object CombineUserData(object oldUserData, object newUserData)
        {
            return newUserData;
        }

        /// <summary>
        /// Tells every client subscribed to one of the reasons, through the database.
        /// </summary>
        public virtual void NotifyClients(object userData, ChangeReason reason, SetVal setVal)
        {
            Subscription[] subscriptions;
            lock (m_subscriptions)
            {
                subscriptions = m_subscriptions.ToArray();
            }

            foreach (Subscription s in subscriptions)
            {
                if ((s.Reason & reason) != 0)
                {
                    ISDB.NotifyClient(s.ClientID, s.Handler, this, userData, reason, setVal);
                }
            }
        }

        /// <summary>
        /// Subscribes the calling client's handler to changes that include the reason.
        /// </summary>
        protected void addEvent(EventHandler handler, ChangeReason reason)
        {
            if (handler == null)
                return;

            Subscription s = new Subscription();
            s.ClientID = ClientContext.ClientID;
            s.Reason = reason;
            s.Handler = handler;
            lock (m_subscriptions)
            {
                m_subscriptions.Add(s);
            }
        }

        protected void removeEvent(EventHandler handler, ChangeReason reason)
        {
            object clientID = ClientContext.ClientID;
            lock (m_subscriptions)
            {
                for (int i = 0; i < m_subscriptions.Count; i++)
                {
                    Subscription s = m_subscriptions[i];
                    if ((s.Reason == reason) && (s.Handler == handler) && object.Equals(s.ClientID, clientID))
                    {
                        m_subscriptions.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        #endregion

        #region Defaults
        /// <summary>
        /// Sets the current value to the default value.
        /// </summary>
        public virtual void MakeDefaultCurrent()
        {
        }

        /// <summary>
        /// Sets the default value to the current value.
        /// </summary>
        public virtual void MakeCurrentDefault()
        {
        }

        public virtual void ResetToDefaults()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                MakeDefaultCurrent();
            }
        }
        #endregion

        #region Save and restore
        /// <summary>
        /// Writes the start of the cell's element; the value follows, written by the subclass,
        /// and EndSave closes the element.
        /// </summary>
        public virtual void Save(CellArchive archive, SaveSubset saveWhat)
        {
            Save(archive, saveWhat, null);
        }

        protected void Save(CellArchive archive, SaveSubset saveWhat, params StringTuple[] additionalAttributes)
        {
            archive.WriteStartCell(this, additionalAttributes);
        }

        public void EndSave(CellArchive archive)
        {
            archive.WriteEndCell();
        }

        /// <summary>
        /// Reads the cell's value; the reader is past the start of the cell's element.
        /// </summary>
        public virtual void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
        }

        public virtual string SaveValue()
        {
            return string.Empty;
        }

        public virtual void RestoreValue(string val)
        {
        }
        #endregion

        #region Display
        public virtual string[] ToStrings()
        {
            return new string[] { ToString() };
        }

        public void SetDisplayAttributes(string shortName, string longName)
        {
            m_shortName = shortName;
            m_longName = longName;
        }

        public void SetDisplayAttributes(string longName)
        {
            m_longName = longName;
        }

        public virtual void SetDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                SetDisplayAttributes(attributes.ShortName, attributes.LongName);
            }
        }

        public virtual void SetUnitsPrefix(MetricPrefix prefix)
        {
        }

        public virtual void SetRoundMode(RoundMode mode)
        {
        }

        public virtual void SetNumberRoundingDigits(int numDigits)
        {
        }

        public virtual void SetToStringsOnlyRounding(bool round)
        {
        }
        #endregion

        #region Children
        public virtual Cell FindChild(string child)
        {
            return null;
        }

        public virtual IEnumerator<Cell> GetEnumerator()
        {
            return new List<Cell>().GetEnumerator();
        }
        #endregion

        #region Debugging
        public void Dump(StreamWriter o, DumpReason reason)
        {
            Dump(o, reason, 0);
        }

        public virtual void Dump(StreamWriter o, DumpReason reason, int level)
        {
            string indent = new string(' ', level * 2);
            switch (reason)
            {
                case DumpReason.DumpDependents:
                    o.WriteLine("{0}{1}", indent, PathName());
                    foreach (Cell c in m_dependents)
                        o.WriteLine("{0}  -> {1}", indent, c.PathName());
                    break;
                case DumpReason.DumpDependees:
                    o.WriteLine("{0}{1}", indent, PathName());
                    foreach (Cell c in m_dependees)
                        o.WriteLine("{0}  <- {1}", indent, c.PathName());
                    break;
                case DumpReason.DumpHierarchy:
                case DumpReason.DumpContents:
                    o.WriteLine("{0}{1} ({2})", indent, PathName(), m_cellType);
                    break;
            }
        }
        #endregion

        #region IDisposed2, IDisposable
        public bool Disposed
        {
            get { return m_disposed; }
        }

        public event EventHandler Disposed2
        {
            add { addEvent(value, ChangeReason.Disposed); }
            remove { removeEvent(value, ChangeReason.Disposed); }
        }

        /// <summary>
        /// Cuts the cell from the cells it depends on and from its dependents, takes it off the
        /// notify lists and tells its clients it is disposed.
        /// </summary>
        public override void Dispose()
        {
            if (m_disposed)
                return;

            using (ISDB.BeginImplicitTransaction())
            {
                RemoveAllDependees();
                foreach (Cell c in m_dependents.ToArray())
                {
                    c.RemoveDependencyOn(this);
                }

                ISDB.RemoveFromNotifyLists(this);
                if (ISDB.NotifyListForClients != null)
                {
                    ISDB.NotifyListForClients.AddByPriority(this, null, ChangeReason.Disposed);
                }
                m_updateFunction = null;
                m_disposed = true;
            }

            base.Dispose();
        }
        #endregion
    }

}
