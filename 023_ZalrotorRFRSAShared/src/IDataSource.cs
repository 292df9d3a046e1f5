using System;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IDataSource.
	/// </summary>
	[Savable]
	public interface IDataSource
	{
		/// <summary>
		/// Gets whether the data source is active.
		/// </summary>
		bool Active { get; }

		/// <summary>
		/// Gets an event that will be fired when the active value changes.
		/// </summary>
		event EventHandler ActiveChanged;

		/// <summary>
		/// Gets the Identifier for this DataSource instance.
		/// </summary>
		Identifier ID { get; }

		/// <summary>
		/// Register for DataSource events.
		/// </summary>
		/// <param name="analysis">The IAnalysisInternal object that the events will be sent to.</param>
		IDataSourceEvents Register(IAnalysisInternal analysis);
		
		/// <summary>
		/// Unregister for DataSource events.
		/// </summary>
		/// <param name="ID">The Identifier of the IAnalysisInternal object that originally registered.</param>
		void UnRegister(Identifier ID);

		/// <summary>
		/// Return a DataSetCollection object.
		/// </summary>
		IRecordSetCollection GetDataSetObject();

		/// <summary>
		/// Signal completion of analysis.
		/// </summary>
		/// <param name="ID">ID of the analysis that is done with the data.</param>
		void FinishedWithData(Identifier ID);

		/// <summary>
		/// Let the source know that analysis is beginning for this record set.
		/// </summary>
		/// <param name="ID">The analysis id.</param>
		/// <param name="measurementId">The measurement beginning analysis.</param>
		/// <param name="recordSetSize"></param>
		/// <param name="multipleAcquisitionsFirstRecord"></param>
		/// <remarks>  
		///   <ul>
		///     <li>Presumably for Step Sweep, the call begins with multipleAcquisitionsFirstRecord == true.  Abort records the 
		///         last record set number in LastRecordSetNumber and immediately calls EndRecordSet.  EndRecordSet stores
		///         LastRecordSetNumber in a local which it knows will later be provided in an EndRecordSetMultipleAcquisitions
		///         call.  It explicitely ignores the call that comes with miltipleAcquisitions true that follows this call.  It
		///         then begins with a state that indicates it is in the midst of an analysis.  When the caller does the expected
		///         EndRecordSetMultipleAcquisitions, EndRecordSet looks at the number provided and compares it to LastRecordSetNumber.  
		///         If its less than the number LastRecordSetNumber the acquisition is considered complete.</li>
		///   </ul>
		/// </remarks>
		void BeginRecordSet(Identifier ID, string measurementId, int recordSetSize, bool multipleAcquisitionsFirstRecord);

		/// <summary>
		/// Let the source know that analysis has completed for this record set.
		/// </summary>
		/// <param name="ID">The Identifier of the analysis object.</param>
		/// <param name="recordSetNumber">
		/// The number of the record set provided in EndRecord notification from the source.  This number is
		/// provided when ending a multiple acquisition analysis to know if all acquisitions have been completed.
		/// </param>
		void EndRecordSet(Identifier ID, int recordSetNumber);

		/// <summary>
		/// Returns information specific to this data source.
		/// </summary>
		IDataSourceInformation Info { get; }

		/// <summary>
		/// Gets the associated data source events object.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		IDataSourceEvents GetEventsObject(Identifier id);

		/// <summary>
		/// Gets the parent source.
		/// </summary>
		IAcquisitionSource ParentSource
		{
			// The acquisition source this data source belongs to; callers go through it to reach
			// source-level state rather than the per-instance data here.
			get;
		}

		/// <summary>
		/// Gets the instance number of the data source.
		/// </summary>
		int InstanceNumber
		{
			// Distinguishes several instances of the same source type, bounded by MaxInstances in
			// the source information.
			get;
		}

		/// <summary>
		/// Used to have the data source count reanalyses made.
		/// </summary>
		int ReanalysisCount
		{
			// Read back to see how many reanalyses have been made against this data source.
			get;
			// Writable so the owner can reset or advance the count; the data source itself does
			// not decide when a reanalysis happens.
			set;
		}
	}

	/// <summary>
	/// An interface for querying data source event availability.
	/// </summary>
	public interface IDataSourceEvents
	{
		/// <summary>
		/// The DataReady event.
		/// </summary>
		event EventHandler DataReady;
	}
	
	/// <summary>
	/// Information relating to an instance of a data source for a specific
	/// plugin.
	/// </summary>
	public interface IDataSourceInformation
	{
		/// <summary>
		/// The identifier used by the plugin to identify this type.
		/// </summary>
		string SourceType { get; }

		/// <summary>
		/// The name to display to the user.
		/// </summary>
		string DisplayName { get; }

		/// <summary>
		/// An icon for this data source.
		/// </summary>
		System.Drawing.Icon DisplayIcon { get; }

		/// <summary>
		/// Returns true if this source supports serving data to more than one instance of suppoted analysis.
		/// </summary>
		bool SupportsDataSharing { get; }

		/// <summary>
		/// The maximum number of instances of this data source that may be created by plugins.
		/// </summary>
		int MaxInstances { get; }
	}
}
