/*
 * Spectrogram trace settings combine processed and savable trace parameters, with Processing,
 * Detection and UpdateTime redeclared with new; ISpectrogramTraces exposes one such trace.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrogramTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        new IEnumParameter<TraceProcessing> Processing { get; }
        new IEnumParameter<TraceDetection> Detection { get; }
        new INumericParameter UpdateTime { get; }
    }

    public interface ISpectrogramTraces
    {
        ISpectrogramTraceParameters Trace { get; }
    }
}
