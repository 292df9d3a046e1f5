using System;
using System.IO;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// This class implements a notification mechanism for cells.
    /// </summary>
    public class ConstraintNotifyList : IDisposable
    {
        /// <summary>
        /// The constructor for the ConstraintNotifyList makes the ConstraintNotifyList for 
        /// this cell. This class is designed to assist with the notification of constraints
        /// in a cell.
        /// </summary>
        /// <param name="db"> The ISDB that this cell should notify all those
        /// cells interested in changed information.</param>
        public ConstraintNotifyList(InstrumentStateDatabase db)
        {
            // Defaults are immediate notification with NotifyPriority.CutoffPriority as the
            // cutoff.
            Initialize(db, NotifyPolicy.NotifyImmediate, NotifyPriority.CutoffPriority);
        }

        /// <summary>
        /// The constructor for the ConstraintNotifyList makes the ConstraintNotifyList for 
        /// this cell. This class is designed to assist with the notification of constraints
        /// in a cell.
        /// </summary>
        /// <param name="db"> The ISDB that this cell should notify all those
        /// cells interested in changed information.</param>
        /// <param name="policy">The notify policy to be used while notifying cells.</param>
        /// <param name="priority">The priority cut off value. Only cells with a priority greater 
        /// than or equal to this value will be notified when the Notify method is invoked.</param>
        public ConstraintNotifyList(InstrumentStateDatabase db, NotifyPolicy policy, NotifyPriority priority)
        {
            Initialize(db, policy, priority);
        }

        /// <summary>
        /// SuspendNotification if true stops the Notify method from doing anything, false allows notifications.
        /// </summary>
        public bool SuspendNotification
        {
            // While suspended, Notify, NotifyImmediateCells and NotifyDeferredCells return at
            // once. Queued entries stay in the list for a later call.
            get { return m_suspendNotify; }
            set { m_suspendNotify = value; }
        }

        /// <summary>
        /// Returns NotifyInfos, the list that keeps track of the cells to be notified, their priority, and their associated ChangedLists.
        /// </summary>
        public NotifyInfos GetNotifyList()
        {
            // Returns the live list rather than a copy, so changing it changes this object.
            return m_notifyList;
        }

        /// <summary>
        /// Adds each cell of the list to the notify list, recording the change of the changed cell.
        /// </summary>
        public void Add(List<Cell> list, Cell changedCell, object userData, ChangeReason changeReason)
        {
            if (list != null)
            {
                foreach (Cell c in list)
                {
                    Add(c, changedCell, userData, changeReason);
                }
            }
        }

        /// <summary>
        /// Adds a cell to the notify list in priority order, recording the change of the changed cell.
        /// </summary>
        public void Add(Cell notifyCell, Cell changedCell, object userData, ChangeReason changeReason)
        {
            // The list stays sorted by descending ConstraintPriority, and each cell appears at
            // most once. A repeat Add appends to that cell's existing changed list. A new cell
            // goes before the first strictly lower priority, so equal priorities keep arrival
            // order. For example, with priorities 5, 3, 3, a new cell of priority 4 lands at index
            // 1 and one of priority 3 lands at the end.
            int i;
            for (i = 0; i < m_notifyList.Count; i++)
            {
                NotifyInfo info = m_notifyList[i];
                if (info.NotifyCell == notifyCell)
                {
                    info.GetChangedList().Add(changedCell, userData, changeReason);
                    return;
                }

                if (notifyCell.ConstraintPriority > info.NotifyCell.ConstraintPriority)
                {
                    NotifyInfo newInfo = m_notifyList.Insert(i, ISDB, notifyCell);
                    newInfo.GetChangedList().Add(changedCell, userData, changeReason);
                    return;
                }
            }

            NotifyInfo lastInfo = m_notifyList.Add(ISDB, notifyCell);
            lastInfo.GetChangedList().Add(changedCell, userData, changeReason);
        }

        /// <summary>
        /// Removes a cell from the notify list and from the changed lists of all remaining entries.
        /// </summary>
        public void Remove(Cell cell)
        {
            // Drops the cell's own entry and also removes it as a changed cell from every
            // remaining entry.
            int i;
            for (i = 0; i < m_notifyList.Count; i++)
            {
                NotifyInfo info = m_notifyList[i];
                if (info.NotifyCell == cell)
                {
                    m_notifyList.Remove(i);
                    break;
                }
            }

            foreach (NotifyInfo info in m_notifyList)
            {
                info.GetChangedList().Remove(cell);
            }
        }

        /// <summary>
        /// This method merges the ConstraintNotifyList into this list
        /// </summary>
        public void Merge(ConstraintNotifyList addList)
        {
            // Entries are merged with the same ordering and no-duplicate rules as Add. addList is
            // read but not emptied.
            NotifyInfos nis = addList.GetNotifyList();
            foreach (NotifyInfo info in nis)
            {
                int i;
                NotifyInfo addInfo = null;
                for (i = 0; i < m_notifyList.Count; i++)
                {
                    NotifyInfo existingInfo = m_notifyList[i];
                    if (existingInfo.NotifyCell == info.NotifyCell)
                    {
                        addInfo = existingInfo;  // found a match
                        break;
                    }

                    // need to do a sorted insert
                    if (info.NotifyCell.ConstraintPriority > existingInfo.NotifyCell.ConstraintPriority)
                    {
                        addInfo = m_notifyList.Insert(i, ISDB, info.NotifyCell);
                        break;
                    }
                }

                // didn't find a match; put this one at end
                if (addInfo == null)
                {
                    addInfo = m_notifyList.Add(ISDB, info.NotifyCell);
                }

                ConstraintChangedList changedList = info.GetChangedList();
                foreach (ChangeInfo changeInfo in changedList)
                {
                    addInfo.GetChangedList().Add(changeInfo.ChangedCell, changeInfo.UserData, changeInfo.ChangeReason);
                }
            }
        }

        /// <summary>
        /// This method will notify all cells in the InterestedList on the stored ChangedList.
        /// </summary>
        public void Notify()
        {
            // don't reenter or deactivate if suspended
            if (m_notifying || m_suspendNotify)
                return;

            m_notifying = true;

            // Execute the notification policy.
            switch (m_notifyPolicy)
            {
                // NotifyImmediate(true) stops at the first cell below the cutoff and leaves
                // lower-priority entries queued. NotifyAll then runs a pass that ignores the
                // cutoff and empties the list. NotifyNone leaves everything for
                // NotifyImmediateCells or NotifyDeferredCells.
                case NotifyPolicy.NotifyImmediate:
                    NotifyImmediate(true);
                    break;
                case NotifyPolicy.NotifyAll:
                    NotifyImmediate(true);
                    NotifyImmediate(false);
                    break;
                case NotifyPolicy.NotifyNone:
                    // Don't notify here. Notification will be done explicitly.
                    break;
            }

            m_notifying = false;
        }

        ///<summary>Notify only the cells at or above the cutoff priority.</summary>
        public void NotifyImmediateCells()
        {
            // don't reenter or deactivate if suspended
            if (m_notifying || m_suspendNotify)
                return;

            m_notifying = true;
            NotifyImmediate(true);
            m_notifying = false;
        }

        ///<summary>Notify all remaining cells, regardless of priority.</summary>
        public void NotifyDeferredCells()
        {
            // don't reenter or deactivate if suspended
            if (m_notifying || m_suspendNotify)
                return;

            m_notifying = true;
            NotifyImmediate(false);
            m_notifying = false;
        }

        ///<summary>Dump a cell's notification list to the specified text file.</summary>
        /// <param name="o">text file to place debug information</param>
        public void Dump(StreamWriter o)
        {
            o.WriteLine("NotifyList: ");

            foreach (NotifyInfo info in m_notifyList)
            {
                o.WriteLine(" {0}", info.NotifyCell.Name);
                o.WriteLine("{0,10}", string.Empty);
                info.GetChangedList().Dump(o);
                o.WriteLine(string.Empty);
            }

            o.WriteLine(string.Empty);
        }

        ///<summary>Reference to the ISDB object.</summary>
        protected InstrumentStateDatabase ISDB
        {
            get { return m_isdb; }
        }

        /// <summary>
        /// This method iterates through the notify list, making a call to
        /// Update for each of the cells in it.
        /// </summary>
        /// <param name="immediate">If the notify has begun due to a request for immediate
        /// notification a TRUE value is delivered. </param>
        protected void NotifyImmediate(bool immediate)
        {
            // The loop always works on index 0, which holds the highest remaining priority.
            // Entries appended while an Update runs are picked up by this same loop.
            while (m_notifyList.Count > 0)
            {
                NotifyInfo info = m_notifyList[0];
                // Test for cutoff based upon cut off priority and the expected result
                // for this function.
                if (immediate && info.NotifyCell.ConstraintPriority < m_cutoffPriority)
                {
                    // The remaining items are dealt with by a later deferred notification.
                    return;
                }

                // The following 'Update' could recursively cause notification!
                ConstraintChangedList notifyChanges = info.GetChangedList();
                // For the duration of Update, the database's current changed list is swapped for
                // this cell's, so the cell sees what changed. The previous list is restored
                // afterwards, which keeps nested notifications from overwriting the outer one.
                ConstraintChangedList oldNotifyChanges = ISDB.SetConstraintChangedList(notifyChanges);
                ISDB.IncNotifiedCells();
                // An exception from one cell's Update is discarded so the remaining cells are
                // still notified.
                try
                {
                    info.NotifyCell.Update();
                }
                catch (Exception)
                {
                }

                ISDB.SetConstraintChangedList(oldNotifyChanges);
                // Removing the entry clears the NotifyInfo and returns it to the free pool for
                // reuse.
                for (int i = 0; i < m_notifyList.Count; i++)
                {
                    if (m_notifyList[i] == info)
                    {
                        m_notifyList.Remove(i);
                        break;
                    }
                }
            }
        }

        private void Initialize(InstrumentStateDatabase db, NotifyPolicy policy, NotifyPriority cutoffPriority)
        {
            m_notifyPolicy = policy;
            m_cutoffPriority = cutoffPriority;
            m_isdb = db;
            m_notifying = false;
            m_notifyList = new NotifyInfos();
        }

        private static string s_addingCell = "Adding cell {0} to Notify list";
        private static string s_immediateCellFound = "WARNING::ConstraintNotifyList::NotifyDeferredCells::Immediate cell found!!";
        private static string s_callingUpdate = "Calling update on {0}";

        private NotifyPolicy m_notifyPolicy;	//Indicates when cells should be notified.
        private NotifyPriority m_cutoffPriority;		//Indicates what cutoff value should be used while notifying.
        private bool m_notifying;			//Flag used to toggle the notifying bit.
        private NotifyInfos m_notifyList;
        private InstrumentStateDatabase m_isdb;
        private bool m_suspendNotify = false;

        /// <exclude />
        public void Dispose()
        {
            // Disposing moves every queued entry to the pool, so pending notifications are
            // dropped.
            if (m_notifyList != null)
                m_notifyList.Dispose();
        }
    }
}
