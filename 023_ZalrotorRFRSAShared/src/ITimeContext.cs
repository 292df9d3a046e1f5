/*
 * Exposes only the integer id of a time context.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface ITimeContext
    {
        int ContextId { get; }
    }
}
