using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Indicates that the interface supports events that an analysis may specifically register for, e.g. a non-global set of
    /// visible events.  Note that the sync object provided by these interfaces can be used to synchronize threads
    /// before pulling protected data out of the acquisition subsystem data instances.
    /// </summary>
    public interface ISourceEvents
    {
        /// <summary>
        /// Indicates that the source has started a data transfer.
        /// </summary>
        event EventHandler RunStarted;

        /// <summary>
        /// Indicates that data transfer from the instrument is complete.
        /// </summary>
        event EventHandler DataReady;

        /// <summary>
        /// Raised when the source run stops. It pairs with RunStarted.
        /// </summary>
        event EventHandler RunStopped;
    }
}
