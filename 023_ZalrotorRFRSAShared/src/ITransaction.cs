using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Declares a scope-limited interval to which subsystems report individual state changes.  The scripts used to
    /// implement interface methods are disabled during the scope of the transaction.
    /// </summary>
    /// <remarks>
    /// The original implementor of this is the StateDatabase.  This interface is a base interface because
    /// the state database and the client<em>StateDatabase</em> implement this.
    /// </remarks>
    public interface ITransaction : IDisposable
    {
        /// <summary>
        /// Ends a transaction.  When the scope limits of the transaction are reached, an
        /// <c>EndTransaction </c> shall be sent automatically.
        /// </summary>
        void End();
    }
}
