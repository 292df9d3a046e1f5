using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Delegate called when an acquisition source is created or removed.
   /// </summary>
   public delegate void AcquisitionSourceCreationHook(string type, Identifier identifier,bool adding);

   /// <summary>
   /// A collection of acquisition-source factories.  Use the Get method to retrieve information
   /// about acquisition sources, i.e. to populate a combo box.
   /// </summary>
   public interface IAcquisitionSourcePlugins
   {
      /// <summary>
      /// Simple object if it can be created.
      /// </summary>
      /// <param name="interfaceType">The type of object that is to be created</param>
      /// <param name="type">The source's type</param>
      /// <returns>Object the user can instantiate the source setup UI with.</returns>
      /// <remarks>This object can deliver the user-interface modules appropriate for an
      /// acquisition source of a particular type.  If the interface object can be instantiated
      /// without the unique acquisition source identifier, it is provided here.</remarks>
      object GetClassSetupUIObject(Type interfaceType, string type);

      /// <summary>
      /// Gets the object that contains a method to create a view which is to be
      /// used to interface with a source object.
      /// </summary>
      /// <param name="interfaceType">The type of object that is to be created</param>
      /// <param name="sourceId">The unique acquisition source identifier</param>
      /// <returns>Object the user can instantiate the source setup UI with.</returns> 
      object GetInstanceSetupUIObject(Type interfaceType, Identifier sourceId);

      /// <summary>
      /// Returns a reference to an acquisition source object.
      /// </summary>
      /// <param name="identifier">Unique identifier for the source.</param>
      /// <returns>Reference to the source object.</returns>
      IAcquisitionSource GetSourceInstance(Identifier identifier);

      /// <summary>
      /// Save state of all acquisition sources to the specific XmlWriter obejct.
      /// </summary>
      /// <param name="writer">Specific XmlWriter object.</param>
      /// <param name="saveWhat">Describe what to save.</param>
      void SaveGlobal(XmlWriter writer, SaveSubset saveWhat);
      /// <summary>
      /// Resotre state of all acquisition sources from the specific XmlreReader object.
      /// </summary>
      /// <param name="reader"></param>
      /// <param name="restoreWhat"></param>
      void RestoreGlobal(XmlReader reader, SaveSubset restoreWhat);
      /// <summary>
      /// Restore all acquisition sources at once.
      /// </summary>
      void DefaultGlobal();


      /// <summary>
      /// By source type, get the information.
      /// </summary>
      /// <param name="sourceType"></param>
      /// <returns></returns>
      IAcquisitionSourceInformation GetSourceInformation(string sourceType);

      #region Data Access

      /// <summary>
      /// Save native data and also set-up for all connsected acquisition sources.
      /// </summary>
      /// <param name="fileName">Destination data file name.</param>
      /// <param name="setupFileName">Destination setup file name.</param>
      /// <param name="format">Destination data file format.</param>
      /// <param name="sources">
      /// Array of the identifiers and recordset index ranges for the acquisition sources
      /// that are being saved.  It's legal to have an empty request block meaning save nothing.
      /// </param>
      /// <returns>
      /// Array of the identifiers and recordset index ranges for the acquisition sources
      /// that were successfully saved.  This may not be the same as the input requests.
      /// </returns>
      SourceRecordsetRange[] SaveData(string fileName, string setupFileName,
         DataFormat format,
         params SourceRecordsetRange[] sources);
      /// <summary>
      /// Restore native data and also set-up for all connsected acquisition sources.
      ///If a source in the sources array doesn't exist in the system, it will be
      ///created on-the-fly by the plugins class.
      /// </summary>
      /// <param name="fileName">Destination data file name.</param>
      /// <param name="setupFileName">Destination setup file name.</param>
      /// <param name="format">Destination data file format.</param>
      /// <param name="sources">
      /// Array of the identifiers and recordset index ranges for the acquisition sources
      /// that are being restored.  It's legal to have an empty request block meaning save nothing.
      /// </param>
      /// <returns>
      /// Array of the identifiers and recordset index ranges for the acquisition sources
      /// that were successfully restored.  This may not be the same as the input requests.
      /// </returns>
      SourceRecordsetRange[] RestoreData(string fileName, string setupFileName,
         DataFormat format,
         params SourceRecordsetRange[] sources);
      #endregion

      /// <summary>
      /// Retrieve the user-visible types of sources that the system can create, and their information.
      /// </summary>
      IAcquisitionSourceInformation[] AvailableSources { get;}
      /// <summary>
      /// Retrieve the hardware inventory string.
      /// </summary>
      string[]  HWInventoryStrings { get;}
      #region Analysis save support
      /// <summary>
      /// Indicate whether the source can save data
      /// </summary>
      /// <param name="idSource">source ID</param>
      /// <returns>true if the source can save data, otherwise false</returns>
      bool CanSaveData(Identifier idSource);
      #endregion Analysis save support
      
      /// <summary>
      /// Gets the default Center Frequency from the factory
      /// </summary>
      double? DefaultCF { get;}

      /// <summary>
      /// Gets the default Span from the factory
      /// </summary>
      double? DefaultSpan { get;}

   } // IAcquisitionSourcePlugins

   /// <summary>
   /// A collection of acquisition-source factories.  This is the internal
   /// API and is used only by the acquisition-source object.
   /// </summary>
   public interface IAcquisitionSourcePluginsInternal : IAcquisitionSourcePlugins
   {
      /// <summary>
      /// Creates an acquisition source internal.
      /// </summary>
      /// <param name="sourceType">Specified source type.</param>
      /// <param name="identifier">Unique acquisition-source identifier.</param>
      /// <param name="initializationParameter">Initialization parameter.</param>
      /// <returns>An instance of a new acquisition source.</returns>
      IAcquisitionSourceInternal CreateSource(string sourceType, Identifier identifier, string initializationParameter);
      /// <summary>
      /// Remove an instantiated source from the list.
      /// </summary>
      /// <param name="identifier"></param>
      void RemoveSource(Identifier identifier);
      /// <summary>
      /// Retrieve the instantiated sources.
      /// </summary>
      /// <returns></returns>
      IAcquisitionSourceInternal[] GetInstantiatedSources();

      /// <summary>
      /// Used by an acquisition-source plug-in to inform this factory that
      /// an analysis context has been registered. This method is called before setup actually
      /// occurs, e.g. before SetDiagnosticsState is called.
      /// </summary>
      /// <param name="analysisId">Identifier for the newly registered analysis</param>
      void RegisterAnalysis(Identifier analysisId);
      /// <summary>
      /// Used by an acquisition-source plug-in to inform us of the removal of an analysis context.
      /// </summary>
      /// <param name="analysisId"></param>
      void UnregisterAnalysis(Identifier analysisId);

      /// <summary>
      /// Used by an acquisition-source plugin to inform of the starting and/or ending
      /// on-board diagnostics.  Diagnostics ends after the last analysis has been registered.
      /// </summary>
      /// <param name="state">State of the diagnostics.</param>
      void SetDiagnosticsState(DiagnosticsState state);

      /// <summary>
      /// Specifies an acquisition source creation behavior.
      /// </summary>
      AcquisitionSourceCreationHook HookCreation { set; }
   } // IAcquisitionSourcePluginsInternal   
}
