using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
    public class LimitMaskLoader
    {
        /// <summary>
        /// Loads and validates Limit Mask data.  Returned Table may be null, an Error must be displayed to the user in such cases.
        /// </summary>
        /// <param name="mask">Specifies the ILimitMask this data is being loaded for.</param>
        /// <param name="fileName">Identifies the XMSK file to load.</param>
        /// <param name="tableInfo">Specifies the ITableInfo object to use.</param>
        /// <param name="format">Specifies the expected file format.</param>
        /// <param name="table">XMSK Table is returned here.</param>
        public static void Load(ILimitMask mask, string fileName, ITableInformation tableInfo, TableLoader.Format format, out Table table)
        {
            table = null;

            Table supportedTable;
            UnitsType ampUnitsRead, freqUnitsRead, timeUnitsRead;
            // The file may declare its own units. They are reported back so each segment can be
            // converted to the mask's units.
            TableLoader.Load_SupportAlternateUnits(fileName, tableInfo, format, out supportedTable,
                                                   out ampUnitsRead, out freqUnitsRead, out timeUnitsRead);
            if (supportedTable == null)
            {
                // An unreadable file fires BadFile here and leaves the table null.
                new Error(Error.ErrorCode.BadFile).Fire(null);
                return;
            }

            ISegment[] array = new ISegment[supportedTable.Segments.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // Segments are converted one to one, in file order, from the amplitude and
                // frequency units read.
                array[i] = mask.ConvertSegment(supportedTable.Segments[i],
                                               ampUnitsRead, freqUnitsRead);
            }
            table = new Table(array, supportedTable.Absolute);
    
            // The limit check runs on the converted table. A true result discards it and fires no
            // error here, so the caller must report it.
            if (TableLoader.CheckAgainstPointLimits(tableInfo, table, false))
                table = null;
        }
    }
}
