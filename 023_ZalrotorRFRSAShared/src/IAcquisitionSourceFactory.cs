using System;
using System.Drawing;
using System.Xml;


namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Describes an acquistion source type.
   /// </summary>
   public interface IAcquisitionSourceInformation
   {
      /// <summary>
      /// Retrieve the unique source-type ID of the associated acquisition-source object.
      /// </summary>
      string SourceType { get; }
      /// <summary>
      /// Retrieve the user-interface name of the associated acquisition-source object.
      /// This can be localized on a per-country basis.
      /// </summary>
      string DisplayName { get; }
      /// <summary>
      /// Retrieve the user-interface icon of the associated acquisition-source object.
      /// A full, square icon, let's say 64 x 64 is needed, also a smaller one
      /// 32 x 32 needed since this is also used in the source list.  These are now 
      /// combined in this file since a color 256 by 256 size was wasting too much space
      /// and only the 1-bit 64x64 was left.
      /// </summary>
      Icon DisplayIcon { get; }
      /// <summary>
      /// Retrieve the settings interfaces offered for customizing various aspects
      /// of the acquisition source's behavior.
      /// </summary>
      string[] SettingsInterfaces { get; }
      /// <summary>
      /// Is true if the source offers data, i.e. if the source supports sharing.
      /// </summary>
      bool SupportsDataSharing { get; }
      /// <summary>
      /// Extension of data files that can be used to save and restore data from this source.
      /// </summary>
      string SavedDataFileExtension { get; }
      /// <summary>
      /// User-readable identifier for data files saved to and restored from in native format.
      /// This is going to eb most likely used in the save and restore dialogs. If null
      /// then the saving and restoring isn't supported.
      /// </summary>
      string SavedDataFileDescription { get; }
      /// <summary>
      /// Obsolete.
      /// Extensions of tiq files that are exported from this source. May be null if exporting is not supported.
      /// </summary>
      string ExportDataFileExtension { get; }
      /// <summary>
      /// Obsolete.
      /// User-readable identifier for data files exported from this source.
      /// </summary>
      string RestoreDataFileDescription { get; }
      /// <summary>
      /// Obsolete.
      /// Describe what restore data file extensions are supported.
      /// </summary>
      string RestoreDataFileExtension { get; }
      /// <summary>
      /// Obsolete.
      /// Describe what export data file extensions are supported.
      /// </summary>
      string ExportDataFileDescription { get; }

      /// <summary>
      /// Retrieves the data sources that this acquisition source offers.  If an acquisition source
      /// supports sharing, the canSave must be true as well as how many data sources can be saved.
      /// If the source like GPS or HI do not support sharing, then an empty array of
      /// IDataSource's will be retrieved.
      /// If the specific source does not support sharing, then the function should
      /// return a null reference to the IDataSourceClient.
      /// </summary>
      IDataSourceInformation[] SupportedDataSources { get; }
   } // interface IAcquisitionSourceInformation

   /// <summary>
   /// Factory object creates acquisition sources.
   /// </summary>
   public interface IAcquisitionSourceFactory : IDisposable
   {
      /// <summary>
      /// Information about the types of sources this factory can create.
      /// </summary>
      IAcquisitionSourceInformation[] SupportedSources { get; }

      /// <summary>
      /// Creates an acquisition source internal.
      /// </summary>
      /// <param name="type">Acquisition-source type</param>
      /// <param name="identifier">Unique acquisition-source identifier</param>
      /// <param name="initializationParameter">Initialization parameter</param>
      /// <returns>An instance of a new acquisition source</returns>
      IAcquisitionSourceInternal CreateSource(string type, Identifier identifier, string initializationParameter);
      
      /// <summary>
      /// Called upon initial startup for source to initialize itself without
      /// reference to analysis.
      /// </summary>
      /// <param name="system">Entry point to RSA object model for accessing system-wide things.</param>
      void Initialize(IRSASystem system);

      /// <summary>
      /// Called by acquisition-source plug-ins object to inform this factory that
      /// an analysis has been registered. This method is called before setup actually
      /// occurs, e.g. before SetDiagnosticsState is called.
      /// </summary>
      /// <param name="analysisId">Identifier for the newly registered analysis</param>
      void RegisterAnalysis(Identifier analysisId);

      /// <summary>
      /// Called to inform us of the removal of an analysis.
      /// </summary>
      /// <param name="analysisId">Identifier of the analysis being removed</param>
      void UnregisterAnalysis(Identifier analysisId);

      /// <summary>
      /// Called by an acquisition-source plugin to inform of the starting and/or ending
      /// on-board diagnostics.  Diagnostics ends after the last analysis has been registered.
      /// </summary>
      /// <param name="state">State of the diagnostics.</param>
      void SetDiagnosticsState(DiagnosticsState state);

      /// <summary>
      /// Save setup state of an acquisition source to the specified Xml Writer object.
      /// </summary>
      /// <param name="type">Specified acquisition source type.</param>
      /// <param name="writer">Xml Writer object.</param>
      /// <param name="saveWhat">Save subset.</param>
      void Save(string type, XmlWriter writer, SaveSubset saveWhat);
      /// <summary>
      /// Restore setup state of an acquisition source from the specified Xml Reader object.
      /// </summary>
      /// <param name="type">Specified acquisition source type.</param>
      /// <param name="reader">Xml Reader object.</param>
      /// <param name="restoreWhat">Restore subset.</param>
      void Restore(string type, XmlReader reader, SaveSubset restoreWhat);
      /// <summary>
      /// Restore defaults for the specified acquisition source type
      /// </summary>
      /// <param name="type"></param>
      void Default(string type);

      /// <summary>
      /// Save native data and also set-up for a specified acquisition source.
      /// </summary>
      /// <param name="fileName">Destination data file name.</param>
      /// <param name="setupFileName">Destination setup file name.</param>
      /// <param name="format">Destination data file format.</param>
      /// <param name="sources">
      /// Array of the identifiers and recordset index ranges for the acquisition sources
      /// that are being saved.  It's legal to have an empty request block meaning save nothing.
      /// </param>
      void SaveData(string fileName, string setupFileName, DataFormat format,
         params SourceRecordsetRange[] sources);
      /// <summary>
      /// Restore native data and also set-up for a creapted acquisition source by the plugin.
      /// </summary>
      /// <param name="fileName">Destination data file name.</param>
      /// <param name="setupFileName">Destination setup file name.</param>
      /// <param name="format">Destination data file format.</param>
      /// <param name="sources">
      /// Array of the identifiers and recordset index ranges for the acquisition sources
      /// that are being restored.  It's legal to have an empty request block meaning save nothing.
      /// </param>
      void RestoreData(string fileName, string setupFileName, DataFormat format,
         params SourceRecordsetRange[] sources);

      /// <summary>
      /// Retrieve the hardware inventory versions. 
      /// </summary>
      /// <returns> each array element be value[0] is a string </returns>
      object[] GetHWInventoryVersion();

      /// <summary>
      /// Get version strings
      /// </summary>
      /// <returns></returns>
      string[] GetHWInventoryVersionStrings();
      #region Analysis save support
      /// <summary>
      /// Indicate whether the source can save data
      /// </summary>
      /// <param name="idSource">source ID</param>
      /// <returns>true if the source can save data, otherwise false</returns>
      bool CanSaveData(Identifier idSource);
      #endregion Analysis save support
   } // interface IAcquisitionSourceFactory

} // namespace Zalrotor.RF.RSA.Shared
