using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.HI
{
    public class PlotContextMenuTests : System.IDisposable
    {
        // The plot runs as on a bare HI, without a system (another test's system may be left over).
        readonly IRSASystem previousSystem = RSASystem.System;

        public PlotContextMenuTests()
        {
            RSASystem.System = null;
        }

        public void Dispose()
        {
            RSASystem.System = previousSystem;
        }

        /// <summary>A plot of one measurement view, as the measurements' plots are.</summary>
        class SpectrumPlot : Plot
        {
            public override string MeasurementId
            {
                get { return "spectrum"; }
            }

            /// <summary>The named item of the context menu or of one of its submenus.</summary>
            static ToolStripMenuItem Find(ToolStripItemCollection items, string name)
            {
                foreach (ToolStripItem item in items)
                {
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    ToolStripMenuItem found = menuItem == null ? null :
                        menuItem.Name == name ? menuItem : Find(menuItem.DropDownItems, name);
                    if (found != null)
                        return found;
                }
                return null;
            }

            public void Click(string item)
            {
                Find(cms.Items, item).PerformClick();
            }

            public bool IsChecked(string item)
            {
                return Find(cms.Items, item).Checked;
            }
        }

        /// <summary>
        /// A 100-point spectrum from 0 to 99 Hz at -100 dBm with peaks of -10 dBm at 20 Hz and
        /// -30 dBm at 70 Hz.
        /// </summary>
        static ImplicitXWaveform Spectrum()
        {
            ImplicitXWaveform spectrum = new ImplicitXWaveform(100, false);
            spectrum.SetCount(100);
            spectrum.SetXScaling(0, 99, UnitsType.Hz);
            spectrum.SetYUnits(UnitsType.dBm);
            for (int i = 0; i < 100; i++)
                spectrum.setYMax(i, -100);
            spectrum.setYMax(20, -10);
            spectrum.setYMax(70, -30);
            return spectrum;
        }

        [Fact]
        public void MarkerToPeakNextPeakZoomAndReset()
        {
            // Each HI thread is a client of the ISDB, as HIManager makes it.
            ClientContext.Initialize();
            InstrumentStateDatabase db = new InstrumentStateDatabase("plot");
            db.Initialize();
            MarkersCell markers = new MarkersCell(db, new IXDomainDescription[] { MarkerX.Frequency });
            markers.PeakThreshold.Value = -80;
            markers.PeakExcursion.Value = 6;
            ImplicitXWaveform empty = new ImplicitXWaveform(100, false);
            empty.SetYUnits(UnitsType.dBm);
            SavableTraceCells settings = new SavableTraceCells(db, "trace1", "Trace 1", TraceSelection.Trace1, "", "", true, true);
            WaveformCell trace = new WaveformCell(db, "trace", empty, MarkerX.Frequency, settings);
            trace.SearchHelper = new BasicFeatureSearch(markers);
            trace.SetValue(Spectrum(), AcquisitionTimeSpan.InvalidTimeSpan);
            markers.AddMeasurement("spectrum", new IMarkerTrace[] { trace });
            // The user has put the markers on trace 1 (the marker's trace selection).
            foreach (IMarkerParameter m in markers.Markers)
                m.GetMeasurementMarker("spectrum").TraceConnection = TraceSelection.Trace1;
            NumericCell offset = new NumericCell(db, "offset", 0, 0);
            NumericCell scale = new NumericCell(db, "scale", 100, 100);
            BooleanCell reset = new BooleanCell(db, "reset", false, false);

            using (SpectrumPlot plot = new SpectrumPlot())
            {
                plot.Markers = markers;
                plot.HorizontalWindow = new AxisWindow(offset, scale, OffsetMode.Undefined, reset);

                plot.Click("tsmiMarkerToPeak");
                IMeasurementMarkerParameter marker = markers.ActiveMarker.GetMeasurementMarker("spectrum");
                Assert.Equal(-10, marker.YValue, 3);

                plot.Click("tsmiNextLower");
                Assert.Equal(-30, marker.YValue, 3);

                plot.Click("tsmiZoom");
                Assert.True(plot.IsChecked("tsmiZoom"));
                Assert.False(plot.IsChecked("tsmiSelect"));

                plot.Click("tsmiResetScale");
                Assert.True(reset.Value);
            }
        }
    }
}
