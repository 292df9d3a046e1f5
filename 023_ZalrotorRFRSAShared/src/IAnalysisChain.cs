using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Analysis-Chain API for reading properties and subscribing to events related to a Analysis-Chain.
   /// This API is shared between the Analysis-Chain object itself and parameter proxy object.
   /// </summary>
   public interface IAnalysisChainBase : IParameter, IDisposed2, IDefaultable, IDisposable
   {
      /// <summary>
      /// Retrieves information about an acquisition source that is associated with this analysis chain.
      /// </summary>
      /// <param name="identifier">Identifier of an acquisition source that belongs to this analysis chain.</param>
      /// <returns>Acquisition-source information, or null if no such acquisition source belongs to this analysis chain.</returns>
      AcquisitionSourceInformation GetSourceInformation(Identifier identifier);

      #region Dependency

      /// <summary>
      /// Analysis-Chain identifier of this analysis chain.
      /// </summary>
      Identifier AnalysisIdentifier { get; }

      /// <summary>
      /// Analysis-Chain type of this analysis chain.
      /// </summary>
      string AnalysisType { get;}

      /// <summary>
      /// Zero-based index of this analysis chain.
      /// </summary>
      int Index { get; }

      /// <summary>
      /// Retrieves the analysis chain's acquisition sources' information.
      /// </summary>
      AcquisitionSourceInformation[] Sources { get; }

      /// <summary>
      /// Retrieves the identifiers of the measurement views added to this analysis chain.
      /// The measurement view identifiers (strings) correspond to those identifiers
      /// obtained from the Analysis-Chain information's IMeasurementViewsInformation
      /// property.  A new array is created for each call to this property.
      /// </summary>
      string[] MeasurementViews { get; }

      /// <summary>
      /// Identifier of the measurement view that is currently primary and presented in the
      /// user interface. This is a null-string ("") if there are no measurement views.
      /// Measurement views ae hidden in the DPA.
      /// </summary>
      string PrimaryMeasurementView { get; set; }

      /// <summary>
      /// Identifier of the measurement view that was most recently requested to be primary.
      /// This is the current primary view when no request is pending, otherwise it is the
      /// most recently made request. The exception is if an analysis chain with no measurements
      /// is being removed.  In this case, the requested primary measurement view is set
      /// to a null string.
      /// </summary>
      string RequestedPrimaryMeasurementView { get;}

      /// <summary>
      /// Is true if this analysis chain is the primary analysis chain (i.e. active analysis chain).
      /// </summary>
      bool IsPrimaryAnalysis { get;}

      /// <summary>
      /// Is true if this analysis chain is available.
      /// An analysis chain is unavailable if not all of its acquisition
      /// sources are yet available.
      /// </summary>
      bool IsAvailable { get;}

      /// <summary>
      /// Is true if RemoveComplete() has been called and this analysis chain has been removed.
      /// </summary>
      bool IsRemoved { get;}

      /// <summary>
      /// Is true if RemoveComplete() has been called and this analysis chain has been disposed.
      /// </summary>
      bool IsDisposed { get;}

      /// <summary>
      /// Creation time, used only for table display.
      /// </summary>
      DateTime CreationTime { get; set; }

      #endregion

      #region Events

      /// <summary>
      /// Raised when a source is added to this analysis chain.
      /// </summary>
      event System.EventHandler SourceAdded;

      /// <summary>
      /// Raised when a source is removed from this analysis chain.
      /// </summary>
      event System.EventHandler SourceRemoved;

      /// <summary>
      /// Raised when this analysis chain is or is no longer the primary analysis chain (i.e. active analysis chain).
      /// </summary>
      event System.EventHandler IsPrimaryAnalysisChanged;

      /// <summary>
      /// Raised when this analysis chain becomes available or unavailable.
      /// </summary>
      event System.EventHandler IsAvailableChanged;

      /// <summary>
      /// Raised when a measurement view is added to this analysis chain.
      /// </summary>
      event System.EventHandler MeasurementViewAdded;

      /// <summary>
      /// Raised when a measurement view is removed from this analysis chain.
      /// </summary>
      event System.EventHandler MeasurementViewRemoved;

      /// <summary>
      /// Raised when the primary measurement view changes.  This is raised
      /// when the measurement view is switched in the GUI, or when secondary
      /// views are removed.
      /// </summary>
      event System.EventHandler PrimaryMeasurementViewChanged;

      /// <summary>
      /// Raised when a new primary measurement view is requested. If the requested
      /// primary measurement view is the same as the current view, this event is not raised.
      /// The exception is if an analysis chain with no measurements is being removed.  In this
      /// case, this event is raised and the requested primary measurement view is set
      /// to a null string.  If a measurement is present for the requested view and added
      /// asynchronously, the previous requested measurement view, if other than null, is
      /// replaced.
      /// </summary>
      event System.EventHandler RequestedPrimaryMeasurementViewChanged;

      #endregion
   } // IAnalysisChainBase

   /// <summary>
   /// Analysis-Chain API for reading properties and subscribing to events related to a parameter proxy object.
   /// </summary>
   public interface IAnalysisChainInternal : IAnalysisChainBase
   {
      #region Functions

      /// <summary>
      /// Called when an analysis chain has been completely added to the analysis chains.This
      /// sets the available property after any asynchronous source and measurement additions
      /// have been completed.
      /// </summary>
      void AddComplete();

      /// <summary>
      /// Called when an analysis chain remove has been completed.
      /// </summary>
      void RemoveComplete();

      /// <summary>
      /// Called when this analysis chain is made primary (i.e. makes it the active analysis chain), or de-primed.
      /// </summary>
      /// <param name="primary">True if this analysis chain is made primary; otherwise false.</param>
      void SetPrimaryAnalysis(bool primary);

      /// <summary>
      /// Sets the measurement view to primary.  This will cancel the pending requested primary
      /// measurement view when called from CheckPendingChanges in the AnalysisChainManager Impl,
      /// and set the requested primary measurement view and pending changes complete when called to
      /// meet a request from the GUI.
      /// </summary>
      /// <param name="measurementViewIdentifier">Identifier of measurement view to make primary.</param>
      void SetPrimaryMeasurementView(string measurementViewIdentifier);

      /// <summary>
      /// Called to place the analysis chain in the correct place in the list of analysis
      /// chains.
      /// </summary>
      /// <param name="index">Index to put analysis chain in.</param>
      void SetIndex(int index);

      /// <summary>
      /// Sets the analysis chain to include or remove diagnostics about itself on the analysis bar.
      /// Should be used before the analysis chain is added.
      /// </summary>
      /// <param name="diags">Indicates whether to show or not show diagnostics.</param>
      void SetDiagnostics(bool diags);

      /// <summary>
      /// Called when a source has been completely added to get rid of the operating box.
      /// </summary>
      /// <param name="sourceIdentifier">Identifier of the source that was asynchronously added.</param>
      /// <param name="succesful">Indicates if the source add was successful or not.</param>
      void SourceIsAdded(Identifier sourceIdentifier, bool succesful);

      /// <summary>
      /// Called when a source has been completely removed.
      /// </summary>
      /// <param name="sourceIdentifier">Identifier of the source that was asynchrously removed.</param>
      void SourceIsRemoved(Identifier sourceIdentifier);

      /// <summary>
      /// Called when a measurement view is added.
      /// </summary>
      /// <param name="measurementViewIdentifier">Identifier of the measurement view that is being added.</param>
      /// <param name="measurementId">The Id of the measurement that is added to the view.</param>
      void MeasurementViewIsAdded(string measurementViewIdentifier, Identifier measurementId);

      /// <summary>
      /// Called when a measurement view is removed.
      /// </summary>
      /// <param name="measurementViewIdentifier">Identifier of the measurement view that is being removed.</param>
      /// <param name="measurementId">The Id of the measurement that is added to the view. It can be null.</param>
      void MeasurementViewIsRemoved(string measurementViewIdentifier, Identifier measurementId);

      #endregion

      #region Dependency

      /// <summary>
      /// Is true if this analysis chain is to be added as soon as its sources are all available.
      /// </summary>
      bool ToBeAdded { get;}

      /// <summary>
      /// Is true if this analysis chain is to be removed after it has completely added.
      /// </summary>
      bool ToBeRemoved { get;}

      /// <summary>
      /// Indicates the type of save happening before the analysis chain is removed
      /// when Analysis Remove with State is called.
      /// </summary>
      SaveType TypeOfSave { get; }

      /// <summary>
      /// Retrieves the instructions on restore for the analysis chain and
      /// its components.
      /// </summary>
      RestoreInstructions RestoreInstructions { get; }

      /// <summary>
      /// Indicates whether to show diagnostics about the analysis chain or not.
      /// </summary>
      bool Diagnostics { get; }

      /// <summary>
      /// Retrieves the initialization parameter string that's passed
      /// in with the Analysis Chain Add command.
      /// </summary>
      string InitParam { get; }

      /// <summary>
      /// Retrieves the acquisition sources to be added as soon as this
      /// analysis chain is added.
      /// </summary>
      AcquisitionSourceInformation[] SourcesToBeAdded { get; }

      /// <summary>
      /// Retrieves the acquisition sources to be removed after this
      /// analysis chain is added.
      /// </summary>
      AcquisitionSourceInformation[] SourcesToBeRemoved { get; }

      /// <summary>
      /// Retrieves the measurement views to be added as soon as this
      /// analysis chain is added.
      /// </summary>
      MeasurementAddRemoveRequest[] MeasurementViewsToBeAdded { get; }

      /// <summary>
      /// Retrieves the measurement views to be removed after this
      /// analysis chain is added.
      /// </summary>
      MeasurementAddRemoveRequest[] MeasurementViewsToBeRemoved { get; }

      /// <summary>
      /// Retrieves the measurement view that is to be made
      /// primary after the analysis chain has been added and
      /// the measurements are completely added.
      /// </summary>
      string MeasurementViewToBeMadePrimary { get; }

      #endregion

      #region Events

      /// <summary>
      /// Event raised when a pending source is to be added.
      /// </summary>
      event System.EventHandler SourceToBeAdded;

      /// <summary>
      /// Event raised when a pending source is to be removed.
      /// </summary>
      event System.EventHandler SourceToBeRemoved;

      /// <summary>
      /// Event raised when a pending measurement view is to be added.
      /// </summary>
      event System.EventHandler MeasurementViewToBeAdded;

      /// <summary>
      /// Event raised when a pending measurement view is to be removed.
      /// </summary>
      event System.EventHandler MeasurementViewToBeRemoved;

      /// <summary>
      /// Event raised when a pending primary change of the measurement view is
      /// to be made.
      /// </summary>
      event System.EventHandler PrimaryMeasurementViewToBeChanged;

      /// <summary>
      /// Event raised when a pending change of primary analysi chain is to be made.
      /// </summary>
      event System.EventHandler ToBeMadePrimaryAnalysis;

      #endregion
   } // IAnalysisChainInternal

   /// <summary>
   /// Analysis-Chain API for parameter change requests and subscribing to events related to an analysis-chain.
   /// </summary>
   public interface IAnalysisChainParameter : IAnalysisChainBase
   {
      #region Functions

      /// <summary>
      /// Called to request this analysis chain be primary. Setting primary will cause new
      /// measurements to be taken on all secondary analysis chains.
      /// </summary>
      /// <returns>Validation status of parameter change request.</returns>
      SetVal RequestPrimaryAnalysis();

      /// <summary>
      /// Called to request that an acquisition source be added.
      /// </summary>
      /// <param name="srcInfo">Aquisition source being requested.</param>
      /// <returns>Validation status of parameter change request.</returns>
      SetVal RequestAddSource(AcquisitionSourceInformation srcInfo);

      /// <summary>
      /// Called to request that an acquisition source be removed.
      /// </summary>
      /// <param name="identifier">Identifier of the source being requested.</param>
      /// <returns>Validation status of parameter change request.</returns>
      SetVal RequestRemoveSource(Identifier identifier);

      /// <summary>
      /// Called to request that a measurement view be added.
      /// </summary>
      /// <param name="measurementViewIdentifier">Indentifier of the measurement view being requested.</param>
      /// <param name="defaulting">Indicates whether this operation is part of defaulting or not.</param>
      /// <returns>Validation status of parameter change request.</returns>
      SetVal RequestAddMeasurementView(string measurementViewIdentifier, bool defaulting);

      /// <summary>
      /// Called to request that a measurement view be removed.
      /// </summary>
      /// <param name="measurementViewIdentifier">Indentifier of the measurement view being requested.</param>
      /// <param name="defaulting">Indicates whether this operation is part of defaulting or not.</param>
      /// <returns>Validation status of parameter change request.</returns>
      SetVal RequestRemoveMeasurementView(string measurementViewIdentifier, bool defaulting);

      /// <summary>
      /// Porvides a method to request that an analysis chain primary measurement view be changed. Setting the
      /// primary measurement will cause an immediate new measurement to be taken.
      /// </summary>
      /// <param name="measurementViewIdentifier">Identifier of the measurement view to make primary.</param>
      /// <returns>Validation status of parameter change request.</returns>
      SetVal RequestSetPrimaryMeasurementView(string measurementViewIdentifier);

      /// <summary>
      /// Called to set this client as a client of an analysis chain parameter.
      /// </summary>
      void RegisterClient();

      /// <summary>
      /// Called to unset this client as a client of an analysis chain parameter.
      /// </summary>
      void UnregisterClient();

      /// <summary>
      /// Called when measurement view was added by this client.
      /// </summary>
      /// <param name="measurementViewId">Id of the measurement view being added.</param>
      /// <param name="measId">Id of the measurement being added.</param>
      void MeasurementViewAddedByClient(string measurementViewId, Identifier measId);

      /// <summary>
      /// Called when measurement view was removed by this client.
      /// </summary>
      /// <param name="measurementViewId">Id of the measurement view being removed.</param>
      /// <param name="measId">Id of the measurement being removed. It can be null.</param>
      void MeasurementViewRemovedByClient(string measurementViewId, Identifier measId);

      #endregion

      #region Events

      /// <summary>
      /// Event raised when the primary analysis, the primary measurement view or the primary source
      /// have completely changed. This means if a measuremnt view becomes primary, the pending
      /// change flag will first be set, actual change will be made, then change pending flag
      /// may be unset.  Primary analysis change will not have pending change performed.
      /// </summary>
      event System.EventHandler PendingChangesCompleteChanged;

      #endregion
   } // IAnalysisChainParameter
}
