namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A notify helper whose subscriptions can be detached and attached again as a whole, e.g.
	/// while the measurement that uses them is inactive.
	/// </summary>
	public class UnsubscribableIsdbNotifyHelper : IsdbNotifyHelper
	{
		public void SubscribeAll()
		{
			InternalSubscribeAll();
		}

		public void UnsubscribeAll()
		{
			InternalUnsubscribeAll();
		}
	}
}
