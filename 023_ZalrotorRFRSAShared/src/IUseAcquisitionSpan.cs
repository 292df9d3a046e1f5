namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Used to indicate that a parameter control can opt in to using the
    /// acquisition span of the data.
    /// </summary>
    public interface IUseAcquisitionSpan
    {
        /// <summary>
        /// True if this parameter should use the acquisition span.
        /// </summary>
        bool Enabled
        { get; }
    }
}
