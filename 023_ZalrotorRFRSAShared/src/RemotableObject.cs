using System;
using System.Runtime.Remoting;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Base of the objects that remote clients reach by reference. A remoted object lives until it
	/// is disposed (no lease expires it); Dispose disconnects it from remoting.
	/// </summary>
	public class RemotableObject : MarshalByRefObject, IDisposable
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public virtual void Dispose()
		{
			try
			{
				RemotingServices.Disconnect(this);
			}
			catch (Exception)
			{
				// never marshaled
			}
		}
	}
}
