namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides the known errors by number.
    /// </summary>
    public interface IPIErrorCollection
    {
        /// <summary>
        /// Looks up the error attributes for an error number.
        /// </summary>
        PIErrorAttribute GetError(int errorNumber);

        /// <summary>
        /// The error number that denotes a fatal error.
        /// </summary>
        int FatalErrorNumber { get; }
    }
}
