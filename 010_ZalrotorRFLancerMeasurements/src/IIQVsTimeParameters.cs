using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IIQVsTimeParameters : ISignalVsTimeParameters, IDefaultable
    {
        ISignalVsTimeTraceParameters ITrace { get; }
        ISignalVsTimeTraceParameters QTrace { get; }
    }
}
