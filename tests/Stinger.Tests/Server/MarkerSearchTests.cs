/*
 * Tests of marker peak search on a waveform trace and of marker state. Spectrum builds a fixed
 * waveform whose two peaks the search tests expect. A WaveformCell given a BasicFeatureSearch over
 * a MarkersCell searches with that cell's PeakThreshold and PeakExcursion. Other tests paint a
 * marker readout on an empty trace in a MeasurementsRig. One saves markers with a trace choice to
 * XML and restores them into a database whose measurement is added only after the restore; Markers
 * and Traces build that marker tree and its two traces.
 */
using System.Drawing;
using System.IO;
using System.Xml;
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
            // Capacity 100. SetCount makes all 100 points live, and the X scaling spans 0 to 99
            // Hz, so point i sits at i Hz.
            ImplicitXWaveform spectrum = new ImplicitXWaveform(100, false);
            spectrum.SetCount(100);
            spectrum.SetXScaling(0, 99, UnitsType.Hz);
            spectrum.SetYUnits(UnitsType.dBm);
            for (int i = 0; i < 100; i++)
                spectrum.setYMax(i, -100);
            // The -40 dBm points at 19 and 21 Hz flank the 20 Hz peak, 30 dB below it.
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
            // A threshold of -80 dBm lets both peaks (-10 and -30) count; the excursion is 6 dB.
            markers.PeakThreshold.Value = -80;
            markers.PeakExcursion.Value = 6;
            ImplicitXWaveform empty = new ImplicitXWaveform(100, false);
            empty.SetYUnits(UnitsType.dBm);
            WaveformCell trace = new WaveformCell(db, "trace", empty, MarkerX.Frequency, null);
            trace.SearchHelper = new BasicFeatureSearch(markers);
            trace.SetValue(Spectrum(), AcquisitionTimeSpan.InvalidTimeSpan);
            MarkerXValue[] x = { new MarkerXValue(MarkerX.Frequency) };

            // The same array is passed as start and result, so each search starts from where the
            // last one left the marker.
            Assert.True(trace.PeakSearch(1, x, x));
            Assert.Equal(20, x[0].XValue, 6);

            // Lower steps from the -10 dBm peak to the next lower one, -30 dBm at 70 Hz.
            Assert.True(trace.NextPeak(1, MarkerNextPeakMode.Lower, x, x));
            Assert.Equal(70, x[0].XValue, 6);
            // Nothing lies right of the last peak.
            Assert.False(trace.NextPeak(1, MarkerNextPeakMode.NextRight, x, x));
            // The marker is set valid at 70 Hz before searching left, so NextLeft finds the 20 Hz
            // peak.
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
            // The search is used directly, without a trace cell, and is given the waveform on each
            // call.
            BasicFeatureSearch search = new BasicFeatureSearch(markers);
            double x;

            // Only the 20 Hz peak is above -20 dBm, so it has no next lower peak.
            Assert.True(search.PeakSearch(Spectrum(), out x));
            Assert.Equal(20, x, 6);
            Assert.False(search.NextPeak(MarkerNextPeakMode.Lower, Spectrum(), 20, out x));
        }

        /// <summary>
        /// A marker on the spectrum measurement, as the analysis adds the measurement to its
        /// markers: it takes its default trace (trace 1), and the plot paints its readout while
        /// that trace is still empty.
        /// </summary>
        [Fact]
        public void AMarkerReadoutIsPaintedOnAnEmptyTrace()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                MeasurementBase specan = rig.Add<MeasurementBase>("specan");
                IMarkers markers = rig.Chain.Markers;
                IMeasurementMarkerParameter marker;
                // The marker calls run in a transaction on the rig's database; once it ends, the
                // specan marker is connected to trace 1.
                using (rig.Db.BeginTransaction())
                {
                    markers.AddMeasurement("specan", specan.Traces);
                    markers.EnableNextMarker();
                    marker = markers.ActiveMarker.GetMeasurementMarker("specan");
                }
                Assert.Equal(TraceSelection.Trace1, marker.TraceConnection);

                Rectangle r = new Rectangle(0, 0, 400, 300);
                CoordinateTransform ct = new CoordinateTransform();
                // The transform maps 1.49 to 1.51 GHz and -100 to 0 dBm onto the 400 by 300
                // rectangle; the test passes if Draw returns without throwing.
                ct.Update(r, 1.49e9, -100, 1.51e9, 0);
                using (Bitmap bitmap = new Bitmap(r.Width, r.Height))
                using (Graphics g = Graphics.FromImage(bitmap))
                using (MarkerRenderer renderer = new MarkerRenderer(marker, MarkerX.Frequency, null))
                {
                    renderer.Draw(g, ct, r);
                }
            }
        }

        /// <summary>
        /// A setup restores the markers before the chain adds a measurement they were saved with:
        /// the marker takes the trace saved for it once the measurement is added.
        /// </summary>
        [Fact]
        public void AMarkersSavedTraceIsTakenByAMeasurementAddedAfterTheRestore()
        {
            StringWriter text = new StringWriter();
            InstrumentStateDatabase saved = CellTests.NewDatabase();
            MarkersCell savedMarkers = Markers(saved, true);
            // Marker 1 is moved to trace 2 before the save, so the XML carries Trace2 for the
            // spectrum measurement.
            savedMarkers.GetMarker(1).GetMeasurementMarker("spectrum").TraceConnection = TraceSelection.Trace2;
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                new CellArchive().SaveCells(writer, saved.RootCollection, SaveSubset.SavedSetup);
            }

            InstrumentStateDatabase db = CellTests.NewDatabase();
            // The second database has markers but no measurement when the restore runs.
            MarkersCell markers = Markers(db, false);
            using (db.BeginTransaction())
            {
                XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
                Assert.True(new CellArchive().RestoreCell(reader, db.RootCollection, new FindSpec("/", "root"), SaveSubset.SavedSetup));
            }
            // Adding the measurement after the restore is what makes the marker take the saved
            // trace 2.
            markers.AddMeasurement("spectrum", Traces(db));
            Assert.Equal(TraceSelection.Trace2, markers.GetMarker(1).GetMeasurementMarker("spectrum").TraceConnection);
        }

        /// <summary>The markers of a database, with the measurement "spectrum" if measurement.</summary>
        static MarkersCell Markers(InstrumentStateDatabase db, bool measurement)
        {
            MarkersCell markers = new MarkersCell(db, new IXDomainDescription[] { MarkerX.Frequency });
            db.RootCollection.AddChild(markers);
            if (measurement)
                markers.AddMeasurement("spectrum", Traces(db));
            return markers;
        }

        /// <summary>Trace 1 and trace 2 of a spectrum.</summary>
        static IMarkerTrace[] Traces(InstrumentStateDatabase db)
        {
            IMarkerTrace[] traces = new IMarkerTrace[2];
            for (int i = 0; i < 2; i++)
            {
                ImplicitXWaveform empty = new ImplicitXWaveform(100, false);
                empty.SetYUnits(UnitsType.dBm);
                // Trace i+1 gets the name traceN, the title Trace N, and selection Trace1 for
                // index 0 or Trace2 for index 1.
                SavableTraceCells settings = new SavableTraceCells(db, "trace" + (i + 1), "Trace " + (i + 1), i == 0 ? TraceSelection.Trace1 : TraceSelection.Trace2, "", "", true, true);
                traces[i] = new WaveformCell(db, "trace" + (i + 1), empty, MarkerX.Frequency, settings);
            }
            return traces;
        }
    }
}
