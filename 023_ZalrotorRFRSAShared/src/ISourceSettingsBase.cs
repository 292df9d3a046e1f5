using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The base source service interface, which identifies a source and shows how it may be updated.
    /// </summary>
    public interface ISourceSettingsBase
    {
        /// <summary>
        /// Identifies the kind of source these settings belong to.
        /// </summary>
        string Type { get; }

        /// <summary>
        /// This is a purposeful and generic status outcome indicator.  When the call is successful, zero
        /// is returned.  Otherwise, the PIError, pi.h top-level library, code is returned.  Note that in
        /// order to allow multiple top library errors to be returned, or at least, multiple instances of
        /// the same top-level library errors, the external error ID is stored in the state database and
        /// acquisition hardware and can be obtained with re-reading that state that an error was encountered.
        /// </summary>
        int UpdateSettings();
    }

}
