/*
 * Sort-key column choices: zero-based first to third column, plus AnyColumn = 3.
 */
namespace Zalrotor.RF.RSA.Shared {
    public enum SortKeyColumnNo {
        FirstColumn = 0,
        SecondColumn = 1,
        ThirdColumn = 2,
        AnyColumn = 3,
    }
}
