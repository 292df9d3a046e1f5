/*
 * Keeps an ordered list of cell change records and recycles the record objects through a free
 * pool. The four-argument Add and Insert take a pooled ChangeInfo when one is free and otherwise
 * construct a new one. Remove, RemoveAll and Dispose clear each removed entry and return it to
 * that pool. A caller that keeps a reference to an entry after it is removed will see it emptied,
 * and later overwritten by a new change.
 */
using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;
using System.Collections;
namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// One change record: the cell that changed, caller data, the reason and a SetVal, which starts
    /// as Invalid when the record is built directly.
    /// </summary>
    public class ChangeInfo
    {
        private Cell m_changedCell;
        private object m_userData;
        private ChangeReason m_changeReason;
        private SetVal m_setVal;

        #region Constructor
        public ChangeInfo(Cell c, object userData, ChangeReason reason)
        {
            m_changedCell = c;
            m_userData = userData;
            m_changeReason = reason;
            m_setVal = SetVal.Invalid;
        }
        #endregion

        #region Properties
        public Cell ChangedCell
        {
            get { return m_changedCell; }
            set { m_changedCell = value; }
        }
        public object UserData
        {
            get { return m_userData; }
            set { m_userData = value; }
        }
        public ChangeReason ChangeReason
        {
            get { return m_changeReason; }
            set { m_changeReason = value; }
        }
        public SetVal SetVal
        {
            get { return m_setVal; }
            set { m_setVal = value; }
        }
        #endregion

        /// <summary>
        /// Drops the cell and user data references so a pooled record holds neither; ChangeReason
        /// and SetVal keep their old values until getInfo overwrites them.
        /// </summary>
        public void Clear()
        {
            m_changedCell = null;
            m_userData = null;            
        }
    }

    public class ChangeInfos : IEnumerable, IDisposable
    {
        /// <summary>
        /// Live entries, in order.
        /// </summary>
        List<ChangeInfo> m_list;
        /// <summary>
        /// Records removed from m_list, waiting to be handed out again by getInfo.
        /// </summary>
        List<ChangeInfo> m_unused;

        #region Constructor
        public ChangeInfos()
        {
            m_list = new List<ChangeInfo>();
            m_unused = new List<ChangeInfo>();
        }
        #endregion

        #region Mutators
        /// <summary>
        /// Adds the given record as is, without drawing from the pool; it still joins the pool if
        /// it is later removed.
        /// </summary>
        public void Add(ChangeInfo info)
        {
            m_list.Add(info);
        }
        public void Add(Cell c, object userData, ChangeReason reason, SetVal val)
        {
            ChangeInfo info = getInfo(c, userData, reason,val);
            m_list.Add(info);
        }
        public void Insert(int index, ChangeInfo info)
        {
            m_list.Insert(index, info);
        }
        public void Insert(int index, Cell c, object userData, ChangeReason reason, SetVal val)
        {
            ChangeInfo info = getInfo(c, userData, reason, val);
            m_list.Insert(index, info);
        }
        /// <summary>
        /// Example: removing index 2 of [a,b,c,d] leaves [a,b,d] and puts c, cleared, at the end of
        /// the pool.
        /// </summary>
        public void Remove(int index)
        {
            ChangeInfo info = m_list[index];
            m_list.RemoveAt(index);
            info.Clear();
            m_unused.Add(info);
        }

        #endregion

        #region Properties
        public int Count
        {
            get { return m_list.Count; }
        }
        #endregion

        #region Methods
        public void RemoveAll()
        {
            // The count is taken once and index 0 is removed that many times; each removal shifts
            // the rest down, so the list ends empty and every record ends in the pool.
            for (int count = m_list.Count, i = 0; i < count; i++)
            {
                Remove(0);
            }
        }
        public bool Contains(ChangeInfo info)
        {
            return m_list.Contains(info);
        }
        #endregion

        #region IEnumerable Interfaces
        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
        #endregion

        #region Indexer
        public ChangeInfo this[int pos]
        {
            get
            {
                // The getter throws IndexOutOfRangeException itself, while the setter leaves a bad
                // index to List, which throws ArgumentOutOfRangeException.
                if (pos >= 0 && pos < m_list.Count)
                {
                    return m_list[pos];
                }

                throw new IndexOutOfRangeException();
            }
            set
            {
                m_list[pos] = value;
            }
        }
        #endregion
        #region Helper methods
        /// <summary>
        /// Reuses the oldest pooled record (index 0) when the pool is not empty and resets its
        /// cell, data and reason; either way SetVal is set last, so a fresh record's Invalid
        /// default is replaced too.
        /// </summary>
        private ChangeInfo getInfo(Cell cell, object userData, ChangeReason reason, SetVal val)
        {
            ChangeInfo info = null;
            if (m_unused.Count != 0)
            {
                info = m_unused[0];
                m_unused.RemoveAt(0);

                info.ChangedCell = cell;
                info.UserData = userData;
                info.ChangeReason = reason;
            }
            else
            {
                info = new ChangeInfo(cell, userData, reason);
            }

            info.SetVal = val;
            return info;
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Empties the list into the pool; the pooled records stay held by this object.
        /// </summary>
        public void Dispose()
        {
            RemoveAll();
        }

        #endregion
    }
}
