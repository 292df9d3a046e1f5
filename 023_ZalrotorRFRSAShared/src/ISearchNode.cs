using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This provides the ability to get a reference to the context in which the search is run,
    /// the ability to read where the source the context applies to, to determine if it is <c>Available</c>, and to
    /// determine the <c>SearchOperation</c> performed when the search data is populated.
    /// </summary>
    public interface ISearchNode : IDisposable
    {
        /// <summary>
        /// Provides <c>get</c> access to the source <em>and</em> the context of the search source.
        /// </summary>
        ResultLimitInformation Source { get; set; }

        /// <summary>
        /// Measurement name
        /// </summary>
        string MeasurementName { get; }

        /// <summary>
        /// Result name
        /// </summary>
        string ResultName { get; }

        /// <summary>
        /// Used to allow the operation type and its parameters to be set or obtained.  Note that changing parameters
        /// is independent of the context, but that by definition, if the context changes the operation is no longer
        /// by default applicable to the search.  The internal <c>SearchNode.setSearchOperation(SearchOperation)</c> allows
        /// one to declare that the search operations are interchangeable.
        /// </summary>
        ISearchOperation SearchOperation { get; set; }

        /// <summary>
        /// Provides a read-only flag that indicates whether the source result the node uses is present in the result repository.
        /// </summary>
        IBooleanParameter ResultAvailable { get; }

        /// <summary>
        /// Allows setting a per-node "can-run" search enabled state.
        /// </summary>
        IBooleanParameter SearchEnabled { get; }

        /// <summary>
        /// Search results context event.
        /// </summary>
        event EventHandler NodeChanged;
    }
}
