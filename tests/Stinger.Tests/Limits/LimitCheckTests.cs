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
    }
}
