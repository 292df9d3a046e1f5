using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A <see cref="SearchDefinitionCell"/> is used to store current states for <see cref="CellUpdateDB"/>.
    /// It contains a List of <see cref="ISearchNode"/> nodes.
    /// </summary>
    public class SearchDefinitionCell : Cell, ISearchDefinitionInternal
    {
        /// <summary>
        /// defines the values that are reported to indicates what has changed in the SearchDefinition cell
        /// </summary>
        public enum changeReason
        {
            /// <summary>
            /// Indicates that the list of nodes have changed.
            /// </summary>
            NodesChanged = 32,
            /// <summary>
            /// Indicates the search results have changed.
            /// </summary>
            SearchResultsChanged = 64,
            /// <summary>
            /// Indicates the definition of a search has changed.
            /// </summary>
            DefinitionChanged = 128
        };

        #region Construction & Destruction

        /// <summary>
        /// Constructor for the <see cref="SearchDefinitionCell"/>.
        /// </summary>
        /// <param name="db"><see cref="CellUpdateDB"/> to which this cell belongs</param>
        /// <param name="name">Cell's name for referencing in the engine</param>
        /// <param name="search">search system</param>
        public SearchDefinitionCell(InstrumentStateDatabase db, string name, ISearchSystemInternal search)
            : base(db, name)
        {
            // Runs the base constructor first, then creates the default node. CreateDefaultNode
            // calls AddNode, which needs ISDB and m_nodes to be ready.
            m_cellType = s_cellType;
            m_search = search;
            m_lastResult = m_noResults;
            // CreateDefaultNode returns true when no node could be created. In that case
            // ValidateSources tries again later.
            m_createDefaultNode = CreateDefaultNode();
        }

        /// <summary>
        /// Clear the search results
        /// </summary>
        public void ClearSearchResults()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_lastResult.Length != 0)
                {
                    m_lastResult = m_noResults;
                    Changed(ChangeReason.Change2);
                }
            }
        }

        /// <summary>
        /// Destructor for the <see cref="SearchDefinitionCell"/>.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Disposes and clears the nodes after the base has been disposed. RemoveAllNodes still
            // opens a transaction and may raise a change notification.
            this.RemoveAllNodes();
        }

        #endregion

        #region Save/Restore Support

        /// <summary>
        /// Implementation of <see cref="Cell.Save"/> virtual.
        /// </summary>
        /// <param name="archive">an output source</param>
        /// <param name="saveWhat">the choice of what data sets to save</param>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);

            archive.WriteStartCollectionCellCollection();
            foreach(ISearchNodeInternal node in m_nodes)
            {
                SearchNodeCell sncell = node as SearchNodeCell;
                // Only SearchNodeCell nodes are written. Nodes of any other implementation are not
                // saved.
                if(sncell != null)
                {
                    sncell.Save(archive, saveWhat);
                    sncell.EndSave(archive);
                }
            }
            archive.WriteEndCollectionCellCollection();
        }

        /// <summary>
        /// Implementation of <see cref="Cell.Restore"/> virtual.
        /// </summary>
        /// <param name="archive">an output source</param>
        /// <param name="restoreWhat">the choice of what data sets to restore</param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // We are being restored, so the default node is not recreated.
            m_createDefaultNode = false;
            // Existing nodes are disposed before nodes are rebuilt from the archive. A restore
            // therefore replaces the node list rather than merging into it.
            this.RemoveAllNodes();

            if(archive.SkipToCollectionCellCollection())
            {
                string cellType;
                string cell;

                while (archive.ReadStartCell(out cellType, out cell))
                {
                    // The node is created with no source or operation and added to the list before
                    // its type is checked. Its state comes entirely from Restore.
                    SearchNodeCell cellToRestore = new SearchNodeCell(ISDB, "node", m_search, null, null);
                    m_nodes.Add(cellToRestore);

                    // sanity check
                    if (cellToRestore.CellTypeName != cellType)
                    {
                        archive.ThrowRestoreError("Cell being restored does not match found in archive"
                            + "\nArchive: " + cellType + " Cell: " + cellToRestore.CellTypeName);
                    }
                    // An element with no content keeps the blank node and moves on to the next
                    // element.
                    if(!archive.SkipToElementContent())
                    {
                        continue;
                    }
                    cellToRestore.Restore(archive, restoreWhat);

                    // finish off element
                    archive.SkipToEndElement(cellType);
                    // SkipToEndElement places the reader on the closing tag, and ReadEndElement
                    // consumes it so ReadStartCell sees the next sibling.
                    archive.Reader.ReadEndElement();
                }
            }
        }
        #endregion

        /// <summary>
        /// Transitions cell back to its default value and state.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            this.RemoveAllNodes();
            // The return value is ignored here, so a failed default creation is not retried
            // through ValidateSources after a reset.
            this.CreateDefaultNode();
        }

        #region ISearchDefinition

        /// <summary>
        /// The Search Definition's search command.
        /// </summary>
        /// <param name="newResults">Are these new results</param>
        /// <returns></returns>
        public ISearchResult[] Search(out bool newResults)
        {
            newResults = true;
            List<ISearchResult> results;
            using (this.ISDB.BeginImplicitTransaction())
            {
                results = new List<ISearchResult>();
                foreach (SearchNodeCell node in m_nodes)
                {
                    ISearchResult[] nodeResults = node.Search();
                    if (nodeResults != null)
                         foreach(ISearchResult result in nodeResults)
                            results.Add(result);
                }
                // Compares against the previous results before they are replaced, which the
                // SearchResultsChanged notification depends on.
                newResults = this.ResultsChanged(results);
                if (newResults)
                {
                    Changed(ChangeReason.Change2);
                }
                m_lastResult = results.ToArray();
            }
            return results.ToArray();
        }

        /// <summary>
        /// Compares by count and then by Identifier in order. An empty new list compared with a
        /// non-empty previous list is detected by the loop through the i &gt;= Count check. A
        /// change only in order of equal identifiers counts as a change.
        /// </summary>
        private bool ResultsChanged(List<ISearchResult> newResults)
        {
            if(newResults.Count != 0)
            {
                if(m_lastResult == null || m_lastResult.Length == 0)
                {
                    return true;
                }
            }
            if(newResults.Count != 0 && newResults.Count != m_lastResult.Length)
            {
                return true;
            }
            bool resultsChanged = false;
            for(int i = 0; i < m_lastResult.Length; i++)
            {
                if(i >= newResults.Count)
                {
                    resultsChanged = true;
                    break;
                }
                ISearchResult nr = newResults[i];
                ISearchResult lr = m_lastResult[i];
                if(nr.Identifier != lr.Identifier)
                {
                    resultsChanged = true;
                    break;
                }
            }
            return resultsChanged;
        }

        /// <summary>
        /// Executes the perform actions on the results specified in the parameter.
        /// </summary>
        /// <param name="results"></param>
        public void PerformMatchActions(ISearchResult[] results)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_search.PerformMatchActions(results);
            }
        }

        public void ValidateSources()
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                if (m_createDefaultNode)
                {
                    // Retries default-node creation until a search operation becomes available.
                    // Once a node has been added, the flag stays false.
                    m_createDefaultNode = CreateDefaultNode();
                }
                foreach (SearchNodeCell node in this.m_nodes)
                {
                    node.ValidateSource();
                }
            }
        }

        #endregion

        #region ISearchDefinition members

        /// <summary>
        /// The list of search nodes available for this search definition.
        /// </summary>
        public ISearchNode[] Nodes
        {
            // Returns a copy, so callers cannot change the internal list.
            get { return m_nodes.ToArray(); }
        }

        /// <summary>
        /// The latest search results.
        /// </summary>
        public ISearchResult[] LatestSearchResults
        {
            get { return m_lastResult; }
        }

        /// <summary>
        /// Adds a type of <see cref="ISearchNode"/> with the given operation.
        /// </summary>
        /// <param name="source"><see cref="IResult"/> as the source of data.</param>
        /// <param name="operation">the <see cref="ISearchOperation"/> to perform.</param>
        /// <returns>A new <see cref="ISearchNode"/>.</returns>
        public ISearchNode AddNode(ResultLimitInformation source, ISearchOperation operation)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                ISearchNodeInternal node = null;

                // basic argument check.
                if (source == null || operation == null)
                {
                    throw new ArgumentNullException("source or operation is null");
                }

                // check for duplicate nodes
                foreach (ISearchNode listedNode in this.m_nodes)
                {
                    ISearchNodeInternal cellNode = listedNode as ISearchNodeInternal;
                    if (cellNode.MeasurementId == source.MeasurementId && cellNode.ResultId == source.Id)
                    {
                        // Only one node is allowed per measurement and result pair. Adding a
                        // second node for the same pair fails with this status condition.
                        throw new StatusConditionException(120);
                    }
                }
                // An operation that is not an ISearchOperationInternal reaches the node as null.
                node = new SearchNodeCell(this.ISDB, "node", this.m_search, source, operation as ISearchOperationInternal);
                this.m_nodes.Add(node);

                Changed(ChangeReason.Change1);
                return node;
            }
        }

        /// <summary>
        /// Remove the <see cref="ISearchNode"/> from the <see cref="SearchDefinition"/>.
        /// </summary>
        /// <param name="node">the <see cref="ISearchNode"/> to remove.</param>
        public void RemoveNode(ISearchNode node)
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                if (this.m_nodes.Contains(node))
                {
                    this.m_nodes.Remove(node);
                    node.Dispose();
                    Changed(ChangeReason.Change1);
                }
                else
                {
                    // Removing a node that is not in this definition throws rather than being
                    // ignored.
                    throw new StatusConditionException(121);
                }
            }
        }
        /// <summary>
        /// Removes all <see cref="ISearchNode"/>s from the <see cref="ISearchDefinition"/>.
        /// </summary>
        public void RemoveAllNodes()
        {
            using (this.ISDB.BeginImplicitTransaction())
            {
                bool removedNode = false;

                foreach (ISearchNode node in this.m_nodes)
                {
                    node.Dispose();
                    removedNode = true;
                }
                this.m_nodes.Clear();
                if (removedNode)
                {
                    // NodesChanged is raised only when at least one node was actually removed.
                    Changed(ChangeReason.Change1);
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// The event raised when nodes are changed.
        /// </summary>
        public event System.EventHandler NodesChanged
        {
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }
        /// <summary>
        /// the event raised when the search results have changed.
        /// </summary>
        public event System.EventHandler SearchResultsChanged
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }
        #endregion

        #region Private Methods

        private bool CreateDefaultNode()
        {
            bool nodeCreated = true;
            IResult source = this.m_search.GetResult(string.Empty, 0);
            ResultLimitInformation limitInfo = null; 
            if(source == null)
            {
                // When no result is available, a placeholder limit with empty identifiers is used
                // so a default node can still be created.
                limitInfo = new ResultLimitInformation(string.Empty, string.Empty, 0,
                    new DisplayAttributes(string.Empty),
                    ScalarLimitType.EqualTo, 0, 0, 0);
            }
            else
            {
                limitInfo = source.ResultInformation;
            }
            ISearchOperation op = m_search.CreateSearchOperation(string.Empty, string.Empty);
            if (op != null)
            {
                this.AddNode(limitInfo, op);
                // The flag is inverted: false means the node exists, so there is nothing left to
                // retry.
                nodeCreated = false;
            }
            return nodeCreated;
        }

        #endregion

        #region Data Members

        private static string s_cellType = "SearchDefinition";
        private  List<ISearchNode> m_nodes = new List<ISearchNode>();
        private bool m_createDefaultNode = true;
        private ISearchSystemInternal m_search;
        private ISearchResult[] m_lastResult;
        private ISearchResult[] m_noResults = new ISearchResult[0];
        private bool m_resultsChanged;

        #endregion
    }
}
