using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Vertical scale of the statistics FFT (the spectrum of a result over the pulse train): its
    /// magnitudes carry the units of the result, so the scale is linear and bottom anchored, from
    /// zero.
    /// </summary>
    public class StatisticsFftVerticalCells : PulseNonPowerVerticalCells
    {
        public StatisticsFftVerticalCells(InstrumentStateDatabase db, string name)
            : base(db, name, 0m, 1000000000000m, 0.000000000001m, 1000000000000m, UnitsType.None, 12)
        {
        }

        /// <summary>The statistics cells hand on the trend and the spectrum; the FFT scales from the spectrum.</summary>
        public new IWaveformResult[] Results
        {
            set { base.Results = new IWaveformResult[] { value[1] }; }
        }

        public new ITraceParameters[] ResultParameters
        {
            set { base.ResultParameters = new ITraceParameters[] { value[1] }; }
        }
    }
}
