using System;
using System.Runtime.Remoting.Messaging;
using System.Threading;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Identifies a client of the system (the local HI, a PI client, a system thread ...) on the
	/// thread it runs on. Initialize makes a context for the calling thread, with a delegator that
	/// runs notifications for the client on that thread; ClientID is the calling thread's context,
	/// which travels in the logical call context to the server of a remote call.
	/// </summary>
	public class ClientContext : RemotableObject, ILogicalThreadAffinative
	{
		[ThreadStatic]
		private static ClientContext s_current;
		private static int s_lastId;

		private int m_id;
		private ClientType m_type;
		private STADelegator m_delegator;

		private ClientContext(ClientType type)
		{
			m_id = Interlocked.Increment(ref s_lastId);
			m_type = type;
			m_delegator = new STADelegator(this);
		}

		/// <summary>
		/// Makes a context of the default client type for the calling thread, unless it has one.
		/// </summary>
		public static void Initialize()
		{
			Initialize(ClientType.Default);
		}

		/// <summary>
		/// Makes a context of the given client type for the calling thread, unless it has one.
		/// </summary>
		public static void Initialize(ClientType type)
		{
			if (s_current == null)
				CallContext.SetData(typeof(ClientContext).FullName, s_current = new ClientContext(type));
		}

		/// <summary>
		/// The calling thread's context (null before Initialize).
		/// </summary>
		public static ClientContext ClientID
		{
			get { return s_current ?? CallContext.GetData(typeof(ClientContext).FullName) as ClientContext; }
		}

		/// <summary>
		/// Makes the given context the calling thread's context and returns the one it had.
		/// </summary>
		public static ClientContext Replace(ClientContext context)
		{
			ClientContext previous = s_current;
			CallContext.SetData(typeof(ClientContext).FullName, s_current = context);
			return previous;
		}

		public int ID
		{
			get { return m_id; }
		}

		public ClientType TypeOfClient
		{
			get { return m_type; }
		}

		/// <summary>
		/// Runs delegates on the thread that made the context.
		/// </summary>
		public STADelegator Delegator
		{
			get { return m_delegator; }
		}

		public override void Dispose()
		{
			if (m_delegator != null)
			{
				m_delegator.Dispose();
				m_delegator = null;
			}
			base.Dispose();
		}
	}
}
