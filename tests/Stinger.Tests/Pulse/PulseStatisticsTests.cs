using System;
using System.Windows.Forms;
using Xunit;
using Stinger.Tests.Chain;
using Stinger.Tests.HI;
using Stinger.Tests.Start;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.PulseAnalysis;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// Pulse statistics as the analysis joins them (PulseRig): a train whose pulse widths
    /// alternate, the width's trend over the pulses and its spectrum; the view's choice of the two
    /// in the running program.
    /// </summary>
    [Collection("Scope")]
    public class PulseStatisticsTests
    {
        [Fact]
        public void TrendAndSpectrumOfAlternatingWidths()
        {
            using (PulseRig rig = new PulseRig())
            {
                IStatisticsMeasurement statistics = (IStatisticsMeasurement)rig.Add<MeasurementFacade>("pulsestatistics");
                rig.Chain.Timing.LengthRequested.Value = 16 * PulseTrainSignal.Period;
                using (rig.Db.BeginTransaction())
                {
                    ((EnumCell<PulseResultType>)rig.Pulse.ResultType).Value = PulseResultType.Width;
                }
                // every second pulse 200 ns longer
                IQArray train = PulseTrainSignal.Make(16, p => p % 2 == 1 ? 200e-9 : 0);
                rig.Process(train, PulseTrainSignal.Fs);

                IWaveformResult trend = statistics.Results.Trace;
                Assert.Equal(16, trend.Count);
                for (int p = 0; p < 16; p++)
                {
                    Assert.Equal(p + 1, trend[p].x);
                    Assert.Equal(PulseTrainSignal.Width + (p % 2) * 200e-9, trend[p].yMaximum, 8);
                }
                Assert.Equal(PulseTrainSignal.Width + 100e-9, statistics.Results.TrainResults.GetResult(PulseResultType.Width, StatisticsType.Avg).Value, 8);

                using (rig.Db.BeginTransaction())
                {
                    ((EnumCell<PulseStatisticsPlotType>)statistics.Parameters.PlotType).Value = PulseStatisticsPlotType.FFT;
                }
                rig.Process(train, PulseTrainSignal.Fs);

                // the alternation is the one line of the spectrum, at half the repetition rate,
                // with half the step as its amplitude
                IWaveformResult fft = statistics.Results.TraceFft;
                int peak = 0;
                for (int k = 1; k < fft.Count; k++)
                {
                    if (fft[k].yMaximum > fft[peak].yMaximum) peak = k;
                }
                Assert.Equal(0.5 / PulseTrainSignal.Period, fft[peak].x, 0);
                Assert.Equal(100e-9, fft[peak].yMaximum, 9);
            }
        }

        /// <summary>
        /// In the running program the statistics view offers Trend and FFT; the user's pick is the
        /// statistics' plot type.
        /// </summary>
        [Fact]
        public void ThePlotTypeChosenInTheViewSetsPlotType()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = AnalysisWindowTests.FindWindow()) != null, 60), "no main window");
                Identifier analysis = running.System.AnalysisChains.AnalysisIdentifiers[0];
                running.System.AnalysisChains.GetAnalysisChain(analysis).RequestAddMeasurementView("pulsestatistics|0", false);
                Form view = null;
                Assert.True(RunningSystem.WaitFor(delegate
                {
                    window.Invoke((MethodInvoker)delegate { view = Array.Find(window.MdiChildren, f => f.GetType().Name == "StatisticsView"); });
                    return view != null;
                }, 60), "no statistics view");
                window.Invoke((MethodInvoker)delegate
                {
                    ComboBox plotType = (ComboBox)view.Controls.Find("plotTypeControl1", true)[0];
                    plotType.SelectedIndex = plotType.FindStringExact("FFT");
                });
                IMeasurement statistics = running.System.Analyses.GetMeasurement(analysis, "pulsestatistics");
                Assert.Equal("FFT", ((IEnumParameterBase)GeneralSignalViewsTests.Read(statistics, "Parameters.PlotType")).ValueString);
            }
        }
    }
}
