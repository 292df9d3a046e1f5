using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// The settings of one CCDF trace: the shared savable trace settings.
    /// </summary>
    public interface ICCDFTraceParameters : ISavableTraceParameters
    {
    }
}
