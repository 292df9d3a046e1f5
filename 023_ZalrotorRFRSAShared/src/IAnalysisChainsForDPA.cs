using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Analysis Chains API for reading analysis-chain information and subscribing to events.
   /// This API is shared between the Analysis-Chains object itself and parameter proxy object.
   /// </summary>
   public interface IAnalysisChainsBase : IParameter, IDisposed2, IDefaultable
   {
      #region Functions

      /// <summary>
      /// Retrieves an analysis chain parameter proxy based on the analysis ID.
      /// </summary>
      /// <param name="identifier">Analysis Chain Identifier</param>
      /// <returns>Reference to an analysis-chain parameter proxy</returns>
      IAnalysisChainParameter GetAnalysisChain(Identifier identifier);

      /// <summary>
      /// Call this method to request an active analysis chain change.
      /// </summary>
      /// <param name="activeAnalysisId">Identifier of the requested to-be primary analysis chain.</param>
      /// <returns>Validation status of parameter change request.</returns>
      SetVal SetActiveAnalysis(Identifier activeAnalysisId);

      #endregion

      #region Dependency

      /// <summary>
      /// Retrieves the analysis identifiers (strings) associated with the analysis chains.
      /// </summary>
      Identifier[] AnalysisIdentifiers { get; }

      /// <summary>
      /// Is true if there are added analysis chains that are not yet
      /// complete. There can be analysis chains that are pending additions
      /// and others that are pending many changes such as not removed, but
      /// this is true until they are completely added.
      /// </summary>
      bool PendingAdditions { get; }

      /// <summary>
      /// Tells whether there are pending asynchronous removals.
      /// </summary>
      bool PendingRemovals { get; }

      /// <summary>
      /// Identifier of the active analysis chain.
      /// </summary>
      Identifier ActiveAnalysis { get; set; }

      /// <summary>
      /// Is true if there are any pending analysis chain additions,
      /// removals, or removals with saving of the data asynchronously
      /// and the primary analysis chain or primary measurement view are yet to be
      /// completed. If no pending change request, it is always being false.
      /// </summary>
      bool PendingChanges { get; }

      #endregion

      #region Events

      /// <summary>
      /// Event raised when an analysis chain is added.
      /// </summary>
      event System.EventHandler AnalysisChainAdded;

      /// <summary>
      /// Event raised when an analysis chain is removed.
      /// </summary>
      event System.EventHandler AnalysisChainRemoved;

      /// <summary>
      /// Event raised when an analysis chain is replaced.
      /// </summary>
      event System.EventHandler AnalysisChainReplaced;

      /// <summary>
      /// Raised when the asynchronous additions have all been completed.
      /// </summary>
      event System.EventHandler PendingAdditionsCompleted;

      /// <summary>
      /// Raised when the asynchronous removals have all been completed.
      /// </summary>
      event System.EventHandler PendingRemovalsCompleted;

      /// <summary>
      /// Indicates active analysis chain has changed.
      /// </summary>
      event System.EventHandler ActiveAnalysisChanged;

      /// <summary>
      /// Event raised when the primary analysis chain, the primary measurement view or the primary source
      /// are completely changed. This means if a measuremnt view becomes primary, the pending
      /// change flag will first be set, actual change will be made, then change pending flag
      /// may be unset.  Primary analysis change will not have this event raised.
      /// </summary>
      event System.EventHandler PendingChangesCompleted;

      #endregion
   } // IAnalysisChainsBase

   /// <summary>
   /// Analysis Chains API for reading properties and subscribing to events related to analysis chains.
   /// </summary>
   public interface IAnalysisChainsInternal : IAnalysisChainsBase
   {
      #region Functions

      /// <summary>
      /// Adds the analysis chain parameter proxy to the analysis chains list and raises the
      /// events necessary to tell the clients that it has been added after the tree
      /// adding.  This is called by AnalysisChainsImpl after the analysis chain
      /// ParameterTreeAdd methods are called.  Prior to that time, the
      /// analysis chain could be referenced directly from the analysis chain impls by
      /// the clients.  This method should be called only after the analysischainimpl
      /// has raised the completeadd event.
      /// </summary>
      /// <param name="identifier">Identifier of the analysis chain to add.</param>
      void AnalysisChainIsAdded(Identifier identifier);

      /// <summary>
      /// Removes an analysis chain parameter proxy at the indicated chain.
      /// Raises the correct events to tell clients it is about to be removed.  After this
      /// method is called, the parameter tree can immediately remove the item and will dispose
      /// it.  This should not be called until the removal has been completely done and the
      /// analysis view is determined valid (this is usually only after the view add has
      /// completed.)
      /// </summary>
      /// <param name="identifier">The identifier of analysis chain to remove.</param>
      void AnalysisChainIsRemoved(Identifier identifier);

      /// <summary>
      /// Sets the Default Analysis Chain back to its original setup.
      /// </summary>
      /// <param name="defaultChainState">Indicates how defaulting should take place
      /// </param>
      /// <remarks>Must be called before the analysis parameters are defaulted.</remarks>
      void SetDefaultAnalysisChain(DefaultAnalysisChainState defaultChainState);

      #endregion

      #region Events

      /// <summary>
      /// Event raised when one or more analysis chains are ready to added or removed.  This
      /// event is never raised when analysis chains are added or removed one
      /// by one.  It is raised when the first analysis chain is prepared for add
      /// or remove and the count goes from zero to one.
      /// </summary>
      event System.EventHandler AnalysesToBeAddedRemoved;

      #endregion
   } // IAnalysisChainsInternal

   /// <summary>
   /// Analysis Chains API for parameter proxies to request changes to analysis chains.
   /// </summary>
   public interface IAnalysisChainsParameter : IAnalysisChainsBase
   {
      #region Functions

      /// <summary>
      /// Requests an analysis chain be added
      /// </summary>
      /// <param name="identifier"> analysis chain identifier</param>
      /// <param name="analysisType">analysis type</param>
      /// <param name="initParam">string sent to the analysis chain indicating diagnostics, etc.</param>
      /// <param name="sourceToConnect">source to connect</param>
      /// <returns>reference to analysis chain parameter</returns>
      IAnalysisChainParameter RequestAddAnalysisChain(Identifier identifier, string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect);

      /// <summary>
      /// Requests an analysis chain be added as a replacement for an existing analysis chain.  The existing analysis chain to be
      /// replaced is passed in on the oldChain string.  The new chain
      /// must be the same type and is passed in on the newChain parameter.  Restoring the data from the
      /// replaced analysis chain will always take place after the analysis chain is added.
      /// The new chain will come up with all the current settings of the old one.
      /// Restore will always take place on add before the source is added.
      /// </summary>
      /// <param name="oldChain">Analysis chain to be replaced.</param>
      /// <param name="newChain">Replacement analysis chain.</param>
      /// <param name="analysisType">Analysis chain's type.</param>
      /// <param name="initParam">string indicating the analysis chain settings.</param>
      /// <param name="sourceToConnect">The source to connect with RestoreInstructions and MeasurementRestoreInstruction.</param>
      /// <returns>Validation status of the proposed analysis chain.</returns>
      IAnalysisChainParameter RequestReplaceAnalysisChain(Identifier oldChain, Identifier newChain,
         string analysisType, string initParam, AcquisitionSourceInformation sourceToConnect);

      /// <summary>
      /// Requests an analysis chain be added as a default analysis chain.
      /// </summary>
      /// <param name="identifier">Analysis chain identifier</param>
      /// <returns>Validation status of the proposed analysis chain.</returns>
      IAnalysisChainParameter RequestDefaultAnalysisChain(Identifier identifier);

      /// <summary>
      /// Requests an analysis chain be added as a replacement for an existing analysis chain.  The existing analysis chain to be
      /// replaced is passed in on the second parameter as a string.  The new analysis chain
      /// must be the same type and is passed in on the string.  Restoring the data from the
      /// replaced analysis chain will happen only if it has been saved to data.  The user can
      /// do this from the remove with state or via program save state.  The new chain
      /// will come up with all the default settings and will not have the measurements or
      /// displays that the old one had.  Restore will only restore data if the old analysis chain,
      /// is being restored and specifically requested by the user.
      /// </summary>
      /// <param name="oldChain">Analysis chain to be replaced.</param>
      /// <param name="newChain">Replacement analysis chain.</param>
      /// <returns>Validation status of the proposed analysis chain.</returns>
      IAnalysisChainParameter RequestReplaceWithDefaultAnalysisChain(Identifier oldChain, Identifier newChain);

      /// <summary>
      /// Requests removal of an analysis chain. Is always going to cause a removal with save state and restore.
      /// </summary>
      /// <param name="identifier">Identifier of analysis chain to be removed.</param>
      void RequestRemoveAnalysisChain(Identifier identifier);

      /// <summary>
      /// Return the currently selected measurement view identifiers in the order in which the analysis chains were added.
      /// </summary>
      /// <param name="analysisType">Specify the analysis type to be include in the returned measurement views.  All analysis
      /// measurement views will be returned if specified analysis type is a null string.</param>
      /// <returns></returns>
      string[] GetSelectedMeasurementViews(string analysisType);

      #endregion
   } // IAnalysisChainsParameter
}
