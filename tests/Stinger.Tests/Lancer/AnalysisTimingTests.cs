/*
 * Checks that an analysis's timing cells combine what their measurements ask for: the requested
 * length is the longest length asked and the offset is the largest minimum offset. Both values
 * follow when a measurement changes its request or is removed. A stub measurement raises requests
 * through SetAnalysisLength, and a stub analysis supplies only the run switch the timing cells
 * read. The cells must be made and linked inside one database transaction before any measurement
 * is added.
 */
using System;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Lancer
{
    public class AnalysisTimingTests
    {
        // A measurement that only asks for an analysis length and a minimum offset.
        class TimingMeasurement : MeasurementBase
        {
            public TimingMeasurement() : base(null) { }
            /// <summary>
            /// The test reads the combined values straight after each call, so a new request must
            /// reach the timing cells with no further step.
            /// </summary>
            public void Ask(double length, double minimumOffset) { SetAnalysisLength(length, minimumOffset); }
            protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection) { }
            public override IMeasurementViewInformation Type { get { return null; } }
            public override Type[] SupportedSourcesSettings { get { return null; } }
            protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets,
                IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
            {
                // Every record is reported as the last of its set with no results, because only
                // this stub's timing requests matter here.
                lastInRecordSet = true;
                return ProcessDataResult.NoResults;
            }
        }

        // The analysis the timing cells belong to: only its run switch is read.
        class Analysis : IAnalysis, IAnalysisParameters
        {
            readonly BooleanCell m_run;
            public Analysis(BooleanCell run) { m_run = run; }
            /// <summary>
            /// A fresh identifier for each instance keeps each test analysis distinct.
            /// </summary>
            public Identifier ID { get; } = Identifier.NewIdentifier();
            public IAnalysisInformation Info { get { return null; } }
            public int Index { get { return 0; } }
            /// <summary>
            /// Returns itself, so the Run parameter reached through SystemParameters is the same
            /// run cell given to the constructor.
            /// </summary>
            public IAnalysisParameters SystemParameters { get { return this; } }
            public IBooleanParameter Run { get { return m_run; } }
            public IBooleanParameter Suspend { get { return null; } }
            public IBooleanParameter Resume { get { return null; } }
            public IBooleanParameter Abort { get { return null; } }
            public IBooleanParameter RefreshHardwareSettings { get { return null; } }
            public void ReAnalyze(ReanalysisSelection which) { }
            public void ReAnalyze(ReanalysisSelection which, string measurementId) { }
            public IReadOnlyBooleanSetting Reanalysing { get { return null; } }
            public IBooleanParameter FreeRun { get { return null; } }
            public IResultsCollectionParameter[] ResultsConsumedParameters { get { return null; } }
            public IMarkers Markers { get { return null; } }
            public IStatusConditionsManager StatusManager { get { return null; } }
        }

        [Fact]
        public void TheAnalysisTakesTheLongestLengthAndTheLargestMinimumOffsetOfItsMeasurements()
        {
            // The client context is set up first, before any database or cell is made.
            ClientContext.Initialize();
            InstrumentStateDatabase db = new InstrumentStateDatabase("timing");
            db.Initialize(null);
            BooleanCell run;
            AnalysisTimingCells timing;
            // As the analysis cells do: made and linked in one transaction.
            using (db.BeginTransaction())
            {
                run = new BooleanCell(db, "run", false, false);
                // The same run cell goes in twice: once inside the analysis and once as the timing
                // cells' own argument.
                timing = new AnalysisTimingCells(db, new Analysis(run), 0.001m, null, null, run, null);
                // Linked inside the same transaction that made the cells, before that transaction
                // ends.
                timing.CreateDependencies();
            }
            TimingMeasurement spectrum = new TimingMeasurement();
            TimingMeasurement pulse = new TimingMeasurement();
            spectrum.Ask(1e-3, 10e-6);
            pulse.Ask(5e-3, 20e-6);

            // Requests of 1 ms and 5 ms give a length of 5 ms, and offsets of 10 µs and 20 µs give
            // 20 µs.
            timing.AddMeasurement(spectrum);
            timing.AddMeasurement(pulse);
            // The precision argument of 9 compares the values to nine decimal places.
            Assert.Equal(5e-3, timing.LengthRequested.Value, 9);
            Assert.Equal(20e-6, timing.Offset.Value, 9);

            // Lowering pulse to 2 ms and 5 µs gives a length of max(1, 2) = 2 ms, and the offset
            // falls back to spectrum's 10 µs. The maxima are therefore recomputed, not only
            // raised.
            pulse.Ask(2e-3, 5e-6);
            Assert.Equal(2e-3, timing.LengthRequested.Value, 9);
            Assert.Equal(10e-6, timing.Offset.Value, 9);

            // Once pulse is removed, only spectrum's 1 ms request is left.
            timing.RemoveMeasurement(pulse);
            Assert.Equal(1e-3, timing.LengthRequested.Value, 9);
        }
    }
}
