using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The settings of one pulse statistics trace: the shared savable trace settings.
    /// </summary>
    public interface IStatisticsTraceParameters : ISavableTraceParameters
    {
    }
}
