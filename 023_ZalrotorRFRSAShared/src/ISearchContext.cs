using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides access to a particular match within the search results.  When index-accessed, they are
    /// always maintained and returned as increasing time record.
    /// </summary>
    public interface ISearchContext : IComparable<ISearchContext>
    {
        /// <summary>
        /// Provides the <em>type</em> of the matching context.
        /// </summary>
        string Name
        {
            // Type of the match, not the text of a particular instance.
            get;
        }
        
        /// <summary>
        /// Gets the <em>beginning time</em> of the matching context.
        /// </summary>
        double Begin
        {
            // Start time of the match. For a point match it equals End.
            get;
        }

        /// <summary>
        /// Gets the time-stamp of the <em>beginning time</em> of the matching context.
        /// </summary>
        TimeStamp BeginTimestamp
        {
            // Timestamp form of Begin.
            get;
        }

        /// <summary>
        /// Gets the <em>ending time</em> of the matching context.
        /// </summary>
        double End
        {
            // End time of the match. Begin equals End for a zero-length match.
            get;
        }

        /// <summary>
        /// Gets the time-stamp of the <em>ending time</em> of the matching context.
        /// </summary>
        TimeStamp EndTimestamp
        {
            // Timestamp form of End.
            get;
        }

        /// <summary>
        /// Gets the holder of created labels associated with events that are found that match search criteria.
        /// </summary>
        string Annotation
        {
            // Label text attached to the match.
            get;
        }

        /// <summary>
        /// Generates a concise human-readable combination of the current <c>Matching</c> attribute
        /// and the <c>Timestamp</c> in local time.
        /// </summary>
        string ToString();
    }
}
