namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Server-side setup surface that wires the subsystems behind IRSASystem. Setters here
    /// determine what the IRSASystem getters return.
    /// </summary>
    public interface IRSASystemInternal
    {
        /// <summary>
        /// Installs the state database that IRSASystem.ISDB returns.
        /// </summary>
        void SetISDB(IStateDatabase db);

        /// <summary>
        /// Sets the object used to process error conditions.  This is typically an object of type RSSystem (a server-side object);
        /// any other type of object causes unpredictable run-time behavior.
        /// </summary>
        /// <param name="sys"></param>
        void SetErrorSystem(IErrorSystem sys);

        /// <summary>
        /// Sets the object used to enumerate and load the analysis plugins that are run server-size and used to generate measurement
        /// data.  This is typically a pointer to the RSAnalysisSystem type (a server-side object); any other type of object
        /// will cause unpredictable run-time behavior.
        /// </summary>
        /// <param name="pi"></param>
        void SetAnalyses(IAnalysisPlugins pi);

        /// <summary>
        /// Sets the object used to enumerate and load the source objects used in this process.  This is typically a pointer
        /// to the RSAcquisition system (the server-side object); any other type of object causes unpredictable run-time behvaior.
        /// </summary>
        /// <param name="pi"></param>
        void SetSources(IAcquisitionSourcePlugins pi);

        /// <summary>
        /// Sets the global object that maintains the analysis chains state.  This object is created by the system implementer, and
        /// is constructed with the analysis plugin DLL pathname.
        /// </summary>
        /// <param name="chains"></param>
        void SetAnalysisChains(IAnalysisChainsParameter chains);

        /// <summary>
        /// Provides the global-context object that controls system shutdown.  This is used to ensure an orderly shutdown of
        /// all processes involved, and to successfully unlink resources that were created.
        /// </summary>
        /// <param name="shutdown"></param>
        void SetShutdown(ISystemShutdown shutdown);

        /// <summary>
        /// Sets up a delegate used to process the ScreenDump function in a user-defined manner.  For instance, the RSA API uses
        /// this to gain a screen dump.
        /// </summary>
        /// <param name="analysisId"></param>
        /// <param name="handler"></param>
        void SetScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler);

        /// <summary>
        /// Undoes SetScreenDumpHandler. Pass the same analysis identifier and delegate that were
        /// registered.
        /// </summary>
        void RemoveScreenDumpHandler(Identifier analysisId, ScreenDumpDelegate handler);

        /// <summary>
        /// Setups up the configuration information of this instead based on that found
        /// in the setup database.
        /// </summary>
        void InitializeConfiguration();

        /// <summary>Sets the serial number and updates the product nomenclature (if this is a valid serial number).</summary>
        /// <returns>true if the set works</returns>
        bool SetSerialNumber(string serialNumber);

        /// <summary>
        /// The nomenclature before any product insert is applied. SetBaseProductNomenclature
        /// overrides it.
        /// </summary>
        string BaseProductNomenclature { get; }

        /// <summary> Modifies the product nomenclature as an override </summary>
        /// <remarks> Used to override the product nomenclature, this modifies the base
        /// product nomenclature string.  If bad value is sent in, default product line insert is assumed.
        /// </remarks>
        bool SetBaseProductNomenclature(string baseNomenclature);

        /// <summary>
        /// Gets the "unique identifier" of this instrument.  The value returned can be used to perform a restore operation
        /// and it can be used to create a "unique" GPIB URL.
        /// </summary>
        ulong UniqueId { get; }

        /// <summary>
        /// The option key as currently held. It changes through SetOptionKey.
        /// </summary>
        string OptionKey { get; }

        /// <summary>
        /// Supplies the insert string used when the product nomenclature is composed.
        /// </summary>
        void SetSpecificProductNomenclatureInsert(string insertString);

        /// <summary>
        /// Must be true for SetOptionKey to succeed.
        /// </summary>
        bool SetOptionKeyEnabled { get; }

        /// <summary>
        /// This will fail if SetOptionKeyEnabled returns false, or if the key is not the
        /// exactly correct length.
        /// </summary>
        bool SetOptionKey(string key);

        /// <summary>
        /// Enables the hardware option with the given number.
        /// </summary>
        void EnableHardwareOption(int optionNumber);

        /// <summary>
        /// Signals that system startup has finished, which should end SystemStartupInProgress.
        /// </summary>
        void SystemStartupCompleted();

        /// <summary>
        /// True while startup is still running, before SystemStartupCompleted is called.
        /// </summary>
        bool SystemStartupInProgress { get; }

        /// <summary>
        /// Prepares the system for shutdown ahead of the actual shutdown.
        /// </summary>
        void PrepareForShutdown();

        /// <summary>
        /// True once shutdown preparation has begun.
        /// </summary>
        bool SystemShutdownInProgress { get; }
    }
}
