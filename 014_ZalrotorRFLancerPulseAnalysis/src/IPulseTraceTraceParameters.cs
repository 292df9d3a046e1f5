using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The settings of one pulse trace trace: the shared savable trace settings.
    /// </summary>
    public interface IPulseTraceTraceParameters : ISavableTraceParameters
    {
    }
}
