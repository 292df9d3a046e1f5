using System;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    ///<summary>Data structure template is ClientID -> EventHandlers</summary>
    ///<exclude />
	class ClientHandlers : System.Collections.IEnumerable
	{
        /// <summary>
        /// Keys are client IDs and each value is that client's EventHandlers. ListDictionary
        /// searches linearly, so lookups slow down as the number of clients grows.
        /// </summary>
        private ListDictionary m_list;

		///<exclude />
        public ClientHandlers()
        {
            m_list = new ListDictionary();
        }

		///<exclude />
        public int Count
        {
            get
            {
                return m_list.Count;
            }
        }

		///<exclude />
        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

		///<exclude />
        public EventHandlers GetClientHandlers(System.Object clientID)
        {
            // This never returns null. The first request for an unknown client stores and returns
            // an empty EventHandlers, so asking for a client adds it even if nothing is ever
            // registered.
            if (m_list.Contains(clientID))
            {
                return (EventHandlers)m_list[clientID];
            }
            else
            {
                EventHandlers ehs = new EventHandlers();
                m_list[clientID] = ehs;
                return ehs;
            }
        }

		///<exclude />
        public System.Collections.ICollection ClientIDs
        {
            get
            {
                return m_list.Keys;
            }
        }

		///<exclude />
        public void Remove(object clientID)
        {
            // Removing a client ID that is not present does nothing.
            m_list.Remove(clientID);
        }

	}

    ///<summary>Data structure template is ChangeReason -> EventHandler</summary>
    ///<exclude />
	class EventHandlers : System.Collections.IEnumerable
	{
        /// <summary>
        /// Keys are ChangeReason values and each value is one combined multicast EventHandler.
        /// </summary>
        private ListDictionary m_list;

		///<summary>Instantiate new EventHandlers</summary>
		///<exclude />
        public EventHandlers()
        {
            m_list = new ListDictionary();
        }

        ///<summary>The count of event handlers. </summary>
		///<exclude />
        public int Count
        {
            get
            {
                return m_list.Count;
            }
        }

        ///<summary>Enumerator for the event handlers in the collection. </summary>
        ///<exclude />
        public System.Collections.IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        ///<summary>Get a cell's add, remove or value change event handler.</summary>
        ///<param name="reason">Indicates what type of change (add, remove, value) has occurred</param>
        ///<exclude />
        public System.EventHandler GetEventHandler(ChangeReason reason)
        {
            // Returns null when no handler is registered for the reason.
            return (System.EventHandler)m_list[reason];
        }

        ///<summary>Add to a cell's add, remove, value change events.</summary>
        ///<exclude />
        public void AddToEventHandler(ChangeReason reason, System.EventHandler handler)
        {
            if (m_list.Contains(reason))
            {
                // The new handler is combined into the existing multicast delegate, so adding the
                // same handler twice makes it run twice.
                m_list[reason] = (System.EventHandler)m_list[reason] + handler;
            }
            else
            {
                m_list[reason] = handler;
            }
        }

        ///<summary>Remove from a cell's add, remove, value change events.</summary>
        ///<exclude />
        public bool RemoveFromEventHandler(ChangeReason reason, System.EventHandler handler)
        {
            EventHandler eh = (System.EventHandler)m_list[reason];
            if (eh != null)
            {
                // Delegate subtraction removes only the last matching occurrence. The result is
                // null once no handlers remain, and then the key is dropped so ChangeReasons lists
                // only reasons that still have handlers.
                eh -= handler;
                if (eh == null)
                {
                    m_list.Remove(reason);
                }
                else
                {
                    m_list[reason] = eh;
                }
            }
            // Returns false when no reason has any handler left, which tells the caller this
            // client's entry has become empty.
            return (m_list.Count > 0);
        }

        ///<summary>Returns collection of change reasons. Change reasons are Min/Max, StringStateChanged, ValueChanged, etc.</summary>
        ///<exclude />
        public System.Collections.ICollection ChangeReasons
        {
            get
            {
                return m_list.Keys;
            }
        }


	}
}
