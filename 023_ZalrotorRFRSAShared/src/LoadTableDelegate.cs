/*
 * Signature for reading a Table from a file, returned through an out parameter.
 */
namespace Zalrotor.RF.RSA.Shared {
    public delegate void LoadTableDelegate(string fileName, ITableInformation tableInfo, out Table table);
}
