/*
 * Peak and trough values with their locations, the trace and the trigger position.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISignalVsTimeResults
    {
        IScalarResult Max { get; }
        IScalarResult MaxLocation { get; }
        IScalarResult Min { get; }
        IScalarResult MinLocation { get; }
        IWaveformResult ResultTrace { get; }
        IScalarResult TriggerPosition { get; }
    }
}
