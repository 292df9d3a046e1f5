using System;
using Xunit;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// The pulse results table as the analysis joins it (PulseRig): a pulse train of known timing
    /// and power goes to the table measurement, and the table's per-pulse result cells are read.
    /// </summary>
    public class PulseResultsTableTests
    {
        [Fact]
        public void EachPulseHasItsWidthPeriodDutyAndPower()
        {
            using (PulseRig rig = new PulseRig())
            {
                IResultsTableMeasurement table = (IResultsTableMeasurement)rig.Add<MeasurementFacade>("pulseresultstable");
                rig.Chain.Timing.LengthRequested.Value = 10 * PulseTrainSignal.Period;
                rig.Process(PulseTrainSignal.Make(10), PulseTrainSignal.Fs);

                ISinglePulseResultCollection pulses = table.Results.SinglePulseResultsArray;
                Assert.Equal(10, pulses.Count);
                Assert.Equal(10, table.Results.TotalNumOfPulses.Value);
                for (int p = 0; p < pulses.Count; p++)
                {
                    Assert.Equal(PulseTrainSignal.Width, pulses.GetResult(PulseResultType.Width, p).Value, 8);
                    // 1 V into 50 ohm: 10 mW, 10 dBm at the peak; the ramps' edges pull the
                    // average over the ON time a little lower
                    Assert.Equal(10.0, pulses.GetResult(PulseResultType.PkPower, p).Value, 1);
                    Assert.InRange(pulses.GetResult(PulseResultType.AvgON, p).Value, 9.8, 9.95);
                    IScalarResult repetition = pulses.GetResult(PulseResultType.RepInt, p);
                    if (p < pulses.Count - 1)
                    {
                        Assert.Equal(PulseTrainSignal.Period, repetition.Value, 8);
                        Assert.Equal(20.0, pulses.GetResult(PulseResultType.DutyPct, p).Value, 1);
                    }
                    else
                    {
                        // the last pulse has no next rise to measure its period to
                        Assert.NotEqual(ResultStatus.Normal, repetition.Status);
                    }
                }
            }
        }
    }
}
