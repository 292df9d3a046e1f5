/*
 * Exposes the time overview power trace waveform and the trigger position scalar.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ITimeOverviewResults
    {
        #region PowerTrace
        IWaveformResult PowerTrace { get; }
        IScalarResult TriggerPosition { get; }
        #endregion
    }
}
