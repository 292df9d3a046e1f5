using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Base classes for Sources.
    /// </summary>
    public class RecordSetCollection : RemotableObject, IRecordSetCollection, IDisposable
    {
        /// <summary>
        /// Fixed-size ring of record sets. Slots are reused in place and ID -1 marks a cleared
        /// slot.
        /// </summary>
        private RSAArray<SourceRecordSet> m_recordSetArray;
        private int m_numberOfRecordSets;
        private int m_nextRecordSetId;
        private int m_insertIndex;
        /// <summary>
        /// Once the insert index has wrapped, DecrementMostRecentInsertionIndex wraps to the last
        /// slot instead of stopping at 0.
        /// </summary>
        private bool m_insertIndexWrapped;
        private int m_deleteIndex;
        private int m_mostRecentInsertionIndex;

        /// <summary>
        /// The number of row SourceRecordSet object we can keep around before releasing their data, not for external use
        /// </summary>
        private int m_capacity;

        public RecordSetCollection(SourceBase src, int capacity) : this(capacity)
        {
        }

        /// <summary>
        /// Constructor with the capacity
        /// </summary>
        /// <param name="capacity"></param>
        public RecordSetCollection(int capacity)
        {
            // The capacity is fixed, so don't allow it to changed
            m_capacity = capacity;
            m_recordSetArray = new RSAArray<SourceRecordSet>(m_capacity);
            // Count is set to capacity so every slot exists and can be indexed even while still
            // null.
            m_recordSetArray.Count = m_capacity;
            // Seeds slot 0 with an empty record set of size 1, so a new collection already holds
            // one set, with ID 1.
            AddRecordSet(string.Empty, 1);
        }

        /// <summary>
        /// Return to the initial state 
        /// </summary>
        public virtual void Clear()
        {
            // If the collection is NULL, then we are done
            if (m_recordSetArray == null)
                return;

            // Lock the record set for thread safety
            lock (m_recordSetArray.SyncRoot)
            {
                // Go though each record set
                for (int i = 0; i < m_recordSetArray.Count; i++)
                {
                    // If the record set is not NULL, then clear it
                    if (m_recordSetArray[i] != null)
                        m_recordSetArray[i].Clear();
                }

                // Clear out the record set fields
                m_numberOfRecordSets = 0;
                m_nextRecordSetId = 0;
                m_insertIndex = 0;
                m_insertIndexWrapped = false;
                m_deleteIndex = 0;
                m_mostRecentInsertionIndex = 0;
            }
        }

        /// <summary>
        /// Get the next RecordSet ID Number.
        /// Since this is a 32 bit integer we should never run out, but we handle the case by looping back around.
        /// <returns>the next record set index</returns>
        /// </summary>
        private int GetNextRecordSetId()
        {
            // Reaching int.MaxValue, the increment overflows to a negative value and the ID
            // restarts at 0.
            if (((m_nextRecordSetId = m_nextRecordSetId + 1) < 0))
                m_nextRecordSetId = 0;

            return m_nextRecordSetId;
        }

        /// <summary>
        /// Decrement the next record set id.  Used when a record set is removed.
        /// </summary>
        /// <returns>the next record set index</returns>
        private int DecrementRecordSetId()
        {
            // Rolls back the last issued ID but never goes below 0.
            if (((m_nextRecordSetId = m_nextRecordSetId - 1) < 0))
                m_nextRecordSetId = 0;

            return m_nextRecordSetId;
        }

        private int BumpInsertIndex()
        {
            // Bump the count
            if (((m_insertIndex = m_insertIndex + 1) >= m_recordSetArray.Count))
            {
                // Wrap the Index if necessary
                m_insertIndex = 0;
                m_insertIndexWrapped = true;
            }

            // And return the new value;
            return (m_insertIndex);
        }

        private int GetCurrentInsertIndex()
        {
            return (m_insertIndex);
        }

        private void SetCurrentInsertIndex(int index)
        {
            m_insertIndex = index;
        }

        private int GetMostRecentInsertionIndex()
        {
            return (m_mostRecentInsertionIndex);
        }

        private void DecrementMostRecentInsertionIndex()
        {
            // Decrement the count
            if (((m_mostRecentInsertionIndex = m_mostRecentInsertionIndex - 1) < 0))
            {
                // Wrap the Index if necessary
                if (m_insertIndexWrapped)
                    m_mostRecentInsertionIndex = m_recordSetArray.Count - 1;
                else
                    m_mostRecentInsertionIndex = 0;
            }
        }

        private void SetMostRecentInsertionIndex(int index)
        {
            m_mostRecentInsertionIndex = index;
        }

        private int BumpDeleteIndex()
        {
            // The delete index wraps like the insert index, so it follows the oldest entry around
            // the ring.
            if (((m_deleteIndex = m_deleteIndex + 1) >= m_recordSetArray.Count))
            {
                m_deleteIndex = 0;
            }

            return m_deleteIndex;
        }

        private int GetCurrentDeleteIndex()
        {
            return m_deleteIndex;
        }

        private void SetDeleteIndex(int foundAt)
        {
            m_deleteIndex = foundAt;
        }

        private void DecrementNumberOfRecordSets()
        {
            m_numberOfRecordSets--;
            // Clamped at zero, so extra removes cannot make the count negative.
            if (m_numberOfRecordSets < 0)
            {
                m_numberOfRecordSets = 0;
            }
        }

        private void IncrementNumberOfRecordSets()
        {
            m_numberOfRecordSets++;
        }

        private int GetNumberOfRecordSets()
        {
            return m_numberOfRecordSets;
        }

        /// <summary>
        /// Create a new SourceRecordSet object, using the next ID, or reusing an old ID if not available.
        /// </summary>
        /// <returns></returns>
        public SourceRecordSet AddRecordSet(string measurementId, int size)
        {
            SourceRecordSet recordSet;

            // Lock the array for thread safety
            lock (m_recordSetArray.SyncRoot)
            {
                // Once the ring is full, the slot to insert into still holds the oldest live set;
                // it is removed first so the count and delete index stay correct.
                recordSet = m_recordSetArray[GetCurrentInsertIndex()];
                if (recordSet == null)
                {
                    recordSet = new SourceRecordSet();
                } 
                else 
                {
                    // If the ID is not -1, then it is a valid Record Set and we are going to overwrite it, so clear it first before reusing it
                    if (recordSet.ID != -1)
                        RemoveRecordSet(recordSet.ID);

                    // Clear reused sourcerecordset before repopulating
                    recordSet.Clear();
                }

                // Set the ID and size of the record set
                recordSet.SetRecordSetID(GetNextRecordSetId());

                // Size is already coerced, this operation allocates the memory for the IQ and time insta
                recordSet.SetSize(size);
                
                // Set the incoming measurement Property
                recordSet.SetMeasurementId(measurementId);

                // Insert the recordSet into the array
                m_recordSetArray[GetCurrentInsertIndex()] = recordSet;
                // Recorded before the insert index is bumped, so it points at the slot just
                // filled.
                SetMostRecentInsertionIndex(GetCurrentInsertIndex());

                // Bump and record the number of record sets
                IncrementNumberOfRecordSets();

                // Bump the count
                BumpInsertIndex();
            }

            return recordSet;
        }

        /// <summary>
        /// Remove the specified record set from the collection
        /// </summary>
        /// <param name="recordSetID"> int </param>
        public bool RemoveRecordSet(int recordSetID)
        {
            bool result = false;
            lock (m_recordSetArray.SyncRoot)
            {
                // If not record sets then we are done
                if (GetNumberOfRecordSets() < 1 || recordSetID < 0)
                {
                    result = false;
                }
                // Since we normally remove the first record set put in, that will be m_deleteIndex, so check that first
                // Make sure the slot has a valid record set in it and that it is the one we are looking for
                else if (m_recordSetArray[GetCurrentDeleteIndex()] != null && m_recordSetArray[GetCurrentDeleteIndex()].ID == recordSetID)
                {
                    // Clear()
                    m_recordSetArray[GetCurrentDeleteIndex()].Clear();
                    BumpDeleteIndex();
                    DecrementNumberOfRecordSets();

                    // The record set is gone
                    result = true;
                }
                else
                {
                    // Search through the array for the record set
                    for (int i = 0; i < (m_recordSetArray.Count); i++)
                    {
                        // Make sure the slot has a valid record set in it
                        if ((m_recordSetArray[i] != null) && (m_recordSetArray[i].ID == recordSetID))
                        {
                            // The record set is found
                            // Clear()
                            m_recordSetArray[i].Clear();
                            // After an out-of-order removal the delete index moves to just past
                            // the removed slot.
                            SetDeleteIndex(i);
                            BumpDeleteIndex();
                            DecrementNumberOfRecordSets();

                            // The record set is gone
                            result = true;
                            break;
                        }
                    }

                    // If we fall through then we didn't find the record set
                }
            }

            return result;
        }

        public SourceRecordSet InternalGetRecordSet(int recordSetNumber)
        {
            SourceRecordSet result = null;
            lock (m_recordSetArray.SyncRoot)
            {
                // From the most to least recently acquired record set, search through the array for the record set
                for (int i = GetMostRecentInsertionIndex(); i < m_recordSetArray.Count; i++)
                {
                    // Make sure the slot has a valid record set in it
                    if (m_recordSetArray[i] != null)
                    {
                        // Found it!
                        if (m_recordSetArray[i].ID == recordSetNumber)
                        {
                            result = m_recordSetArray[i];
                            break;
                        }
                    }
                }

                if (result == null)
                {
                    for (int i = 0; i < (GetMostRecentInsertionIndex()); i++)
                    {
                        // Make sure the slot has a valid record set in it
                        if (m_recordSetArray[i] != null)
                        {
                            // Found it!
                            if (m_recordSetArray[i].ID == recordSetNumber)
                            {
                                result = m_recordSetArray[i];
                                break;
                            }
                        }
                    }
                }

                // If we fall through then we didn't find the record set
            }

            return result;
        }

        /// <summary>
        /// Returns the latest rerecord set without regard for completion state.
        /// </summary>
        /// <returns></returns>
        public SourceRecordSet InternalGetLatestRecordSet()
        {
            SourceRecordSet latestRecordSet = null;

            lock (m_recordSetArray.SyncRoot)
            {
                // Return the last record set we put in
                SourceRecordSet foundRecordSet = m_recordSetArray[GetMostRecentInsertionIndex()];
                // A cleared slot (ID -1) counts as no latest set.
                if (foundRecordSet != null && foundRecordSet.ID != -1)
                    latestRecordSet = foundRecordSet;
            }
            return latestRecordSet;
        }

        /// <summary>
        /// Returns true if the next record will be the first of a recordset. E.g. 1 record per set.
        /// </summary>
        public bool NextRecordBeginsRecordSet
        {
            get
            {
                // The recordset can have 0 records if the current recordset has been processed with > 1 record per set and no new records
                // have yet arrived.
                SourceRecordSet recordSet = InternalGetLatestRecordSet();
                // True when nothing is stored, the latest set holds no records, or it is
                // completed.
                return recordSet == null || recordSet.NumRecords == 0 || recordSet.Completed;
            }
        }
        /// <summary>
        /// Removes the record set that was inserted into your collection most recently.
        /// </summary>
        /// <returns></returns>
        public bool RemoveLatestRecordSet()
        {
            bool result;
            lock (m_recordSetArray.SyncRoot)
            {
                // If not record sets then we are done
                if (GetNumberOfRecordSets() < 1)
                {
                    result = false;
                }
                else
                {
                    // Return the last record set we put in
                    if ((m_recordSetArray[GetMostRecentInsertionIndex()] != null))
                    {
                        m_recordSetArray[GetMostRecentInsertionIndex()].Clear();
                        // The insert index goes back to the freed slot and the ID counter is
                        // rolled back, so the next AddRecordSet reuses both.
                        SetCurrentInsertIndex(GetMostRecentInsertionIndex());
                        DecrementMostRecentInsertionIndex();
                        DecrementNumberOfRecordSets();
                        DecrementRecordSetId();
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Export record sets to the file allocated by UI
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="startRecordSetNumber"></param>
        /// <param name="endRecordSetNumber"></param>
        /// <returns></returns>
        public bool Export(string fileName, int startRecordSetNumber, int endRecordSetNumber)
        {
            // We don't operate in this mode yet, so just return false
            return false;
        }

        public bool Restore(string fileName)
        {
            // We don't operate in this mode yet, so just return false
            return false;
        }

        public int NumRecordSets
        {
            get
            {
                if (m_recordSetArray == null)
                    return -1;

                int numberOfRecordSets;
                lock (m_recordSetArray.SyncRoot)
                {
                    numberOfRecordSets = GetNumberOfRecordSets();
                }

                return numberOfRecordSets;
            }
        }

        public int FirstRecordSet
        {
            get
            {
                if (m_recordSetArray == null)
                    return -1;

                int firstRecordSet;
                lock (m_recordSetArray.SyncRoot)
                {
                    // Return the first record set we put in
                    if ((m_recordSetArray[GetCurrentDeleteIndex()] != null))
                    {
                        if ((m_recordSetArray[GetCurrentDeleteIndex()].ID == -1))
                        {
                            firstRecordSet = -1;
                        }
                        else
                        {
                            firstRecordSet = m_recordSetArray[GetCurrentDeleteIndex()].ID;
                        }
                    }
                    else
                    {
                        firstRecordSet = -1;
                    }
                }

                return firstRecordSet;
            }
        }

        public int LastRecordSet
        {
            get
            {
                if (m_recordSetArray == null)
                    return -1;

                int lastRecordSet;
                lock (m_recordSetArray.SyncRoot)
                {
                    SourceRecordSet recordSet = InternalGetLatestRecordSet();
                    if (recordSet != null)
                    {
                        lastRecordSet = recordSet.ID;
                    }
                    else
                    {
                        lastRecordSet = -1;
                    }
                }

                return lastRecordSet;
            }
        }

        public IRecordSet GetRecordSet(int recordSetNumber)
        {
            if (m_recordSetArray == null)
                return null;

            return InternalGetRecordSet(recordSetNumber);
        }

        public IRecordSet GetLatestRecordSet()
        {
            if (m_recordSetArray == null)
                return null;

            IRecordSet latestRecordSet = InternalGetLatestRecordSet();

            // When we first start, or when we are doing multirecords with multiple records per set, 
            // we will have a parital record set (i.e. num records = 0).  Fetch the last complete one.
            if (latestRecordSet != null && latestRecordSet.NumRecords == 0)
            {
                // Relies on IDs being consecutive; the lookup returns null if ID - 1 has already
                // been overwritten or removed.
                latestRecordSet = GetRecordSet(latestRecordSet.ID - 1);
            }
            return latestRecordSet;
        }

        public bool Save(string fileName, int startRecordSetNumber, int endRecordSetNumber)
        {
            // We don't operate in this mode yet, so just return false
            return false;
        }

        #region Overrides of RemotableObject

        public override void Dispose()
        {
            // Dispay all the record sets
            base.Dispose();

            if (m_recordSetArray != null)
            {
                lock (m_recordSetArray.SyncRoot)
                {
                    // Go through the record sets and free the memory
                    for (int i = 0; i < (m_recordSetArray.Count); i++)
                    {
                        // If the record set is not NULL, then clear it
                        if ((m_recordSetArray[i] != null))
                        {
                            m_recordSetArray[i].Dispose();
                            // Slots are disposed and nulled under the lock, and the array is then
                            // dropped; afterwards the public accessors return -1 or null.
                            m_recordSetArray[i] = null;
                        }
                    }

                    // And free the array itself
                    m_recordSetArray.Clear();
                    m_recordSetArray = null;
                }
            }
        }

        #endregion

    }
}
