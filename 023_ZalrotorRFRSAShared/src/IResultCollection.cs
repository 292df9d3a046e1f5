/*
 * Declares a collection whose only operation invalidates its results.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IResultCollection
    {
        void Invalidate();
    }
}
