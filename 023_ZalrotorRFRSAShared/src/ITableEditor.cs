namespace Zalrotor.RF.RSA.Shared
{
    // This is an optimization. When editing a table, it is often
    // necessary to communicate with the parent to determine table
    // internal attributes. Rather than have it passed as part of
    // the event, there is a common interface they must implement
    // to satisfy this requirement.
    public interface ITableEditor
    {
        /// <summary>
        /// Hands the editor its table metadata, the current and default tables, and the load, save
        /// and apply callbacks in one call, so the editor can query table attributes without the
        /// parent passing them through each event.
        /// </summary>
        void Initialize(string editorName, string tableName, 
            ITableInformation metaData, Table initialTable, Table defaultTable,
            LoadTableDelegate loadDelegate, SaveTableDelegate saveDelegate, ApplyDelegate applyDelegate);
        /// <summary>
        /// The table as the editor currently holds it.
        /// </summary>
        Table Table { get;  }
    }

}
