/*
 * Feeds three two-point dBm traces through WaveformProcessing with average, max-hold and min-hold,
 * and two dBm scalars through ScalarProcessing with average, then checks the combined values.
 * Averaging turns dBm into power, averages it and converts back, so each mean lies above the plain
 * mean of the dB values.
 */
using Xunit;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Stinger.Tests.Lancer
{
    public class TraceProcessingTests
    {
        // Three traces of two points in dBm.
        static readonly float[][] Traces = { new float[] { -10, 0 }, new float[] { -20, -10 }, new float[] { -15, -30 } };

        /// <summary>
        /// Each call makes its own database and result cell, so no mode starts with traces left
        /// over from another.
        /// </summary>
        static float[] Process(TraceProcessing processing)
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase("traceProcessing");
            ImplicitXWaveform initial = new ImplicitXWaveform();
            initial.YUnitsInternal = UnitsType.dBm;
            initial.SetYUnits(UnitsType.dBm);
            WaveformCell cell = new WaveformCell(db, "trace", initial, MarkerX.Time, null);
            using (WaveformProcessing trace = new WaveformProcessing())
            {
                trace.Result = cell;
                trace.MultiTraceProcessing = processing;
                // Two points per trace, matching the arrays in Traces.
                trace.Reset(2, 0, 1e-3, UnitsType.s);
                AcquisitionTimeSpan span = new AcquisitionTimeSpan(new TimeStamp(0), 0, 1e-3, 1, 1);
                foreach (float[] t in Traces)
                    trace.AddTrace(new FloatArray(t), 0, span);

                // The processing writes into the cell given as Result, so the combined trace is
                // read from that cell.
                IWaveform result = ((IWaveformResult)cell).GetValue();
                return new float[] { result[0].yMaximum, result[1].yMaximum };
            }
        }

        [Fact]
        public void AverageMaxHoldAndMinHoldCombineSeveralTraces()
        {
            float[] average = Process(TraceProcessing.Average);
            // Averaged as power: (0.1 + 0.01 + 0.0316) mW / 3 and (1 + 0.1 + 0.001) mW / 3.
            Assert.Equal(-13.26, average[0], 1);
            // Second point: 0, -10 and -30 dBm are 1, 0.1 and 0.001 mW; 1.101 / 3 = 0.367 mW,
            // which is about -4.35 dBm.
            Assert.Equal(-4.35, average[1], 1);
            // Holds work point by point: the maximum of -10, -20 and -15 is -10, and of 0, -10 and
            // -30 is 0. The minimums are -20 and -30.
            Assert.Equal(new float[] { -10, 0 }, Process(TraceProcessing.MaxHold));
            Assert.Equal(new float[] { -20, -30 }, Process(TraceProcessing.MinHold));
        }

        [Fact]
        public void AverageOfScalarsWithoutCountingIsTheMeanPower()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase("scalarProcessing");
            ScalarResultCell cell = new ScalarResultCell(db, "power");
            using (ScalarProcessing scalar = new ScalarProcessing())
            {
                scalar.Result = cell;
                scalar.Processing = TraceProcessing.Average;
                // Scalars are added with InvalidTimeSpan, since they carry no time span.
                scalar.Add(-10, AcquisitionTimeSpan.InvalidTimeSpan, UnitsType.dBm);
                scalar.Add(-20, AcquisitionTimeSpan.InvalidTimeSpan, UnitsType.dBm);
                // (0.1 + 0.01) mW / 2.
                Assert.Equal(-12.6, cell.GetValue(UnitsType.dBm), 1);
            }
        }
    }
}
