using System;
using System.Collections;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Stack of ConstraintNotifyList objects.
    /// </summary>
    public class ConstraintNotifyLists : IEnumerable, IDisposable
    {
        /// <summary>
        /// Contains all the ConstraintNotifyList in this collection.
        /// </summary>
        private Stack m_lists;

        public ConstraintNotifyLists()
        {
            // LIFO order matches the subtransaction nesting in InstrumentStateDatabase.
            m_lists = new Stack();
        }

        /// <summary>
        /// Add to this collection.
        /// </summary>
        public void Push(ConstraintNotifyList list)
        {
            m_lists.Push(list);
        }

        /// <summary>
        /// Remove and return the most recently added list in this collection.
        /// </summary>
        public ConstraintNotifyList Pop()
        {
            // Throws InvalidOperationException when empty. Callers must pair each Pop with an
            // earlier Push.
            return (ConstraintNotifyList)m_lists.Pop();
        }

        /// <summary>
        /// Returns the number of lists in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return m_lists.Count;
            }
        }

        /// <summary>
        /// Clear the collection.
        /// </summary>
        public void RemoveAll()
        {
            m_lists.Clear();
        }

        // IEnumerable Methods
        /// <summary>
        /// Return an enumerator for this collection. Implements IEnumerable.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Enumerates from the most recently pushed list down to the oldest.
            return m_lists.GetEnumerator();
        }

        // IDisposable Methods
        /// <summary>
        /// Call this method to release resources just before dereferencing this object.
        /// </summary>
        public void Dispose()
        {
            // Only clears the stack. The lists themselves are not disposed.
            RemoveAll();
        }
    }

    /// <summary>
    /// Stack of ClientNotifyList objects.
    /// </summary>
    public class ClientNotifyLists : IEnumerable, IDisposable
    {
        /// <summary>
        /// Contains all the ClientNotifyList in this collection.
        /// </summary>
        private Stack m_lists;

        public ClientNotifyLists()
        {
            // LIFO, pushed and popped in step with ConstraintNotifyLists.
            m_lists = new Stack();
        }

        /// <summary>
        /// Add to this collection.
        /// </summary>
        public void Push(ClientNotifyList list)
        {
            m_lists.Push(list);
        }

        /// <summary>
        /// Remove and return the most recently added list in this collection.
        /// </summary>
        public ClientNotifyList Pop()
        {
            // Throws InvalidOperationException when empty, so Pop never returns null for a missing
            // entry.
            return (ClientNotifyList)m_lists.Pop();
        }

        /// <summary>
        /// Returns the number of lists in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return m_lists.Count;
            }
        }

        /// <summary>
        /// Clear the collection.
        /// </summary>
        public void RemoveAll()
        {
            m_lists.Clear();
        }

        // IEnumerable Methods
        /// <summary>
        /// Return an enumerator for this collection. Implements IEnumerable.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return m_lists.GetEnumerator();
        }

        // IDisposable Methods
        /// <summary>
        /// Call this method to release resources just before dereferencing this object.
        /// </summary>
        public void Dispose()
        {
            // Only clears the stack. The lists are not disposed.
            RemoveAll();
        }
    }
}
