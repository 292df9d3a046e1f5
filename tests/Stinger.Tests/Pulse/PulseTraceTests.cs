using System;
using Xunit;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// The pulse trace as the analysis joins it (PulseRig): after a run the user picks a pulse,
    /// the next run traces that pulse's power over time; frequency and phase results trace the
    /// pulse's frequency or phase instead.
    /// </summary>
    public class PulseTraceTests
    {
        [Fact]
        public void TheTraceFollowsTheSelectedPulse()
        {
            using (PulseRig rig = new PulseRig())
            {
                IPulseTraceMeasurement trace = (IPulseTraceMeasurement)rig.Add<MeasurementFacade>("pulsetrace");
                rig.Chain.Timing.LengthRequested.Value = 4 * PulseTrainSignal.Period;
                IQArray train = PulseTrainSignal.Make(4);
                rig.Process(train, PulseTrainSignal.Fs);
                using (rig.Db.BeginTransaction())
                {
                    ((NumericCell)rig.Pulse.PulseNumber).Value = 3;
                }
                rig.Process(train, PulseTrainSignal.Fs);

                IWaveformResult w = trace.Results.Trace;
                Assert.Equal(2, trace.Results.ZeroBasedTracePulseNumber.Value);
                double rise = PulseTrainSignal.Delay + 2 * PulseTrainSignal.Period;
                double start, stop;
                w.GetXRange(out start, out stop);
                Assert.InRange(start, rise - 0.5e-6, rise);
                Assert.InRange(stop, rise + PulseTrainSignal.Width + PulseTrainSignal.Ramp, rise + 2e-6);
                for (int i = 0; i < w.Count; i++)
                {
                    double t = w[i].x;
                    if (t > rise + 100e-9 && t < rise + 900e-9)
                    {
                        // the flat top, away from the filtered edges: 10 mW, traced in dBm
                        Assert.Equal(10.0, w[i].yMaximum, 1);
                    }
                }
            }
        }

        /// <summary>
        /// A table cell in another column picks the pulse and the result type at once (as
        /// ResultsGrid does); the result type's change aborts the running analysis, whose results
        /// the analysis then clears. The next run traces the picked pulse.
        /// </summary>
        [Fact]
        public void APulsePickedWithAnotherResultTypeOutlivesTheAbortedAnalysis()
        {
            using (PulseRig rig = new PulseRig())
            {
                MeasurementFacade table = rig.Add<MeasurementFacade>("pulseresultstable");
                IPulseTraceMeasurement trace = (IPulseTraceMeasurement)rig.Add<MeasurementFacade>("pulsetrace");
                rig.Chain.Timing.LengthRequested.Value = 4 * PulseTrainSignal.Period;
                IQArray train = PulseTrainSignal.Make(4);
                rig.Process(train, PulseTrainSignal.Fs);
                using (rig.Db.BeginTransaction())
                {
                    ((NumericCell)rig.Pulse.ZeroBasedPulseNumber).Value = 2;
                    ((EnumCell<PulseResultType>)rig.Pulse.ResultType).Value = PulseResultType.Width;
                }
                table.Abort();
                table.ClearResults();
                rig.Process(train, PulseTrainSignal.Fs);

                Assert.Equal(2, rig.Pulse.ZeroBasedPulseNumber.Value);
                Assert.Equal(2, trace.Results.ZeroBasedTracePulseNumber.Value);
            }
        }

        [Fact]
        public void FrequencyAndPhaseResultsTraceInHertzAndDegrees()
        {
            using (PulseRig rig = new PulseRig())
            {
                IPulseTraceMeasurement trace = (IPulseTraceMeasurement)rig.Add<MeasurementFacade>("pulsetrace");
                rig.Chain.Timing.LengthRequested.Value = 4 * PulseTrainSignal.Period;
                EnumCell<PulseResultType> resultType = (EnumCell<PulseResultType>)rig.Pulse.ResultType;
                IQArray train = PulseTrainSignal.Make(4);
                foreach (var expected in new[] {
                    Tuple.Create(PulseResultType.FreqDev, UnitsType.Hz),
                    Tuple.Create(PulseResultType.PhaseDev, UnitsType.deg),
                    Tuple.Create(PulseResultType.Width, UnitsType.dBm) })
                {
                    using (rig.Db.BeginTransaction())
                    {
                        resultType.Value = expected.Item1;
                    }
                    rig.Process(train, PulseTrainSignal.Fs);
                    Assert.Equal(expected.Item2, trace.Results.Trace.YUnits);
                }
            }
        }

        /// <summary>
        /// With a manual frequency reference the analysis publishes the train's frequency error
        /// (from the manual offset), not 0.
        /// </summary>
        [Fact]
        public void AManualFrequencyReferenceGivesTheTrainsFrequencyError()
        {
            using (PulseRig rig = new PulseRig())
            {
                rig.Add<MeasurementFacade>("pulsetrace");
                rig.Chain.Timing.LengthRequested.Value = 4 * PulseTrainSignal.Period;
                using (rig.Db.BeginTransaction())
                {
                    ((EnumCell<PulseFrequencyOffsetType>)rig.Pulse.FrequencyOffsetType).Value = PulseFrequencyOffsetType.Manual;
                }
                using (rig.Db.BeginTransaction())
                {
                    ((NumericCell)rig.Pulse.ManualFrequencyOffset).Value = 2000;
                }
                rig.Process(PulseTrainSignal.Make(4), PulseTrainSignal.Fs);

                Assert.Equal(2000.0, rig.Pulse.FrequencyError.Value, 1);
            }
        }
    }
}
