using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Stinger.Tests.HI;
using Stinger.Tests.Start;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Limits
{
    /// <summary>
    /// The search system of the running analysis (Setup > Search): its sources are the results
    /// of the analysis' measurements, offered once the chain has added their views; its limits
    /// and the markers act on the spectrum of the tone the scope plays.
    /// </summary>
    [Collection("Scope")]
    public class SearchSourcesTests
    {
        const double Tone = RunningSystem.Tone;

        /// <summary>
        /// Runs test on the running analysis, set to the frequency of the 0.1 V tone (-10 dBm) the
        /// scope plays.
        /// </summary>
        static void OnTheTone(Action<IAnalysis> test)
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    LancerSystem system = running.System;
                    IAnalysis analysis = system.Analyses.GetAnalysisInstance(system.Analyses.InstantiatedAnalyses[0]);
                    Assert.True(RunningSystem.WaitFor(() => analysis.SystemParameters.Run.Value, 60), "the analysis does not run");
                    ((ILancerAnalysisParameters)analysis.SystemParameters).MeasurementFrequency.Value = Tone;
                    test(analysis);
                }
            }
            finally
            {
                File.Delete(persistFile);
            }
        }

        static ISearchSystem SearchSystem(IAnalysis analysis)
        {
            ISearchSystem search = ((ILancerAnalysisParameters)analysis.SystemParameters).SearchSystem;
            Assert.True(RunningSystem.WaitFor(() => search.Sources != null && search.Sources.Length > 0, 60), "no search sources");
            return search;
        }

        [Fact]
        public void TheSpectrumsTracesAreSearchSourcesAndTheDefaultSearchUsesOne()
        {
            OnTheTone(delegate(IAnalysis analysis)
            {
                ISearchSystem search = SearchSystem(analysis);
                ResultLimitInformation trace1 = Array.Find(search.Sources, s => s.MeasurementId == "specan" && s.Name == "Trace 1");
                Assert.NotNull(trace1);
                Assert.NotEmpty(search.GetOperations(trace1));
                // The default search node keeps its own copy of the source it searches in.
                Assert.Contains(search.CurrentSearch.Nodes[0].Source, search.Sources);
            });
        }

        /// <summary>
        /// "Search for: is outside mask" on the spectrum's trace 1 with a mask relative to the
        /// measurement frequency, the search switched on by "Enable Search" in Setup > Search: a limit line under the tone finds it (fail), one above it finds
        /// nothing (pass). In "Edit limits...", a level typed as "abc" is refused in its cell and the
        /// limit stays, as it does after Open on a file that is not a limit table; levels typed as
        /// 0 dBm apply.
        /// </summary>
        [Fact]
        public void AMaskUnderTheToneFailsAndAMaskAboveItPasses()
        {
            OnTheTone(delegate(IAnalysis analysis)
            {
                ISearchSystem search = SearchSystem(analysis);
                ISearchNode node = search.CurrentSearch.Nodes[0];
                node.SearchOperation = Array.Find(search.GetOperations(node.Source), o => ((IMaskSearchOperation)o).LimitComparison == ArrayLimitComparison.OutsideMask);
                ILimitMask mask = (ILimitMask)node.SearchOperation.LimitObject.LimitValue;

                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = AnalysisWindowTests.FindWindow()) != null, 60), "no main window");
                ControlPanel panel = AnalysisWindowTests.Open<ControlPanel>(window, "Search");
                Control box = panel.Controls.Find("pcbSearchEnabled", true)[0], hit = null;
                window.Invoke((MethodInvoker)delegate
                {
                    // Ticked where a user clicks it: at its middle, over whatever the panel lays out.
                    hit = panel.GetChildAtPoint(new Point(box.Left + box.Width / 2, box.Top + box.Height / 2));
                    if (hit == box)
                        ((CheckBox)box).Checked = true;
                });
                Assert.Same(box, hit);
                Assert.True(search.SearchEnabled.Value);

                SetLimitLine(mask, -20);
                Assert.True(RunningSystem.WaitFor(() => search.CurrentSearch.LatestSearchResults.Length == 1, 30), "the tone above the mask is not found");
                ISearchContext match = search.CurrentSearch.LatestSearchResults[0].Matches[0];
                Assert.InRange(Tone, match.Begin - 200e3, match.End + 200e3);

                window.BeginInvoke((MethodInvoker)delegate { ((Button)panel.Controls.Find("buttonEditLimits", true)[0]).PerformClick(); });
                Form editor = null;
                Assert.True(RunningSystem.WaitFor(delegate
                {
                    foreach (Form form in Application.OpenForms)
                        if (form.Text == "Mask Editor")
                            editor = form;
                    return editor != null;
                }, 20), "no mask editor");
                DataGridView grid = (DataGridView)editor.Controls.Find("grid", true)[0];
                string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
                File.WriteAllText(text, "not a limit table\n");
                window.Invoke((MethodInvoker)delegate
                {
                    // Wide enough to show every column: under Mono a grid that scrolls may wait for ever.
                    editor.Width += 100;
                    TypeLevels(editor, grid, "abc");
                    using (MaskEditorTests.AnswerFileDialog(text))
                        ((Button)editor.Controls.Find("buttonOpen", true)[0]).PerformClick();
                    ((Button)editor.Controls.Find("buttonApply", true)[0]).PerformClick();
                });
                File.Delete(text);
                Assert.Equal("-20", grid[3, 0].Value);
                Assert.Equal(2, mask.GetUpperSegments(false)[0].Points.Count);
                Assert.Single(search.CurrentSearch.LatestSearchResults);

                window.Invoke((MethodInvoker)delegate { TypeLevels(editor, grid, "0", "0"); });
                Assert.True(RunningSystem.WaitFor(() => search.CurrentSearch.LatestSearchResults.Length == 0, 30), "the tone under the mask is found");
                window.Invoke((MethodInvoker)delegate { editor.CancelButton.PerformClick(); });
            });
        }

        /// <summary>Types the levels into the editor's rows, as a user does, and presses Apply.</summary>
        static void TypeLevels(Form editor, DataGridView grid, params string[] levels)
        {
            for (int row = 0; row < levels.Length; row++)
            {
                grid.CurrentCell = grid[3, row];
                grid.BeginEdit(true);
                grid.EditingControl.Text = levels[row];
                grid.EndEdit();
            }
            ((Button)editor.Controls.Find("buttonApply", true)[0]).PerformClick();
        }

        /// <summary>An upper limit line at level, 10 MHz either side of the measurement frequency.</summary>
        static void SetLimitLine(ILimitMask mask, double level)
        {
            mask.SetSegments(false, true, UnitsType.Hz, UnitsType.dBm, new LimitMaskSegment[] {
                new LimitMaskSegment(UnitsType.Hz, UnitsType.dBm, WhichLimit.Upper,
                    new Triplet[] { new Triplet(-10e6, level, 0), new Triplet(10e6, level, 0) }) });
        }

        /// <summary>A marker on the spectrum goes to the tone's peak and reads its frequency and level.</summary>
        [Fact]
        public void AMarkerGoesToTheTonesPeak()
        {
            OnTheTone(delegate(IAnalysis analysis)
            {
                IMarkers markers = analysis.SystemParameters.Markers;
                markers.EnableNextMarker();
                IMeasurementMarkerParameter marker = markers.ActiveMarker.GetMeasurementMarker("specan");
                Assert.True(RunningSystem.WaitFor(delegate
                {
                    marker.SetXValues(SearchMode.Peak);
                    return marker.YValue > -20 && marker.YValue < 0;
                }, 60), "the marker reads " + marker.YValue);

                Assert.Equal(Tone, marker.X[MarkerX.Frequency].XValue, 200e3);
                string[] level = marker.ToStrings(MarkerAttribute.Value);
                Assert.Equal(-10.0, double.Parse(level[0], CultureInfo.InvariantCulture), 1.0);
                Assert.Equal("dBm", level[1]);
                Assert.Equal("MHz", marker.X[MarkerX.Frequency].ToStrings(MarkerAttribute.Translated)[1]);
            });
        }
    }
}
