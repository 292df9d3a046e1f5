namespace Zalrotor.RF.RSA.Utilities
{
    /// <summary>
    /// The operation-complete command an overlapped command answers when it is done.
    /// </summary>
    public enum OpcCommandType
    {
        /// <summary>*OPC? : a response is sent when the operation completes.</summary>
        OpcResponse
    }
}
