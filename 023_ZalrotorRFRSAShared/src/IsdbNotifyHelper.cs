using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Keeps the event subscriptions that an owner makes on parameters (cells) so that they can be
	/// initialized and torn down together. A subscription names the event it attaches to
	/// ("ValueChanged" when no name is given); one asked to initialize calls its handler once with
	/// the parameter when Initialize is called. Dispose removes every subscription.
	/// </summary>
	public class IsdbNotifyHelper : RemotableObject
	{
		/// <summary>
		/// The event a subscription attaches to when the caller names none.
		/// </summary>
		public const string DefaultEventName = "ValueChanged";

		/// <summary>
		/// One subscription: the object, its event, the handler, and whether Initialize calls the handler.
		/// </summary>
		private class NotifyHandler : IDelayedSubscription
		{
			private IsdbNotifyHelper m_parent;
			private object m_target;
			private EventInfo m_event;
			private EventHandler m_handler;
			private bool m_initialize;
			private bool m_subscribed;

			public NotifyHandler(IsdbNotifyHelper parent, object target, EventInfo eventInfo, EventHandler handler, bool initialize)
			{
				m_parent = parent;
				m_target = target;
				m_event = eventInfo;
				m_handler = handler;
				m_initialize = initialize;
			}

			public void Subscribe(bool initialize)
			{
				// A second Subscribe does not attach the handler twice.
				if (!m_subscribed)
				{
					m_event.AddEventHandler(m_target, m_handler);
					m_subscribed = true;
				}
				if (initialize)
				{
					m_handler(m_target, EventArgs.Empty);
				}
			}

			public void Unsubscribe()
			{
				if (m_subscribed)
				{
					m_subscribed = false;
					m_event.RemoveEventHandler(m_target, m_handler);
				}
			}

			public void Initialize()
			{
				if (m_initialize && m_subscribed)
				{
					m_handler(m_target, EventArgs.Empty);
				}
			}

			public void Dispose()
			{
				Unsubscribe();
				m_parent.Remove(this);
			}
		}

		private List<NotifyHandler> m_notifies = new List<NotifyHandler>();
		private bool m_disposed;

		public IsdbNotifyHelper()
		{
		}

		public IDisposable Add(object target, EventHandler handler)
		{
			return Add(target, DefaultEventName, handler, true);
		}

		public IDisposable Add(object target, EventHandler handler, bool doFirst)
		{
			return Add(target, DefaultEventName, handler, doFirst);
		}

		public IDisposable Add(object target, string eventName, EventHandler handler)
		{
			return Add(target, eventName, handler, true);
		}

		/// <summary>
		/// Subscribes the handler to the named event of the target at once. A null target is
		/// ignored (null is returned), so optional parameters may be passed.
		/// </summary>
		/// <param name="initialize">True to have Initialize call the handler with the target</param>
		/// <returns>Disposing it removes the subscription</returns>
		public IDisposable Add(object target, string eventName, EventHandler handler, bool initialize)
		{
			NotifyHandler nh = AddDelayed(target, eventName, handler, initialize) as NotifyHandler;
			if (nh != null)
			{
				nh.Subscribe(false);
			}
			return nh;
		}

		/// <summary>
		/// Makes a subscription to the named event of the target that attaches only when its
		/// Subscribe is called.
		/// </summary>
		public IDelayedSubscription AddDelayed(object target, string eventName, EventHandler handler, bool initialize)
		{
			if (target == null)
			{
				return null;
			}
			if (handler == null)
			{
				throw new ArgumentException("handler can't be null");
			}
			EventInfo eventInfo = FindEvent(target.GetType(), eventName);
			if (eventInfo == null)
			{
				throw new ArgumentException("No event " + eventName + " in " + target.GetType().FullName);
			}
			NotifyHandler nh = new NotifyHandler(this, target, eventInfo, handler, initialize);
			lock (m_notifies)
			{
				m_notifies.Add(nh);
			}
			return nh;
		}

		/// <summary>
		/// Calls, once, the handler of every subscription that was asked to initialize.
		/// </summary>
		public void Initialize()
		{
			foreach (NotifyHandler nh in Handlers)
			{
				nh.Initialize();
			}
		}

		/// <summary>
		/// Removes every subscription.
		/// </summary>
		public void RemoveAll()
		{
			NotifyHandler[] handlers;
			lock (m_notifies)
			{
				handlers = m_notifies.ToArray();
				m_notifies.Clear();
			}
			foreach (NotifyHandler nh in handlers)
			{
				try
				{
					nh.Unsubscribe();
				}
				catch (Exception)
				{
					// the target may be gone already
				}
			}
		}

		public override void Dispose()
		{
			if (!m_disposed)
			{
				m_disposed = true;
				RemoveAll();
				base.Dispose();
			}
		}

		/// <summary>
		/// Detaches every subscription; they stay in the list.
		/// </summary>
		protected void InternalUnsubscribeAll()
		{
			foreach (NotifyHandler nh in Handlers)
			{
				nh.Unsubscribe();
			}
		}

		/// <summary>
		/// Attaches every subscription again.
		/// </summary>
		protected void InternalSubscribeAll()
		{
			foreach (NotifyHandler nh in Handlers)
			{
				nh.Subscribe(false);
			}
		}

		private NotifyHandler[] Handlers
		{
			get
			{
				lock (m_notifies)
				{
					return m_notifies.ToArray();
				}
			}
		}

		private void Remove(NotifyHandler nh)
		{
			lock (m_notifies)
			{
				m_notifies.Remove(nh);
			}
		}

		/// <summary>
		/// The event of the type, or of one of its interfaces (events implemented explicitly).
		/// </summary>
		private static EventInfo FindEvent(Type type, string eventName)
		{
			EventInfo eventInfo = type.GetEvent(eventName);
			if (eventInfo == null)
			{
				foreach (Type itf in type.GetInterfaces())
				{
					eventInfo = itf.GetEvent(eventName);
					if (eventInfo != null)
					{
						break;
					}
				}
			}
			return eventInfo;
		}
	}
}
