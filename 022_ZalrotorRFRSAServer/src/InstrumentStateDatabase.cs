#region Using directives
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Threading;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

using Zalrotor.RF.RSA.Shared;
#endregion

namespace Zalrotor.RF.RSA.Server
{
    #region InstrumentStateDatabase Class
    /// <summary>
    /// The ISDB class manages the "global" CellCollection.  It maintains
    /// two notification lists, one for clients and one for constraint
    /// enforcement.
    /// </summary>
    public class InstrumentStateDatabase : RemotableObject, IStateDatabase, IDisposable
    {
        #region Typedefs
        /// <summary>
        /// Handler for the DoISDBSave event.  This event fires whenever somthing needs
        /// to be saved to the ISDB.
        /// </summary>
        public delegate void SaveHandler(InstrumentStateDatabase db, XmlWriter writer, SaveSubset saveWhat);

        /// <summary>
        /// Handler for the DoISDBRestore event.  This event fires whenever something
        /// needs to be recovered from the ISDB.
        /// </summary>
        public delegate void RestoreHandler(InstrumentStateDatabase db, XmlReader reader, SaveSubset restoreWhat);
        #endregion

        #region Member variables

        // These are for the Users/Programs to subscribe to these events
        public event SaveHandler DoISDBSave;
        public event RestoreHandler DoISDBRestore;

        AppModuleManager m_modules = new AppModuleManager();

        ConstraintNotifyLists m_constraintNotifyLists = new ConstraintNotifyLists();
        ClientNotifyLists m_clientNotifyLists = new ClientNotifyLists();

        ReservableLock m_lock = new ReservableLock();
        string m_name = String.Empty;

        // We have two internal notification lists.  One for the constraint
        // enforcement process and one for client subscribers.
        ConstraintNotifyList m_constraintNotifyList = null;
        ConstraintChangedList m_constraintChangedList = null;

        ListDictionary m_clients = new ListDictionary();
        ClientNotifyList m_clientNotifyList = null;

        StreamWriter m_dumpContext = null;

        CompositeCell m_rootCellCollection = null;

        StringBuilder m_stringBuilder = null;
        TraceSwitch m_traceSwitch = null;
        bool m_disposed = false;

        /// <summary>
        /// The first cell set in the current transaction
        /// </summary>
        Cell m_lastSet = null;

        int m_numChangedCells = 0;
        int m_numNotifiedCells = 0;

        bool m_recordChanges = false;

        const string s_highTraceString = "         AFC3::";
        const string s_midTraceString =  "      AFC2::";
        const string s_lowTraceString =  "   AFC1::";

        const string s_dumpSeparator = "-----------------------------------------------";

        int m_transactionLevel = 0;
        int m_transactionId = 0;

        /// <summary>
        /// Used when batching up many changes for minimum-maximum constraints
        ///</summary>
        bool m_suspendConstraints = false;

        /// <summary>
        /// The subset currently being restored.
        /// </summary>
        SaveSubset m_restoreInProgress = SaveSubset.None;

        bool m_defaulting = false;
        bool m_useFullName = true;

        object m_transactionClientContext = null;

        IRSASystem m_system = null;

        ImplicitTransaction m_implicitTransaction = null;
        ExplicitTransaction m_explicitTransaction = null;

