using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Stinger.Tests.Start;
using static Stinger.Tests.Chain.GeneralSignalViewsTests;

namespace Stinger.Tests.HI
{
    /// <summary>
    /// The system as RunApplication builds it (from behind the licence check, as the start tests
    /// do); HIManager opens the main window of the analysis chain on its own thread.
    /// </summary>
    [Collection("Scope")]
    public class AnalysisWindowTests
    {
        internal static AnalysisWindow FindWindow()
        {
            foreach (Form form in Application.OpenForms)
                if (form is AnalysisWindow && form.Visible)
                    return (AnalysisWindow)form;
            return null;
        }

        /// <summary>
        /// Clicks the Setup menu command on the window's thread and hands back the control panel
        /// it shows.
        /// </summary>
        internal static T Open<T>(AnalysisWindow window, string command) where T : ControlPanel
        {
            T panel = null;
            window.Invoke((MethodInvoker)delegate
            {
                foreach (MenuItem item in window.Menu.MenuItems[1].MenuItems)
                    if (item.Text.Replace("&", "") == command)
                        item.PerformClick();
                Control[] found = window.Controls.Find("panelControlPanels", false);
                if (found.Length == 1 && found[0].Visible && found[0].Controls.Count == 1)
                    panel = found[0].Controls[0] as T;
            });
            return panel;
        }

        static void OnWindowThread(Form window, MethodInvoker action)
        {
            window.Invoke(action);
        }

        /// <summary>Waits for the window's view of the given type and activates it.</summary>
        static Form ActivateView(AnalysisWindow window, string type)
        {
            Form view = null;
            Assert.True(RunningSystem.WaitFor(delegate
            {
                OnWindowThread(window, delegate { view = Array.Find(window.MdiChildren, f => f.GetType().Name == type); });
                return view != null;
            }, 60), "no " + type);
            OnWindowThread(window, delegate { view.Activate(); });
            return view;
        }

        static Control Find(Control panel, string name)
        {
            return panel.Controls.Find(name, true)[0];
        }

        [Fact]
        public void MainWindowOpensForTheChainAndEachControlPanelSetsItsParameter()
        {
            using (RunningSystem running = new RunningSystem())
            {
                LancerSystem system = running.System;
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");

                IAnalysis analysis = system.Analyses.GetAnalysisInstance(system.AnalysisChains.AnalysisIdentifiers[0]);
                ILancerAnalysisParameters parameters = (ILancerAnalysisParameters)analysis.SystemParameters;

                AcquisitionControlPanel acquire = Open<AcquisitionControlPanel>(window, "Acquire");
                Assert.NotNull(acquire);
                bool freeRun = parameters.FreeRun.Value;
                OnWindowThread(window, delegate { ((ComboBox)Find(acquire, "comboBoxRunMode")).SelectedIndex = freeRun ? 1 : 0; });
                Assert.Equal(!freeRun, parameters.FreeRun.Value);

                AnalysisControlPanel analysisPanel = Open<AnalysisControlPanel>(window, "Analysis");
                Assert.NotNull(analysisPanel);
                AnalysisPowerUnits units = parameters.PowerUnits.Value;
                OnWindowThread(window, delegate
                {
                    ComboBox unitsList = (ComboBox)Find(analysisPanel, "eecPowerUnits");
                    string current = unitsList.Text;
                    unitsList.SelectedIndex = unitsList.Items.IndexOf(current) == 0 ? unitsList.Items.Count - 1 : 0;
                });
                Assert.NotEqual(units, parameters.PowerUnits.Value);

                ControlPanel search = Open<ControlPanel>(window, "Search");
                Assert.Equal("SearchControlPanel", search.GetType().Name);
                bool searchEnabled = parameters.SearchSystem.SearchEnabled.Value;
                OnWindowThread(window, delegate { ((CheckBox)Find(search, "pcbSearchEnabled")).Checked = !searchEnabled; });
                Assert.Equal(!searchEnabled, parameters.SearchSystem.SearchEnabled.Value);

                Assert.NotNull(Open<AmplitudeControlPanel>(window, "Amplitude"));
                Assert.NotNull(Open<HWSetupControlPanel>(window, "Config In/Out"));

                // A measurement view's Settings: the CCDF view's panel holds its traces' control,
                // whose trace list makes the picked trace the active one.
                system.AnalysisChains.GetAnalysisChain(analysis.ID).RequestAddMeasurementView("ccdf|0", false);
                RSAView ccdf = (RSAView)ActivateView(window, "CCDFView");
                ControlPanel settings = Open<ControlPanel>(window, "Settings");
                Assert.Equal("CCDF", ccdf.Text);
                Assert.Equal("CCDF", settings.PanelName);
                OnWindowThread(window, delegate { ((ComboBox)Find(settings, "comboBoxSelectedTrace")).SelectedIndex = 2; });
                Assert.True(ccdf.Traces.Traces[2].Active.Value);
                Assert.False(ccdf.Traces.Traces[0].Active.Value);
            }
        }

