/*
 * Runs the program and drives the mask editor the way a user would. It builds a default mask, adds
 * and nudges a point, saves and reopens the mask through the file dialogs, and generates a mask
 * from a known spectrum trace using X and Y margins. All UI work runs inside Invoke delegates on
 * the main window's thread, and Pump lets the message loop run between actions. Exceptions are
 * caught in the delegate and checked with Assert.Null on the test thread. MaskTrigger gives the
 * editor trigger settings whose mask lives in a throwaway database, and AnswerFileDialog's timer
 * answers modal dialogs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Stinger.Tests.Start;

namespace Stinger.Tests.HI
{
    [Collection("Scope")]
    public class MaskEditorTests
    {
        /// <summary>The frequency mask trigger settings of a source, holding the mask.</summary>
        class MaskTrigger : ITriggerSettings
        {
            /// <summary>
            /// The only setting the tests read back. The other cells just satisfy the interface
            /// with fixed defaults.
            /// </summary>
            public readonly MaskCell Mask;
            readonly EnumCell<TriggerSource> source;
            readonly BooleanCell freeRun;
            readonly EnumCell<TriggerType> type;
            readonly NumericCell minLevel, level, tdbw;

            public MaskTrigger(InstrumentStateDatabase db)
            {
                Mask = new MaskCell(db, "mask");
                source = new EnumCell<TriggerSource>(db, "source", TriggerSource.None, TriggerSource.None);
                freeRun = new BooleanCell(db, "freeRun", false, false);
                type = new EnumCell<TriggerType>(db, "type", TriggerType.Internal, TriggerType.Internal);
                minLevel = new NumericCell(db, "minLevel", -100, -100);
                level = new NumericCell(db, "level", -10, -10);
                tdbw = new NumericCell(db, "tdbw", 20000000, 20000000);
            }

            public IEnumReadOnlySetting<TriggerSource> Source { get { return source; } }
            public IBooleanSetting FreeRunModeSetting { get { return freeRun; } }
            public IEnumReadOnlySetting<TriggerType> SelectionSetting { get { return type; } }
            public IMask FrequencyViolationMaskInput { get { return Mask; } }
            public INumericSetting FrequencyMaskMinLevelSetting { get { return minLevel; } }
            public IReadOnlyNumericSetting PowerLevelSetting { get { return level; } }
            public INumericSetting PowerRequestedTDBWSetting { get { return tdbw; } }
        }

        static AnalysisWindow FindWindow()
        {
            foreach (Form form in Application.OpenForms)
                if (form is AnalysisWindow && form.Visible)
                    return (AnalysisWindow)form;
            return null;
        }

        /// <summary>
        /// Twenty rounds of DoEvents with 10 ms sleeps, about 200 ms in all, so posted messages and
        /// timer ticks are handled before the next check.
        /// </summary>
        static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        static void Click(Form editor, string button)
        {
            ((Button)editor.Controls.Find(button, true)[0]).PerformClick();
            Pump();
        }

        /// <summary>
        /// Answers the next file dialog with the given file name, as a user types it and presses
        /// the dialog's Save or Open button.
        /// </summary>
        internal static Timer AnswerFileDialog(string fileName)
        {
            // A WinForms timer ticks on the thread that created it. The caller is on the window
            // thread, which is blocked in the modal dialog, and the dialog's own message loop runs
            // the ticks.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Skips the editor, so only another visible form, such as the file dialog, is
                    // searched.
                    if (!form.Visible || form is MaskEditor)
                        continue;
                    ComboBox name = null;
                    Button ok = null;
                    foreach (Control c in All(form))
                    {
                        // Takes the first enabled editable combo box as the file name box. It
                        // takes a button labelled Save or Open, with the & mnemonic stripped, as
                        // the one that confirms.
                        if (c is ComboBox && c.Enabled && name == null && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown)
                            name = (ComboBox)c;
                        if (c is Button && (c.Text.Replace("&", "") == "Save" || c.Text.Replace("&", "") == "Open"))
                            ok = (Button)c;
                    }
                    if (name != null && ok != null)
                    {
                        // Stops before clicking, so the timer cannot act on a later dialog.
                        timer.Stop();
                        name.Text = fileName;
                        ok.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            // Returned so the caller can dispose it with using, which also stops it if no dialog
            // ever appeared.
            return timer;
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            // Depth-first order, each control before its children, reaching controls nested at any
            // depth.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        [Fact]
        public void NewMaskPointsAddedAndMovedSavedAndOpenedAgain()
        {
            // A unique name in the temp folder, so that runs do not collide.
            string file = Path.Combine(Path.GetTempPath(), "mask" + Guid.NewGuid().ToString("N") + ".msk");
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                Exception failure = null;
                // The editor is opened from the main window, on its thread.
                window.Invoke((MethodInvoker)delegate
                {
                    try
                    {
                        InstrumentStateDatabase db = new InstrumentStateDatabase("maskEditor");
                        db.Initialize();
                        // Registered for notifies here and unregistered at the end of the
                        // delegate, pairing the two calls.
                        db.RegisterForNotifies();
                        MaskTrigger trigger = new MaskTrigger(db);
                        MaskCell mask = trigger.Mask;

                        MaskEditor editor = MaskEditor.CreateMaskEditor();
                        editor.AnalysisWindow = window;
                        editor.TriggerSettings = trigger;
                        editor.AcquisitionSpan = new NumericCell(db, "span", 10e6m, 10e6m);
                        editor.ReferenceLevel = new NumericCell(db, "refLevel", 0, 0);
                        editor.Show();
                        Pump();

                        // New: the default mask across the 10 MHz span at the reference level.
                        Click(editor, "buttonNew");
                        // New gives two points at -5 and +5 MHz, half of the 10 MHz span on each
                        // side of the centre.
                        Assert.Equal(2, mask.Count);
                        Assert.Equal(-5e6, mask[0].X.Value);
                        Assert.Equal(5e6, mask[1].X.Value);

                        // A click on the plot in add mode puts a point there (its middle: 0 Hz offset).
                        ((RadioButton)editor.Controls.Find("radioButtonAddPoints", true)[0]).Checked = true;
                        Control plot = editor.Controls.Find("plot", true)[0];
                        // The middle pixel of the plot. As the comment above says, it maps to a 0
                        // Hz offset.
                        MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, plot.Width / 2, plot.Height / 2, 0);
                        // OnMouseDown and OnMouseUp are protected, so reflection calls them,
                        // sending a press and release pair as one click.
                        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plot, new object[] { click });
                        typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plot, new object[] { click });
                        Pump();
                        Assert.Equal(3, mask.Count);
                        // The new point goes between the two edge points and becomes the selected
                        // one, at index 1.
                        Assert.Equal(1, mask.SelectedIndex);
                        double x = mask[1].X.Value;
                        Assert.InRange(x, -5e6, 5e6);

                        // The nudge button moves the selected point up in frequency.
                        Click(editor, "buttonIncreaseX");
                        Assert.True(mask[1].X.Value > x);
                        double[] savedX = null, savedY = null;
                        // Snapshot taken after the nudge; the reopened mask must match it.
                        mask.GetPoints(ref savedX, ref savedY);

                        // The timer is armed before the click, because the click blocks inside the
                        // modal dialog. The using statement disposes the timer afterwards.
                        using (AnswerFileDialog(file))
                            Click(editor, "buttonSaveAs");
                        Assert.True(File.Exists(file));

                        // New resets the mask to the two default points, so the reopened values
                        // can only come from the file.
                        Click(editor, "buttonNew");
                        Assert.Equal(2, mask.Count);

                        using (AnswerFileDialog(file))
                            Click(editor, "buttonOpen");
                        double[] openedX = null, openedY = null;
                        mask.GetPoints(ref openedX, ref openedY);
                        Assert.Equal(savedX.Length, openedX.Length);
                        for (int i = 0; i < savedX.Length; i++)
                        {
                            // Compared to 6 decimal places, which allows for rounding in the saved
                            // file.
                            Assert.Equal(savedX[i], openedX[i], 6);
                            Assert.Equal(savedY[i], openedY[i], 6);
                        }

                        // These steps are skipped if an assertion fails earlier in the try.
                        editor.Close();
                        editor.Dispose();
                        db.UnregisterForNotifies();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                });
                Assert.Null(failure);
            }
            // Deleted only after the using block, once the system has shut down.
            File.Delete(file);
        }

        /// <summary>
        /// An 801-point spectrum across 10 MHz about the centre frequency: -100 dBm with a block
        /// of -20 dBm over its middle fifth (offsets -1 MHz to +1 MHz).
        /// </summary>
        static ImplicitXWaveform Block(double center)
        {
            // 801 points over 10 MHz gives a 12.5 kHz step with the centre at index 400. Indices
            // 320 to 480 are offsets of (320-400)×12.5 kHz = -1 MHz to +1 MHz.
            ImplicitXWaveform spectrum = new ImplicitXWaveform(801, false);
            spectrum.SetCount(801);
            spectrum.SetXScaling(center - 5e6, center + 5e6, UnitsType.Hz);
            spectrum.SetYUnits(UnitsType.dBm);
            for (int i = 0; i < 801; i++)
                spectrum.setYMax(i, i >= 320 && i <= 480 ? -20 : -100);
            return spectrum;
        }

        /// <summary>The level of Block at an offset from the centre (widened by a margin).</summary>
        static double BlockLevel(double offset, double widen)
        {
            // A positive widen moves the block edge outward and a negative one pulls it in. At an
            // offset of 1.05 MHz, widen 100 kHz gives -20, while widen -50 kHz gives -100.
            return Math.Abs(offset) <= 1e6 + widen ? -20 : -100;
        }

        [Fact]
        public void AutoDrawFollowsTheActiveAnalysisTraceOffsetByTheMargins()
        {
            using (RunningSystem running = new RunningSystem())
            {
                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");
                Identifier chain = window.AnalysisChainID;
                // The window makes its analysis the active one when it is activated, which no
                // window manager does under Xvfb: its own activation handler is run instead.
                window.Invoke((MethodInvoker)delegate
                {
                    // OnActivated is protected, so it is called by reflection, on the window
                    // thread.
                    typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { EventArgs.Empty });
                });
                Assert.True(RunningSystem.WaitFor(() => running.System.Analyses.ActiveAnalysis == chain, 20), "analysis not active");
                // Stopped, so that the played tone's spectrum does not replace the block put into
                // trace 1: a result still in flight may yet come, so the block goes in once trace 1 is quiet.
                IProvideMaskReferenceWaveforms spectrum =
                    (IProvideMaskReferenceWaveforms)running.System.Analyses.GetMeasurement(chain, "specan");
                IWaveformResult trace1 = Array.Find(spectrum.Waveforms, w => w.Parameters.Trace == TraceSelection.Trace1);
                // Counts trace 1's change notices. The loop below ends only after a full 1.5 s
                // with no new change.
                int changes = 0, seen;
                trace1.ValueChanged += delegate { changes++; };
                running.System.Analyses.GetAnalysisInstance(chain).SystemParameters.Run.Value = false;
                do
                {
                    seen = changes;
                    System.Threading.Thread.Sleep(1500);
                }
                while (seen != changes);

                Exception failure = null;
                window.Invoke((MethodInvoker)delegate
                {
                    try
                    {
                        ILancerAnalysisParameters parameters = window.GetAnalysisParameters();
                        double center = parameters.MeasurementFrequency.Value;
                        // Trace 1 of the spectrum measurement, shown in the window, holds the block.
                        Assert.Equal(SetVal.Accepted, ((WaveformCell)trace1).SetValue(Block(center), AcquisitionTimeSpan.InvalidTimeSpan));

                        InstrumentStateDatabase db = new InstrumentStateDatabase("maskEditor");
                        db.Initialize();
                        db.RegisterForNotifies();
                        MaskTrigger trigger = new MaskTrigger(db);
                        MaskCell mask = trigger.Mask;

                        // The editor offers the active trace of the selected measurement.
                        MaskEditor editor = MaskEditor.CreateMaskEditor();
                        editor.AnalysisWindow = window;
                        editor.TriggerSettings = trigger;
                        editor.AcquisitionSpan = new NumericCell(db, "span", 10e6m, 10e6m);
                        editor.Show();
                        Pump();
                        WaveformIdentifier reference = (WaveformIdentifier)((ComboBox)editor.Controls.Find("comboBoxReference", true)[0]).SelectedValue;
                        Assert.Equal("specan", reference.MeasurementIdentifier);
                        Assert.Equal(TraceSelection.Trace1, reference.TraceId);

                        // The margins are set through the analysis parameters, which the editor
                        // reads when generating.
                        const double xMargin = 100e3, yMargin = 3;
                        parameters.AnalysisHIParameters.MaskEditorXMargin.Value = xMargin;
                        parameters.AnalysisHIParameters.MaskEditorYMargin.Value = yMargin;
                        Click(editor, "buttonGenerateMask");

                        // The points are offsets from the centre across the trace, each lying the Y
                        // margin above the trace, which is widened by up to the X margin.
                        double[] x = null, y = null;
                        mask.GetPoints(ref x, ref y);
                        // At least the two end points plus a rise and a fall around the block.
                        Assert.True(x.Length >= 4, "mask of " + x.Length + " points");
                        // End points within 25 kHz, that is two 12.5 kHz trace steps, of the ±5
                        // MHz edges.
                        Assert.InRange(x[0], -5.025e6, -4.975e6);
                        Assert.InRange(x[x.Length - 1], 4.975e6, 5.025e6);
                        bool onFloor = false;
                        double blockEdge = 0;
                        for (int i = 0; i < x.Length; i++)
                        {
                            // Near the block edge a point may be at either level. low narrows the
                            // block by 50 kHz and high widens it by the margin plus 50 kHz. At
                            // 1.05 MHz, low is -97 and high is -17, so y must lie in [-98, -16].
                            // At 3 MHz both are -97.
                            double low = BlockLevel(x[i], -50e3) + yMargin, high = BlockLevel(x[i], xMargin + 50e3) + yMargin;
                            Assert.InRange(y[i], Math.Min(low, high) - 1, high + 1);
                            // A point within 1 dB of the block level plus the Y margin is on the
                            // block. The widest such offset is taken as the block's edge.
                            if (Math.Abs(y[i] - (-20 + yMargin)) < 1)
                                blockEdge = Math.Max(blockEdge, Math.Abs(x[i]));
                            onFloor |= Math.Abs(y[i] - (-100 + yMargin)) < 1;
                        }
                        Assert.True(onFloor, "mask not on the floor");
                        // With a 100 kHz margin, the edge must lie between 1.05 and 1.15 MHz:
                        // widened by at least half the margin and at most by the margin plus one
                        // 50 kHz allowance.
                        Assert.InRange(blockEdge, 1e6 + xMargin / 2, 1e6 + xMargin + 50e3);

                        editor.Close();
                        editor.Dispose();
                        db.UnregisterForNotifies();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                });
                Assert.Null(failure);
            }
        }
    }
}
