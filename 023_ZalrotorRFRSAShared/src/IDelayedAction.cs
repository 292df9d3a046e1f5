namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An interface to receive a callback after a delay.
	/// </summary>
	public interface IDelayedAction
	{
		/// <summary>
		/// Called when the action is completed.
		/// </summary>
		void Completed();
	}
}
