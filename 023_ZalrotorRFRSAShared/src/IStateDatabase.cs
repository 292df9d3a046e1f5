using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Manages the internal state database of the system, including saving, recalling and performing default operations.
    /// </summary>
    public interface IStateDatabase
    {
        /// <summary>
        /// Starts a transaction with scope limited to the state database.
        /// </summary>
        ITransaction BeginTransaction();

        /// <summary>
        /// Saves the system state into a writer.
        /// </summary>
        /// <param name="writer">Is the current writer used for saving.</param>
        /// <param name="saveWhat">Indicates the portion that should be saved.</param>
        void Save(XmlWriter writer, SaveSubset saveWhat);

        /// <summary>
        /// Restores the system state from a reader.
        /// </summary>
        /// <param name="reader">Is used for Restoring the state.</param>
        /// <param name="restoreWhat">Indicates whichever portion is to be restored.</param>
        void Restore(XmlReader reader, SaveSubset restoreWhat);

        /// <summary>
        /// Sets the default operation.
        /// </summary>
        /// <param name="defaultWhat">Indicates whichever portion is to be defaulted.</param>
        void Default(SaveSubset defaultWhat);

        /// <summary>
        /// Puts the server in synchronous mode when the server is in a non-synchronous mode.  This allows objects
        /// within the server to be kept coherent when the server is in a limited operating mode.
        /// </summary>
        void RegisterForNotifies();

        /// <summary>
        /// Registers the state database for the given context.  If the context has not been registered as a
        /// notifier of state changes, this method does nothing.
        /// </summary>
        void RegisterForNotifies(ClientContext context);

        /// <summary>
        /// Returns the server from fully synchronous mode.  ISDB notifies will only occur when the notify script
        /// has been called.
        /// </summary>
        void UnregisterForNotifies();

        /// <summary>
        /// Unregisters the state database for the given context.  If the context has not been registered as a notifier
        /// of state notifies, this method does nothing.
        /// </summary>
        void UnregisterForNotifies(ClientContext context);

        /// <summary>
        /// Indicates that bulk notifies of state database changes are about to occur.  This allows the server to put
        /// services in a state that will best enable it to process the notifications, e.g. updating regions off 
        /// screen while the bulk notifies are being processed.
        /// </summary>
        event EventHandler BeginNotifies;

        /// <summary>
        /// Indicates that the bulk notifies of state database changes has completed.
        /// </summary>
        event EventHandler EndNotifies;
    }
}
