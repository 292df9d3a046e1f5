/*
 * Keeps the space bookkeeping for the ring. Records are placed back to back at m_locationForNext,
 * which wraps at the file size, and free plus occupied size always sum to the file size. Record
 * sets sit in a RecordSetInfoCircularBuffer in arrival order, so making room means removing sets
 * from the oldest end and returning their space. DataCache calls CreateRoomForSize, then
 * CreateAndAddRecordSetInfo, then CreateAndAddRecordInfo for each new record.
 */
using System;

namespace Zalrotor.RF.Lancer.Sources
{
    internal class RecordSetCollectionInfo: IDisposable
    {
        private long m_occupiedSize;
        private long m_freeSize;
        /// <summary>
        /// Ring position, in elements, where the next record starts.
        /// </summary>
        private long m_locationForNext;
        private long m_oldestLocation;
        private long m_fileSize;

        public RecordSetInfoCircularBuffer m_circularBuffer;

        public RecordSetCollectionInfo(int capacity, long fileSize)
        {
            this.m_circularBuffer = new RecordSetInfoCircularBuffer(capacity);
            this.m_fileSize = fileSize;
            this.m_freeSize = fileSize;
        }

        public void Dispose()
        {
        }

        public long FreeSize
        {
            get
            {
                return this.m_freeSize;
            }
        }

        public RecordInfo IsInCache(int recordSetID, int recordID)
        {
            RecordSetInfo recordSetInfo = this.IsInCache(recordSetID);
            if (recordSetInfo == null)
            {
                return null;
            }

            RecordInfo recordInfo = recordSetInfo.IsInCache(recordID);
            return recordInfo;
        }

        public RecordSetInfo IsInCache(int recordSetID)
        {
            return this.m_circularBuffer.GetItemById(recordSetID);
        }

        /// <summary>
        /// Returns the existing set for this ID unchanged; otherwise makes one starting at the next
        /// location. When the ring of sets is full, the oldest set is dropped, its space is freed
        /// and it is returned through removedRecordSetInfo, which is otherwise left as passed in.
        /// </summary>
        public RecordSetInfo CreateAndAddRecordSetInfo(ref RecordSetInfo removedRecordSetInfo, int recordSetID)
        {
            RecordSetInfo ri = this.IsInCache(recordSetID);
            if (ri == null)
            {
                ri = new RecordSetInfo(recordSetID, this.m_locationForNext);

                removedRecordSetInfo = this.m_circularBuffer.Add(ri);
                if (removedRecordSetInfo != null)
                {
                    long removedRecordSetInfoOccupiedSize = removedRecordSetInfo.m_occupiedSize;
                    this.m_occupiedSize -= removedRecordSetInfoOccupiedSize;
                    this.m_freeSize += removedRecordSetInfoOccupiedSize;
                }
            }

            return ri;
        }


        public RecordSetInfo GetLatestRecordSetInfo()
        {
            return this.m_circularBuffer.GetLatestItem();
        }

        /// <summary>
        /// Returns number of recordsets to be evicted
        /// </summary>
        public int GetNofRecordSetsForExtraSize(long extraSize)
        {
            // Sums set sizes from the oldest until they reach extraSize. With sizes 30, 50 and 20
            // and 60 needed, 30 falls short and 80 suffices, so 2 is returned. Running out of sets
            // means the request exceeds the ring, and the method throws.
            long s = 0;
            int n = 0;
            while (s < extraSize)
            {
                RecordSetInfo ri = this.m_circularBuffer.GetItem(n);
                if (ri == null)
                {
                    throw new ApplicationException("Error: Too large data bo be allocated in the cache file");
                }

                s += ri.m_occupiedSize;
                n++;
            }

            return n;
        }

        /// <summary>
        /// Same count, but when the last set counted is the one to keep, it is left out and
        /// returned through recordSetInfoToKeep. A kept set that comes earlier in the order is
        /// still counted.
        /// </summary>
        public int GetNofRecordSetsForExtraSize(ref RecordSetInfo recordSetInfoToKeep, int recordSetIDtoKeep, long extraSize)
        {
            recordSetInfoToKeep = null;

            long s = 0;
            int n = 0;

            RecordSetInfo ri = null;
            while (s < extraSize)
            {
                ri = this.m_circularBuffer.GetItem(n);
                if (ri == null)
                {
                    throw new ApplicationException("Error: Too large data bo be allocated in the cache file");
                }

                s += ri.m_occupiedSize;
                n++;
            }

            if (ri.m_recordSetID == recordSetIDtoKeep)
            {
                n--;
                recordSetInfoToKeep = ri;
            }

            return n;
        }

        public RecordSetInfo RemoveOldestRecordSetInfo()
        {
            return this.m_circularBuffer.RemoveOldest();
        }

