/*
 * Holds record sets oldest first in a fixed-size array used as a ring, plus a dictionary from set
 * ID for direct lookup. oldestInternal and latestInternal mark the two ends, and m_count tracks
 * the fill. Adding to a full ring overwrites the oldest entry and returns it. Logical index 0 in
 * GetItem is always the oldest entry.
 */
using System.Collections.Generic;

namespace Zalrotor.RF.Lancer.Sources
{
    class RecordSetInfoCircularBuffer
    {
        private RecordSetInfo[] m_array;
        private Dictionary<int, RecordSetInfo> m_hash;
        private int capacity; // the capacity of the circular buffer, i.e. maximum possible number of items that can be stored in this buffer.
        /// <summary>
        /// -1 until the first Add, so the first item goes to index 0.
        /// </summary>
        private int latestInternal = -1;
        private int oldestInternal = 0;
	    private int m_count;

        public RecordSetInfoCircularBuffer(int capacity)
        {
            this.capacity = capacity;
            m_array = new RecordSetInfo[capacity];
            m_hash = new Dictionary<int, RecordSetInfo>(capacity);
        }

        // adds item and returns removed item (if buffer size exceeding its capacity) or null (if buffer size is not exceeding its capacity)
        public RecordSetInfo Add(RecordSetInfo item)
        {
            RecordSetInfo removedItem = null;

            // Full case: with capacity 3 holding A, B and C at 0 to 2, adding D returns A, puts D
            // at 0 and moves the oldest end to 1.
            if (m_count == this.capacity)
            {
                removedItem = this.m_array[this.oldestInternal];
                this.latestInternal = this.oldestInternal;
                this.oldestInternal++;
                if (this.oldestInternal == this.capacity)
                {
                    this.oldestInternal = 0;
                }

                this.m_array[this.latestInternal] = item;

                if (this.m_hash.ContainsKey(removedItem.m_recordSetID))
                {
                    this.m_hash.Remove(removedItem.m_recordSetID);
                }

                // If the ID is already in the dictionary, the dictionary keeps pointing at the
                // earlier set, so lookups by that ID find the older entry.
                if (!this.m_hash.ContainsKey(item.m_recordSetID))
                {
                    this.m_hash.Add(item.m_recordSetID, item);
                }
            }
            else
            {
                this.latestInternal++;
                if (this.latestInternal == this.capacity)
                {
                    this.latestInternal = 0;
                }

                this.m_array[this.latestInternal] = item;

                if (!this.m_hash.ContainsKey(item.m_recordSetID))
                {
                    this.m_hash.Add(item.m_recordSetID, item);
                }

                this.m_count++;
            }

            return removedItem;
        }

        public RecordSetInfo RemoveOldest()
        {
            if (this.m_count == 0)
            {
                return null;
            }

            RecordSetInfo item = this.m_array[this.oldestInternal];
            this.m_count--;

            if (this.m_hash.ContainsKey(item.m_recordSetID))
            {
                this.m_hash.Remove(item.m_recordSetID);
            }
            
            // Emptying the ring resets both ends, so the next Add writes at index 0.
            if (m_count == 0)
            {
                this.oldestInternal = 0;
                this.latestInternal = -1;
            }
            else
            {
                this.oldestInternal++;
                if (this.oldestInternal == this.capacity)
                {
                    this.oldestInternal = 0;
                }
            }

            return item;
        }

        public RecordSetInfo GetItemById(int recordsetId)
        {
            RecordSetInfo ri = null;
            if (m_hash.ContainsKey(recordsetId))
            {
                ri = m_hash[recordsetId];
            }
            return ri;
        }

        // index of 0 means the oldest item in this buffer.
        public RecordSetInfo GetItem(int index)
        {
            int minIndex = 0;
            int maxIndex = this.m_count - 1;

            if (index < minIndex)
            {
                return null;
            }
            if (index > maxIndex)
            {
                return null;
            }
            if (m_count == 0)
            {
                return null;
            }

            // index is the logical index.
            int physicalIndex = index + this.oldestInternal;
            if (physicalIndex >= this.capacity)
            {
                physicalIndex -= this.capacity;
            }
            return this.m_array[physicalIndex];
        }

        public RecordSetInfo GetLatestItem()
        {
            if (this.m_count == 0)
            {
                return null;
            }

            return this.m_array[this.latestInternal];
        }

        public RecordSetInfo GetOldestItem()
        {
            if (this.m_count == 0)
            {
                return null;
            }

            return this.m_array[this.oldestInternal];
        }

        public int Count
        {
            get { return this.m_count; }
        }
    }
}
