/*
 * Holds one record's place in the ring: its owning set and record IDs, its start location and
 * length in 32-bit elements, and its disk status, which starts as NotWritten.
 */
using System;

namespace Zalrotor.RF.Lancer.Sources
{
    internal class RecordInfo : IDisposable
    {
        public int m_recordSetID;
        public int m_recordID;
        public long m_location;
        public long m_occupiedSize;
        public PhysicalFileStatus m_physicalFileStatus;

        public RecordInfo(int recordSetID, int recordID, long location, long size)
        {
            this.m_recordSetID = recordSetID;
            this.m_recordID = recordID;
            this.m_location = location;
            this.m_occupiedSize = size;
            this.m_physicalFileStatus = PhysicalFileStatus.NotWritten;
        }

        public void Dispose()
        {
        }
    }
}
