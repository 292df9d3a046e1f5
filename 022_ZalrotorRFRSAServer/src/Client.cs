/*
 * Holds one notification subscriber's state for the state database: the delegator its handlers are
 * invoked through, its optional begin and end handlers, and a flag telling whether it has already
 * received a begin notification.
 */
using System;

namespace Zalrotor.RF.RSA.Server
{
	using Zalrotor.RF.RSA.Shared;
										
	internal class Client
	{
		STADelegator m_delegator = null;
		/// <summary>
		/// Set true when BeginNotify first fires in a transaction and cleared when EndNotify fires,
		/// so a client gets at most one begin per transaction.
		/// </summary>
		bool m_notified;

        private EventHandler m_beginNotifyHandler;
        private EventHandler m_endNotifyHandler;
        
        public Client(STADelegator d)
		{
			m_notified = false;
            m_beginNotifyHandler = null;
            m_endNotifyHandler = null;

			m_delegator = d;
	    }

		public bool Notified
		{
			get
			{ 
				return m_notified;
			}
			set
			{ 
				m_notified = value;
			} 
		}

        public EventHandler BeginNotify
        {
            get
            {
                return m_beginNotifyHandler;
            }

            set
            {
                m_beginNotifyHandler = value;
            }
        }

        public EventHandler EndNotify
        {
            get
            {
                return m_endNotifyHandler;
            }

            set
            {
                m_endNotifyHandler = value;
            }
        }

		public STADelegator Delegator
		{
			get
			{
				return m_delegator;
			}

			set
			{
				m_delegator = value;
			}
		}
	}
}
