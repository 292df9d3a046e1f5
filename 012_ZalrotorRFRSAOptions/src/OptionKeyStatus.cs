namespace Zalrotor.RF.RSA.Options
{
    /// <summary>
    /// Status of each option key on the RSA
    /// </summary>
    public enum OptionKeyStatus : int
    {
        /// <summary>
        /// Values are fixed integers; OK is zero and each nonzero value names one failed check.
        /// </summary>
        BadDuration = 4,
        BadKeystring = 3,
        BadUniqueId = 2,
        BadCRC = 1,
        OK = 0,
        Success = OK
    }
}
