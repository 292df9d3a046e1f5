using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Subscribes the event at a later time.
	/// </summary>
	public interface IDelayedSubscription : IDisposable
	{
		/// <summary>
		/// Subscribes the event.  Will not fire while already subscribed.
		/// </summary>
		/// <param name="initialize">
		/// Whether to trigger the timer for the first time.  Set to False for 
		/// triggering at a later time.
		/// </param>
		void Subscribe(bool initialize);
	}
}
