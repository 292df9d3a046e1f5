using System;
using System.Collections;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Declares the general interface that clients external to the resource server get to access key subsystems and objects.
    /// Each IRSASystem object is a gateway to resources that are either provided by the static methods of the library or
    /// are created and registered with a particular resource server process.
    /// </summary>
    public interface IRSASystem
    {
        #region Properties
        /// <summary>
        /// Gets the native state database object.
        /// </summary>
        IStateDatabase ISDB { get; }

        /// <summary>
        /// Gets the error object in charge of handling errors.
        /// </summary>
        IErrorSystem Error { get; }

        /// <summary>
        /// Gets the error subusystem that handles syncing with the log.txt file.
        /// </summary>
        IErrorSystemClient ErrorClient { get; }

        /// <summary>
        /// Gets the collection of possible errors or status codes.
        /// </summary>
        IPIErrorCollection ErrorCollection { get; }
        
        /// <summary>
        /// Represents collection of available analysis plugins.
        /// </summary>
        IAnalysisPlugins Analyses { get; }

        /// <summary>
        /// Gets the plugins which deliver hardware datasets to the resource server suitable for measurements.
        /// </summary>
        IAcquisitionSourcePlugins Sources { get; }

        /// <summary>
        /// Object containing information about the analysis chains the system contains.  This object provides serialization/exchange
        /// capabilities for persisting information between the resource server and client processes, and is typically
        /// the information used by the client-side resource bar.
        /// </summary>
        IAnalysisChainsParameter AnalysisChains { get; }

        /// <summary>
        /// Gets the system-shutdown control object used to shutdown the resource server and all processes.
        /// </summary>
        ISystemShutdown Shutdown { get; }
        
        /// <summary>
        /// Provides the table containing each current subsystems.
        /// </summary>
        IDictionary SubsystemObjects { get; }

        /// <summary>
        /// System option flags and optional analyses such as calibration and diagnostics.
        /// </summary>
        IRSAOptions Options { get; }

        /// <summary>
        /// Provides the serial number of this device.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Provides the product nomenclature of this device.
        /// </summary>
        string ProductNomenclature { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Saves the current state database to an XML file, or any portion of the native state (hardware device such as a 
        /// processor cannot be saved), analysis database, or search database.
        /// <important>This method can be initiated by external client processes.</important>
        /// </summary>
        /// <param name="fileName">An absolute path to a file to save the XML instrument state database to.</param>
        /// <param name="saveWhat">Indicates which part of the state database to save.</param>
        /// <param name="analysisId">Indicates the analysis to which the save should occur.  This is only relevant when <paramref name="saveWhat"/> is set to either
        /// <c>AnalysisData</c> or <c>Measurement</c>, which are relevant only to analyses.</param>
        void Save(string fileName, SaveSubset saveWhat, Identifier analysisId);

        /// <summary>
        /// Gets or sets the save parameter for calls to Save.  It is a general way to pass in 
        /// anything the receivers may need for saving state.  The object type is the 
        /// implied contract.
        /// </summary>
        object SaveParameter { get; set; }

        /// <summary>
        /// Restores the current state database from an XML file, including native state, analysis database or search database or any
        /// portion of such state or database.
        /// <important>This method can be initiated by external client processes.</important>
        /// </summary>
        /// <param name="fileName">An absolute path to a file to restore the XML instrument state database from.</param>
        /// <param name="restoreWhat">Indicates which part of the state database to restore.</param>
        /// <param name="analysisId">Indicates the analysis to which the restore should occur. This is only relevant when <paramref name="restoreWhat"/> is set to either
        /// <c>AnalysisData</c> or <c>Measurement</c>, which are relevant only to analyses.</param>
        void Restore(string fileName, SaveSubset restoreWhat, Identifier analysisId);

        /// <summary>
        /// Provides the means to request that the entire application state be persisted to a write only state location controlled by the RS server.
        /// The data will be reloaded at the next application start to get the system back where it was prior to the persist invocation.
        /// </summary>
        void Persist();

        /// <summary>
        /// Removes the persist file so that at application-start there will no longer be a startup state.
        /// </summary>
        void Unpersist();

        /// <summary>
        /// Saves the raw data recordsets into a file location on the application server computer.  The file format is such that the data can be then
        /// restored through a call to <c>RestoreData.</c>
        /// </summary>
        /// <param name="fileName">An absolute-path location where the data will be saved.  You have access to any file location the RSA process has access.</param>
        /// <param name="includeSetup">Indicates whether setup information that is necessary to interpret the raw data should also be saved.</param>
        /// <param name="format">Indicates the format to be used when saving the data.</param>
        /// <param name="analysisId">Indicates the analysis plugin to use for exporting analysis data to the file.</param>
        /// <param name="sources">Indicates the sources that the plugin is to retrieve data for export.</param>
        void SaveData(string fileName, bool includeSetup, DataFormat format, Identifier analysisId,
            params SourceRecordsetRange[] sources);

        /// <summary>
        /// Restores the setup and/or raw data recordsets from an absolute-path file into the application server resource system.  The file must have been 
        /// previously saved by a call to SaveData.
        /// </summary>
        /// <param name="fileName">An absolute-path location where the data will be read.</param>
        /// <param name="restoreSetup">Indicates whether setup information that is necessary to interpret the raw data should also be restored.</param>
        /// <param name="reAnalysis">If <c>restoreSetup</c> is <c>true</c>, then this indicates whether to enabled analysis mode.</param>
        /// <param name="format">Indicates the format to be used when restoring the data.</param>
        /// <param name="analysisId">Indicates the analysis to restore data to.</param>
        /// <param name="sources">Indicates the sources that the <paramref name="analysisId"/> is to have restored.</param>
        void RestoreData(string fileName, bool restoreSetup, bool reAnalysis, DataFormat format, Identifier analysisId,
            params SourceRecordsetRange[] sources);

        /// <summary>
        /// Will cause a preset to occur on the server, processing all analysis traces and settings, setting up reasonable defaults
        /// for the hardware settings.
        /// It will invoke a call to <c>ClientSystemCallbacks.Preset()</c> for all clients that are registered
        /// as having a synchronized source connection (e.g. clients that are acquiring data via USB).
        /// </summary>
        void Preset();

        /// <summary>
        /// Saves a single analysis view to a file.  The save format of the file is determined by the <paramref name="format"/> parameter.
        /// </summary>
        /// <param name="fileName">Indicates the absolute path (if relative, the <c>WorkingDirectory</c> 
        /// option is used).  This either must be a path specific to the <em>resource server</em> of the CLIENT system, or
        /// it must be a UNC filename.  The path does <em>not</em> include the extension.  To determine the extension, 
        /// consult <paramref name="format"/> parameter.  As an example, for some <paramref name="format"/>s, 
        /// "C:\temp\foo.png" would be the file name after adding the .png file extension based on <paramref name="format"/>.</param>
        /// <param name="exportWhat">Indicates what to export.</param>
        /// <param name="analysisId">Indicates the analysis to export data from.</param>
        /// <param name="format">Specifies the output file format</param>
        void Export(string fileName, SaveSubset exportWhat, ExportFormat format, Identifier analysisId);

        /// <summary>
        /// 
        /// Allows one to set in place a callback mechanism which indicates to the setup when a GPIB program message is received via a remote command.  This can be useful
        /// in determining when some commands have just been sent, which can then be handled to execute some code or cause performance of some action.
        /// </summary>
        /// <param name="msg"></param>
        void GPIBTrace(string msg);

        /// <summary>
        /// The data restore complete event is a global event for the system, independent of any analysis system,
        /// that alerts the code -- typically, one of the GlobalSetup objects listening for global events --
        /// that a data restore operation has completed.  This can be useful in determining when to run
        /// (consecutive) commands.
        /// </summary>
        event DataRestoreCompleteDelegate DataRestoreComplete;

        /// <summary>
        /// The preset received event is a global event for the system, independent of any analysis system,
        /// that alerts the code -- typically, one of the GlobalSetup objects listening for global events --
        /// that a Preset operation has completed.  
        /// </summary>
        event EventHandler PresetReceived;

        /// <summary>
        /// Invokes a special call to the Preset mechanism.  This mechanism informs the setup that the client the timing subsystem
        /// is not being controlled or consumed by the client whose settings are currently being viewed, and hence a constant run-state
        /// is not automatically assumed when executing the preset.
        /// </summary>
        void ClientConnected(string clientSyncName);
        #endregion
    }
}