        /// <summary>
        /// Returns null when size already fits. Otherwise it removes the counted oldest sets, frees
        /// their space and returns their IDs in removal order.
        /// </summary>
        public int[] CreateRoomForSize(long size)
        {
            if (size <= this.m_freeSize)
            {
                return null;
            }

            int nRecordSetsToBeRemoved = this.GetNofRecordSetsForExtraSize(size - this.m_freeSize);
            int[] removedRecordSetIDs = new int[nRecordSetsToBeRemoved];

            for (int i = 0; i < nRecordSetsToBeRemoved; i++)
            {
                RecordSetInfo ri = this.RemoveOldestRecordSetInfo();
                removedRecordSetIDs[i] = ri.m_recordSetID;

                long riOccupiedSize = ri.m_occupiedSize;
                this.m_occupiedSize -= riOccupiedSize;
                this.m_freeSize += riOccupiedSize;
                this.m_oldestLocation += riOccupiedSize;
                if (this.m_oldestLocation >= this.m_fileSize)
                {
                    this.m_oldestLocation -= this.m_fileSize;
                }
            }

            return removedRecordSetIDs;
        }

        /// <summary>
        /// Like the overload above, but spares recordSetIDtoKeep when it would be the last set
        /// evicted. The returned array is null when nothing is removed.
        /// </summary>
        public int[] CreateRoomForSize(int recordSetIDtoKeep, long size)
        {
            if (size <= this.m_freeSize)
            {
                return null;
            }

            RecordSetInfo recordSetInfoToKeep = null;
            int nRecordSetsToBeRemoved = this.GetNofRecordSetsForExtraSize(ref recordSetInfoToKeep, recordSetIDtoKeep, size - this.m_freeSize);
            int[] removedRecordSetIDs;
            if (nRecordSetsToBeRemoved == 0)
            {
                removedRecordSetIDs = null;
            }
            else
            {
                removedRecordSetIDs = new int[nRecordSetsToBeRemoved];
            }

            for (int i = 0; i < nRecordSetsToBeRemoved; i++)
            {
                RecordSetInfo ri = this.RemoveOldestRecordSetInfo();
                removedRecordSetIDs[i] = ri.m_recordSetID;

                long riOccupiedSize = ri.m_occupiedSize;
                this.m_occupiedSize -= riOccupiedSize;
                this.m_freeSize += riOccupiedSize;
                this.m_oldestLocation += riOccupiedSize;
                if (this.m_oldestLocation >= this.m_fileSize)
                {
                    this.m_oldestLocation -= this.m_fileSize;
                }
            }

            // Space can still be short only when the kept set was spared. Its records are then
            // emptied from the first onward, moving its start forward, until enough is free.
            if (this.m_freeSize < size)
            {
                //i.e. recordSetIDtoKeep is there
                if (recordSetInfoToKeep != null)
                {
                    for (int i = 0; i < recordSetInfoToKeep.Count; i++)
                    {
                        RecordInfo ri = recordSetInfoToKeep.GetRecordInfoByIndex(i);
                        long riOccupiedSize = ri.m_occupiedSize;
                        if (riOccupiedSize > 0)
                        {
                            this.m_occupiedSize -= riOccupiedSize;
                            this.m_freeSize += riOccupiedSize;
                            this.m_oldestLocation += riOccupiedSize;
                            if (this.m_oldestLocation >= this.m_fileSize)
                            {
                                this.m_oldestLocation -= this.m_fileSize;
                            }

                            recordSetInfoToKeep.m_occupiedSize -= riOccupiedSize;
                            recordSetInfoToKeep.m_startLocation += riOccupiedSize;
                            if (recordSetInfoToKeep.m_startLocation >= this.m_fileSize)
                            {
                                recordSetInfoToKeep.m_startLocation = recordSetInfoToKeep.m_startLocation - this.m_fileSize;
                            }
                        }

                        // Each visited record is reset to size 0 and NotWritten, so it stays
                        // listed in its set but holds no data.
                        ri.m_physicalFileStatus = PhysicalFileStatus.NotWritten;
                        ri.m_occupiedSize = 0;

                        if (this.m_freeSize >= size)
                        {
                            break;
                        }
                    }

                    if (this.m_freeSize < size)
                    {
                        // Size is too large
                        throw new ApplicationException("Error: Too large data bo be allocated in the cache file");
                    }
                }

            }


            return removedRecordSetIDs;
        }

        /// <summary>
        /// Callers make room first so the free size covers size. That also keeps size within one
        /// ring length, so one subtraction wraps the location. For example, on a ring of 100, next
        /// location 90 and size 25 give a record at 90 and a next location of 15.
        /// </summary>
        public RecordInfo CreateAndAddRecordInfo(RecordSetInfo recordSetInfo, int recordID, long size)
        {
            RecordInfo recordInfo = recordSetInfo.CreateAndAddRecordInfo(recordID, this.m_locationForNext, size);
            this.m_locationForNext += size;
            if (this.m_locationForNext >= this.m_fileSize)
            {
                this.m_locationForNext -= this.m_fileSize;
            }

            this.m_occupiedSize += size;
            this.m_freeSize -= size;

            return recordInfo;
        }
    }
}
