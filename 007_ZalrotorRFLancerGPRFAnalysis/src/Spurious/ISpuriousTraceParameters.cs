/*
 * Spurious trace settings: the shared processed and savable trace contracts plus a multi-trace
 * processing choice.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{

    public interface ISpuriousTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        IEnumParameter<TraceProcessing> MultiTraceProcessing { get; }
    }
}
