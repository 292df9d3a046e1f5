using System;
using System.Threading;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A re-entrant lock that one client context can reserve.  While it is reserved, only that
    /// context enters; the others wait until the reservation ends.
    /// </summary>
    public class ReservableLock
    {
        object m_sync = new object();
        bool m_reserved = false;
        object m_reservedBy = null;

        /// <summary>
        /// Takes the lock for the context, waiting while another context holds the reservation.
        /// </summary>
        public void Enter(object cookie)
        {
            Monitor.Enter(m_sync);
            while (m_reserved && !object.Equals(m_reservedBy, cookie))
            {
                Monitor.Wait(m_sync);
            }
        }

        public void Leave()
        {
            Monitor.Exit(m_sync);
        }

        /// <summary>
        /// Reserves the lock for the context; called with the lock held.
        /// </summary>
        public void Reserve(object cookie)
        {
            lock (m_sync)
            {
                m_reserved = true;
                m_reservedBy = cookie;
            }
        }

        /// <summary>
        /// Ends the context's reservation and lets waiting contexts in.
        /// </summary>
        public void UnReserve(object cookie)
        {
            lock (m_sync)
            {
                if (m_reserved && object.Equals(m_reservedBy, cookie))
                {
                    m_reserved = false;
                    m_reservedBy = null;
                    Monitor.PulseAll(m_sync);
                }
            }
        }

        public bool ReservedBy(object cookie)
        {
            lock (m_sync)
            {
                return m_reserved && object.Equals(m_reservedBy, cookie);
            }
        }
    }
}
