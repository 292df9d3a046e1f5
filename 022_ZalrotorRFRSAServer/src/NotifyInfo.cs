using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// This class implements the construct that allows us to remember which 
    /// cells need to be notified and how.
    /// </summary>
    public class NotifyInfo
    {
        /// <summary>
        /// Pairs the cell to be updated with the changes it is told about.
        /// </summary>
        private Cell m_cell;
        private ConstraintChangedList m_changedList;
        private InstrumentStateDatabase m_isdb;

        /// <summary>
        /// Constructor which takes a parent database.  This is required to create the changed list.
        /// </summary>
        public NotifyInfo(InstrumentStateDatabase db)
        {
            m_isdb = db;
            // The changed list is created once and kept for the object's whole life, including
            // reuse from the free pool.
            m_changedList = new ConstraintChangedList(ISDB);
        }

        /// <summary>
        /// This property is the cell that must be notified.
        /// </summary>
        public Cell NotifyCell
        {
            get
            {
                return m_cell;
            }

            set
            {
                m_cell = value;
            }
        }

        ///<summary>Release the cell for garbage collection.</summary>
        public void Clear()
        {
            // Clear leaves the object reusable: the changed list is emptied but kept, and getInfo
            // sets ISDB again before the object is reused.
            m_cell = null;
            m_changedList.RemoveAll();
            m_isdb = null;
        }

        /// <summary>Returns the list of changes the cell is notified about.</summary>
        public ConstraintChangedList GetChangedList()
        {
            // Returns the live list, not a copy.
            return m_changedList;
        }

        ///<summary>Associate database for the lifetime of this object.</summary>
        public InstrumentStateDatabase ISDB
        {
            get
            {
                return m_isdb;
            }
            set
            {
                m_isdb = value;
            }
        }
    }

    ///<exclude />
    public class NotifyInfos : System.Collections.IEnumerable, IDisposable
    {
        /// <summary>
        /// This is the list as a whole. It has been designed to store cells in
        /// a priority sorted fashion.
        /// </summary>
        private List<NotifyInfo> m_list;

        /// <summary>
        /// This is a temporary 'free' list of NotifyInfo objects. When a NotifyInfo
        /// object is "removed" from m_list, it is cleared and added to the free list.
        /// This is intended to minimize the amount of allocation/deallocation done
        /// when frequently changing cells with dependencies (e.g,. as the Frequency
        /// Span is changed, other cells need to be notified; when the user 
        /// continues to turn the knob, the same notifications need to occur over
        /// and over again; this control should be involved Very Fast for obvious
        /// reasons.
        /// </summary>
        private List<NotifyInfo> m_unused;

        ///<summary>A NotifyInfos constructor</summary>
        public NotifyInfos()
        {
            m_list = new List<NotifyInfo>();
            m_unused = new List<NotifyInfo>();
        }

        /// <summary>
        /// Add a new NotifyInfo object to the this collection.
        /// </summary>
        public void Add(NotifyInfo info)
        {
            // Appends without regard to priority. Callers must keep the descending order that
            // ConstraintNotifyList relies on, and the same applies to Insert(int, NotifyInfo).
            m_list.Add(info);
        }

        /// <summary>
        /// Add a new NotifyInfo object to the this collection. It will either create
        /// a new object or use a previously allocated object, if available.
        /// </summary>
        public NotifyInfo Add(InstrumentStateDatabase db, Cell cell)
        {
            NotifyInfo info = getInfo(db, cell);
            m_list.Add(info);
            return info;
        }

        /// <summary>
        /// Insert an existing NotifyInfo object into position "index".
        /// </summary>
        public void Insert(int index, NotifyInfo info)
        {
            m_list.Insert(index, info);
        }

        ///<summary>Insert a new NotifyInfo object into position "index".</summary>
        public NotifyInfo Insert(int index, InstrumentStateDatabase db, Cell cell)
        {
            NotifyInfo info = getInfo(db, cell);
            m_list.Insert(index, info);
            return info;
        }

        ///<summary>Remove a NotifyInfo object from this collection by index.</summary>
        public void Remove(int index)
        {
            // A removed entry is cleared before pooling. Anyone still holding it sees a null cell
            // and no changes, and the same object may later return for a different cell.
            NotifyInfo info = m_list[index];
            m_list.RemoveAt(index);
            info.Clear();
            m_unused.Add(info);
        }

        ///<summary>Return the current count of NotifyInfo objects in this collection.</summary>
        public int Count
        {
            get
            {
                return m_list.Count;
            }
        }

        ///<summary>Remove all NotifyInfo objects from this collection.</summary>
        public void RemoveAll()
        {
            // The count is captured first because each Remove(0) shrinks the list.
            int maxItems = m_list.Count;
            for (int i = 0; i < maxItems; i++)
                Remove(0);
        }

        ///<summary>Check to see if this collection contains a specified NotifyInfo object.</summary>
        ///<param name="info">NotifyInfo object see if found</param>
        ///<returns>True if found, False is not.</returns>
        ///<exclude />
        public bool Contains(NotifyInfo info)
        {
            return m_list.Contains(info);
        }


        /// <exclude />
        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        /// <exclude />
        public NotifyInfo this[int pos]
        {
            get
            {
                // The getter throws IndexOutOfRangeException for a bad index. The setter replaces
                // an entry without clearing or pooling the old one.
                if ((pos >= 0) && (pos < m_list.Count))
                {
                    return m_list[pos];
                }
                else
                {
                    throw new IndexOutOfRangeException();
                }
            }
            set
            {
                m_list[pos] = value;
            }
        }

        private NotifyInfo getInfo(InstrumentStateDatabase db, Cell cell)
        {
            NotifyInfo info = null;
            // Reuses the first pooled object when there is one. Every object is either in the list
            // or in the pool, so the pool never exceeds the largest size the list has reached.
            if (m_unused.Count != 0)
            {
                info = m_unused[0];
                m_unused.RemoveAt(0);
                info.ISDB = db;
            }
            else
            {
                info = new NotifyInfo(db);
            }
            info.NotifyCell = cell;
            return info;
        }

        /// <exclude />
        public void Dispose()
        {
            this.RemoveAll();
        }
    }
}
