using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IIQVsTimeResults : ISignalVsTimeResults
    {
        /// <summary>
        /// Waveforms matching ITrace and QTrace.
        /// </summary>
        IWaveformResult ITrace { get; }
        IWaveformResult QTrace { get; }
    }
}
