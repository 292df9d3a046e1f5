namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Index of each search operation the search system offers; NumSearchOps is their count.
    /// </summary>
    public enum SearchOp
    {
        ScalarGE,
        ScalarLE,
        ScalarEqual,
        ScalarNotEqual,
        ScalarChanged,
        ArrayLT,
        ArrayGT,
        PassFailChanged,
        PassFailIsFail,
        NumSearchOps
    }
}
