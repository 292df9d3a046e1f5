/*
 * An abstract base that stores one acquired data record's metadata in plain properties:
 * identifiers, fast frame indexes, acquisition lengths, trigger position, timestamp, real-time
 * flag and status conditions. CacheAcquisitionSettings passes the record settings straight to the
 * abstract CacheSettings, which each subclass implements.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    public abstract class DataInternal : RemotableObject, IDataInternal
    {
        #region Private member variables

        private int dataID;
        private int recordSetID;
        /// <summary>
        /// Both fast frame indexes start at -1 rather than 0 until a caller assigns them.
        /// </summary>
        private int fastFrameID = -1;
        private int numberRecordsInFastFrame;
        private int fastFrameRecordID = -1;
        private double length;
        private double preAcq;
        private double postAcq;
        private decimal triggerPosition;
        /// <summary>
        /// A new record counts as real-time until a caller sets this to false.
        /// </summary>
        private bool realTime = true;

        private IStatusCondition[] iStatusCondition;

        private TimeStamp timestamp;

        #endregion

        #region IDataInternal interface

        public DataInternal()
            : base()
        {
        }

        public bool RealTime
        {
            get { return this.realTime; }
            set { this.realTime = value;}
        }

        public int FastFrameID
        {
            get { return this.fastFrameID; }
            set { this.fastFrameID = value; }
        }

        public int NumberRecordsInFastFrame
        {
            get { return numberRecordsInFastFrame; }
            set { numberRecordsInFastFrame = value; }
        }

        public int FastFrameRecordID
        {
            get { return this.fastFrameRecordID; }
            set { this.fastFrameRecordID = value; }
        }

        /// <summary>
        /// Always returns 0 and has no setter.
        /// </summary>
        public int RecordGroup
        {
            get { return 0; }
        }

        public int ID
        {
            get { return this.dataID; }
            set { this.dataID = value; }
        }

        public int RecordSetID
        {
            get { return this.recordSetID; }
            set { this.recordSetID = value; }
        }

        /// <summary>
        /// Returns the array last given to AddStatusConditions, or null if that was never called.
        /// </summary>
        public IStatusCondition[] StatusConditions
        {
            get { return this.iStatusCondition; }
        }

        public double Length
        {
            get { return this.length; }
            set { this.length = value; }
        }

        public double PreAcquisitionLength
        {
            get { return this.preAcq; }
            set { this.preAcq = value; }
        }

        public double PostAcquisitionLength 
        {
            get { return this.postAcq; }
            set { this.postAcq = value; }
        }

        public decimal TriggerPosition
        {
            get { return this.triggerPosition; }
            set { this.triggerPosition = value; }
        }

        public TimeStamp Timestamp
        {
            get { return this.timestamp; }
            set { this.timestamp = value; }
        }

        /// <summary>
        /// Replaces any earlier array rather than appending to it, and keeps a reference to the
        /// caller's array.
        /// </summary>
        public void AddStatusConditions(IStatusCondition[] curDataConditions)
        {
            this.iStatusCondition = curDataConditions;
        }

        /// <summary>
        /// Only forwards to the subclass's CacheSettings; it does no caching itself.
        /// </summary>
        public void CacheAcquisitionSettings(Object recordSettings)
        {
            this.CacheSettings(recordSettings);
        }

        public abstract void CacheSettings(Object recordSettings);
        #endregion
    }
}
