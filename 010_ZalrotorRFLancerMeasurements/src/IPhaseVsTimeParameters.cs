/*
 * Adds phase wrap behaviour and a phase reference to the shared settings.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IPhaseVsTimeParameters : ISignalVsTimeParameters, IDefaultable
    {
        IEnumParameter<PhaseWrap> YAxisBehaviour { get; }
        INumericParameter PhaseReference { get; }
    }
}
