/*
 * Looks up a time context by its integer identifier.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideTimeContext
    {
        ITimeContext GetTimeContext(int id);
    }
}
