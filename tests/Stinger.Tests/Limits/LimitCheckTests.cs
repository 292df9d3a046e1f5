using Xunit;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Limits
{
    /// <summary>
    /// The search system's limit checks (the operations a search node runs on its source): the
    /// check matches (fails) where the source meets its comparison, and gives null (passes) where not.
    /// </summary>
    public class LimitCheckTests
    {
        static InstrumentStateDatabase NewDatabase()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase("test");
            db.Initialize();
            return db;
        }

        [Fact]
        public void AScalarLimitOnAResultPassesAndFails()
        {
            InstrumentStateDatabase db = NewDatabase();
            SearchSystemCell search = new SearchSystemCell(db, "search", Identifier.NewIdentifier());
            ResultLimitInformation info = new ResultLimitInformation("meas", "Meas", 1,
                new DisplayAttributes("Power", UnitsType.dBm, MetricPrefix.None, RoundMode.Significant, 2),
                ScalarLimitType.Upper, -200, 100, 0);
            ScalarResultCell result = new ScalarResultCell(db, "power", info);
            ScalarLimitCheckOperationCell check = new ScalarLimitCheckOperationCell(db, "check");
            check.SearchSystem = search;
            check.Result = result;
            check.Comparison = ScalarLimitComparison.LessThan;

            check.LimitValue.Value = -20;
            result.SetValue(-30, AcquisitionTimeSpan.InvalidTimeSpan);
            Assert.NotNull(check.Operation(result));

            result.SetValue(-10, AcquisitionTimeSpan.InvalidTimeSpan);
            Assert.Null(check.Operation(result));
        }

        [Fact]
        public void AMaskLimitOnATracePassesAndFails()
        {
            InstrumentStateDatabase db = NewDatabase();
            SearchSystemCell search = new SearchSystemCell(db, "search", Identifier.NewIdentifier());
            ResultLimitInformation info = new ResultLimitInformation("meas", "Meas", 2,
                new DisplayAttributes("Spectrum", UnitsType.dBm), ArrayLimitType.Mask, -200, 100, 0,
                new ArrayResultDomain(DomainAxis.X, "x", UnitsType.Hz, 0, 99, MetricPrefix.None, RoundMode.Significant, 3, ReferencePosition.Value),
                new ArrayResultDomain(DomainAxis.Y, "y", UnitsType.dBm, -200, 100, MetricPrefix.None, RoundMode.Significant, 2, ReferencePosition.Value));
            ImplicitXWaveform empty = new ImplicitXWaveform(100, false);
            empty.SetYUnits(UnitsType.dBm);
            WaveformCell trace = new WaveformCell(db, "trace", empty, MarkerX.Frequency, null, info);
            ArrayLimitCheckOperationCell check = new ArrayLimitCheckOperationCell(db, "check");
            check.SearchSystem = search;
            check.Result = trace;
            check.Comparison = ArrayLimitComparison.OutsideMask;
            // An upper line at -20 dBm over the whole trace.
            check.LimitValue.SetSegments(true, true, UnitsType.Hz, UnitsType.dBm, new LimitMaskSegment[] {
                new LimitMaskSegment(UnitsType.Hz, UnitsType.dBm, WhichLimit.Upper,
                    new Triplet[] { new Triplet(0, -20, 0), new Triplet(99, -20, 0) }) });

            trace.SetValue(Spectrum(-30), AcquisitionTimeSpan.InvalidTimeSpan);
            Assert.Null(check.Operation(trace));

            trace.SetValue(Spectrum(-10), AcquisitionTimeSpan.InvalidTimeSpan);
            ISearchResult[] violations = check.Operation(trace);
            Assert.NotNull(violations);
            Assert.Equal(20, violations[0].Matches[0].Begin, 6);
        }

        /// <summary>A 100-point spectrum from 0 to 99 Hz at -100 dBm, one point at 20 Hz at peak.</summary>
        static ImplicitXWaveform Spectrum(float peak)
        {
            ImplicitXWaveform spectrum = new ImplicitXWaveform(100, false);
            spectrum.SetCount(100);
            spectrum.SetXScaling(0, 99, UnitsType.Hz);
            spectrum.SetYUnits(UnitsType.dBm);
            for (int i = 0; i < 100; i++)
                spectrum.setYMax(i, -100);
            spectrum.setYMax(20, peak);
            return spectrum;
        }
    }
}
