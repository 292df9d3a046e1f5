/*
 * Tests of the status conditions manager. Conditions raised and removed through a per-measurement
 * interface reach StatusConditionChanged subscribers as +id and -id, while the filtered interface
 * lists only those of the measurement it is set to. The second test covers multiple acquisitions,
 * where a removal is reported only when a series ends without the condition.
 */
using System.Collections.Generic;
using Xunit;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Server
{
    public class StatusConditionsTests
    {
        [Fact]
        public void AConditionRaisedAndClearedReachesTheSubscribersAndTheFilter()
        {
            InstrumentStateDatabase db = CellTests.NewDatabase();
            StatusConditionsManager manager = new StatusConditionsManager(db, null);
            List<string> heard = new List<string>();
            manager.StatusConditionChanged += delegate(IStatusConditionsManager m, IStatusCondition c, bool added)
            {
                // Each change is recorded as its sign and identifier, for example +7 when
                // condition 7 is added, so the order of events can be compared.
                heard.Add((added ? "+" : "-") + ((StatusCondition)c).ConditionIdentifier);
            };
            IFilteredStatusConditions filter = manager.GetFilteredConditionsInterface();
            // The filter follows spectrum, so condition 8 from other is heard but not listed.
            filter.SetMeasurementFilter("spectrum");
            IStatusConditions spectrum = manager.GetInterfaceForMeasurementConditions("spectrum");
            IStatusConditions other = manager.GetInterfaceForMeasurementConditions("other");

            spectrum.AddStatusCondition(new StatusConditionInformation(7, 3, "Input overload"));
            other.AddStatusCondition(new StatusConditionInformation(8, 3, "Not for the filter"));
            // A second raise of the same condition is no change.
            spectrum.AddStatusCondition(new StatusConditionInformation(7, 3, "Input overload"));

            Assert.Equal(new[] { "+7", "+8" }, heard.ToArray());
            Assert.Single(filter.CurrentConditions);
            Assert.Equal("Input overload", filter.CurrentConditions[0].Message);

            // Removing identifier 7 raises the third event and empties the filter.
            spectrum.RemoveStatusCondition(7);
            Assert.Equal("-7", heard[2]);
            Assert.Empty(filter.CurrentConditions);
        }

        [Fact]
        public void DuringMultipleAcquisitionsAClearedConditionStaysUntilASeriesEndsWithoutIt()
        {
            InstrumentStateDatabase db = CellTests.NewDatabase();
            StatusConditionsManager manager = new StatusConditionsManager(db, null);
            List<string> heard = new List<string>();
            manager.StatusConditionChanged += delegate(IStatusConditionsManager m, IStatusCondition c, bool added)
            {
                heard.Add((added ? "+" : "-") + ((StatusCondition)c).ConditionIdentifier);
            };
            IStatusConditions spectrum = manager.GetInterfaceForMeasurementConditions("spectrum");

            // With multiple acquisitions on, removing 7 is not reported at once.
            manager.SourceMultipleAcquisitions = true;
            spectrum.AddStatusCondition(new StatusConditionInformation(7, 3, "Input overload"));
            spectrum.RemoveStatusCondition(7);
            Assert.Equal(new[] { "+7" }, heard.ToArray());

            // The series in which it was raised keeps it; the next one, without it, clears it.
            manager.SourceMultipleAcquisitionsEnd(false);
            Assert.Equal(new[] { "+7" }, heard.ToArray());
            // The second series end, with no raise in between, reports the removal.
            manager.SourceMultipleAcquisitionsEnd(false);
            Assert.Equal(new[] { "+7", "-7" }, heard.ToArray());
        }
    }
}
