/*
 * Holds an ordered list of records for one measurement, together with a target size, a record-set
 * id and an external reference count. Insert numbers records in insertion order, and that number
 * doubles as the list index used by GetRecord, GetLatestRecordId and RemoveLatestRecord. Record
 * access locks on dataSet, while the reference count and measurement id lock on the object itself.
 * While the id equals UnusedRecordSet, the three record lookups return null or UnusedRecordSet, so
 * SetRecordSetID must be called before records can be read. Clear disposes the records and returns
 * the set to that state.
 */
using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    public class SourceRecordSet : RemotableObject, IRecordSet
    {
        /// <summary>
        /// Marks a set with no assigned id. It is also what GetLatestRecordId returns for an empty
        /// set, since Count - 1 is -1 there.
        /// </summary>
        public const int UnusedRecordSet = -1;

        protected List<IRecord> dataSet;
        /// <summary>
        /// Raised by IncrementExternalReferences and lowered by Dispose; records are disposed only
        /// when it is zero after a Dispose.
        /// </summary>
        protected int externalReferences;
        /// <summary>
        /// Expected number of records, read by Completed; it is separate from how many records are
        /// actually held.
        /// </summary>
        protected int size;

        private string measurementId = null;
        private bool readyFired = false;

        private int id;
        /// <summary>
        /// Insert and RemoveLatestRecord move this in step with the list, so an ID matches its
        /// record's index: inserting three records gives IDs 0, 1 and 2, removing the latest brings
        /// this back to 2, and the next insert reuses ID 2 at index 2.
        /// </summary>
        private int nextRecordId;

        public SourceRecordSet() : base()
        {
            dataSet = new List<IRecord>(1);
            id = UnusedRecordSet;
        }

        public void Clear()
        {
            // Resets every counter as well as the id, so the set can be reused from scratch after
            // SetRecordSetID.
            lock (dataSet)
            {
                id = UnusedRecordSet;
                RemoveAllRecords();

                size = 0;
                readyFired = false;
                externalReferences = 0;
                nextRecordId = 0;
                measurementId = string.Empty;
            }
        }

        public int ExternalReferences
        {
            get
            {
                int result;
                lock (this)
                {
                    result = externalReferences;
                }
                return result;
            }
        }

        public void IncrementExternalReferences()
        {
            lock (this)
            {
                externalReferences++;
            }
        }

        public bool RecordSetReadyFired
        {
            get
            {
                return readyFired;
            }

            set
            {
                readyFired = value;
            }
        }

        public void SetRecordSetID(int id)
        {
            this.id = id;
        }

        public void SetSize(int size)
        {
            lock (dataSet)
            {
                this.size = size;
                // List.Capacity throws ArgumentOutOfRangeException when set below the current
                // Count, so size must be at least NumRecords.
                dataSet.Capacity = size;
            }
        }

        public void SetMeasurementId(string measurementId)
        {
            lock (this)
            {
                this.measurementId = measurementId;
            }
        }

        public bool Completed
        {
            get
            {
                bool completed;
                lock (dataSet)
                {
                    // With size 4, three records give false and four give true; an empty set is
                    // never complete, even when size is 0.
                    completed = dataSet.Count > 0 && dataSet.Count >= size;
                }
                return completed;
            }
        }

        #region Private Helpers

        /// <summary>
        /// Decrement External References.
        /// </summary>
        /// <returns>Return the new reference count.</returns>
        int DecrementExternalReferences()
        {
            int result;
            lock (this)
            {
                // Clamps at zero, so extra Dispose calls keep returning 0 instead of going
                // negative.
                if (externalReferences == 0)
                {
                    result = externalReferences;
                }
                else
                {
                    externalReferences--;
                    result = externalReferences;
                }
            }
            return result;
        }

        private void RemoveAllRecords()
        {
            foreach (IRecord record in dataSet)
            {
                record.Dispose();
            }
            dataSet.Clear();
        }

        #endregion

        #region IRecordSet

        public string MeasurementId
        {
            get
            {
                string result;
                lock (this)
                {
                    result = measurementId;
                }
                return result;
            }
        }

        public int ID
        {
            get
            {
                return id;
            }
        }

        public int Size
        {
            get
            {
                int result;
                lock (dataSet)
                {
                    result = size;
                }
                return result;
            }
        }

        public int NumRecords
        {
            get
            {
                int result;
                lock (dataSet)
                {
                    result = dataSet.Count;
                }
                return result;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // After two IncrementExternalReferences calls, the first Dispose leaves the count at 1
            // and keeps the records, and the second reaches 0 and disposes them. With no
            // increments, the first Dispose disposes them at once.
            if (DecrementExternalReferences() == 0)
            {
                RemoveAllRecords();
            }
        }

        /// <summary>
        /// The argument is a list index, which equals the record ID that Insert assigned.
        /// </summary>
        public IRecord GetRecord(int record)
        {
            IRecord result;
            lock (dataSet)
            {
                if (id == UnusedRecordSet)
                {
                    result = null;
                }
                else if (record >= 0 && record < dataSet.Count)
                {
                    result = dataSet[record];
                }
                else
                {
                    result = null;
                }
            }

            return result;
        }

        public IRecord GetLatestRecord()
        {
            IRecord result;
            lock (dataSet)
            {
                if (id == UnusedRecordSet)
                {
                    result = null;
                }
                else
                {
                    // GetLatestRecordId locks dataSet again; Monitor locks are reentrant on the
                    // same thread, so this nesting does not block.
                    int latestId = GetLatestRecordId();

                    if (latestId == UnusedRecordSet)
                    {
                        result = null;
                    }
                    else
                    {
                        result = GetRecord(GetLatestRecordId());
                    }
                }
            }

            return result;
        }

        public bool Restore(string fileName)
        {
            return false;
        }

        public bool Save(string fileName, int startRec, int endRec)
        {
            return false;
        }

        public bool Export(string fileName, int startRec, int endRec)
        {
            return false;
        }

        public int Insert(IRecord record)
        {
            int index;
            lock (dataSet)
            {
                // The record takes the set's current ID, so SetRecordSetID should come first;
                // Insert itself does not check the id, and a record inserted earlier carries
                // UnusedRecordSet.
                record.ID = nextRecordId;
                record.RecordSetID = this.ID;
                dataSet.Add(record);
                // Returns the assigned ID, which is also the record's index in the list.
                index = nextRecordId++;
            }
            return index;
        }

        public int GetLatestRecordId()
        {
            int result;
            lock (dataSet)
            {
                if (id == UnusedRecordSet)
                {
                    result = UnusedRecordSet;
                }
                else
                {
                    result = dataSet.Count - 1;
                }
            }

            return result;
        }

        public void RemoveLatestRecord()
        {
            int count;
            lock (dataSet)
            {
                count = dataSet.Count;
                // An empty or unassigned set has nothing to remove, and GetLatestRecordId would
                // give -1 here.
                if (count == 0 || id == UnusedRecordSet)
                {
                    return;
                }

                dataSet.RemoveAt(GetLatestRecordId());
                // Rewinds the ID counter so the next Insert reuses the removed ID.
                if (--nextRecordId < 0)
                {
                    nextRecordId = 0;
                }
            }
        }

        #endregion IRecordSet
    }
}
