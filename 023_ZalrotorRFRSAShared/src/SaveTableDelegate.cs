/*
 * Signature for writing a Table to a named file, with its ITableInformation.
 */
namespace Zalrotor.RF.RSA.Shared {
    public delegate void SaveTableDelegate(string fileName, ITableInformation tableInfo, Table table);
}
