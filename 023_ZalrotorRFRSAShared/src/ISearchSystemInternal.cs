using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This <em>internal</em> interface extends the <c>ISearchSystem</c> interface to provide internal only methods required
    /// by the system internals.  It provides access to the <em>source</em> analysis identifier, subscription mechanics
    /// to a spectrum-associated reference frequency (<em>spectrum center frequency</em>), a search results producer monitor,
    /// a result access facility and means to create a polymorphic search operation determined by the operation type.
    /// </summary>
    public interface ISearchSystemInternal : ISearchSystem
    {
        /// This is the <em>source</em> analysis identifier.
        Identifier AnalysisId { get; }

        /// <summary>
        /// This is the spectrum center frequency.
        /// </summary>
        INumericParameter ReferenceFrequency { get; }

        /// <summary>
        /// This is used to create an event subscription object for the argument spectrum analyzer.
        /// </summary>
        object Subscribe(object item, string eventName,
                EventHandler handler, bool initialize);

        /// <summary>
        /// Unsubscribe the argument system state analysis system from the attached event.
        /// This uses polymorphism in the returned subscription object to support the ability
        /// to unsubscribe against a range of events.
        /// </summary>
        void Unsubscribe(object subscription);

        /// <summary>
        /// Provides access to the search node's results provider.
        /// </summary>
        /// <param name="measurementId">The measurement identifier</param>
        /// <param name="resultId">The result identifier</param>
        IResult GetResult(string measurementId, int resultId);

        /// <summary>
        /// Provides a new search operation given the name of the type of the search operation.  This type
        /// name must precisely equal the output of the calling <c>GetType().FullName</c>.
        /// </summary>
        /// <param name="searchOpTypeName"></param>
        /// <param name="searchOutput"></param>
        ISearchOperationInternal CreateSearchOperation(string searchOpTypeName, string searchOutput);

        /// <summary>
        /// Allows the internal search operation processors to execute search match actions via the
        /// analysis interface.
        /// </summary>
        /// <param name="matches"></param>
        void PerformMatchActions(ISearchResult[] matches);
    }
}
