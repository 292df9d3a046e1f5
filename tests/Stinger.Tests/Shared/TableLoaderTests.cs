/*
 * Reads and writes limit tables in CSV through TableLoader, using the two-column table description
 * that LimitTable builds.
 */
using System.IO;
using System.Text;
using Xunit;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Shared
{
    public class TableLoaderTests
    {
        /// <summary>
        /// Describes a frequency column and a level column. Relative tables are allowed, with up to
        /// 4 segments of 1 to 100 points each.
        /// </summary>
        static ITableInformation LimitTable()
        {
            TableEditor_ITableInformation info = new TableEditor_ITableInformation();
            info.SupportRelative = true;
            info.NumberColumns = 2;
            info.MinNumberPoints = 1;
            info.MaxNumberPoints = 100;
            info.MaxNumberSegments = 4;
            info.Val1Information = new ValueInformation("Frequency", true, UnitsType.Hz, -1e12, 1e12, MetricPrefix.Auto, RoundMode.Significant, 6, false);
            info.Val2Information = new ValueInformation("Level", false, UnitsType.dBm, -200, 200, MetricPrefix.None, RoundMode.Decimal, 2, true);
            return info;
        }

        [Fact]
        public void ALimitTableIsReadFromCsv()
        {
            // After the header comes "rel,2,2,Hz,dBm,", which gives a relative table, two values
            // per point, two segments and the units. Lines beginning with # are passed over. Each
            // segment opens with its limit type and point count, followed by that many value
            // lines.
            string csv = "#abs/rel,NumPerPoint,NumSegs\nrel,2,2,Hz,dBm,\n# upper\nupper,2\n-1e6,-20\n1e6,-10\nlower,1\n0,-60\n";
            Table table;
            TableLoader.Load(new MemoryStream(Encoding.ASCII.GetBytes(csv)), LimitTable(), TableLoader.Format.CSV, out table);

            Assert.NotNull(table);
            Assert.False(table.Absolute);
            Assert.Equal(2, table.Segments.Length);
            Assert.Equal(WhichLimit.Upper, table.Segments[0].LimitType);
            // The second point of the upper segment (1e6, -10) is read as a Triplet whose third
            // value is 0.
            Assert.Equal(new Triplet(1e6, -10, 0), table.Segments[0].Points[1]);
            Assert.Equal(WhichLimit.Lower, table.Segments[1].LimitType);
            Assert.Equal(-60, table.Segments[1].Points[0].Val2);
        }

        [Fact]
        public void AShorterTableStoredOverALongerFileLeavesNoOldBytes()
        {
            string file = Path.GetTempFileName();
            try
            {
                // Writes a two-segment file first, so the file is longer than what is stored over
                // it.
                File.WriteAllText(file, "#abs/rel,NumPerPoint,NumSegs\nrel,2,2,Hz,dBm,\n# upper\nupper,2\n-1e6,-20\n1e6,-10\nlower,1\n0,-60\n");
                Table table;
                // The loaded table has a single upper segment of one point.
                TableLoader.Load(new MemoryStream(Encoding.ASCII.GetBytes("#abs/rel,NumPerPoint,NumSegs\nrel,2,1,Hz,dBm,\nupper,1\n0,-60\n")), LimitTable(), TableLoader.Format.CSV, out table);
                // Storing by path must replace the whole file. Comparing with the bytes Store
                // writes to an empty MemoryStream shows that no tail of the older, longer content
                // remains.
                TableLoader.Store(file, LimitTable(), table, TableLoader.Format.CSV);

                MemoryStream alone = new MemoryStream();
                TableLoader.Store(alone, LimitTable(), table, TableLoader.Format.CSV);
                Assert.Equal(alone.ToArray(), File.ReadAllBytes(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
