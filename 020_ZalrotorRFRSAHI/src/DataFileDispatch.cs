/*
 * Declares a delegate type for handlers that take one string message and return nothing.
 */
namespace Zalrotor.RF.RSA.HI
{
	public delegate void MessageDispatchDelegate(string message);
}
