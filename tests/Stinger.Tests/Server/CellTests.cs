/*
 * Each test builds its own instrument state database, hangs numeric, boolean, string, enum or
 * result-array cells on it, and checks their behaviour by asserting on values and counts. The
 * behaviours checked are snapping to an increment grid, dependents recomputed through their update
 * functions, change notices held back until a transaction ends, read-only refusal, XML save and
 * restore filtered by save subset, and invalidation of results. Change notices are only observed
 * by pumping the thread's messages with PumpUntil, after ClientContext.Initialize and
 * RegisterForNotifies have been called. Every restore runs inside a BeginTransaction block.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Server
{
    public class CellTests
    {
        /// <summary>
        /// Gives every test a database of its own, already initialized, so no cell or value carries
        /// over between tests.
        /// </summary>
        internal static InstrumentStateDatabase NewDatabase()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase("test");
            db.Initialize();
            return db;
        }

        /// <summary>
        /// Pumps the calling thread's messages (client notifications arrive through them) until
        /// the condition holds or the time (five seconds unless given) passes.
        /// </summary>
        internal static bool PumpUntil(Func<bool> condition)
        {
            return PumpUntil(condition, 5000);
        }

        /// <summary>
        /// Checks the condition before each pump and sleeps 10 ms between pumps. The timeout is
        /// measured against DateTime.Now.
        /// </summary>
        internal static bool PumpUntil(Func<bool> condition, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The condition is evaluated once more so the result reflects the state at exit,
            // including when the deadline ended the loop.
            return condition();
        }

        [Fact]
        public void AValueSetInATransactionReachesItsDependentsAndItsClients()
        {
            InstrumentStateDatabase db = NewDatabase();
            // Notification setup comes before the cells and the ValueChanged handler exist, so
            // that changes to span can reach the handler through the message pump.
            ClientContext.Initialize();
            db.RegisterForNotifies();

            // Range 0..100 with a fixed step of 5 and quantizing Always give the values asserted
            // below: 47 snaps to 45, 250 is held at 100, and one step down from 100 gives 95.
            NumericCell span = new NumericCell(db, "span", 10m, 10m);
            span.InitRange(0m, 100m);
            span.InitFixedIncrementPolicy(IncrementPolicySet.CurrentIncrementPolicy, 5m);
            span.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.Always;
            NumericCell rbw = new NumericCell(db, "rbw", 0.1m, 0.1m);
            // The update function recomputes rbw as span/100, so 45 gives 0.45 and 100 gives 1.
            // MakeDependentOn is what makes a change of span call it.
            rbw.UpdateFunction = delegate(Cell cell) { rbw.Value = span.Value / 100; };
            rbw.MakeDependentOn(span);
            db.RootCollection.AddChild(span);
            db.RootCollection.AddChild(rbw);

            int notified = 0;
            span.ValueChanged += delegate(object sender, EventArgs e) { notified++; };

            using (db.BeginTransaction())
            {
                span.Value = 47;
                // Snapped to the 5 grid, and the dependent follows within the transaction.
                Assert.Equal(45, span.Value);
                Assert.Equal(0.45, rbw.Value, 9);
                // The client hears of it only when the transaction ends.
                Assert.Equal(0, notified);
            }
            // The transaction's end brings the single notice; it is only seen once messages are
            // pumped.
            Assert.True(PumpUntil(() => notified == 1));

            // Outside a transaction the set and the increment each add a notice, so the count goes
            // from 1 to 3.
            span.Value = 250;
            Assert.Equal(100, span.Value);
            Assert.Equal(1, rbw.Value, 9);
            span.Increment(IncrementPolicySet.CurrentIncrementPolicy, -1);
            Assert.Equal(95, span.Value);
            Assert.True(PumpUntil(() => notified == 3));
        }

        [Fact]
        public void AReadOnlyCellRefusesASetAndTellsNoOne()
        {
            InstrumentStateDatabase db = NewDatabase();
            NumericCell span = new NumericCell(db, "span", 10m, 10m);
            int updates = 0;
            NumericCell rbw = new NumericCell(db, "rbw", 1m, 1m);
            rbw.UpdateFunction = delegate(Cell cell) { updates++; };
            rbw.MakeDependentOn(span);
            // ReadOnly is set after the dependency exists, so an accepted set would have reached
            // the update function; updates staying 0 shows the refusal told no dependent.
            span.ReadOnly = true;

            span.Value = 20;

            Assert.Equal(10, span.Value);
            Assert.Equal(0, updates);
        }

        [Fact]
        public void ASetupSavedToXmlIsRestoredAndPresetRestoresTheDefaults()
        {
            InstrumentStateDatabase db = NewDatabase();
            CompositeCell meas = new CompositeCell(db, "meas");
            // The third constructor argument is what the null-reader restore below returns to:
            // span 20, on true, title "none".
            NumericCell span = new NumericCell(db, "span", 10m, 20m);
            BooleanCell on = new BooleanCell(db, "on", false, true);
            StringCell title = new StringCell(db, "title", "first", "none");
            db.RootCollection.AddChild(meas);
            meas.AddChild(span);
            meas.AddChild(on);
            meas.AddChild(title);

            span.Value = 33;
            on.Value = true;
            title.Value = "saved";
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                // Writes the values current at this point (33, true, "saved") for the SavedSetup
                // subset.
                new CellArchive().SaveCells(writer, db.RootCollection, SaveSubset.SavedSetup);
            }

            span.Value = 1;
            on.Value = false;
            title.Value = "changed";
            using (db.BeginTransaction())
            {
                XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
                // Restoring from the root with this FindSpec returns true and brings back every
                // saved value over the changed ones.
                Assert.True(new CellArchive().RestoreCell(reader, db.RootCollection, new FindSpec("/", "root"), SaveSubset.SavedSetup));
            }
            Assert.Equal(33, span.Value);
            Assert.True(on.Value);
            Assert.Equal("saved", title.Value);

            using (db.BeginTransaction())
            {
                // With no reader the restore applies the defaults, as the assertions that follow
                // show.
                new CellArchive().RestoreCell(null, db.RootCollection, new FindSpec("/", "root"), SaveSubset.SavedSetup);
            }
            Assert.Equal(20, span.Value);
            Assert.True(on.Value);
            Assert.Equal("none", title.Value);
        }

        [Fact]
        public void AUserStateSaveOfAShortTimeIsRestored()
        {
            InstrumentStateDatabase db = NewDatabase();
            NumericCell length = new NumericCell(db, "length", 0.000001m, 0.000001m, UnitsType.s);
            db.RootCollection.AddChild(length);
            // One nanosecond against a default of one microsecond. The exact decimal compare below
            // checks that the value survives the XML round trip unchanged.
            length.Value = 1e-9;
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                new CellArchive().SaveCells(writer, db.RootCollection, SaveSubset.SavedSetup | SaveSubset.UserState);
            }

            length.Value = 1;
            using (db.BeginTransaction())
            {
                XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString()));
                new CellArchive().RestoreCell(reader, db.RootCollection, new FindSpec("/", "root"), SaveSubset.SavedSetup | SaveSubset.UserState);
            }
            Assert.Equal(0.000000001m, length.ValueDecimal);
        }

        [Fact]
        public void AQuantizedInternalSetUnderAProportionalPolicySnapsToTheStepOfTheNewValue()
        {
            InstrumentStateDatabase db = NewDatabase();
            NumericCell rbw = new NumericCell(db, "rbw", 10000m, 10000m);
            rbw.InitRange(1m, 5000000m);
            rbw.InitProportionalIncrementPolicy(IncrementPolicySet.CurrentIncrementPolicy, 0.1m);

            // 23456 has the step 0.1 x 10^4 x 2 = 2000.
            rbw.InternalSetValue(23456.0, true, IncrementPolicySet.CurrentIncrementPolicy);

            // 22000 is 11 steps of 2000, so the snap goes to the step at or below 23456, not to
            // the nearer 24000.
            Assert.Equal(22000m, rbw.ValueDecimal);
        }

        [Fact]
        public void ACellOutsideTheSubsetIsNeitherSavedNorRestored()
        {
            InstrumentStateDatabase db = NewDatabase();
            NumericCell kept = new NumericCell(db, "kept", 1m, 1m);
            NumericCell other = new NumericCell(db, "other", 1m, 1m);
            // A cell in ApplicationSetup only is left out of a SavedSetup save; the DoesNotContain
            // check on its name shows it was not written.
            other.SaveSubsetMembership = SaveSubset.ApplicationSetup;
            db.RootCollection.AddChild(kept);
            db.RootCollection.AddChild(other);
            kept.Value = 5;
            other.Value = 5;

            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                new CellArchive().SaveCells(writer, db.RootCollection, SaveSubset.SavedSetup);
            }
            Assert.DoesNotContain("other", text.ToString());

            kept.Value = 7;
            other.Value = 7;
            using (db.BeginTransaction())
            {
                // The restore puts kept back to 5 and leaves other at 7, because other has no
                // entry in the saved text.
                new CellArchive().RestoreCell(new XmlTextReader(new StringReader(text.ToString())), db.RootCollection, new FindSpec("/", "root"), SaveSubset.SavedSetup);
            }
            Assert.Equal(5, kept.Value);
            Assert.Equal(7, other.Value);
        }

        [Fact]
        public void ASavedEnumValueThatNamesNoMemberLeavesTheValueAsItWas()
        {
            InstrumentStateDatabase db = NewDatabase();
            EnumCell<MarkerMode> mode = new EnumCell<MarkerMode>(db, "mode", MarkerMode.Delta);
            db.RootCollection.AddChild(mode);
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                new CellArchive().SaveCells(writer, db.RootCollection, SaveSubset.SavedSetup);
            }

            using (db.BeginTransaction())
            {
                // The element text is replaced with a name that is not a MarkerMode member; the
                // restore then keeps Delta.
                XmlTextReader reader = new XmlTextReader(new StringReader(text.ToString().Replace(">Delta<", ">Sideways<")));
                new CellArchive().RestoreCell(reader, db.RootCollection, new FindSpec("/", "root"), SaveSubset.SavedSetup);
            }
            Assert.Equal(MarkerMode.Delta, mode.Value);
        }

        [Fact]
        public void AnInvalidatedResultArrayNoLongerReportsAValidStatus()
        {
            InstrumentStateDatabase db = NewDatabase();
            ScalarResultArrayCell power = new ScalarResultArrayCell(db, "power", UnitsType.W);
            power.AddElement(0);
            // A value set with InvalidTimeSpan still counts as Valid. Invalidate then changes both
            // the status and the element's value.
            power.GetElement(0).SetValue(2.0, AcquisitionTimeSpan.InvalidTimeSpan);
            Assert.Equal(ResultStatus.Valid, power.Status);

            power.Invalidate();

            Assert.Equal(ResultStatus.Invalid, power.Status);
            Assert.Equal(ScalarResult.InvalidValue, power.GetElement(0).Value);
        }
    }
}