        /// <summary>
        /// Selects which per-client handler addRemoveEvent updates.
        /// </summary>
        enum eventType
        {
            BeginNotify,
            EndNotify
        }
        #endregion
        #region Constructor
        public InstrumentStateDatabase(string name)
        {
            m_name = name;
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// list of cells to notify for constraint enforcement
        /// </summary>
        public ConstraintNotifyList NotifyListForConstraints
        {
            get
            {
                return m_constraintNotifyList;
            }
            set
            {
                m_constraintNotifyList = value;
            }
        }

        /// <summary>
        /// list of cells to notify for client subscribers
        /// </summary>
        public ClientNotifyList NotifyListForClients
        {
            get
            {
                return m_clientNotifyList;
            }
        }

        /// <summary>
        /// Returns the current level
        /// </summary>
        public int TransactionLevel
        {
            get
            {
                return m_transactionLevel;
            }
        }

        /// <summary>
        /// Indicates whether a transaction is currently active
        /// </summary>
        public bool TransactionActive
        {
            get
            {
                // Interlocked.CompareExchange with equal operands returns the level and writes
                // nothing back, a fenced read that cannot undo a concurrent change.
                return Interlocked.CompareExchange(ref m_transactionLevel, 0, 0) > 0;
            }
        }

        /// <summary>
        /// Returns the transaction ID.  This number is assigned when the transaction
        /// level goes from 0->1
        /// </summary>
        public int TransactionID
        {
            get
            {
                return m_transactionId;
            }
        }

        /// <summary>
        /// set or get the state of the flag variable which indicates wether or not to record
        /// the state of the ISDB.
        /// </summary>
        public bool RecordChanges
        {
            get
            {
                return m_recordChanges;
            }
            set
            {
                m_recordChanges = value;
            }
        }

        /// <summary>
        /// Suspending constraint resolution (min-max relationship) is done to avoid throwing
        /// exceptions when working with intermediate values.  For example, settings a Min value
        /// to something smaller than its Max and then setting the Max value would fail if a constraint
        /// were enabled.  By wrapping that logical operation in a Suspend-Resume pair, the exception
        /// is not thrown and things stay consistant.
        /// </summary>
        public bool SuspendConstraintResolution
        {
            get
            {
                // Requires Initialize to have run, because the notify list is created there and is
                // null before that.
                return m_constraintNotifyList.SuspendNotification;
            }
            set
            {
                m_constraintNotifyList.SuspendNotification = value;
                // Resuming delivers any notifications that were held back while suspended.
                if (false == value)
                {
                    m_constraintNotifyList.NotifyImmediateCells();
                }
            }
        }

        /// <summary>
        /// Returns the root collection or the trunk of the cell heirarchy tree
        /// </summary>
        public CompositeCell RootCollection
        {
            get
            {
                return m_rootCellCollection;
            }
        }

        /// <summary>
        /// Gets the cell which initiated the cell change event.
        /// </summary>
        public Cell TransactionInitiator
        {
            get
            {
                return m_lastSet;
            }
        }

        /// <summary>
        /// Returns the system object
        /// </summary>
        public IRSASystem System
        {
            get
            {
                return m_system;
            }
        }

        public SaveSubset RestoreInProgress
        {
            get
            {
                return m_restoreInProgress;
            }
            set
            {
                m_restoreInProgress = value;
            }
        }

        public bool Defaulting
        {
            get
            {
                return m_defaulting;
            }
            set
            {
                m_defaulting = value;
            }
        }
        #endregion
        #region Intializer
        /// <summary>
        /// Initalization of the ISDB object.  initializes the debugging trace and 
        /// dump files.  This is just a convenience if no system object is available.  
        /// </summary>
        public void Initialize()
        {
            Initialize(null);
        }

        /// <summary>
        /// Initalization of the ISDB object.  initializes the debugging trace and dump files.  
        /// ISDB must be initialized before the very first use.
        /// </summary>
        ///<param name="system">a pointer back to the system object </param>
        public void Initialize(IRSASystem system)
        {
            m_recordChanges = true;

            m_traceSwitch = new TraceSwitch("ISDB_Trace_" + m_name, "ISDB debugging trace switch");

            // The notify and changed lists must exist before the root cell is created, since cells
            // report changes through this database.
            m_constraintNotifyList = new ConstraintNotifyList(this);
            m_constraintChangedList = new ConstraintChangedList(this);

            m_clientNotifyList = new ClientNotifyList(this);

            m_useFullName = true;
            m_stringBuilder = new StringBuilder();
            m_disposed = false;
            m_system = system;

            m_transactionId = 0;

            // A failure to open the dump file is swallowed and leaves m_dumpContext null. Dispose
            // checks for null, but the Dump methods do not.
            try
            {
                string fileName = Path.Combine(RSASystem.AppInfoDirectory, m_name + "dump.txt");
                m_dumpContext = new StreamWriter(fileName, false);
            }

            catch(Exception)
            {
            }

            // Root cell is the trunk of the cell tree
            m_rootCellCollection = new CompositeCell(this, "root");

            m_implicitTransaction = new ImplicitTransaction(this);
            m_explicitTransaction = new ExplicitTransaction(this);
        }
        #endregion

        #region Constraint change list (used to constrain)
        /// <summary>
        /// Swaps in a new changed list and returns the previous one so the caller can put it back
        /// afterwards.
        /// </summary>
        public ConstraintChangedList SetConstraintChangedList(ConstraintChangedList newList)
        {
            ConstraintChangedList Old = m_constraintChangedList;
            m_constraintChangedList = newList;
            return Old;
        }

        public ConstraintChangedList GetConstraintChangedList()
        {
            return m_constraintChangedList;
        }
        #endregion

        #region Change notification

        /// <summary>
        /// Adds the cell to the constraint and client notification lists
        /// </summary>
        public void AddChangedCell(Cell changedCell, List<Cell> changedCellDependents, object userData, ChangeReason changeReason)
        {
            // Only the first cell changed in a transaction is kept as the initiator.
            // _BeginTransaction resets it at level 0 to 1, and _EndTransaction resets it again.
            if (null == m_lastSet)
                m_lastSet = changedCell;

            // The cell goes to both lists: the constraint list with its dependents so they can be
            // re-evaluated, and the client list ordered by priority.
            NotifyListForConstraints.Add(changedCellDependents, changedCell, userData, changeReason);
            NotifyListForClients.AddByPriority(changedCell, userData, changeReason);
        }

        public bool NotifyClient(object clientID, EventHandler handler, Cell cell, object userData, ChangeReason reason, SetVal setVal)
        {
            try
            {
                Client c = (Client)m_clients[clientID];

                if (null == c)
                    return false;

                STADelegator d = c.Delegator;

                if (null == d)
                    return false;

                // BeginNotify fires once per client per transaction. FireEndNotifies clears the
                // flag after it sends EndNotify.
                if (false == c.Notified)
                {
                    if(c.BeginNotify != null)
                    {
                        asyncInvoke(d, c.BeginNotify, new object[] { this, EventArgs.Empty });
                    }

                    c.Notified = true;
                }

                // The final flag tells clients whether the change came from a restore, which
                // includes a default.
                ClientNotifyArgs eventArgs = new ClientNotifyArgs(m_transactionClientContext, userData,
                    setVal, m_transactionId,  (SaveSubset.None != m_restoreInProgress));

                asyncInvoke(d, handler, new object[] { cell, eventArgs } );
                return true;
            }
            catch(Exception)
            {
                m_clients.Remove(clientID);
                return false;
            }
         }
        #endregion
        #region Subtransactions (effectively batching changes to an RSA Shared object)
        /// <summary>
        /// Used to implement practically unlimited 'nested' transactions.  Client IDs
        /// and transaction ID remain unchanged.
        /// </summary>
        public void BeginSubtransaction()
        {
            BeginSubtransaction(SuspendConstraintResolution);
        }

        public void BeginSubtransaction(bool suspendConstraintResolution)
        {
            // Outside a transaction this does nothing, and EndSubtransaction likewise, so Begin
            // and End still pair up.
            if (TransactionLevel <= 0)
                return;

            // The current lists are pushed and fresh ones take their place. EndSubtransaction pops
            // them in the same order.
            m_constraintNotifyLists.Push(m_constraintNotifyList);
            m_clientNotifyLists.Push(m_clientNotifyList);

            m_constraintNotifyList = new ConstraintNotifyList(this);
            // This must follow the new constraint list, because the setter acts on whichever list
            // is current.
            SuspendConstraintResolution = suspendConstraintResolution;
 
            m_clientNotifyList = new ClientNotifyList(this);
        }

        public void EndSubtransaction()
        {
            if (TransactionLevel <= 0)
                return;

            // Resuming first flushes the immediate constraint notifications of the inner list
            // before the clients of that list are notified.
            SuspendConstraintResolution = false;

            m_clientNotifyList.Notify();
            ConstraintNotifyList constraintList = m_constraintNotifyLists.Pop();

            if (null != constraintList)
            {
                // Constraint work left over from the inner list is merged into the outer one.
                // Client notifications are not merged, because the inner client list has already
                // been notified.
                constraintList.Merge(m_constraintNotifyList);

                m_constraintNotifyList = constraintList;
            }

            ClientNotifyList clientList = m_clientNotifyLists.Pop();

            if (null == clientList)
                return;

            m_clientNotifyList = clientList;
        }
        #endregion

        /// <summary>
        /// Removes the cell from all notification lists
        /// </summary>
        public void RemoveFromNotifyLists(Cell cell)
        {
            // Removes the cell from the current constraint list and from every stacked one, so a
            // popped list cannot hold a stale cell. Client lists are not touched.
            if (null != m_constraintNotifyList)
            {
                m_constraintNotifyList.Remove(cell);

                foreach (ConstraintNotifyList notifyList in m_constraintNotifyLists)
                {
                    notifyList.Remove(cell);
                }
            }
        }

        /// <summary>
        /// This is called to release all resource associated with the ISDB
        /// </summary>
        public void Exit()
        {
            RootCollection.Dispose();

            m_modules.Exit();

            Dispose();
        }
        #region Implicit Transactions
        /// <summary>
        /// Implicit transactions have a much smaller overhead requirement than explicit
        /// transactions. Code from which you have no knowledge who is the client
        /// (like cell set functions)
        /// should use an implicit transaction.
        /// </summary>
        public ITransaction BeginImplicitTransaction()
        {
            // The lock stays held until EndImplicitTransaction calls _Unlock, so it spans the
            // whole implicit transaction.
            if (false == _Lock(GetClientContext()))
                throw new TransactionException();

            // lock before adding begin transaction to the list
            _BeginTransaction();

            // The same ImplicitTransaction object is handed out each time. Ending it twice would
            // end two levels.
            return m_implicitTransaction;
        }
        #endregion

        #region IStateDatabase support routines for getting: change status or change reasons of cells and parameters
        /// <summary>
        /// Returns true if the specified cell is in the changed list.
        /// </summary>
        public bool IsChangedCell(Cell c)
        {
            // ContainsCell is compared with null, so it returns an entry or null rather than a
            // bool.
            return null != GetConstraintChangedList().ContainsCell(c);
        }

        /// <summary>
        /// Returns true if the specified parameter is in the changed list.
        /// </summary>
        public bool IsChangedParameter(IParameter p)
        {
            // A parameter that is not a Cell counts as unchanged.
            Cell c = p as Cell;
            return null != c && null != GetConstraintChangedList().ContainsCell(c);
        }

        /// <summary>
        /// Returns change reason enum for the specified cell.
        /// </summary>
        public ChangeReason GetChangedCellChangeReason(Cell c)
        {
            return GetConstraintChangedList().GetChangeReason(c);
        }

        /// <summary>
        /// Returns change reason enum for the specified parameter.
        /// </summary>
        public ChangeReason GetChangedParameterChangeReason(IParameter p)
        {
            Cell c = p as Cell;
            if (null != c)
                return GetChangedCellChangeReason(c);

            return ChangeReason.NoChange;
        }

        /// <summary>
        /// Returns true if the change reason of the specified cell includes the given reason.
        /// </summary>
        public bool CellChangeReasonIncludes(Cell c, ChangeReason reason)
        {
            // ChangeReason is used as flags here. A null cell never matches.
            return null != c && (GetChangedCellChangeReason(c) & reason) != 0;
        }

        /// <summary>
        /// Returns true if the change reason of the specified parameter includes the given reason.
        /// </summary>
        public bool ParameterChangeReasonIncludes(IParameter p, ChangeReason reason)
        {
            Cell c = p as Cell;
            return null != c && CellChangeReasonIncludes(c, reason);
        }
        #endregion

        #region Explicit Transactions
        /// <summary>
        /// Indicates whether my interface wrapped an active transaction
        /// </summary>
        public bool MyExplicitTransactionActive()
        {
            return m_lock.ReservedBy(GetClientContext());
        }
        #endregion

        #region Cell/Parameter set mechanism flow control
        /// <summary>
        /// Gets or sets whether full names are used
        /// </summary>
        public bool UseFullName
        {
            get
            {
                return m_useFullName;
            }
            set
            {
                m_useFullName = value;
            }
        }

        /// <summary>
        /// This is a debugging tool for viewing the numbers of cells changed, notified for analysis purposes.
        /// </summary>
        [Conditional("DEBUG")]
        public void IncChangedCells()
        {
            // Conditional("DEBUG") removes calls to this method from release builds, so the count
            // stays at zero there. IncNotifiedCells is not conditional.
            m_numChangedCells++;
        }

        /// <summary>
        /// This is a debugging tool for viewing the numbers of cells changed, notified for analysis purposes.
        /// </summary>
        public void IncNotifiedCells()
        {
            m_numNotifiedCells++;
        }
        #endregion

        #region Class debugging (dump)
        [Conditional("DEBUG")]
        public void TraceH(string format, params object[] args)
        {
            if (m_traceSwitch.TraceInfo == false)
                return;

            m_stringBuilder.Length = 0;
            // The format string is prefixed with the level marker and the transaction id, so its
            // placeholders still match the args.
            m_stringBuilder.AppendFormat(s_highTraceString + m_transactionId.ToString() + " " + format, args);
            DebugFile.dfile.Write(m_stringBuilder.ToString());
        }

        [Conditional("DEBUG")]
        public void TraceM(string format, params object[] args)
        {
            if (m_traceSwitch.TraceWarning == false)
                return;

            m_stringBuilder.Length = 0;
            m_stringBuilder.AppendFormat(s_midTraceString + m_transactionId.ToString() + " " + format, args);
            DebugFile.dfile.Write(m_stringBuilder.ToString());
        }

        [Conditional("DEBUG")]
        public void TraceL(string format, params object[] args)
        {
            if (m_traceSwitch.TraceError == false)
                return;

            m_stringBuilder.Length = 0;
            m_stringBuilder.AppendFormat(s_lowTraceString + m_transactionId.ToString() + " " + format, args);
            DebugFile.dfile.Write(m_stringBuilder.ToString());
        }

        /// <summary>
        /// This is a debugging tool for viewing the numbers of cells changed, notified for analysis purposes.
        /// </summary>
        public int NumberNotifiedCells
        {
            get
            {
                return m_numNotifiedCells;
            }
            set
            {
                m_numNotifiedCells = value;
            }
        }

        /// <summary>
        /// This is a debugging tool for viewing the numbers of cells changed, notified for analysis purposes.
        /// </summary>
        public int NumberChangedCells
        {
            get
            {
                return m_numChangedCells;
            }
            set
            {
                m_numChangedCells = value;
            }
        }

        [Conditional("DEBUG")]
        public void DumpTransactionStatistics()
        {
        }

        /// <summary>
        /// dumps the changed list to an opened file
        /// </summary>
        [Conditional("DEBUG")]
        public void DumpChangedList()
        {
            m_constraintChangedList.Dump(m_dumpContext);
        }

        /// <summary>
        /// dump the constraint notify list (for debugging)
        /// </summary>
        [Conditional("DEBUG")]
        public void DumpNotifyList()
        {
            m_constraintNotifyList.Dump(m_dumpContext);
        }

        /// <summary>
        /// dump the dependants of the cell (for debugging)
        /// </summary>
        [Conditional("DEBUG")]
        public void DumpDependents(Cell cell, StreamWriter o)
        {
            o.WriteLine("LIST OF DEPENDENTS");
            o.WriteLine(s_dumpSeparator);
            cell.Dump(o, DumpReason.DumpDependents);
            o.WriteLine(s_dumpSeparator);
            o.WriteLine(String.Empty);
        }

        /// <summary>
        /// dump the dependees of the cell (for debugging)
        /// </summary>
        [Conditional("DEBUG")]
        public void DumpDependees(Cell cell, StreamWriter o)
        {
            o.WriteLine("LIST OF DEPENDEES");
            o.WriteLine(s_dumpSeparator);
            cell.Dump(o, DumpReason.DumpDependees);
            o.WriteLine(s_dumpSeparator);
            o.WriteLine(String.Empty);
        }

        /// <summary>
        /// dump the cell heirarchy in the ISDB (for debugging)
        /// </summary>
        [Conditional("DEBUG")]
        public void DumpHierarchy(Cell cell, StreamWriter o)
        {
            o.WriteLine("HIERARCHY");
            o.WriteLine(s_dumpSeparator);
            cell.Dump(o, DumpReason.DumpHierarchy);
            o.WriteLine(s_dumpSeparator);
            o.WriteLine(String.Empty);
        }

        /// <summary>
        /// dump the contents of the cell in the ISDB (for debugging)
        /// </summary>
        [Conditional("DEBUG")]
        public void DumpContents(Cell cell, StreamWriter o)
        {
            o.WriteLine("CELL CONTENTS");
            o.WriteLine(s_dumpSeparator);
            cell.Dump(o, DumpReason.DumpContents);
            o.WriteLine(s_dumpSeparator);
            o.WriteLine(String.Empty);
        }

        [Conditional("DEBUG")]
        public void DumpAll(Cell cell, StreamWriter o)
        {
        }
        #endregion
        #region Explicit Transactions
        /// <summary>
        /// Explicit transactions are the preferred way to cause lots of changes to the
        /// ISDB in an 'atomic' operation.
        /// </summary>
        public ITransaction BeginTransaction()
        {
            try
            {
                object cookie = GetClientContext();
                // _Lock always returns true, so this throw is never reached with the shown _Lock.
                if (!_Lock(cookie))
                    throw new InvalidOperationException();

                // Only the outermost explicit transaction reserves the lock for its caller.
                // EndTransaction releases the reservation when the level returns to 0.
                if (0 == m_transactionLevel)
                {
                    m_lock.Reserve(cookie);
                }

                BeginExplicitTransaction();

                return m_explicitTransaction;
            }

            finally
            {
                // The short lock is released on return. Only the reservation keeps other contexts
                // out for the rest of the transaction.
                _Unlock();
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Called when cells need to be saved into the RSA Shared database ("fire save")
        /// </summary>
        /// <param name="writer">the XML writer to save items</param>
        /// <param name="saveWhat">the subset to save</param>
        public void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            if(DoISDBSave != null)
            {
                DoISDBSave.Invoke(this, writer, saveWhat);
            }
        }

        /// <summary>
        /// Called when cells need to be recovered from the RSA Shared database ("fire restore")
        /// </summary>
        /// <param name="reader">the XML reader to retreive items</param>
        /// <param name="restoreWhat">the subset to restore</param>
        public void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            if(DoISDBRestore != null)
            {
                // A null reader means defaulting. Both flags are set only when a restore handler
                // exists, and they stay set until the outermost transaction ends.
                m_defaulting = ( null == reader );
                RestoreInProgress = restoreWhat;

                DoISDBRestore.Invoke(this, reader, restoreWhat);
            }
        }

        /// <summary>
        /// Called to default the settings
        /// </summary>
        public void Default(SaveSubset defaultWhat)
        {
            Restore(null, defaultWhat);
        }
        #endregion

        #region IDisposable Members

        public event EventHandler BeginNotifies
        {
            add
            {
                addEvent(value, eventType.BeginNotify);
            }

            remove
            {
                removeEvent(value, eventType.BeginNotify);
            }
        }

        public event EventHandler EndNotifies
        {
            add
            {
                addEvent(value, eventType.EndNotify);
            }

            remove
            {
                removeEvent(value, eventType.EndNotify);
            }
        }

        /// <summary>
        /// Releases the dump file.
        /// </summary>
        public override void Dispose()
        {
            // base.Dispose runs every time. m_disposed only keeps the dump file from being closed
            // twice.
            base.Dispose();

            if (false == m_disposed)
            {
                if (null != m_dumpContext)
                {
                    m_dumpContext.Close();
                }

                m_disposed = true;
            }
        }
        #endregion

        #region private methods
        #region Client notification and client event support
        private void asyncInvoke(STADelegator delegator, EventHandler eh, object[] args)
        {
            // no list for the particular event
            if(null == eh)
                return;
            
            // iterate over the client event handler lists and fire them
            Delegate[] clientEventList = eh.GetInvocationList();

            // Each handler is invoked separately through the client's delegator, so the handlers
            // run on that client's STA thread.
            foreach(Delegate d in clientEventList)
            {
                EventHandler stub = (EventHandler)d;
                delegator.BlindInvoke(stub, args);
            }
        }

        void addEvent(EventHandler eh, eventType t)
        {
            addRemoveEvent(eh, t, true);
        }

        void removeEvent(EventHandler eh, eventType t)
        {
            addRemoveEvent(eh, t, false);
        }

        void addRemoveEvent(EventHandler eh, eventType t, bool add)
        {
            // Handlers attach to the calling context's Client entry. A context that is not
            // registered has its add or remove ignored.
            Client c = (Client)m_clients[GetClientContext()];
            if (null == c)
                return;

            switch (t)
            {
                case eventType.BeginNotify:
                    if(add)
                    {
                        c.BeginNotify = (EventHandler)Delegate.Combine(c.BeginNotify, eh);
                    }
                    else
                    {
                        c.BeginNotify = (EventHandler)Delegate.Remove(c.BeginNotify, eh);
                    }
                    break;

                case eventType.EndNotify:

                    if(add)
                    {
                        c.EndNotify = (EventHandler)Delegate.Combine(c.EndNotify, eh);
                    }
                    else
                    {
                        c.EndNotify = (EventHandler)Delegate.Remove(c.EndNotify, eh);
                    }
                    break;
            }
        }

        void FireEndNotifies()
        {
            // All clients receive the same args with null user data and SetFirstTime.
            ClientNotifyArgs e = new ClientNotifyArgs(m_transactionClientContext, null,
                SetVal.SetFirstTime, m_transactionId,  (SaveSubset.None != m_restoreInProgress));

            foreach (DictionaryEntry de in m_clients)
            {
                Client c = (Client)de.Value;

                if (null == c)
                    continue;

                // Only clients that received BeginNotify in this transaction get EndNotify, which
                // keeps the two events paired.
                if (c.Notified)
                {
                    if(c.EndNotify != null)
                    {
                        asyncInvoke(c.Delegator, c.EndNotify, new object[] { this, e });
                    }

                    c.Notified = false;
                }
            }
        }

        public void RegisterForNotifies()
        {
            RegisterForNotifies(GetClientContext());
        }


        /// <summary>
        /// Register a client context to receive notification about ISDB changes (via event stub)
        /// </summary>
        public void RegisterForNotifies(ClientContext context)
        {
            try
            {
                // The lock is taken for the calling context, which can differ from the context
                // being registered.
                if (!_Lock(GetClientContext()))
                    throw new InvalidOperationException("Cant get a lock for ISDB");

                STADelegator sd = context.Delegator;			
                if (sd == null)
                    throw new InvalidOperationException("Have you called ClientContext.Initialize()?");

                // Registering the same context again keeps its existing Client and the handlers
                // attached to it.
                if(!m_clients.Contains(context))
                {
                    m_clients.Add(context, new Client(sd));
                }
            }
            finally
            {
                _Unlock();
            }
        }

        public void UnregisterForNotifies()
        {
            UnregisterForNotifies(GetClientContext());
        }

        /// <summary>
        /// Unregister a client context from getting notified about ISDB changes
        /// </summary>
        public void UnregisterForNotifies(ClientContext context)
        {
            // Remove the delegate stub and the client context from the m_client hashtable
            // this causes the client to no longer be notified about changes in the ISDB.
            try
            {
                if (!_Lock(GetClientContext()))
                    throw new InvalidOperationException();

                if (m_clients.Contains(context))
                {
                    m_clients.Remove(context);
                }
            }
            finally
            {
                _Unlock();
            }
        }

        ClientContext GetClientContext()
        {
            return ClientContext.ClientID;
        }
        #endregion

        bool _Lock(object cookie)
        {
            m_lock.Enter(cookie);
            return true;
        }

        void _Unlock()
        {
            m_lock.Leave();
        }

        void BeginExplicitTransaction()
        {
            _BeginTransaction();
        }
        
        void EndExplicitTransaction()
        {
            _EndTransaction();
        }

        void _BeginTransaction()
        {
            // Level counts nesting across implicit and explicit transactions alike. The id
            // advances once per outermost transaction, for example three nested begins give levels
            // 1 to 3 and one id.
            m_transactionLevel++;

            // if the transaction level changes from 0 -> 1, that means we have entered
            // the first begin transaction -- reset the following member variables, etc.
            if (1 == m_transactionLevel)
            {
                NumberNotifiedCells = 0;
                NumberChangedCells = 0;
                m_lastSet = null;
                m_transactionId++;
            }
        }

        void _EndTransaction()
        {
            // The flush happens only as the outermost level closes: deferred constraints first,
            // then client notifications, then EndNotify.
            try
            {
                if (1 == m_transactionLevel)
                {
                    // need to save this off in case the context has changed
                    m_transactionClientContext = GetClientContext();

                    SuspendConstraintResolution = false;

                    // confirm that notifications have finished.
                    NotifyListForConstraints.NotifyDeferredCells();

                    // notify all subscribers about changed cells (events)
                    NotifyListForClients.Notify();

                    FireEndNotifies();

                    // reset last set cell
                    m_lastSet = null;
                    m_restoreInProgress = SaveSubset.None;
                    m_defaulting = false;
                }
            }
            finally
            {
                // The level never goes below 0, so an extra End does nothing instead of corrupting the
                // count.
                if (m_transactionLevel > 0)
                {
                    m_transactionLevel--;
                }
            }
        }

        void EndTransaction()
        {
            try
            {
                object cookie = GetClientContext();
                if (!_Lock(cookie))
                    throw new InvalidOperationException();

                EndExplicitTransaction();

                if (0 == m_transactionLevel)
                {
                    m_lock.UnReserve(cookie);
                }
            }
            finally
            {
                _Unlock();
            }
        }

        void EndImplicitTransaction()
        {
            try
            {
                _EndTransaction();
            }
            finally
            {
                // Releases the lock taken in BeginImplicitTransaction.
                _Unlock();
            }
        }
        #endregion
        #region implicit transaction object
        /// <summary>
        /// This object implements:
        ///  -- ITransaction
        ///  -- IDisposable (the Dispose Pattern)
        /// 
        /// It is used in implicit transactions:
        /// -- supports IDisposable: a using( )... expression can be used to end the transaction
        /// -- transaction ends when: Dispose() or End() is called
        /// </summary>
        public class ImplicitTransaction : RemotableObject, ITransaction, IDisposable
        {
            InstrumentStateDatabase m_db = null;

            public ImplicitTransaction(InstrumentStateDatabase db)
            {
                m_db = db;
            }

            #region IImplicitTransaction Members

            public void End()
            {
                m_db.EndImplicitTransaction();
            }

            #endregion

            #region IDisposable Members
            /// <summary>
            /// Dispose and End each end one level, so calling both, or using it in a using block
            /// and also calling End, ends two levels.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();

                m_db.EndImplicitTransaction();
            }

            #endregion
        }
        #endregion

        #region explicit transaction object
        /// <summary>
        /// This object implements:
        /// -- IDisposable (the Dispose Pattern)
        /// 
        /// It is used in explicit pair transactions. 
        /// -- supports IDisposable: a using( )... expression can be used to end the transaction
        /// -- transaction ends when: Dispose() or End() is called
        /// </summary>
        public class ExplicitTransaction : RemotableObject, ITransaction, IDisposable
        {
            InstrumentStateDatabase m_db = null;

            public ExplicitTransaction(InstrumentStateDatabase db)
            {
                m_db = db;
            }

            #region IExplicitTransaction Members

            public void End()
            {
                m_db.EndTransaction();
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Dispose and End each call EndTransaction, so use only one of them.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();

                m_db.EndTransaction();
            }

            #endregion
        }
        #endregion
    }
    #endregion
}
