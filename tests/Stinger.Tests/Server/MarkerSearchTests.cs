using System.Drawing;
using System.Globalization;
using Stinger.Tests.Measurements;
using Xunit;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Server
{
    public class MarkerSearchTests
    {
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
            spectrum.setYMax(19, -40);
            spectrum.setYMax(20, -10);
            spectrum.setYMax(21, -40);
            spectrum.setYMax(70, -30);
            return spectrum;
        }

        [Fact]
        public void AMarkerOnATraceMovesToThePeakAndToTheNextPeak()
        {
            InstrumentStateDatabase db = CellTests.NewDatabase();
            MarkersCell markers = new MarkersCell(db, new IXDomainDescription[] { MarkerX.Frequency });
            markers.PeakThreshold.Value = -80;
            markers.PeakExcursion.Value = 6;
            ImplicitXWaveform empty = new ImplicitXWaveform(100, false);
            empty.SetYUnits(UnitsType.dBm);
            WaveformCell trace = new WaveformCell(db, "trace", empty, MarkerX.Frequency, null);
            trace.SearchHelper = new BasicFeatureSearch(markers);
            trace.SetValue(Spectrum(), AcquisitionTimeSpan.InvalidTimeSpan);
            MarkerXValue[] x = { new MarkerXValue(MarkerX.Frequency) };

            Assert.True(trace.PeakSearch(1, x, x));
            Assert.Equal(20, x[0].XValue, 6);

            Assert.True(trace.NextPeak(1, MarkerNextPeakMode.Lower, x, x));
            Assert.Equal(70, x[0].XValue, 6);
            // Nothing lies right of the last peak.
            Assert.False(trace.NextPeak(1, MarkerNextPeakMode.NextRight, x, x));
            x[0].Valid = true;
            x[0].XValue = 70;
            Assert.True(trace.NextPeak(1, MarkerNextPeakMode.NextLeft, x, x));
            Assert.Equal(20, x[0].XValue, 6);
        }

        [Fact]
        public void PeaksBelowTheThresholdAreNotFound()
        {
            InstrumentStateDatabase db = CellTests.NewDatabase();
            MarkersCell markers = new MarkersCell(db, new IXDomainDescription[] { MarkerX.Frequency });
            markers.PeakThreshold.Value = -20;
            markers.PeakExcursion.Value = 6;
            BasicFeatureSearch search = new BasicFeatureSearch(markers);
            double x;

            // Only the 20 Hz peak is above -20 dBm, so it has no next lower peak.
            Assert.True(search.PeakSearch(Spectrum(), out x));
            Assert.Equal(20, x, 6);
            Assert.False(search.NextPeak(MarkerNextPeakMode.Lower, Spectrum(), 20, out x));
        }

        /// <summary>
        /// A marker on the spectrum measurement's trace 1, as the analysis adds the measurement to
        /// its markers: the plot paints its readout while the trace is still empty, and after a
        /// tone's record the marker goes to the peak and reads the tone's level.
        /// </summary>
        [Fact]
        public void AMarkerReadoutIsPaintedOnAnEmptyTraceAndReadsThePeaksLevel()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                MeasurementBase specan = rig.Add<MeasurementBase>("specan");
                IMarkers markers = rig.Chain.Markers;
                IMeasurementMarkerParameter marker;
                using (rig.Db.BeginTransaction())
                {
                    rig.Chain.MeasurementBandwidth.Value = 20e6;
                    markers.AddMeasurement("specan", specan.Traces);
                    markers.EnableNextMarker();
                    marker = markers.ActiveMarker.GetMeasurementMarker("specan");
                    marker.TraceConnection = TraceSelection.Trace1;
                }

                Rectangle r = new Rectangle(0, 0, 400, 300);
                CoordinateTransform ct = new CoordinateTransform();
                ct.Update(r, 1.49e9, -100, 1.51e9, 0);
                using (Bitmap bitmap = new Bitmap(r.Width, r.Height))
                using (Graphics g = Graphics.FromImage(bitmap))
                using (MarkerRenderer renderer = new MarkerRenderer(marker, MarkerX.Frequency, null))
                {
                    renderer.Draw(g, ct, r);
                }

                rig.Run(specan, SpectrumTests.Tone(1.5015e9, 0.1));
                using (rig.Db.BeginTransaction())
                {
                    Assert.Equal(SetVal.Changed, marker.SetXValues(SearchMode.Peak));
                }
                string[] level = marker.ToStrings(MarkerAttribute.Value);
                Assert.Equal("dBm", level[1]);
                Assert.Equal(-10.0, double.Parse(level[0], CultureInfo.InvariantCulture), 1.0);
                Assert.Equal(1.5015e9, marker.X[MarkerX.Frequency].XValue, 100e3);
                Assert.NotNull(marker.X[MarkerX.Frequency].ToStrings(MarkerAttribute.Translated));
            }
        }
    }
}
