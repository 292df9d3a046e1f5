namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This interface should be supported by all sources that wish to be run by the 
    /// server.  The server uses this interface to start/stop
       /// a source.
    /// </summary>
    public interface ISource
    {
        /// <summary>
        /// Indicates whether the acquisition is running or not. True means running, False means stopped.
        /// </summary>
        bool Running { get; }

        /// <summary>
        /// Indicates a requisition to use the subsystem is requested.
        /// </summary>
        /// <param name="analysis"></param>
        ISourceEvents Register(IAnalysisInternal analysis);

        /// <summary>
        /// Allows proper de-registration of an analysis.
        /// </summary>
        /// <param name="ID"></param>
        void UnRegister(Identifier ID);

        /// <summary>
        /// Initializes the source server-side subsystem (analysis and acquisition)
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="resume"></param>
        bool Run(Identifier ID, bool resume);

        /// <summary>
        /// Causes the server-side source (acquisition and, where appropriate, analysis) subsystems to be stopped.
        /// The abort flag controls whether to control internal ISDB settings
        /// for immediate abort versus waiting two seconds for all analyses to be able to re-establish lease
        /// time on the acquisition state.
        /// </summary>
        /// <param name="abort">
		/// Indicates whether to stop the acquisition immediately rather than waiting two seconds.  Waiting allows all analyses to 
		/// re-establish lease time on the server-side source state.
        /// </param>
        bool Stop(
            Identifier analysisId,
            bool abort
        );

        /// <summary>
        /// Gets a means to access data.
        /// </summary>
        IRecordSetCollection GetDataSetObject();

        /// <summary>
        /// Returns the source-specific settings object, or null if there is no object available.
        /// </summary>
        /// <param name="ID"></param>
        ISourceSettings GetSourceSettingsObject(Identifier ID);

        /// <summary>
        /// Gets the async events that are supported by the source.
        /// </summary>
        ISourceEvents GetSourceEventsObject(Identifier ID);

        /// <summary>
        /// Called when the analysis is finished with data to allow the data to be released.
        /// </summary>
        /// <param name="ID"></param>
        void FinishedWithData(Identifier ID);

        /// <summary>
        /// Indicates a start of record acquisition.
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="measurementId"></param>
        /// <param name="multipleAcquisitionsFirstRecord"></param>
        void BeginRecordSet(
            Identifier ID,
            string measurementId,
            int recordSetSize,
            bool multipleAcquisitionsFirstRecord
        );

        /// <summary>
        /// indicates the end of data acquisition for a record.
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="recordSetNumber"></param>
        void EndRecordSet(
            Identifier ID,
            int recordSetNumber
        );
    }
}
