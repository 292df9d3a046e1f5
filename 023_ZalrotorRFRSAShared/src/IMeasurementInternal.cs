using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Public interface to an analysis plugin.
	/// </summary>
	[Savable]
	public interface IMeasurementInternal : IMeasurement, IDisposable
	{
		/// <summary>
		/// Returns the number of acquisition/records set expected.  Some analysis
		/// will produce partial results until this number is reached.
		/// </summary>
		int NumberAcquisitionsNeeded { get; }

		/// <summary>
		/// Gets the traces of this measurement that markers can be placed on.
		/// </summary>
		IMarkerTrace[] Traces { get; }

		/// <summary>
		/// Gets the analysis length.
		/// </summary>
		double AnalysisLength { get; }

		/// <summary>
		/// Gets the minimum analysis offset.
		/// </summary>
		double MinimumAnalysisOffset { get; }

		/// <summary>
		/// Gets/sets whether this is the primary measurement.
		/// </summary>
		bool Primary { get; set; }

		/// <summary>
		/// Gets the "save trace" file extension.
		/// </summary>
		string SaveTraceFileExtension { get; }

		/// <summary>
		/// Gets the "recall trace" file extension.
		/// </summary>
		string RecallTraceFileExtension { get; }

		/// <summary>
		/// Sets whether the measurement is reanalyzing.
		/// </summary>
		bool Reanalyzing { set; }

		/// <summary>
		/// Initialize this measurement.
		/// </summary>
		/// <param name="analysis"></param>
		void Initialize(IAnalysis analysis);

		/// <summary>
		/// Let Measurement know that's initialization is complete.
		/// </summary>
		void CreationComplete();

		/// <summary>
		/// Add a data source.
		/// </summary>
		/// <param name="source">The data source.</param>
		/// <param name="settings"></param>
		void AddSource(IAcquisitionSourceInternal source, ISourceSettings settings);

		/// <summary>
		/// Remove a data source.
		/// </summary>
		/// <param name="source">The data source.</param>
		void RemoveSource(IAcquisitionSourceInternal source);

		/// <summary>
		/// List of data sources used by this measurement.
		/// </summary>
		DataSourceInstance[] DataSourcesUsed { get; }

		/// <summary>
		/// Get ready for data.
		/// </summary>
		/// <remarks>
		/// Call this before using this measurement and after calling any function
		/// that would cause the analysis results to be invalidated.
		/// </remarks>
		void Setup();

		/// <summary>
		/// To notify the measurement that its settings have completed an atomic change.
		/// </summary>
		void SetupComplete();
		
		/// <summary>
		/// Performs data processing on a single record.
		/// </summary>
		/// <param name="dataSourceType">
		/// The data source identifier.
		/// </param>
		/// <param name="dataSourceIndex">
		/// The data source index.
		/// </param>
		/// <param name="recordSets"></param>
		/// <param name="recordInfo"></param>
		/// <param name="singleShotMode"></param>
		/// <param name="lastInRecordSet"></param>
		ProcessDataResult ProcessRecord(
			string dataSourceType,
			int dataSourceIndex,
			IRecordSetCollection recordSets,
			IRecordInformation recordInfo,
			bool singleShotMode,
			out bool lastInRecordSet);

		/// <summary>
		/// Performs data processing on a the last record set.
		/// </summary>
		/// <param name="dataSourceType">
		/// The data source identifier.
		/// </param>
		/// <param name="dataSourceIndex">
		/// The data source index.
		/// </param>
		/// <param name="recordSets">
		/// The data record set identifier.
		/// </param>
		/// <param name="recordSetInfo"></param>
		ProcessDataResult ProcessRecordSet(
			string dataSourceType,
			int dataSourceIndex,
			IRecordSetCollection recordSets,
			IRecordInformation recordSetInfo);

		/// <summary>
		/// Notify the measurement of a repeated acquisition.  This causes the
		/// processing to occur in chunks until the desired amount of spectrum
		/// is covered.
		/// </summary>
		void SetupForNextMultiAcquisition();

		/// <summary>
		/// Clears out old results from the previous run.  This would be called
		/// once the measurement is ready to accept new results.
		/// </summary>
		void ClearResults();

		/// <summary>
		/// AbortNotification.
		/// </summary>
		void Abort();

		/// <summary>
		/// EnteringStoppedState.
		/// </summary>
		void EnteringStoppedState();

		/// <summary>
		/// LeavingStoppedState.
		/// </summary>
		/// <param name="resuming"></param>
		void LeavingStoppedState(bool resuming);

		/// <summary>
		/// InitializeStopState.
		/// </summary>
		void InitializeStopState(bool stop);

		/// <summary>
		/// Adds configuration info.
		/// </summary>
		/// <param name="writer">XMLTextWriter.</param>
		/// <param name="saveWhat">What to save.</param>
		void Save(System.Xml.XmlWriter writer, SaveSubset saveWhat);

		/// <summary>
		/// Restore from configuration info.
		/// </summary>
		/// <param name="reader">XMLTextReader.</param>
		/// <param name="restoreWhat">What to restore.</param>
		void Restore(System.Xml.XmlReader reader, SaveSubset restoreWhat);

		/// <summary>
		/// Default.
		/// </summary>
		/// <param name="defaultWhat">What to default.</param>
		void Default(SaveSubset defaultWhat);
		
		/// <summary>
		/// Notification that measurement should be exporting.
		/// </summary>
		/// <param name="what">What to save.</param>
		/// <param name="format">Output format.  See enum definition of ExportType.</param>
		/// <param name="title">Subtitle to append to result</param>
		/// <param name="export">Output.</param>
		/// <returns>True if result should be saved to file.</returns>
		bool Export(
			ExportWhat what, 
			ExportFormat format,
			out string title,
			out byte[] export);

		/// <summary>
		/// True if one of the measurement setup parameters has changed.
		/// </summary>
		event EventHandler SetupChanged;

		/// <summary>
		/// True if one of the measurement setup or reanalysis parameters has changed.
		/// </summary>
		event EventHandler SetupChangedSetupAndReanalysis;

		/// <summary>
		/// When this event is raise is means that the analysis length value could have changed
		/// as a result of a parameter change.
		/// </summary>
		event EventHandler AnalysisLengthChanged;

		/// <summary>
		/// When this event is raised is means that the minimum analysis offset length
		/// value could have changed as a result of a parameter change.
		/// </summary>
		event EventHandler MinimumAnalysisOffsetChanged;

		/// <summary>
		/// When this event is raised it means that the number of acquisitions required
		/// for this measurement may be changed
		/// </summary>
		event EventHandler NumberAcquisitionsNeededChanged;

		/// <summary>
		/// When this event is raised it means that this measurement now uses
		/// different data sources
		/// </summary>
		event EventHandler DataSourcesUsedChanged;

	}
}
