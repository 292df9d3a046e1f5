using System;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
	/// <summary>Collection of SourceRecordSets</summary>
	public class RecordSets : Zalrotor.RF.Lancer.Sources.RecordSetCollection
	{
		private Zalrotor.RF.Lancer.Sources.DataCache m_dataCache;

		#region Constructors

		/// <summary>Primary constructor for DigitizerSource specific RecordSets</summary>
		/// <param name="dataCache">The DataCache where the recordsets will be stored.</param>
		/// <param name="transferBufferSize">Size of transfer buffers</param>
		public RecordSets(Zalrotor.RF.Lancer.Sources.DataCache dataCache, int transferBufferSize)
			: base(dataCache.MaxNumberOfRecordSets)
		{
			m_dataCache = dataCache;
			// Both cache buffer sizes come from transferBufferSize. A negative value wraps when
			// cast to uint, so -1 becomes 4294967295.
			m_dataCache.Initialize(new Zalrotor.RF.Lancer.Sources.RemoveRecordSetsDelegate(this.RemoveRecordSets), (uint)transferBufferSize, (uint)transferBufferSize);
			// In dynamic mode the cache calls back into RemoveRecordSets, which the line above
			// registers, when it drops record sets. That callback must therefore be registered
			// before the mode is set.
			m_dataCache.ConfigureDataCache(Zalrotor.RF.Lancer.Sources.DataCacheMode.DataCacheDynamic, 0);
		}
		#endregion

		#region IDisposable Members

		/// <summary> Dispose of this object
		/// <para><seealso cref="System.IDisposable">IDisposable</seealso> interface</para></summary>
		public override void Dispose()
		{
			// The cache is disposed before the base collection, and a null cache is skipped.
			if (m_dataCache != null)
			{
				m_dataCache.Dispose();
			}

			base.Dispose ();
		}
		#endregion

		#region Public Methods
		/// <summary>Clears the current collection of Record Sets and any associated records</summary>
		public override void Clear()
		{
			// The cache is cleared first so that no cached records outlive the record sets that
			// referred to them.
			m_dataCache.Clear();
			base.Clear ();
		}

		/// <summary>This marks a signaling point to the data cache that there will soon be data written to the cache</summary>
		/// <remarks>Should be used after there is enough information to create a recordset</remarks>
		/// <param name="emptyRecord">The empty record returned from a getRecord call.</param>
		/// <returns>An object to facilitate setting info and filling in data for the record</returns>
		public IRecordTransfer BeginAddRecord(Zalrotor.RF.Lancer.Sources.IQRecord emptyRecord)
		{
			// Every added record gets its own record set of size 1 with an empty measurement ID.
			// The record is tagged with that set's ID so the cache can map it back to the set.
			Zalrotor.RF.Lancer.Sources.SourceRecordSet recordSet = InternalBeginRecordSet( 1, "" );
			emptyRecord.RecordSetID = recordSet.ID;
			return new DataTransfer(this, recordSet, emptyRecord);
		}

		/// <summary>This marks a signaling point to the data cache that there will soon be data written to the cache</summary>
		/// <param name="size">The size of the record set</param>
		/// <param name="measId">The measurement ID associated with this record</param>
		/// <returns>An object to facilitate setting info and filling in data for the record</returns>
		public Zalrotor.RF.Lancer.Sources.SourceRecordSet BeginRecordSet( int size, string measId )
		{
			return InternalBeginRecordSet( size, measId );
		}

		/// <summary>This marks a signaling point to the data cache that an operation has completed writing
		/// data in the current record set.</summary>
		/// <param name="recordSetId">The ID of the record set to end.</param>
		public void EndRecordSet( int recordSetId )
		{
			InternalEndRecordSet( recordSetId );
		}
		#endregion

		#region Implementation Methods

		/// <summary>
		/// An empty latest set is reused by resizing it instead of adding another set. A latest set
		/// that already holds records is first shrunk to its real count, so a set sized 10 holding
		/// 3 records becomes size 3 before the new set is added.
		/// </summary>
		private Zalrotor.RF.Lancer.Sources.SourceRecordSet InternalBeginRecordSet( int recordSetSize, string measId )
		{
			Zalrotor.RF.Lancer.Sources.SourceRecordSet recordSet = base.InternalGetLatestRecordSet();

			// If this is not the first record set we are adding,
			// make sure the last one had the right number of records
			// and resize it if necessary
			if( recordSet != null )
			{
				if( recordSet.NumRecords > 0 )
				{
					InternalEndRecordSet( recordSet.ID );

					// Create the next record set to hold the new record
					recordSet = AddRecordSet( measId, recordSetSize );
				}
				else
				{
					recordSet.SetSize( recordSetSize );
				}
			}
			else
			{
				recordSet = AddRecordSet( measId, recordSetSize );
			}
			return recordSet;
		}

		private void InternalEndRecordSet( int recordSetNumber )
		{
			// Get the current record set and resize it to the number of records currently in it
			Zalrotor.RF.Lancer.Sources.SourceRecordSet recordSet = base.InternalGetRecordSet( recordSetNumber );

			// A missing set or an empty set is left at its requested size, because shrinking it to
			// zero records would discard that size.
			if( ( recordSet != null ) && ( recordSet.NumRecords > 0 ) )
			{
				recordSet.SetSize( recordSet.NumRecords );
			}
		}

		/// <summary>Performs any necessary updating of internal data structures prior to removing records sets from SourceDataCache.</summary>
		/// <param name="recordSetIDs">List of Record Set IDs to remove</param>
		/// <remarks>This method is called by SourceDataCache if DataCacheDynamic is in effect.</remarks>
		public void RemoveRecordSets(int[] recordSetIDs)
		{
			// A null or empty ID array is ignored.
			if (recordSetIDs == null || recordSetIDs.Length < 1)
				return;
			for (int i = 0; i < recordSetIDs.Length; ++i)
			{
				RemoveRecordSet(recordSetIDs[i]);
			}
		}
		#endregion

		#region Nested Classes
		/// <summary>Utility class for storing data and metadata in the SourceDataCache for maintaining state between the nubmer of records requested for each segment and how many transfers are required.</summary>
		private class DataTransfer : IRecordTransfer
		{
			#region Member Variables
			RecordSets					parent;
			Zalrotor.RF.Lancer.Sources.SourceRecordSet recordSet;
			Zalrotor.RF.Lancer.Sources.IQRecord		addedRecord;
			long						numberTransferred;
			long						requestedSize;
			int							xfrBufferLength;
			#endregion

			public DataTransfer(RecordSets parent, Zalrotor.RF.Lancer.Sources.SourceRecordSet recordSet, Zalrotor.RF.Lancer.Sources.IQRecord record)
			{
				this.parent = parent;
				this.recordSet = recordSet;
				this.addedRecord = record;
			}

			/// <summary>Prepares the active record to fill in `requestedSize' records parameters</summary>
			/// <param name="requestedSize">Number of total records requested</param>
			/// <param name="xfrBuffer">Array of buffers</param>
			/// <param name="xferBufferLength">length of each Transfer Buffer</param>
			/// <param name="numberOfTransfersRequired">Number of xfrBuffers available for the data</param>
			/// <returns>Data available for transfer immediately</returns>
			public long PrepareForDataTransfer(long requestedSize, out int[] xfrBuffer, out int xferBufferLength, out int numberOfTransfersRequired)
			{
				// The out values are zeroed first, so a transfer whose record was dropped reports
				// no buffer, length 0 and a return of 0.
				xfrBuffer = null;
				xferBufferLength = 0;
				numberOfTransfersRequired = 0;

				long retVal = 0;

				this.numberTransferred = 0;
				this.requestedSize = requestedSize;
				if (addedRecord != null)
				{
					try
					{
						addedRecord.PrepareForDataTransfer(requestedSize, out xfrBuffer, out numberOfTransfersRequired);
					}
					catch
					{
						// On failure the record is dropped. Later TransferData calls then return
						// 0, and Dispose neither inserts nor removes anything.
						addedRecord = null;
						throw;
					}
					// A null buffer is accepted only when zero samples were requested.
					if (xfrBuffer == null && requestedSize > 0)
					{
						addedRecord = null;
						throw new InvalidOperationException("Error in preparing data for transfer to Data Cache");
					}

					xfrBufferLength = (xfrBuffer != null) ? xfrBuffer.Length / 2 : 0;//in iq samples

					// A single transfer returns the whole request. Otherwise one buffer's worth is
					// returned, so a request of 5000 with a 1024-sample buffer returns 1024.
					retVal = (numberOfTransfersRequired <= 1) ? requestedSize : xfrBufferLength;
					xferBufferLength = xfrBufferLength;
				}
				return retVal;

			}

			/// <summary>Moves forward the offset into the transfer buffer for writing to the Cache</summary>
			/// <param name="offset">Offset value to move forward into the transfer buffer</param>
			/// <param name="numberSamples">Number of samples that were written into the Cache</param>
			/// <returns>The amount of data that can written via `TransferData'</returns>
			/// <remarks>offset + numSamples should be equal to what was last returned by `PrepareForDataTransfer` or `TransferData`</remarks>
			public long TransferData(long offset, long numberSamples)
			{
				long retVal = 0;
				if (addedRecord != null)
				{
					try
					{
						addedRecord.TransferData(offset, numberSamples);
						this.numberTransferred += numberSamples;
					}
					catch
					{
						addedRecord = null;
						throw;
					}
					// The next chunk is capped by what remains. After 4096 of 5000 samples it
					// returns min(904, 1024) = 904, and it returns 0 once everything has been
					// transferred.
					long remainingSamplesInAcq = requestedSize - numberTransferred;
					retVal = Math.Min(remainingSamplesInAcq, xfrBufferLength);
				}
				return retVal;
			}

			/// <summary>Marks of data as completed which will be removed from cache once record goes out of scope/added to RecordSet is removed</summary>
            /// <remarks>This Dispose method is implied, this is not part of the IDisposable contract.</remarks>
			public void Dispose()
			{
				if (addedRecord != null)
				{
					// Only a completed record is inserted into its set. Otherwise the whole set is
					// removed and the record is disposed, so an unfinished transfer leaves no
					// partial record set behind.
					if (recordSet != null && addedRecord.Completed)
					{
						recordSet.Insert(addedRecord);
						addedRecord.TransferComplete();
					}
					else
					{
						if (recordSet != null) parent.RemoveRecordSet(recordSet.ID);
						addedRecord.Dispose();
					}
				}
			}

			/// <summary>Returns the SourceRecordSet associated with record</summary>
			public Zalrotor.RF.Lancer.Sources.SourceRecordSet RecordSet
			{
				get { return this.recordSet; }
			}
		}

		/// <summary>This represents a data transfer for storing data in to cache and performing multiple data transfers using IRecord objects.</summary>
		/// <remarks>There should only be one of these objects open at any time.</remarks>
		public interface IRecordTransfer : IDisposable
		{
			/// <summary>Prepares the active record to fill in `requestedSize' records parameters</summary>
			/// <param name="requestedSize">Number of total records requested</param>
			/// <param name="xfrBuffer">Array of buffers</param>
			/// <param name="xferBufferLength">length of each Transfer Buffer</param>
			/// <param name="numberOfTransfersRequired">Number of xfrBuffers available for the data</param>
			/// <returns>Data available for transfer immediately</returns>
			long PrepareForDataTransfer(long requestedSize, out int[] xfrBuffer, out int xferBufferLength, out int numberOfTransfersRequired);

			/// <summary>Moves forward the offset into the transfer buffer for writing to the Cache</summary>
			/// <param name="offset">Offset value to move forward into the transfer buffer</param>
			/// <param name="numberSamples">Number of samples that were written into the Cache</param>
			/// <returns>The amount of data that can written via `TransferData'</returns>
			/// <remarks>offset + numSamples should be equal to what was last returned by `PrepareForDataTransfer` or `TransferData`</remarks>
			long TransferData(long offset, long numberSamples);

			/// <summary>Returns the SourceRecordSet associated with data transfer</summary>
			Zalrotor.RF.Lancer.Sources.SourceRecordSet RecordSet
			{
				get;
			}
		}
		#endregion
	}
}
