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
    /// searches.  Generation of the search system allows you to obtain parameter values including the <c>ResultAvailable</c>
    /// flag and the <c>SearchEnabled</c> flag.</note>
    /// </summary>
    /// <seealso cref="ISearchDefinition"/>
    /// <seealso cref="ISearchNode"/>
    /// <seealso cref="ISearchOperation"/>
    public interface ISearchSystem
    {
        /// <summary>
        /// Allows a search system to return sources and the list of operations <em>applicable</em> to the sources.
        /// 
        /// <important>Applicable</important> is the search validity domain, and defines the objects in the search system that are directed to and produce
        /// results required for search functionality.  The analysis plugins (referenced by the analysis system interface) are used to create individual
        /// search operations through the valid web of source versus operation.  This interface returns
        /// all valid operations and sources with which one might make a valid search.
        /// 
        /// <important>Sources</important> are the root container triplet of the structure <em>source</em>, <em>context</em> and <em>operation</em>.  The Source attribute
        /// of a search node defines the <em>source</em> that is applicable to the search, and the <em>context</em> portion of the data
        /// ref if any is  available.  The source itself (interface <c>ResultLimitInformation</c>) defines a result type such as 
        /// <c>TraceTypes.SpectrumTrace1</c> or <c>TraceTypes.Iqwaveform</c> and the corresponding measurement
        /// name, e.g. "SeriesSpectrumTrace" or "Waveform".  The context of the source is defined by a data reference, such as <c>DataRef.Bandwidth</c> or
        /// <c>DataRef.Time</c>.
        /// 
        /// Results are provided at indicated intervals (typically, <c>StateAnalysisInterval</c>s), which define the context of the data presented
        /// for search operations as a given source is sampled.
        /// </summary>
        ResultLimitInformation[] Sources { get; }

        /// <summary>
        /// Obtains the current search definition, which defines the mechanics that search operations should be performed under.  The search
        /// definition also aggregates the search operation results for viewing by GUI objects.
        /// </summary>
        ISearchDefinition CurrentSearch { get; }

        /// <summary>
        /// Gets the enable flag associated with the search system.  This flag must be <c>true</c> when <c>SearchCurrentResult</c> is called
        /// by a held <c>Measurement</c>.  When this flag if false, the measurements may not perform search functionality, regardless of how the
        /// search node search mechanics are defined.  Typically, this is used to disable the system when it is not visible or if there is a problem with the state
        /// of the search engine that needs to be tunneled around.
        /// </summary>
        IBooleanParameter SearchEnabled { get; }

        /// <summary>
        /// Gets a structure containing the flags revealing the actions that are taken when a search completes.  These flags are
        /// global and should not be tied to an individual search node, set or operation.
        /// </summary>
        ISearchActions SearchActions { get; }

        /// <summary>
        /// Gets the operations available for a given source.
        /// </summary>
        ISearchOperation[] GetOperations(ResultLimitInformation source);

        /// <summary>
        /// Event indicating the sources have changed.
        /// </summary>
        event EventHandler SourcesChanged;
    }
}
