/*
 * Exposes a collection's traces as an array of trace parameters.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface ITraceParametersCollection
    {
        ITraceParameters[] Traces { get; }
    }
}
