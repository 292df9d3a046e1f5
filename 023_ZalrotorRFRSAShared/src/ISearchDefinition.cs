using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specifies a search.  The interface provides access to search nodes typically managed internally by
    /// a GUI that allows one to create a search.
    /// </summary>
    public interface ISearchDefinition : IDisposable
    {
        /// <summary>
        /// Provides access to nodes <em>in the order they were added</em>.  This indicates inherently AND logic,
        /// as all search nodes will always produce a search result for each <c>Matches</c> attribute of the search results.
        /// </summary>
        ISearchNode[] Nodes
        {
            // Nodes in the order they were added. All of them must match, because the nodes are
            // combined with AND logic.
            get;
        }

        /// <summary>
        /// Inserts a new node into the search definition.  This should only be done by the GUI control that manages the
        /// nodes.
        /// </summary>
        /// <param name="source">The holder of the source measurement context- both the measurement class and the source itself.</param>
        /// <param name="operation">The search node.  All nodes are accepted.  This must be a valid search, e.g. the context provided by
        /// the source must be valid for the operation.  No validation is done.</param>
        ISearchNode AddNode(ResultLimitInformation source, ISearchOperation operation);

        /// <summary>
        /// Removed a single node from the definition of searches.
        /// </summary>
        void RemoveNode(ISearchNode node);

        /// <summary>
        /// Removed all search nodes from the definition of searches.
        /// 
        /// This <em>must</em> be called when the setup or grid size change spirally.
        /// </summary>
        void RemoveAllNodes();

        /// <summary>
        /// Search results context event.
        /// </summary>
        event EventHandler NodesChanged;

        /// <summary>
        /// Raised when LatestSearchResults has been replaced.
        /// </summary>
        event EventHandler SearchResultsChanged;

        /// <summary>
        /// Results of the most recent search run. Listen for SearchResultsChanged to learn when
        /// they are refreshed.
        /// </summary>
        ISearchResult[] LatestSearchResults
        {
            // Read-only; only the search engine replaces these results.
            get;
        }
    }
}
