using System;
using System.Reflection;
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
        /// Back on the trend after the FFT, vertical Autoscale fits the graph to the trend of the
        /// -10 and -16 dBm pulses, not to the spectrum (in watts) the statistics kept from the FFT.
        /// </summary>
        [Fact]
        public void TrendAutoscaleFitsTheTrend()
        {
            using (PulseRig rig = new PulseRig())
            {
                IStatisticsMeasurement statistics = (IStatisticsMeasurement)rig.Add<MeasurementFacade>("pulsestatistics");
                rig.Chain.Timing.LengthRequested.Value = 16 * PulseTrainSignal.Period;
                EnumCell<PulseStatisticsPlotType> plotType = (EnumCell<PulseStatisticsPlotType>)statistics.Parameters.PlotType;
                using (rig.Db.BeginTransaction())
                {
                    plotType.Value = PulseStatisticsPlotType.FFT;
                }
                // 0.1 V pulses: -10 dBm, every other one 6 dB lower: -16 dBm
                IQArray train = PulseTrainSignal.Make(16);
                for (int i = 0; i < train.Count; i++)
                {
                    float d = (int)(i / (PulseTrainSignal.Fs * PulseTrainSignal.Period)) % 2 == 0 ? 10 : 19.953f;
                    train[i] = new IQ { I = train[i].I / d, Q = train[i].Q / d };
                }
                rig.Process(train, PulseTrainSignal.Fs);
                Assert.True(statistics.Results.TraceFft.Count > 0);
                using (rig.Db.BeginTransaction())
                {
                    plotType.Value = PulseStatisticsPlotType.Trend;
                }
                rig.Process(train, PulseTrainSignal.Fs);
                Assert.Equal(-10.0, statistics.Results.Trace[0].yMaximum, 0);
                statistics.Parameters.VerticalAutoScale.Value = true;
                Assert.Equal(-10.0, statistics.Parameters.TopOfGraph.Value, 3);
                Assert.InRange(statistics.Parameters.BottomOfGraph.Value, -20.0, -16.0);
            }
        }

        /// <summary>
        /// After a record too short to analyse, a change of result type leaves the trend invalid;
        /// the setup that follows does not trace the train analysed before.
        /// </summary>
        [Fact]
        public void AResultTypeChangedAfterAFailedRecordTracesNothing()
        {
            using (PulseRig rig = new PulseRig())
            {
                MeasurementFacade facade = rig.Add<MeasurementFacade>("pulsestatistics");
                IStatisticsMeasurement statistics = (IStatisticsMeasurement)facade;
                rig.Chain.Timing.LengthRequested.Value = 16 * PulseTrainSignal.Period;
                rig.Process(PulseTrainSignal.Make(16), PulseTrainSignal.Fs);
                Assert.Equal(ResultStatus.Valid, statistics.Results.Trace.Status);
                rig.Process(new IQArray(new IQ[10]), PulseTrainSignal.Fs);
                Assert.Equal(ResultStatus.Invalid, statistics.Results.Trace.Status);
                // as on the program's GUI thread: the statistics hear of the change
                rig.Db.RegisterForNotifies();
                EnumCell<PulseResultType> resultType = (EnumCell<PulseResultType>)rig.Pulse.ResultType;
                bool heard = false;
                resultType.ValueChanged += delegate { heard = true; };
                using (rig.Db.BeginTransaction())
                {
                    resultType.Value = PulseResultType.Width;
                }
                Assert.True(Server.CellTests.PumpUntil(() => heard));
                facade.Setup();
                Assert.Equal(ResultStatus.Invalid, statistics.Results.Trace.Status);
            }
        }

        /// <summary>A result type picked by hand brings its own vertical units and range: Width in seconds, Duty % in percent.</summary>
        [Fact]
        public void TheVerticalScaleFollowsTheResultTypePicked()
        {
            using (PulseRig rig = new PulseRig())
            {
                IStatisticsMeasurement statistics = (IStatisticsMeasurement)rig.Add<MeasurementFacade>("pulsestatistics");
                foreach (var pick in new[] { Tuple.Create(PulseResultType.Width, UnitsType.s, 5000000.0), Tuple.Create(PulseResultType.DutyPct, UnitsType.Percent, 100.0) })
                {
                    using (rig.Db.BeginTransaction())
                    {
                        ((EnumCell<PulseResultType>)rig.Pulse.ResultType).Value = pick.Item1;
                    }
                    NumericCell scale = (NumericCell)statistics.Parameters.VerticalScale;
                    Assert.Equal(pick.Item2, scale.BaseUnits);
                    Assert.Equal(pick.Item3, scale.Maximum);
                }
            }
        }

        /// <summary>In power units the train's ripple reads in % of watts.</summary>
        [Fact]
        public void RippleInPowerUnitsReadsInWatts()
        {
            using (PulseRig rig = new PulseRig())
            {
                IStatisticsMeasurement statistics = (IStatisticsMeasurement)rig.Add<MeasurementFacade>("pulsestatistics");
                rig.Chain.Timing.LengthRequested.Value = 16 * PulseTrainSignal.Period;
                rig.Process(PulseTrainSignal.Make(16), PulseTrainSignal.Fs);
                Assert.Equal("%W", statistics.Results.TrainResults.GetResult(PulseResultType.Ripple, StatisticsType.Avg).ToStrings()[1]);
            }
        }

        /// <summary>The statistics view added to the running program's main window.</summary>
        static Form OpenStatisticsView(RunningSystem running, out AnalysisWindow window, out Identifier analysis)
        {
            AnalysisWindow found = null;
            Assert.True(RunningSystem.WaitFor(() => (found = AnalysisWindowTests.FindWindow()) != null, 60), "no main window");
            window = found;
            analysis = running.System.AnalysisChains.AnalysisIdentifiers[0];
            running.System.AnalysisChains.GetAnalysisChain(analysis).RequestAddMeasurementView("pulsestatistics|0", false);
            Form view = null;
            Assert.True(RunningSystem.WaitFor(delegate
            {
                found.Invoke((MethodInvoker)delegate { view = Array.Find(found.MdiChildren, f => f.GetType().Name == "StatisticsView"); });
                return view != null;
            }, 60), "no statistics view");
            return view;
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
                AnalysisWindow window;
                Identifier analysis;
                Form view = OpenStatisticsView(running, out window, out analysis);
                window.Invoke((MethodInvoker)delegate
                {
                    ComboBox plotType = (ComboBox)view.Controls.Find("plotTypeControl1", true)[0];
                    plotType.SelectedIndex = plotType.FindStringExact("FFT");
                });
                IMeasurement statistics = running.System.Analyses.GetMeasurement(analysis, "pulsestatistics");
                Assert.Equal("FFT", ((IEnumParameterBase)GeneralSignalViewsTests.Read(statistics, "Parameters.PlotType")).ValueString);
            }
        }

        /// <summary>
        /// The Scale tab's horizontal Scale sets the axis of the plot chosen in the view: with FFT
        /// "5 kHz" typed and entered is 5 kHz of the spectrum, back on Trend "5" is five pulses.
        /// </summary>
        [Fact]
        public void TheScaleTabSetsTheChosenPlotsHorizontalAxis()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window;
                Identifier analysis;
                Form view = OpenStatisticsView(running, out window, out analysis);
                window.Invoke((MethodInvoker)delegate { view.Activate(); });
                ControlPanel settings = AnalysisWindowTests.Open<ControlPanel>(window, "Settings");
                Control scale = null;
                window.Invoke((MethodInvoker)delegate
                {
                    scale = Array.Find(settings.Controls.Find("necHorizScale", true), c => c.Parent.Parent.GetType().Name == "StatisticsScaleControl");
                });
                IMeasurement statistics = running.System.Analyses.GetMeasurement(analysis, "pulsestatistics");
                // FFT: a frequency; back on Trend: a pulse count
                foreach (var pick in new[] { Tuple.Create("FFT", "5 kHz", 5000.0), Tuple.Create("Trend", "5", 5.0) })
                {
                    string text = null;
                    window.Invoke((MethodInvoker)delegate
                    {
                        ComboBox plotType = (ComboBox)view.Controls.Find("plotTypeControl1", true)[0];
                        plotType.SelectedIndex = plotType.FindStringExact(pick.Item1);
                    });
                    Assert.True(RunningSystem.WaitFor(delegate
                    {
                        window.Invoke((MethodInvoker)delegate { text = scale.Text; });
                        return text.EndsWith("Hz") == (pick.Item1 == "FFT");
                    }, 30), pick.Item1 + ": the horizontal Scale reads '" + text + "'");
                    window.Invoke((MethodInvoker)delegate
                    {
                        scale.Text = pick.Item2;
                        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scale, new object[] { new KeyEventArgs(Keys.Return) });
                    });
                    Assert.Equal(pick.Item3, ((INumericParameter)GeneralSignalViewsTests.Read(statistics, "Parameters.HorizontalScale")).Value);
                }
            }
        }
    }
}
