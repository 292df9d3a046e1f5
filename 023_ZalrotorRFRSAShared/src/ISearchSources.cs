using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides access to the search system composed of sources, typically but not always analysis results, that
    /// contain context-supporting searches, and a description of the searches that are desired.
    /// 
    /// <note>The search system is designed to contain and maintain a complete search context
    /// from information contained within the search system.  In general, this means that the analysis measurement units are provided
    /// as input to the search system, and the search description and results are produced as an output of the search object.
    /// The internal objects presume that an active context is supporting the systems, and it should generally be the
    /// case that analysis instantiation, i.e. regardless of whether the measurement units are present in the system,
    /// generation of the search system(s) is an atomic action that is performed to include all measurements and all
    /// searches.</note>
    /// </summary>
    public interface ISearchSources
    {
        /// <summary>
        /// Allows someone to see the sources.
        /// </summary>
        IResult[] Sources
        {
            // Sources open to searching. SourcesChanged signals when this set is replaced.
            get;
        }

        /// <summary>
        /// Event indicating the sources have changed.
        /// </summary>
        event EventHandler SourcesChanged;
    }
}
