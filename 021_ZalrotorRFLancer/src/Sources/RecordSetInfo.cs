/*
 * Lists the records of one set in the order they were added, with the set's start location and the
 * sum of their sizes in elements. Lookups by record ID scan the list and return the first match.
 * GetLatestRecordInfo takes the last entry and throws on an empty set, while GetRecordInfoByIndex
 * returns null for any index outside the list.
 */
using System;
using System.Collections;

namespace Zalrotor.RF.Lancer.Sources
{
    internal class RecordSetInfo : IDisposable
    {
        public int m_recordSetID;
        public long m_startLocation;
        /// <summary>
        /// Grows as records are added; RecordSetCollectionInfo shrinks it when it empties the set's
        /// records.
        /// </summary>
        public long m_occupiedSize;
        
        private ArrayList m_arrayList;

        public RecordSetInfo(int recordSetID, long startLocation)
        {
            this.m_arrayList = new ArrayList();

            this.m_recordSetID = recordSetID;
            this.m_startLocation = startLocation;
        }

        public void Dispose()
        {
        }

        public RecordInfo CreateAndAddRecordInfo(int recordID, long location, long size)
        {
            RecordInfo recordInfo = new RecordInfo(this.m_recordSetID, recordID, location, size);
            this.m_arrayList.Add(recordInfo);

            this.m_occupiedSize += size;

            return recordInfo;
        }

        public RecordInfo IsInCache(int recordID)
        {
            foreach (RecordInfo recordInfo in this.m_arrayList)
            {
                if (recordInfo.m_recordID == recordID)
                {
                    return recordInfo;
                }
            }

            return null;
        }

        public RecordInfo GetLatestRecordInfo()
        {
            return (RecordInfo)this.m_arrayList[this.m_arrayList.Count - 1];
        }

        public RecordInfo GetRecordInfoByIndex(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index >= this.m_arrayList.Count)
            {
                return null;
            }
            return (RecordInfo)this.m_arrayList[index];
        }

        public int Count
        {
            get
            {
                return this.m_arrayList.Count;
            }
        }
   }
}
