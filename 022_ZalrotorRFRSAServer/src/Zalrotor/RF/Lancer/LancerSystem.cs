using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using Zalrotor.Data;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Options;
using Identifier = Zalrotor.RF.RSA.Shared.Identifier;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// This class integrates the subsystems of the application.
    /// 
    /// Currently, the analysis system and the instrument interface are subsystems.
    /// 
    /// This class also provides the parameters that are used by the various subsystems.  
    /// This parameter has to provide service for all subsystems. 
    /// </summary>
    public class LancerSystem : RemotableObject, ILancerSystem
    {
        const string s_persistFile = "persist.xml";
        const string s_tempSavefile = "_tempSave.xml";

        DataRestoreCompleteDelegate m_dataRestoreCompleteEvent;
        EventHandler m_presetReceived;

        IGlobalHIParameters m_ghi;
        IGlobalPIParameters m_gpi;
        InstrumentStateDatabase m_isdb;
        IErrorSystem m_err;
        IAnalysisPlugins m_api;
        IAcquisitionSourcePlugins m_spi;
        IAnalysisChainsParameter m_chains;
        ISystemShutdown m_shut;
        ISynchronize m_restoreSynchronizer;

        ListDictionary m_subsystemObjects;

        RSAOptions m_options;
        EnabledOptionsEx m_enabledOptions;
        OptionMaskWrapper m_optionMask;

        string m_serialNumber;
        string m_optionKeyString;
        string m_baseProductNomenclature;
        string m_productNomenclature;
        string m_productNomenclatureInsert;
        string m_persistFile;
        string m_persistPath;

        bool m_systemStartingUp = true;
        System.Type m_swOptions;
        System.Type m_hwOptions;

        Dictionary<Identifier, ScreenDumpDelegate> m_screenDumpHandlers =
            new Dictionary<Identifier, ScreenDumpDelegate>();

        bool m_initialRestoreCompleted = false;
        object m_saveObject = null;
        PIErrorCollection m_piErrors;

        private OptionKey m_optionKey = new OptionKey();

        bool m_systemShuttingDown = false;
        int m_numConnectedClients;
        private AutoResetEvent m_abortClientWaitEvent = new AutoResetEvent(false);

        /// <summary>
        /// Initialized the parameters that all subsystems can use
        /// </summary>
        public LancerSystem()
        {
            // Make this the RSASystem static instance
            RSASystem.System = this;

            // Create the dictionary of named objects
            m_subsystemObjects = new ListDictionary();

            // subsystem objects requiring littler dependencies
            m_piErrors = new PIErrorCollection(typeof(LancerPIErrors), 117);
            StatusConditionsManager.SetPIErrors(m_piErrors);

            //  Create the Applications Info directory if it doesnot exist
            string path = RSASystem.AppInfoDirectory;
            // The persist and temporary save files both live in this directory, so it must exist
            // before any save or restore.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Create the file name for Persistent information.
            m_persistFile = Path.Combine(path, s_persistFile);
            m_subsystemObjects.Add("persistFile", m_persistFile);

            // Create the options and the enabled options.
            m_enabledOptions = new EnabledOptionsEx(typeof(LancerSoftwareOptions), typeof(LancerHardwareOptions));
            // Options are turned on for the application now, but the software mask is set only
            // later, in InitializeConfiguration or SetOptionKey.
            m_enabledOptions.ApplicationEnabled = true;
            m_options = new RSAOptions(m_enabledOptions, m_enabledOptions);
        }

        /// <summary>
        /// Must be called before InitializeConfiguration() is called
        /// </summary>
        /// <param name="db">ISDB</param>
        public void SetISDB(IStateDatabase db)
        {
            ISDB = db;
        }

        /// <summary>
        /// Must be called before InitializeConfiguration() is called
        /// </summary>
        /// <param name="sys"></param>
        public void SetErrorSystem(IErrorSystem sys)
        {
            Error = sys;
        }

        /// <summary>
        /// Must be called before InitializeConfiguration() is called
        /// </summary>
        /// <param name="pi"></param>
        public void SetAnalyses(IAnalysisPlugins pi)
        {
            Analyses = pi;
        }

        /// <summary>
        /// Must be called before InitializeConfiguration() is called
        /// </summary>
        /// <param name="pi"></param>
        public void SetSources(IAcquisitionSourcePlugins pi)
        {
            Sources = pi;
        }

        /// <summary>
        /// Must be called before InitializeConfiguration() is called
        /// </summary>
        /// <param name="chains"></param>
        public void SetAnalysisChains(IAnalysisChainsParameter chains)
        {
            AnalysisChains = chains;
        }

        /// <summary>
        /// Must be called before InitializeConfiguration() is called
        /// </summary>
        /// <param name="shutdown"></param>
        public void SetShutdown(ISystemShutdown shutdown)
        {
            Shutdown = shutdown;
        }

        /// <summary>
        /// Can be called before InitializeConfiguration() is called
        /// </summary>
        /// <param name="o"></param>
        public void SetRestoreSynchronizationObject(ISynchronize o)
        {
            m_restoreSynchronizer = o;
        }

        /// <summary>
        /// Registers a handler that will be used to save screen data
        /// </summary>
        /// <param name="analysisId">The Id of the registering analysis</param>
        /// <param name="handler">The handler</param>
        public void SetScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler)
        {
            // Each analysis can register only one handler. Registering again has to follow a
            // RemoveScreenDumpHandler call.
            if (m_screenDumpHandlers.ContainsKey(analysisId))
            {
                throw new ArgumentException("this analysis' handler is already registered");
            }
            m_screenDumpHandlers.Add(analysisId, handler);
        }

        /// <summary>
        /// Unregisters a handler that will be used to save screen data
        /// </summary>
        /// <param name="analysisId">The Id of the registering analysis</param>
        /// <param name="handler">The handler</param>
        public void RemoveScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler)
        {
            if (!m_screenDumpHandlers.ContainsKey(analysisId))
            {
                throw new ArgumentException("this analysis' handler is not registered");
            }
            // The handler argument is not compared, so any caller holding the id removes whatever
            // handler is registered under it.
            m_screenDumpHandlers.Remove(analysisId);
        }

        // This method must be called before any uses that depend on configuration cells.  
        // It must wait until the instrument's configuration (i.e. configuration cells) 
        // is documented and the instrument device driver is installed.
        /// <summary>
        /// Restores configuration data, sets up the configuration state in the heardware parameters object,
        /// enables/disables options based on the configuration, and validates them.
        /// </summary>
        public void InitializeConfiguration()
        {
            // A false return means no configuration source answered, or reading the key or the
            // hardware mask failed. Options are then neither set nor checked, and m_enabledOptions
            // keeps the state the constructor gave it.
            if (!RestoreConfiguration(out m_optionKeyString, out m_optionMask))
            {
                return;
            }

            // Initialize the configuration state in the HPI (independent of PI)
            bool valid = true;
            // A mask comes back only through the second persistence interface, which reads it
            // directly from hardware. Otherwise the mask is decoded from the stored key string,
            // which depends on the serial number and nomenclature that were set first.
            if (m_optionMask == null)    // No option mask from hardware
            {
                valid = false;
                m_optionMask = new OptionMaskWrapper();

                // The key is decoded against the product information. If these are not set first,
                // SetKey has nothing to check the key against.
                if (m_optionKey.SetProductInformation(m_serialNumber, m_productNomenclature) == true)
                {
                    // A null key string leaves valid false without firing any error, so options
                    // are then not applied at all.
                    if (m_optionKeyString != null)
                    {
                        if (m_optionKey.SetKey(m_optionKeyString))
                        {
                            OptionKeyStatus error;
                            error = m_optionKey.GetOptionMask(m_optionMask);
                            if (error != OptionKeyStatus.Success)
                            {
                                new Error("Error in decoding installed options: " + error.ToString(), Severity.Fatal).Fire(null);
                            }
                            else
                            {
                                valid = true;
                            }
                        }
                        else
                        {
                            new Error("Invalid option key read from hardware", Severity.Fatal).Fire(null);
                        }
                    }
                }
                else
                {
                    new Error("Invalid serial number or product nomenclature", Severity.Fatal).Fire(null);
                }
            }

            if (valid)
            {
                m_enabledOptions.SetSWOptionMask(m_optionMask);
                m_enabledOptions.UniqueId = m_optionKey.UniqueId;
                m_enabledOptions.OptionKeyString = m_optionKeyString;
                // true makes a failed check fire one Fatal error that lists every problem. At
                // startup this is the only result of a bad combination of options.
                ValidateOptions(true);
            }
        }

        /// <summary>
        /// Sets the current serial number in the persistent files and isdb parameter objects
        /// </summary>
        /// <param name="serialNumber">new serial number string</param>
        /// <returns>returns true if the save occurs without error</returns>
        public bool SetSerialNumber(string serialNumber)
        {
            m_serialNumber = serialNumber;
            // The key decoder must always see the current serial number, because keys are decoded
            // against it.
            m_optionKey.SetProductInformation(m_serialNumber, m_productNomenclature);
            return SaveSerialNumber();
        }

        /// <summary>
        /// Gets the base product nomenclature for the instrument
        /// </summary>
        public string BaseProductNomenclature
        {
            get { return m_baseProductNomenclature; }
        }

        /// <summary>
        /// Sets the base product nomenclature for the instrument.  Option key is invalidated if nomenclature changes
        /// </summary>
        /// <param name="baseNomenclature">the new instrument nomenclature</param>
        /// <returns></returns>
        public bool SetBaseProductNomenclature(string baseNomenclature)
        {
            m_baseProductNomenclature = baseNomenclature;
            GenerateProductNomenclature();
            // A nomenclature change affects key decoding in the same way, which can make the
            // loaded key invalid.
            m_optionKey.SetProductInformation(m_serialNumber, m_productNomenclature);
            return SaveBaseProductNomenclature();
        }

        /// <summary>
        /// Gets the current option key's unique id (part of the key)
        /// </summary>
        public ulong UniqueId
        {
            get { return m_optionKey.UniqueId; }
        }

        /// <summary>
        /// Gets the current option key
        /// </summary>
        public string OptionKey
        {
            get { return m_optionKeyString; }
        }

        /// <summary>
        /// Sets an insert to be used in the product nomenclature, per SCPI commands
        /// </summary>
        /// <param name="insert">the insert</param>
        public void SetSpecificProductNomenclatureInsert(string insert)
        {
            m_productNomenclatureInsert = insert;
            GenerateProductNomenclature();
        }

        /// <summary>
        /// Gets whether the key is enabled or not
        /// </summary>
        public bool SetOptionKeyEnabled
        {
            // true means only that the first persistence interface is available, so the key can be
            // written. It does not check the key.
            get { return (GetConfig() == null) ? false : true; }
        }

        /// <summary>
        /// Sets the current option key
        /// </summary>
        /// <param name="key">the key</param>
        /// <returns>returns true if option key was valid and not overuses base options</returns>
        public bool SetOptionKey(string key)
        {
            bool validKey = false;
            OptionMaskWrapper tempOptionMask = new OptionMaskWrapper();

            // A key that SetKey rejects returns false straight away. In that case nothing was
            // changed, so there is nothing to undo.
            if (m_optionKey.SetKey(key))
            {
                OptionKeyStatus error = m_optionKey.GetOptionMask(tempOptionMask);
                if (error == OptionKeyStatus.Success)
                {
                    // The new mask is applied before checking, because ValidateOptions works on
                    // the options currently held in m_enabledOptions.
                    m_enabledOptions.SetSWOptionMask(tempOptionMask);
                    // fireError is false, so a rejected key here produces no Fatal error and is
                    // reported only through the return value.
                    validKey = ValidateOptions(false);
                    if (validKey)
                    {
                        m_optionKeyString = key;
                        m_enabledOptions.OptionKeyString = m_optionKeyString;
                        // The new key stays active only if it can also be written to hardware. A
                        // failed write falls through to the rollback below.
                        validKey = SaveOptionKey();
                        // This is set even when the hardware write failed. The rollback below then
                        // restores this new mask instead of the previous one while the key string
                        // goes back to the old one, so mask and key no longer match.
                        m_optionMask = tempOptionMask;
                    }
                }
                if (!validKey)
                {
                    // The decoder, the mask and the key string are all put back to the last
                    // accepted key, so a rejected key leaves no partial state.
                    m_optionKey.SetKey(m_optionKeyString);
                    m_enabledOptions.SetSWOptionMask(m_optionMask);
                    m_enabledOptions.OptionKeyString = m_optionKeyString;
                }
            }
            return validKey;
        }

        /// <summary>
        /// Dynamic enable hardware option for quick testing purposes
        /// </summary>
        /// <param name="optionNumber">0-9, maps to LancerHwOption enum</param>
        public void EnableHardwareOption(int optionNumber)
        {
            m_enabledOptions.ChangeHW(true, optionNumber);
        }

        /// <summary>
        /// Called when startup is complete.
        /// </summary>
        public void SystemStartupCompleted()
        {
            // The flag is cleared before analyses are started, so they already see that startup
            // has ended.
            m_systemStartingUp = false;
            IAnalysis analysis;
            foreach (Identifier id in this.Analyses.InstantiatedAnalyses)
            {
                analysis = Analyses.GetAnalysisInstance(id);
                if (analysis != null)
                {
                    analysis.SystemParameters.Run.Value = true;
                }
            }
        }

        /// <summary>
        /// Called in response to external shutdown request. 
        /// To initiate a shutdown internally, call RSASystem.Prepare()
        /// </summary>
        public void PrepareForShutdown()
        {
            m_systemShuttingDown = true;
            IAnalysis analysis;
            foreach (Identifier id in this.Analyses.InstantiatedAnalyses)
            {
                analysis = Analyses.GetAnalysisInstance(id);
                if (analysis != null)
                {
                    // Every analysis is told to abort, and then the client wait threads are
                    // released so that each can count down and possibly trigger shutdown.
                    analysis.SystemParameters.Abort.Value = true;
                }
            }

            // Tell client wait threads to stop;
            m_abortClientWaitEvent.Set();

        }

        /// <summary>
        /// True if system is being started up. False otherwise
        /// </summary>
        public bool SystemStartupInProgress
        {
            get { return m_systemStartingUp; }
        }

        /// <summary>
        /// True if system is being shutdown. False otherwise
        /// </summary>
        public bool SystemShutdownInProgress
        {
            get { return m_systemShuttingDown;}
        }

        #region ILancerSystem Interface

        /// <summary>
        /// Gets or sets the global HI parameters
        /// </summary>
        public IGlobalHIParameters GlobalHIParameters
        {
            set { m_ghi = value; }
            get { return m_ghi; }
        }

        /// <summary>
        /// Gets or sets the global PI parameters
        /// </summary>
        public IGlobalPIParameters GlobalPIParameters
        {
            set { m_gpi = value; }
            get { return m_gpi; }
        }

        /// <summary>
        /// Gets or sets the state database
        /// </summary>
        public IStateDatabase ISDB
        {
            set
            {
                if (null == value)
                {
                    m_isdb = null;
                }
                else
                {
                    // Only the concrete InstrumentStateDatabase is accepted. Any other
                    // implementation is rejected immediately rather than failing later.
                    InstrumentStateDatabase isdb = value as InstrumentStateDatabase;

                    if (null != isdb)
                    {
                        m_isdb = isdb;
                    }
                    else
                    {
                        throw new ApplicationException("Unexpected ISDB argument type");
                    }
                }
            }
            get { return m_isdb; }
        }

        /// <summary>
        /// Gets or sets the error system
        /// </summary>
        public IErrorSystem Error
        {
            set { m_err = value; }
            get { return m_err; }
        }

        /// <summary>
        /// Gets the client side error system
        /// </summary>
        public IErrorSystemClient ErrorClient
        {
            get { return m_err as IErrorSystemClient; }
        }

        /// <summary>
        /// Gets the PI error collection
        /// </summary>
        public IPIErrorCollection ErrorCollection
        {
            get { return m_piErrors; }
        }

        /// <summary>
        /// Gets or sets the analysis plugins
        /// </summary>
        public IAnalysisPlugins Analyses
        {
            set { m_api = value; }
            get { return m_api; }
        }

        /// <summary>
        /// Gets or sets the acquisition source plugins
        /// </summary>
        public IAcquisitionSourcePlugins Sources
        {
            set { m_spi = value; }
            get { return m_spi; }
        }

        /// <summary>
        /// Gets or sets the analysis chains parameter
        /// </summary>
        public IAnalysisChainsParameter AnalysisChains
        {
            set { m_chains = value; }
            get { return m_chains; }
        }

        /// <summary>
        /// Gets or sets the system shutdown object
        /// </summary>
        public ISystemShutdown Shutdown
        {
            set { m_shut = value; }
            get { return m_shut; }
        }

        /// <summary>
        /// Returns simple collection of all instantiated objects
        /// </summary>
        public System.Collections.IDictionary SubsystemObjects
        {
            get { return m_subsystemObjects; }
        }

        /// <summary>
        /// Gets the installed options as seen by the platform. 
        /// </summary>
        public IRSAOptions Options
        {
            get { return (IRSAOptions)m_options; }
        }

        /// <summary>
        /// Gets the current serial number
        /// </summary>
        public string SerialNumber
        {
            get { return m_serialNumber; }
        }

        /// <summary>
        /// Gets the current product nomenclature
        /// </summary>
        public string ProductNomenclature
        {
            get { return m_productNomenclature; }
        }
        #endregion

        /// <summary>
        /// handles all commands that affect application state
        /// </summary>
        /// <param name="fileName">the name of the file to save to</param>
        /// <param name="saveWhat">indicates which portion of the application settings to save</param>
        /// <param name="analysisId">indicates which source is to save potentially analysis-specific parameters</param>
        public void Save(string fileName, SaveSubset saveWhat, Identifier analysisId)
        {
            // Every save, restore, default, export and preset is ignored until the persist restore
            // has run, which sets m_initialRestoreCompleted in RestoreOther.
            if (!m_initialRestoreCompleted) return;

            // Acquisition and internal data go through SaveData, which wraps the sources' save.
            // Either flag here is treated as a caller error, not as something to silently ignore.
            if (((saveWhat & SaveSubset.AcqData) != 0) ||
                ((saveWhat & SaveSubset.InternalData) != 0))
                throw new ArgumentException("Use IRSASystem.SaveData to save acq data");

            if (!this.CreateDirectory(fileName)) return;

            if ((saveWhat & SaveSubset.Screen) != 0)
            {
                SaveScreen(fileName, analysisId);
            }
            else
            {
                SaveOther(fileName, saveWhat);
            }
            // The file name is recorded even when SaveScreen finds no handler or SaveOther fails
            // and reports an error.
            FileNames.SaveFilename(analysisId, fileName, saveWhat, false, true);
            // The object handed over by the client is used for this one save and then cleared, so
            // it does not carry into a later save.
            this.SaveParameter = null;
        }

        /// <summary>
        /// Allows the client to give the server an arbitrary object (or number of objects)
        /// to de/serialize over to a new process (only when the serialization is part of
        /// the save/restore/export process and not a preset)
        /// </summary>
        public object SaveParameter
        {
            get { return m_saveObject; }
            set { m_saveObject = value; }
        }

        /// <summary>
        /// handles all commands that affect application state
        /// </summary>
        /// <param name="fileName">the name of the file to restore from</param>
        /// <param name="restoreWhat">indicates which portion of the application settings to restore</param>
        /// <param name="analysisId">indicates which source is to restore potentially analysis-specific parameters</param>
        public void Restore(string fileName, SaveSubset restoreWhat, Identifier analysisId)
        {
            // restore from hardware persist files can happen any time,
            // restore from anything else must wait for initial restore to be complete
            if (fileName != this.GetPersistFilename())
            {
                // Only the persist file may be restored before the initial restore has finished.
                // This is what lets Unpersist run during startup.
                if (!m_initialRestoreCompleted) return;
            }

            if (((restoreWhat & SaveSubset.AcqData) != 0) ||
                ((restoreWhat & SaveSubset.InternalData) != 0))
                throw new ArgumentException("Use IRSASystem.RestoreData to restore acq data");

            RestoreOther(fileName, restoreWhat, true, true);
        }


        /// <summary>
        /// Gets the synchronization object for restore events
        /// </summary>
        public ISynchronize RestoreSynchronization
        {
            get
            {
                return m_restoreSynchronizer;
            }
        }

        /// <summary>
        /// For internal use only.  Saves all non-logical shutdown state to persist file
        /// Does not save to file name passed in, as that mechanism (i.e. Save()) could be
        /// used by user to save things other than configuration/setup
        /// </summary>
        public void Persist()
        {
            SaveOther(
                GetPersistFilename(),
                SaveSubset.Config | SaveSubset.Setup);
        }

        /// <summary>
        /// For internal use only.  Restores all non-logical shutdown state from persist file
        /// </summary>
        public void Unpersist()
        {
            // Config and setup are restored with restoreComplete true, so analyses come out of
            // suspension afterward. A missing or bad persist file falls back to defaults inside
            // RestoreOther.
            RestoreOther(
                GetPersistFilename(),
                SaveSubset.Config | SaveSubset.Setup,
                true, true);

            // This is used to notify UI that all initialization is completed. Must be final thing
            StartupSynchronizer.StartupCompleted("server");
        }

        /// <summary>
        /// handles all commands that affect application state
        /// </summary>
        /// <param name="fileName">the name of the file to save to</param>
        /// <param name="includeSetup">true to include the instrument setup in the saved data</param>
        /// <param name="format">the format of the saved data file</param>
        /// <param name="analysisId">indicates which analysis is to recall potentially analysis-specific parameters</param>
        /// <param name="sources">A list of source-id/record-set pairs to be saved</param>
        public void SaveData(
            string fileName, 
            bool includeSetup, 
            DataFormat format,
            Identifier analysisId,
            params SourceRecordsetRange[] sources)
        {
            // Saves all data and optionally saves setup too. Since
            // we now have systems other than RF looking at this 
            // method, we can no longer assume any particular source to
            // hunt down it's own setup info. Thus, we'll track the instrument
            // level setup here, pass it as a param, and let the source
            // pull this info out of it's recorded setup

            // BUT, before doing a lot of work, check the initial restore
            // value - if it's false, the default state is also false,
            // and the file has not been created - thus, there's no reason
            // to try and save it.  Uncomplicated exit.
            if (!m_initialRestoreCompleted) return;

            // Only TIQ Format supports including setup
            if (includeSetup && format != DataFormat.Internal)
                throw new ArgumentException("Only DataFormat.Internal supports including setup");

            if (!this.CreateDirectory(fileName)) return;

            string tempNameForSetup = null;
            bool saveOkay = true;
            if (includeSetup)
            {
                // Setup is written to the shared temporary file and passed by name to the sources.
                // Persist uses the same file, so a persist save running at the same time would
                // overwrite it.
                tempNameForSetup = this.TempSaveFile;
                // The setup as the File menu saves it: the active analysis', recalled into the
                // active chain in any session.
                bool subsystemSavesSucceeded = this.SaveOther(tempNameForSetup, SaveSubset.SavedSetup | SaveSubset.SavedSetupActiveWindow);
                if (!subsystemSavesSucceeded)
                {
                    tempNameForSetup = null;
                    saveOkay = false;
                }
            }

            if (saveOkay)
            {
                // This method, inturn, will call the data save on the 
                // acqSourceId parameter in the param list and execute the
                // save to the file

                try
                {
                    Sources.SaveData(fileName, tempNameForSetup, format, sources);
                }
                catch (Exception e)
                {
                    // try to delete the bad output file
                    try
                    {
                        // A partly written output file is deleted so that a failed save does not
                        // leave a truncated data file behind. Any failure to delete is ignored.
                        if (File.Exists(fileName)) File.Delete(fileName);
                    }
                    catch { }

                    string finalMessage = GetInnermostMessage(e);
                    new Error(e, 116/*PIError*/, finalMessage).Fire(null);
                }
            }

            // tell the rest of the system that this file was saved. The
            // FileNames object will decide who cares
            FileNames.SaveFilename(analysisId, 
                fileName, 
                SaveSubset.InternalData, 
                format == DataFormat.Export, 
                true);
        }

        /// <summary>
        /// Test if the context, i.e. file type and data type, supports including setup
        /// in the restore of the trace.
        /// </summary>
        /// <param name="format">the format of the data file to restore</param>
        /// <param name="fileName">the name of the file to restore</param>
        /// <returns>True if the context supports including setup during restore</returns>
        private bool SetupRestoreSupported(DataFormat format, string fileName)
        {
            // Only the native TIQ file format supports restore of setup
            if (format != DataFormat.Internal)
                return false; // Format does not support setup recall

            // Only the TIQ files can be restored, no export or other files. 
            string extension = System.IO.Path.GetExtension(fileName);
            if (extension != "." + RSA6100DataFile.FileExtension)
                return false; // Format does not support setup recall
            // File to be restore is a TIQ. TIQ and setup is supported
            return true;
        }

        /// <summary>
        /// handles all commands that affect application state
        /// </summary>
        /// <param name="fileName">the name of the file to restore from</param>
        /// <param name="restoreSetup">true to restore the instrument setup from the data file</param>
        /// <param name="reAnalysis">true if reanalysis is required after data restore</param>
        /// <param name="format">the format of the restored data</param>
        /// <param name="analysisId">indicates which source is to recall potentially analysis-specific parameters</param>
        /// <param name="sources">A list of source-id/record-set pairs to be restored</param>
        public void RestoreData(
            string fileName, /*this assumes that setup is going to come from the data file*/
            bool restoreSetup,
            bool reAnalysis,
            DataFormat format,
            Identifier analysisId,
            params SourceRecordsetRange[] sources)
        {
            // Restores instrument config and setup, and parses the rest of the data
            // and give it to the source specified by acqSourceId. At present, there
            // is no mechanism to give this info to multiple sources. If we address that
            // in the future, we'll add that at that time

            // BUT, before doing a lot of work, check the initial restore
            // value - if it's false, the default state is also false,
            // and the file has not been created - thus, there's no reason
            // to try and save it.  Uncomplicated exit.
            if (!m_initialRestoreCompleted) return;

            // Export format files cannot be restored
            if (format == DataFormat.Export)
                throw new ArgumentException("Export format files cannot be restored");

            // Set-up restore is not supported for file formats other than the native TIQ file. 
            if (restoreSetup == true && !SetupRestoreSupported(format, fileName))
                throw new ArgumentException("Only TIQ files support restore of setup");

            RSA6100DataFile df = null;
            try
            {
                // The active analysis is stopped before any file is read. Neither the outcome here
                // nor the setup check below sets Run back to true.
                AbortAndWaitForStop();

                #region VALIDATE THE SETUP DATA BEFORE RESTORING
                // Only tested and supported with data files, currently. Ignored with measurement recording files. 
                if (restoreSetup)
                {
                    // first pull setup into a temporary file
                    df = new RSA6100DataFile();
                    if (!df.OpenRead(fileName))
                        throw new ApplicationException("Recall of data could not open " + fileName);

                    // The embedded setup is pulled out into the shared temporary file so it can go
                    // through the normal RestoreOther path.
                    if (!df.ExtractSetupToFile(this.TempSaveFile))
                        throw new ApplicationException("Recall of data found no setup in " + fileName);
                    df.Close();
                    df = null;

                    // At least ensure that we can parse the standard IData objects...
                    bool instAcqSetupRestored = RestoreOther(this.TempSaveFile, SaveSubset.AcqData | SaveSubset.SavedSetup | SaveSubset.SavedSetupActiveWindow, false, false);
                    // A setup that cannot be parsed ends the method before any data is touched.
                    // The finally block still clears suspension.
                    if (!instAcqSetupRestored) return;
                }
                #endregion

                #region VALIDATE THE DATA FILE
                // This method, inturn, will call the data restore on the 
                // acqSourceId parameter in the param list and execute the
                // read with the specified object.
                SourceRecordsetRange[] srRestored = 
                    this.Sources.RestoreData(fileName, null, format, sources);
                #endregion

                // Suspension is released before the completion event fires and reanalysis is
                // requested. The finally block releases it again, which covers the paths that exit
                // through an exception.
                this.SuspendAnalyses(false);

                IAnalysis analysis = this.Analyses.GetAnalysisInstance(this.AnalysisChains.ActiveAnalysis);
                // GetAnalysisInstance can return null when no chain is active. In that case the
                // given analysisId is used instead.
                FinishRestoreData(analysis != null ? analysis.ID : analysisId, reAnalysis, srRestored);
            }
            catch (Exception e)
            {
                string finalMessage = GetInnermostMessage(e);
                new Error(e, 115/*PIError*/, finalMessage).Fire(null);
            }
            finally
            {
                // df is non-null only if an exception was thrown between OpenRead and the explicit
                // Close.
                if (df != null)
                {
                    df.Dispose();
                }

                // Validate all the analyses we invalidated...
                // We do this here just in case the source clients
                // successfully changed the master source record 
                // set before they ran into problems in their import
                // routines, for example.  Do we want a yellow state
                // then..?
                this.SuspendAnalyses(false);
            }
        }

        /// <summary>
        /// Preset to factory default state
        /// </summary>
        public void Preset()
        {
            if (!this.m_initialRestoreCompleted) return;

            Default(SaveSubset.Config | SaveSubset.Setup);

            if (m_presetReceived != null)
            {
                m_presetReceived(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Default the system to factory default state.
        /// </summary>
        ///
        /// <param name="defaultWhat">the items to default</param>
        public void Default(SaveSubset defaultWhat)
        {
            if (!m_initialRestoreCompleted) return;

            try
            {
                // The active analysis is stopped first. Defaults are applied only after the stop
                // wait, and that wait gives up after 60000 ms.
                AbortAndWaitForStop();

                ISDB.Default(defaultWhat);
                Sources.DefaultGlobal();
                Analyses.Default(defaultWhat);
                // This waits up to 60000 ms for the analysis chains to settle before the persist
                // file is removed. A timeout is not treated as an error.
                WaitForPendingChanges(60000);

                // I'm not 100% sure if this is smart - erasing all the
                // state without removing the files.  On the other hand,
                // who cares - the files will be updated at shutdown,
                // one by one

                if (GetPersistFilename() != null)
                {
                    // The persist file is deleted so that the next startup restores nothing and
                    // falls back to defaults. Current state is written again by the next Persist.
                    File.Delete(GetPersistFilename());
                }
            }
            catch (Exception e)
            {
                // This wil almost certainly happen due to pending changes.
                // the logic will need to change regarding what to do in this case
                throw new SaveRestoreException("Factory Defaults", "Unhandled exception", e);
            }
        }

        /// <summary>
        /// handles all commands that affect application state
        /// </summary>
        /// <param name="fileName">the name of the file to save to</param>
        /// <param name="exportWhat">indicates which portion of the application settings to export</param>
        /// <param name="format">the format of the saved export file</param>
        /// <param name="analysisId">indicates which anlaysis is to export potentially analysis-specific parameters</param>
        public void Export(string fileName, SaveSubset exportWhat, ExportFormat format, Identifier analysisId)
        {
            if (!this.m_initialRestoreCompleted) return;

            if (!this.CreateDirectory(fileName)) return;

            try
            {
                if ((exportWhat & SaveSubset.Screen) != 0)
                {
                    // A screen export with no registered handler for this analysis does nothing,
                    // yet the file name is still recorded below.
                    if (this.m_screenDumpHandlers.ContainsKey(analysisId))
                        this.m_screenDumpHandlers[analysisId](fileName);
                }
                else
                {
                    this.Analyses.Export(fileName, exportWhat, format);
                }
            }
            catch (Exception e)
            {
                string finalMessage = GetInnermostMessage(e);
                new Error(e, 118/*PIError*/, finalMessage).Fire(null);
            }
            // The fourth argument marks this as an export, which sets it apart from a Save of the
            // same subset.
            FileNames.SaveFilename(analysisId, fileName, exportWhat, true, true);
        }

        /// <summary>
        /// Occurs when data restore has completed
        /// </summary>
        public event DataRestoreCompleteDelegate DataRestoreComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_dataRestoreCompleteEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_dataRestoreCompleteEvent -= value;
            }
        }

        /// <summary>
        /// Occurs when a preset has been received
        /// </summary>
        public event EventHandler PresetReceived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_presetReceived += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_presetReceived -= value;
            }
        }

        /// <summary>
        /// Lancer client connected callback
        /// </summary>
        /// <param name="clientSyncName"></param>
        public void ClientConnected(string clientSyncName)
        {
            StartClientWaitThread(clientSyncName);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="msg"></param>
        public void GPIBTrace(string msg)
        {
        }

        #region helpers

        private bool SaveScreen(string fileName, Identifier analysisId)
        {
            if (m_screenDumpHandlers.ContainsKey(analysisId))
            {
                // This runs synchronously on the calling thread, and any exception from the
                // handler reaches the caller of Save.
                m_screenDumpHandlers[analysisId](fileName);
                return true;
            }
            else return false;
        }

        private bool SaveOther(string fileName, SaveSubset saveWhat)
        {
            // special case - in the case of persist, write to temp file...
            string persistTemp = null;
            // A persist save is first written to the temporary file and only then copied over
            // persist.xml. If any subsystem throws partway through, the existing persist file is
            // left untouched rather than half written.
            if (fileName == this.GetPersistFilename())
            {
                persistTemp = TempSaveFile;
                fileName = persistTemp;
            }

            PersistDocument pit = new PersistDocument();
            bool saveSucceeded = false;
            try
            {
                pit.Open2(fileName, PersistDocument.OpenMode.Write);
                // The write order here is ISDB, then sources, then analyses. RestoreOther reads in
                // the same order from one stream, so the two must be kept in step.
                this.ISDB.Save(pit.Writer, saveWhat);
                Sources.SaveGlobal(pit.Writer, saveWhat);
                Analyses.Save(pit.Writer, saveWhat);

                saveSucceeded = true;
            }
            catch (Exception e)
            {
                string finalMessage = GetInnermostMessage(e);
                new Error(e, 116/*PIError*/, finalMessage).Fire(null);
            }
            finally
            {
                // Closing has to happen before the copy below, so that the temporary file is fully
                // written and no longer open when it replaces the persist file.
                pit.Close();

                if (persistTemp != null)
                {
                    // if everything went right, copy to persist file
                    if (saveSucceeded)
                    {
                        try
                        {
                            // If the copy fails, the save is reported as failed even though the
                            // temporary file was written without error.
                            File.Copy(persistTemp, GetPersistFilename(), true);
                        }
                        catch
                        {
                            // Any copy failure is swallowed here. The caller sees only the false
                            // return value; no Error is fired.
                            saveSucceeded = false;
                        }
                    }
                }
            }

            return saveSucceeded;
        }

        private bool RestoreOther(string fileName, SaveSubset restoreWhat, bool restoreComplete, bool abort)
        {
            PersistDocument pit = null;
            bool restoreSucceeded = false;
            bool prerestoreAbortSucceeded = true;

            try
            {
                // A null file name skips all of the work. restoreSucceeded stays false, and the
                // finally block still runs its suspend and run handling.
                if (fileName != null)
                {
                    pit = new PersistDocument();
                    try
                    {
                        pit.Open2(fileName, PersistDocument.OpenMode.Read);
                    }
                    catch
                    {
                        // A missing or unreadable persist file does not throw here. The exception
                        // is absorbed, and the first restore call on the still-unopened document
                        // then fails into the catch below, where the persist case is not reported.
                        // The finally block then applies defaults.
                        if (fileName != this.GetPersistFilename())
                            throw;
                    }

                    // Abort before restore, but not if this is a persist restore,
                    // because nothing started yet.
                    if (abort && fileName != this.GetPersistFilename())
                    {
                        // A failed abort does not stop the restore. Its result is kept only so the
                        // active analysis is set back to running afterward only if it actually
                        // stopped.
                        prerestoreAbortSucceeded = AbortAndWaitForStop();
                    }

                    // turn on item counting
                    restoreWhat |= SaveSubset.RestoreCount;

                    // Analyses stay suspended while ISDB, sources and analyses are restored one
                    // after another, so none of them reacts to a half-restored state. They are
                    // released in the finally block only when restoreComplete is true.
                    SuspendAnalyses(true);

                    // do the work
                    this.ISDB.Restore(pit.Reader, restoreWhat);
                    // The order of ISDB, then sources, then analyses has to match the write order
                    // in SaveOther, because all three read in sequence from the same reader.
                    Sources.RestoreGlobal(pit.Reader, restoreWhat);
                    Analyses.Restore(pit.Reader, restoreWhat);

                    restoreSucceeded = true;

                    // Wait for all pending changes (for the initial restore).
                    WaitForPendingChanges(60000);
                }
            }
            catch (Exception e)
            {
                if (fileName != this.GetPersistFilename())
                {
                    string finalMessage = GetInnermostMessage(e);
                    new Error(e, 115/*PIError*/, finalMessage).Fire(null);
                }
            }
            finally
            {
                if (pit != null)
                    pit.Close();

                // This flag is set even when the persist restore fails. The first persist restore
                // therefore always unblocks Save, Restore, Default and the other guarded entry
                // points.
                if (fileName == this.GetPersistFilename())
                    m_initialRestoreCompleted = true;

                // Invoke a preset when restoring persistant files results in a failed or fruitless restore.
                // This will occur when the persistant files are not in place.
                // Exceptions could occur on restore if the files are not in place, or that files are corruptive.
                if (restoreSucceeded == false && fileName == this.GetPersistFilename())
                {
                    // This runs after m_initialRestoreCompleted is set, because Default returns
                    // immediately while that flag is still false. Exceptions are dropped so that a
                    // failed default cannot hide the restore outcome.
                    try
                    {
                        // This is the persist case. When no usable persist file exists, the system
                        // starts from factory defaults.
                        this.Default(SaveSubset.Config | SaveSubset.Setup);
                    }
                    catch { }
                }

                if (abort && fileName != this.GetPersistFilename())
                {
                    // This can throw from inside the finally block. In that case it replaces any
                    // exception already in flight, and the suspend release is done before throwing.
                    IAnalysis analysis = this.Analyses.GetAnalysisInstance(this.AnalysisChains.ActiveAnalysis);
                    if (analysis == null)
                    {
                        if (restoreComplete)
                            this.SuspendAnalyses(false);
                        throw new ApplicationException("Unspecified restore error");
                    }

                    analysis.SystemParameters.Run.Value = prerestoreAbortSucceeded;
                }

                // Only the restore methods used to give the client control back
                // will indicate that the restore is complete.  Restore methods that
                // began with Prepare() will not indicate completion of restore.
                // Such a caller should continue to maintain the suspended state.
                if (restoreComplete)
                    this.SuspendAnalyses(false);
            }
            return restoreSucceeded;
        }

        private bool SaveSerialNumber()
        {
            bool success = false;

            IProvideConfigurationPersistence config = GetConfig();
            if (config != null)
            {
                success = config.SetSerialNumber(m_serialNumber);
            }
            else
            {
                new Error("Internal error", Severity.High).Fire(null);
            }
            return success;
        }

        private bool SaveOptionKey()
        {
            bool success = false;

            IProvideConfigurationPersistence config = GetConfig();
            if (config != null)
            {
                success = config.SetOptionKeyString(m_optionKeyString);

            }
            else
            {
                new Error("Internal error", Severity.High).Fire(null);
            }
            if (!success)
            {
                new Error("Unable to save option key to hardware", Severity.Warning).Fire(null);
            }
            return success;
        }

        private bool SaveBaseProductNomenclature()
        {
            bool success = false;

            IProvideConfigurationPersistence config = GetConfig();
            if (config != null)
            {
                success = config.SetProductNomenclature(m_baseProductNomenclature);
            }
            else
            {
                new Error("Internal error", Severity.High).Fire(null);
            }
            return success;
        }

        private bool RestoreConfiguration(out string optionKeyString, out OptionMaskWrapper optionMask)
        {
            bool success = false;
            optionKeyString = m_optionKeyString;
            optionMask = m_optionMask;
            // If a key string is already loaded, nothing is read from hardware and the current
            // mask is handed back. This makes repeat calls return quickly.
            if (m_optionKeyString == null)
            {
                IProvideConfigurationPersistence config = GetConfig();
                if (config != null)
                {
                    // The first persistence interface takes priority. A missing key string counts
                    // as failure, even though the serial number and nomenclature may already have
                    // been stored.
                    optionKeyString = GetConfiguration(config, out m_productNomenclature, out m_serialNumber);
                    success = (optionKeyString == null) ? false : true;
                }
                else
                {
                    IProvideConfigurationPersistence2 config2 = GetConfig2();
                    if (config2 != null)
                    {
                        success = GetConfiguration2(config2, out optionMask, out m_productNomenclature, out m_serialNumber);
                        // An empty string, rather than null, marks the key as handled by the mask
                        // path. Because it is empty and not null, later calls go down the
                        // already-loaded branch above.
                        m_optionKeyString = string.Empty;
                    }
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        private string GetConfiguration(IProvideConfigurationPersistence config,
            out string productNomenclature, out string sn)
        {
            string keyString = null;
            productNomenclature = null;
            sn = null;
            if (config == null)
                return keyString;

            string localKeyString;
            string localProductNomenclature = null;

            localKeyString = null;
            // Both values must be read before the key. If either read fails, the serial number and
            // nomenclature are left as they were and no key is returned.
            if (config.GetSerialNumber(out sn) && config.GetProductNomenclature(out localProductNomenclature))
            {
                m_serialNumber = sn;
                m_baseProductNomenclature = localProductNomenclature;
                GenerateProductNomenclature();
                productNomenclature = m_productNomenclature;
                if (config.GetOptionKeyString(out localKeyString))
                {
                    m_optionKeyString = localKeyString;
                    keyString = localKeyString;
                }
                else
                {
                    new Error("Unable to get option key from hardware", Severity.Warning).Fire(null);
                }
            }
            else
            {
                new Error("Unable to get product configuration from hardware", Severity.Warning).Fire(null);
            }
            return keyString;
        }

        private bool GetConfiguration2(IProvideConfigurationPersistence2 config,
            out OptionMaskWrapper optionMask, out string productNomenclature, out string sn)
        {
            optionMask = null;
            productNomenclature = null;
            sn = null;
            if (config == null)
                return false;

            // try to read serial number.  they should all work, or they should all not work
            if (config.GetSerialNumber(out sn) == false)
                return false;
            if (config.GetProductNomenclature(out productNomenclature) == false)
                return false;

            object om;
            if (config.GetOptionMask(out om) == false)
                return false;

            // A mask of any other type counts as failure, just like a failed read.
            optionMask = om as OptionMaskWrapper;
            if (optionMask == null) return false;

            return true;
        }

        private void GenerateProductNomenclature()
        {
            if (m_baseProductNomenclature != null)
            {
                // We used to add a character at the end of the nomenclature to indicate whether 
                // it was RSA3303A or RSA6106A, but that may not be the best way because the option 06 is available for both
                // RSA3303A and RSA6106A
                m_productNomenclature = m_baseProductNomenclature;
            }
        }

        private bool ValidateOptions(bool fireError)
        {
            bool success = true;

            List<string> errors;
            m_enabledOptions.ValidateOptions(out errors);
            if (errors.Count != 0)
            {
                if (fireError)
                {
                    // false is returned only when fireError is true. With fireError false, errors
                    // make no difference and the method always returns true.
                    success = false;
                    string message = string.Empty;
                    foreach (string error in errors)
                    {
                        message += error + "\n";
                    }
                    new Error(message, Severity.Fatal).Fire(null);
                }
            }
            return success;
        }

        IProvideConfigurationPersistence GetConfig()
        {
            object config = this.Sources.GetClassSetupUIObject(typeof(IProvideConfigurationPersistence), null);
            return config as IProvideConfigurationPersistence;
        }

        IProvideConfigurationPersistence2 GetConfig2()
        {
            object config = this.Sources.GetClassSetupUIObject(typeof(IProvideConfigurationPersistence2), null);
            return config as IProvideConfigurationPersistence2;
        }

        string TempSaveFile
        {
            get
            {
                return System.IO.Path.Combine(RSASystem.AppInfoDirectory, s_tempSavefile);
            }
        }

        void FinishRestoreData(
            Identifier analysisId,
            bool reAnalysis,
            params SourceRecordsetRange[] sourcesRestored)
        {
            // Fire the event 
            if (m_dataRestoreCompleteEvent != null)
            {
                // The delegate is given only the ids of the sources that were restored, in the
                // same order as the restored ranges.
                Identifier[] sourceIds = new Identifier[sourcesRestored.Length];
                for (int i = 0; i < sourceIds.Length; i++)
                {
                    sourceIds[i] = sourcesRestored[i].SourceId;
                }
                m_dataRestoreCompleteEvent(sourceIds);
            }

            if (reAnalysis)
            {
                IAnalysis analysis = Analyses.GetAnalysisInstance(analysisId);
                if (analysis != null)
                {
                    // The recalled records are the latest of the selected data source.
                    analysis.SystemParameters.ReAnalyze(ReanalysisSelection.ComputeSelectedDataSource);
                }
            }
        }

        string GetInnermostMessage(Exception e)
        {
            string message = e.Message;
            // Only the message of the deepest inner exception is reported, because the outer
            // wrappers usually carry less specific text.
            while (e.InnerException != null)
            {
                e = e.InnerException;
                message = e.Message;
            }
            return message;
        }

        IGlobalHIParameters GetGlobalHIParameters()
        {
            ILancerSystem sys = RSASystem.System as ILancerSystem;
            return sys.GlobalHIParameters;
        }

        private string GetPersistFilename()
        {
            return m_persistFile;
        }

        private bool CreateDirectory(string fileName)
        {
            bool success = true;

            try
            {
                FileInfo info = new FileInfo(fileName);
                if (!info.Directory.Exists)
                {
                    info.Directory.Create();
                }
            }
            catch (Exception e)
            {
                string finalMessage = GetInnermostMessage(e);
                new Error(e, 116/*PIError*/, finalMessage).Fire(null);
                success = false;
            }

            return success;
        }

        // Sets to run=false and waits for running==false
        // Throws timeouts and throws exceptions
        // Can block virtually indefinitely if the background
        //  thread is hung on a call or never gets a chance to run
        private bool AbortAndWaitForStop()
        {
            // With no active analysis there is nothing to stop, and this counts as success.
            IAnalysis analysis = this.Analyses.GetAnalysisInstance(this.AnalysisChains.ActiveAnalysis);
            if (analysis == null) return true;

            bool stopWaitSuccessful;
            StopWaiter stopWaiter = new StopWaiter();
            // The wait is limited to 60000 ms. It does not wait for a restore to finish, because
            // this is called just before restores are started.
            stopWaiter.AbortAndWaitForStop(
                analysis.SystemParameters,
                60000 /*ms*/,
                false /*waitForRestoreCompleted*/,
                out stopWaitSuccessful);

            return stopWaitSuccessful;
        }

        private void SuspendAnalyses(bool suspend)
        {
            foreach (Identifier id in this.Analyses.InstantiatedAnalyses)
            {
                IAnalysis analysis = Analyses.GetAnalysisInstance(id);
                if (analysis != null)
                {
                    analysis.SystemParameters.Suspend.Value = suspend;
                }
            }
        }

        // Waits for AnalysisChains->PendingChanges == false
        // Throws timeout exception
        private bool WaitForPendingChanges(int timeout)
        {
            DateTime then = DateTime.Now;
            // This loop pumps Windows messages between polls, so UI-thread work that clears the
            // pending changes can still run while this thread waits.
            while (AnalysisChains.PendingChanges)
            {
                if (this.DoEventsTimeout(then, timeout))
                    break;
            }
            // The result is the state after the loop, so a timeout gives false. The callers shown
            // here ignore this value.
            return !AnalysisChains.PendingChanges;
        }

        private bool DoEventsTimeout(DateTime then, int timeOut)
        {
            bool timedOut = false;
            Application.DoEvents();
            // Each poll lasts about 15 ms. A 60000 ms timeout therefore allows roughly 4000 polls
            // before it gives up.
            Thread.Sleep(15);
            double tsMSecs = DateTime.Now.Subtract(then).TotalMilliseconds;
            if (tsMSecs > timeOut)
            {
                timedOut = true;
            }
            return timedOut;
        }

        /// <summary>
        /// Starts the thread waiting for client to finish all shutdown 
        /// </summary>
        /// <param name="clientSyncName">Client ID used in shutdown signalling</param>
        private void StartClientWaitThread(string clientSyncName)
        {
            Thread clientWaitThread = new Thread(new ParameterizedThreadStart(ClientWaitThreadProc));
            clientWaitThread.Start(clientSyncName);
        }

        /// <summary>
        /// this method is the start point for the client shutdown thread.
        /// </summary>
        /// <param name="clientSyncNameObject">Client sync name. needs to be string type.</param>
        private void ClientWaitThreadProc(object clientSyncNameObject)
        {
            string clientSyncName = clientSyncNameObject as string;
            // A thread started with anything other than a string does nothing and never joins the
            // client count.
            if (clientSyncName != null)
            {
                Thread.CurrentThread.Name = "ClientWait:" + clientSyncName;

                // Keep count of all the connected clients so we know when to shutdown the RSA server
                m_numConnectedClients++;

                // ShutdownSequencer returns if m_abortClientWaitEvent signalled or Ready for shutdown signalled
                ShutdownSequencer.Wait(m_abortClientWaitEvent, clientSyncName);

                m_numConnectedClients--;

                // If there aren't any more connected clients then shutdown
                if (m_numConnectedClients <= 0 && m_shut != null)
                {
                    m_shut.ShutdownTheSystem();
                }
            }
        }
        #endregion

    }
}
