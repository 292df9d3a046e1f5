using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Internal extension of <see cref="ISearchOperation"/> used by the search system.
    /// </summary>
    public interface ISearchOperationInternal : ISearchOperation
    {
        /// <summary>
        /// Gets or sets the result the operation produces.
        /// </summary>
        IResult Result { get; set; }

        /// <summary>
        /// Sets the search system that owns the operation.
        /// </summary>
        ISearchSystemInternal SearchSystem { set; }

        /// <summary>
        /// Indicates whether the operation can be applied to the given source.
        /// </summary>
        bool ApplicableToSource(ResultLimitInformation source);

        /// <summary>
        /// Performs the operation on the given source result.
        /// </summary>
        ISearchResult[] Operation(IResult source);

        /// <summary>
        /// Writes the operation's own settings to XML so that Restore can rebuild them.
        /// </summary>
        void Save(XmlWriter writer);

        /// <summary>
        /// Reads back the settings written by Save.
        /// </summary>
        void Restore(XmlReader reader);

        /// <summary>
        /// Returns an independent copy of the operation.
        /// </summary>
        ISearchOperationInternal Clone();

        /// <summary>
        /// Changes the output type of the operation.
        /// </summary>
        bool ChangeOutput(string newOutput);
    }
}