        /// <summary>
        /// The spectrum's settings closed with their Close button show again, whole, when
        /// Setup > Settings asks for them again.
        /// </summary>
        [Fact]
        public void SettingsClosedWithCloseShowAgainWhenAskedFor()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                ActivateView(window, "SpectrumView");
                ControlPanel settings = Open<ControlPanel>(window, "Settings");
                OnWindowThread(window, delegate
                {
                    foreach (Control child in settings.Controls)
                        if (child is Button && child.Text == "Close")
                            ((Button)child).PerformClick();
                });
                Assert.False(window.Controls.Find("panelControlPanels", false)[0].Visible);
                Assert.Same(settings, Open<ControlPanel>(window, "Settings"));
                Assert.True(settings.Visible);
            }
        }

        /// <summary>
        /// The spectrum activated as a mouse click does under Mono (the MDI client activates the
        /// child; the parent raises no MdiChildActivate) becomes the primary view whose settings show.
        /// </summary>
        [Fact]
        public void ViewActivatedByMouseBecomesTheActiveView()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                IAnalysisChainParameter chain = running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]);
                chain.RequestAddMeasurementView("ccdf|0", false);
                ActivateView(window, "CCDFView");
                Assert.True(RunningSystem.WaitFor(() => chain.PrimaryMeasurementView == "ccdf|0", 30), chain.PrimaryMeasurementView);
                RSAView spectrum = null;
                OnWindowThread(window, delegate
                {
                    spectrum = (RSAView)Array.Find(window.MdiChildren, f => f.GetType().Name == "SpectrumView");
                    typeof(MdiClient).GetMethod("ActivateChild", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(window.Controls.OfType<MdiClient>().First(), new object[] { spectrum });
                });
                Assert.True(RunningSystem.WaitFor(() => chain.PrimaryMeasurementView == spectrum.MeasurementView, 30), chain.PrimaryMeasurementView);
                Assert.Same(spectrum.MeasurementControlPanel, Open<ControlPanel>(window, "Settings"));
            }
        }

        /// <summary>
        /// Setup > Acquire while the focus is in the spurious view's settings leaves the spurious
        /// view, the second, the active and primary one.
        /// </summary>
        [Fact]
        public void SettingsSwappedOutWithTheFocusLeaveTheActiveView()
        {
            // a persist file of its own: the chain starts with the spectrum alone
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            using (RunningSystem running = new RunningSystem(persistFile))
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                IAnalysisChainParameter chain = running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]);
                ActivateView(window, "SpectrumView");
                chain.RequestAddMeasurementView("spurious|0", false);
                RSAView spurious = (RSAView)ActivateView(window, "SpuriousView");
                Assert.True(RunningSystem.WaitFor(() => chain.PrimaryMeasurementView == "spurious|0", 30), chain.PrimaryMeasurementView);
                ControlPanel settings = Open<ControlPanel>(window, "Settings");
                OnWindowThread(window, delegate { Find(settings, "signalPathControl1").Focus(); });
                Assert.True(settings.ContainsFocus, "the focus is not in the spurious settings");
                Assert.NotNull(Open<AcquisitionControlPanel>(window, "Acquire"));
                object active = null;
                OnWindowThread(window, delegate { active = typeof(RSAWindow).GetField("activeView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window); });
                Assert.Same(spurious, active);
                Assert.Equal("spurious|0", chain.PrimaryMeasurementView);
            }
            File.Delete(persistFile);
        }

        /// <summary>
        /// A view's close box, which under Mono closes the form directly, removes the view's
        /// measurement from the chain.
        /// </summary>
        [Fact]
        public void ViewsCloseBoxRemovesItsMeasurementFromTheChain()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                IAnalysisChainParameter chain = running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]);
                chain.RequestAddMeasurementView("spurious|0", false);
                Form spurious = ActivateView(window, "SpuriousView");
                OnWindowThread(window, delegate { spurious.Close(); });
                Assert.True(RunningSystem.WaitFor(() => Array.IndexOf(chain.MeasurementViews, "spurious|0") < 0, 30), string.Join(",", chain.MeasurementViews));
                Assert.True(RunningSystem.WaitFor(() => spurious.IsDisposed, 30), "the view stays open");
            }
        }

        /// <summary>
        /// File > Exit (CloseRSAWindow): the program's closer removes the chain and HIManager closes
        /// the window from another thread while the modal "Closing" notice is up; both go.
        /// </summary>
        [Fact]
        public void CloseRSAWindowClosesTheWindowAndItsNotice()
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            using (RunningSystem running = new RunningSystem(persistFile))
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                window.BeginInvoke((MethodInvoker)window.CloseRSAWindow);
                Assert.True(RunningSystem.WaitFor(() => window.IsDisposed && !Application.OpenForms.OfType<ClosingRSAWindowForm>().Any(), 20),
                    "window disposed " + window.IsDisposed + ", enabled " + window.Enabled + ", forms " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Text)));
            }
            File.Delete(persistFile);
        }

        /// <summary>
        /// With the last view closed by its close box, Setup > Settings shows no panel; a view
        /// added again shows its own.
        /// </summary>
        [Fact]
        public void SettingsAfterTheLastViewsCloseBoxShowNoPanel()
        {
            // a persist file of its own: the chain starts with the spectrum alone
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            using (RunningSystem running = new RunningSystem(persistFile))
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                IAnalysisChainParameter chain = running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]);
                RSAView spectrum = (RSAView)ActivateView(window, "SpectrumView");
                OnWindowThread(window, delegate { spectrum.Close(); });
                Assert.True(RunningSystem.WaitFor(() => chain.MeasurementViews.Length == 0 && spectrum.IsDisposed, 30), string.Join(",", chain.MeasurementViews));
                Assert.Null(Open<ControlPanel>(window, "Settings"));
                chain.RequestAddMeasurementView(spectrum.MeasurementView, false);
                Assert.Same(((RSAView)ActivateView(window, "SpectrumView")).MeasurementControlPanel, Open<ControlPanel>(window, "Settings"));
            }
            File.Delete(persistFile);
        }

        /// <summary>The text of the entry box beside the label in the window's spectrum view.</summary>
        static string EntryText(Control control, string label)
        {
            foreach (Control child in control.Controls)
            {
                if (child is Label && child.Text == label)
                    foreach (Control sibling in control.Controls)
                        if (sibling is NumericEntryControl)
                            return sibling.Text;
                string text = EntryText(child, label);
                if (text != null)
                    return text;
            }
            return null;
        }

        /// <summary>The spectrum view's CF entry reads the centre frequency in prefixed units.</summary>
        [Fact]
        public void SpectrumViewShowsTheCenterFrequencyWithItsPrefix()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                IAnalysis analysis = running.System.Analyses.GetAnalysisInstance(running.System.AnalysisChains.AnalysisIdentifiers[0]);
                ((ILancerAnalysisParameters)analysis.SystemParameters).MeasurementFrequency.Value = 250e6;

                string cf = null;
                Assert.True(RunningSystem.WaitFor(delegate
                {
                    OnWindowThread(window, delegate
                    {
                        foreach (Form view in window.MdiChildren)
                            if (view.GetType().Name == "SpectrumView")
                                cf = EntryText(view, "CF:");
                    });
                    return cf == "250 MHz";
                }, 30), "CF reads '" + cf + "'");
            }
        }

        /// <summary>
        /// The spurious view's Prefs tab: a click at the middle of "Show limits", its list and
        /// "Log frequency scale" lands on each, clear of the base's marker readout box.
        /// </summary>
        [Fact]
        public void SpuriousPrefsShowLimitsTakesTheMouse()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                running.System.AnalysisChains.GetAnalysisChain(running.System.AnalysisChains.AnalysisIdentifiers[0]).RequestAddMeasurementView("spurious|0", false);
                ActivateView(window, "SpuriousView");
                ControlPanel settings = Open<ControlPanel>(window, "Settings");
                string hits = "";
                OnWindowThread(window, delegate
                {
                    ((TabControl)Find(settings, "tabControl1")).SelectedTab = (TabPage)Find(settings, "tabPagePreferences");
                    foreach (string name in new[] { "labelShowLimits", "enumControlShowLimits", "pcbLogFrequency" })
                    {
                        Control control = Find(settings, name), hit = window;
                        Point middle = control.Parent.PointToScreen(new Point(control.Left + control.Width / 2, control.Top + control.Height / 2));
                        for (Control child; (child = hit.GetChildAtPoint(hit.PointToClient(middle), GetChildAtPointSkip.Invisible)) != null; )
                            hit = child;
                        hits += name + " hits " + (hit == control || control.Contains(hit) ? name : hit.Name) + "; ";
                    }
                });
                Assert.Equal("labelShowLimits hits labelShowLimits; enumControlShowLimits hits enumControlShowLimits; pcbLogFrequency hits pcbLogFrequency; ", hits);
            }
        }

        /// <summary>
        /// The spectrum plot draws its graticule in the palette's graticule colour while the
        /// spectrum's Prefs box "Show graticule" is checked, and none while it is unchecked.
        /// </summary>
        [Fact]
        public void SpectrumPlotsGraticuleFollowsShowGraticule()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                Form view = ActivateView(window, "SpectrumView");
                CheckBox showGraticule = (CheckBox)Find(Open<ControlPanel>(window, "Settings"), "pcbShowGraticule");
                Color graticule = PlotPaletteManager.GetPalette(running.System.GlobalHIParameters.ColorScheme.Value).Graticule;
                Plot plot = (Plot)Find(view, "spectrumPlot");
                int pixels = 0;
                Func<int> graticulePixels = delegate
                {
                    OnWindowThread(window, delegate
                    {
                        using (Bitmap b = new Bitmap(plot.Width, plot.Height))
                        {
                            plot.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
                            pixels = 0;
                            for (int x = 0; x < b.Width; x++)
                                for (int y = 0; y < b.Height; y++)
                                    if (b.GetPixel(x, y).ToArgb() == graticule.ToArgb())
                                        pixels++;
                        }
                    });
                    return pixels;
                };

                // at least the nine vertical division lines
                Assert.True(RunningSystem.WaitFor(() => graticulePixels() > 9 * plot.Height, 30), pixels + " graticule pixels");
                OnWindowThread(window, delegate { showGraticule.Checked = false; });
                Assert.True(RunningSystem.WaitFor(() => graticulePixels() == 0, 30), pixels + " graticule pixels unchecked");
                OnWindowThread(window, delegate { showGraticule.Checked = true; });
                Assert.True(RunningSystem.WaitFor(() => graticulePixels() > 9 * plot.Height, 30), pixels + " graticule pixels checked again");
            }
        }

        /// <summary>
        /// The spurious plot draws range A's limit in the palette's absolute-limit colour from its
        /// start limit at the range's start to its stop limit at its stop while the Prefs list
        /// "Show limits" reads Line only, and none once it is set to Off. With Run off, A's Stop
        /// moved inside the ranges' span moves the line's end on the screen; "Abs & Rel" Shaded
        /// shades above both lines only, where the spur table fails a spur, and with no reference
        /// draws the absolute line unshaded, as the table then fails no spur.
        /// </summary>
        [Fact]
        public void SpuriousPlotDrawsARangesLimitOverTheRange()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                Identifier id = running.System.AnalysisChains.AnalysisIdentifiers[0];
                running.System.AnalysisChains.GetAnalysisChain(id).RequestAddMeasurementView("spurious|0", false);
                // the plot is read from the screen: the window at its top left, not where Mono cascades it
                OnWindowThread(window, delegate { window.Location = Point.Empty; });
                Plot plot = (Plot)Find(ActivateView(window, "SpuriousView"), "spuriousPlot1");
                object parameters = Read(running.System.Analyses.GetMeasurement(id, "spurious"), "Parameters");
                object a = Call(Read(parameters, "Ranges"), "GetRange", "A");
                double start = ((INumericParameter)Read(a, "StartFrequency")).Value, stop = ((INumericParameter)Read(a, "StopFrequency")).Value;
                ((INumericParameter)Read(a, "AbsoluteLimitStart")).Value = -30;
                ((INumericParameter)Read(a, "AbsoluteLimitStop")).Value = -40;
                ((INumericParameter)Read(a, "RelativeLimitStart")).Value = ((INumericParameter)Read(a, "RelativeLimitStop")).Value = -45;
                ((IEnumParameterBase)Read(parameters, "PowerReference")).ValueString = "Manual";
                ((INumericParameter)Read(parameters, "ReferencePowerLevel")).Value = 0;
                // range B off the plot, so that A's Stop is not the ranges' overall stop
                object b = Call(Read(parameters, "Ranges"), "GetRange", "B");
                ((INumericParameter)Read(b, "StopFrequency")).Value = stop + 2 * (stop - start);
                ((INumericParameter)Read(b, "StartFrequency")).Value = stop + (stop - start);
                ((IBooleanParameter)Read(b, "Enabled")).Value = true;
                // the plot's frequency axis twice as wide as the range
                ((INumericParameter)Read(parameters, "Scale.FrequencyStop")).Value = stop + (stop - start) / 2;
                ((INumericParameter)Read(parameters, "Scale.FrequencyStart")).Value = start - (stop - start) / 2;
                Color limit = PlotPaletteManager.GetPalette(running.System.GlobalHIParameters.ColorScheme.Value).SpuriousRangeAbs;
                ComboBox show = (ComboBox)Find(Open<ControlPanel>(window, "Settings"), "enumControlShowLimits");
                OnWindowThread(window, delegate { show.SelectedIndex = show.FindStringExact("Line only"); });

                // each run of columns holding the limit colour on the screen, as its first and last pixel
                List<Point> drawn = new List<Point>();
                Bitmap bitmap = new Bitmap(plot.Width, plot.Height);
                Func<List<Point>> lines = delegate
                {
                    OnWindowThread(window, delegate
                    {
                        drawn.Clear();
                        using (Graphics screen = Graphics.FromImage(bitmap))
                        {
                            screen.CopyFromScreen(plot.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
                            for (int x = 0; x < bitmap.Width; x++)
                                for (int y = 0; y < bitmap.Height; y++)
                                    if (bitmap.GetPixel(x, y).ToArgb() == limit.ToArgb())
                                    {
                                        if (drawn.Count == 0 || drawn[drawn.Count - 1].X < x - 1)
                                            drawn.Add(new Point(x, y));
                                        else
                                            drawn.RemoveAt(drawn.Count - 1);
                                        drawn.Add(new Point(x, y));
                                        break;
                                    }
                        }
                    });
                    return drawn;
                };
                // where the plot puts a frequency and level, within a pixel
                Func<double, double, Point, bool> at = (f, level, p) =>
                    Math.Abs(Math.Round(plot.Width * (f - plot.XMin) / (plot.XMax - plot.XMin)) - p.X) <= 1 &&
                    Math.Abs(Math.Round(plot.Height * (plot.YMax - level) / (plot.YMax - plot.YMin)) - p.Y) <= 1;

                Assert.True(RunningSystem.WaitFor(() => lines().Count == 2 && at(start, -30, drawn[0]) && at(stop, -40, drawn[1]), 30),
                    "limit lines " + string.Join(" ", drawn) + " on " + plot.XMin + ".." + plot.XMax + " Hz");

                // Run off and the last result in, so that no new result redraws the plot
                running.System.Analyses.GetAnalysisInstance(id).SystemParameters.Run.Value = false;
                System.Threading.Thread.Sleep(3000);
                double moved = stop - (stop - start) / 4, middle = (start + moved) / 2;
                ((INumericParameter)Read(a, "StopFrequency")).Value = moved;
                Assert.True(RunningSystem.WaitFor(() => lines().Count == 2 && at(start, -30, drawn[0]) && at(moved, -40, drawn[1]), 10),
                    "limit lines with Stop moved " + string.Join(" ", drawn));
                // at the middle the absolute limit is -35 dBm and the relative one -45 dB to the manual 0 dBm
                ((IEnumParameterBase)Read(a, "LimitTypeSelection")).ValueString = "AbsAndRel";
                OnWindowThread(window, delegate { show.SelectedIndex = show.FindStringExact("Shaded"); });
                Func<double, Color> pixel = level => bitmap.GetPixel((int)Math.Round(plot.Width * (middle - plot.XMin) / (plot.XMax - plot.XMin)),
                    (int)Math.Round(plot.Height * (plot.YMax - level) / (plot.YMax - plot.YMin)));
                Assert.True(RunningSystem.WaitFor(() => lines() != null && pixel(-30) != pixel(-50) && pixel(-40) == pixel(-50), 10),
                    "-30, -40, -50 dBm shown as " + pixel(-30) + " " + pixel(-40) + " " + pixel(-50));
                // Power reference "No reference", a run made: Abs & Rel fails no spur, so the absolute line alone, unshaded
                ((IEnumParameterBase)Read(parameters, "PowerReference")).ValueString = "None";
                running.System.Analyses.GetAnalysisInstance(id).SystemParameters.Run.Value = true;
                Assert.True(RunningSystem.WaitFor(() => lines().Count == 2 && at(start, -30, drawn[0]) && at(moved, -40, drawn[1]) && pixel(-30) == pixel(-50), 30),
                    "no reference: limit lines " + string.Join(" ", drawn) + ", -30, -50 dBm shown as " + pixel(-30) + " " + pixel(-50));
                OnWindowThread(window, delegate { show.SelectedIndex = show.FindStringExact("Off"); });
                Assert.True(RunningSystem.WaitFor(() => lines().Count == 0, 30), "limit lines with Off " + string.Join(" ", drawn));
            }
        }
    }
}
