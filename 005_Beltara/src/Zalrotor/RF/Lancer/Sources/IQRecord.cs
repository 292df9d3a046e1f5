using System;
using Zalrotor.Data;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// This class holds the data for one record.
    /// </summary>
    public class IQRecord : DataInternal, IIQData, IRecord
    {
        private IDataCache dataCache;
        private DataSettings settings;
        private double scalingFactor;
        private bool completed;
        private IQArray getDataArray;
        private RSA6100DataFile writeDataFile;
        private IQArray m_vsaExportData = new IQArray();

        /// <summary>
        /// Record data cache needs to be set in order to write to the data.
        /// </summary>
        public IQRecord(IDataCache dataCache)
        {
            this.dataCache = dataCache;
            this.completed = false;
            this.settings = new DataSettings();
        }

        public override void CacheSettings(object recordSettings)
        {
            // Not needed for external IQ.
        }

        /// <summary>
        /// Set and get the scale factor to multiple 24 bit IQ data with.
        /// </summary>
        public double ScalingFactor
        {
            set { this.scalingFactor = value; }
            get { return this.scalingFactor; }
        }

        /// <summary>
        /// Set and get if the record data transfer has been completed
        /// </summary>
        public bool Completed
        {
            set { this.completed = value; }
            get { return this.completed; }
        }

        private delegate void DoSomethingWithData(int numInts, int iqOffset, int[] data);

        #region Internal methods
        /// <summary>
        /// Write data out to the RSA6100 DataFile (.dat)
        /// </summary>
        /// <param name="dataFile">The 6100 data file to write the data to.</param>
        public bool WriteData(RSA6100DataFile dataFile)
        {
            bool ok = true;
            this.writeDataFile = dataFile;
            try
            {
                int retVal = this.InternalGetData(0, (int)this.settings.AcquisitionSamples, new DoSomethingWithData(this.StuffDataInDataFile));
                // Success means at least one sample was read; exceptions are reported as false.
                ok = (retVal != 0);
            }
            catch (Exception)
            {
                ok = false;
            }
            return ok;
        }

        /// <summary>
        /// Write data out to a .vsa file.
        /// </summary>
        /// <param name="dataFile">data file wrapper</param>
        public bool WriteData(VSAFileWriterWrapper dataFile)
        {
            bool ok = true;

            try
            {
                m_vsaExportData.Count = (int)this.settings.AcquisitionSamples;

                this.getDataArray = m_vsaExportData;
                int retVal = this.InternalGetData(0, (int)this.settings.AcquisitionSamples, new DoSomethingWithData(this.StuffDataInIQArray));

                // The file is written even when no samples were read.
                dataFile.WriteFile(this.settings.CenterFrequency, this.settings.SamplingFrequency, this.m_vsaExportData, 0, m_vsaExportData.Count);

                ok = (retVal != 0);
            }
            catch (OutOfMemoryException)
            {
                m_vsaExportData.Count = 0;
                GC.Collect();
                throw new InvalidOperationException("There is insufficient virtual memory to complete the operation");
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }
        #endregion

        #region Implementation of IRecord
        /// <summary>
        /// Called before using the TransferData calls.  The requested size
        /// passed in is in terms of complex samples.
        /// </summary>
        /// <param name="requestedSize">number of complex samples to aquire</param>
        /// <param name="xfrBuffer">array to put the pointers out in</param>
        /// <param name="numberOfTransfersRequired">number of buffer sections</param>
        public void PrepareForDataTransfer(long requestedSize, out int[] xfrBuffer, out int numberOfTransfersRequired)
        {
            xfrBuffer = null;
            numberOfTransfersRequired = 0;
            if (requestedSize > 0)
            {
                // The cache is sized in ints, at two per complex sample. Zero or a negative size
                // leaves the buffer null and the transfer count at 0.
                this.dataCache.PrepareWrite(this.RecordSetID, this.ID, requestedSize * 2, out xfrBuffer, out numberOfTransfersRequired);
            }
        }

        /// <summary>
        /// Start the writing of data at the offset the number of samples passed in.
        /// Use the ack to figure out when this has been completed.
        /// The offset passed in is a count of complex samples.
        /// </summary>
        /// <param name="offset">offset count in full samples</param>
        /// <param name="numberSamples">number if full samples</param>
        public void TransferData(long offset, long numberSamples)
        {
            if (numberSamples > 0)
            {
                this.dataCache.WriteData(this.RecordSetID, this.ID, offset * 2, numberSamples * 2);
            }
        }

        /// <summary>
        /// Close off the transfer.
        /// </summary>
        public void TransferComplete()
        {
            if (this.Length > 0)
            {
                this.dataCache.CloseWrite(this.RecordSetID, this.ID);
            }
        }

        /// <summary>
        /// Get the scaled iq data into the retArray.
        /// </summary>
        /// <param name="startIndex">sample number to start the pull from</param>
        /// <param name="count">Number of sample to pull</param>
        /// <param name="retArray"></param>
        /// <returns>True if successfully reads data</returns>
        public bool GetData(int startIndex, int count, IQArray retArray)
        {
            bool ok = true;
            retArray.Count = count;
            this.getDataArray = retArray;
            try
            {
                int stuffCount = this.InternalGetData(startIndex, count, new DoSomethingWithData(this.StuffDataInIQArray));
                // The array is trimmed to the samples actually read, which may be fewer than
                // requested.
                retArray.Count = stuffCount;
            }
            catch (Exception)
            {
                retArray.Count = 0;
                ok = false;
            }

            return ok;
        }

        public bool GetData2(int startIndex, int count, out IQArray retArray)
        {
            retArray = new IQArray();

            return GetData(startIndex, count, retArray);
        }

        /// <summary>
        /// Get the double scaled iq data into the retArray.
        /// </summary>
        /// <param name="startIndex">sample number to start the pull from</param>
        /// <param name="count">Number of sample to pull</param>
        /// <param name="retArray"></param>
        /// <returns>True if successfully reads data</returns>
        public bool GetDoubleData(int startIndex, int count, IQDoubleArray retArray)
        {
            retArray.Count = 0;
            return false;
        }

        public bool GetDoubleData2(int startIndex, int count, out IQDoubleArray retArray)
        {
            retArray = null;
            return false;
        }

        /// <summary>
        /// Internal method for getting the data back from the board.
        /// </summary>
        /// <param name="StartIndex">sample number to start the pull from</param>
        /// <param name="Count">Number of sample to pull</param>
        /// <param name="del">delegate of the method to stuff the data somewhere</param>
        /// <returns>Number of 24bits IQ data pulled out</returns>
        private int InternalGetData(int StartIndex, int Count, DoSomethingWithData del)
        {
            // Empty requests, a start past the end, or a record with no record set (ID -1) return
            // 0 samples without reading.
            if (Count == 0 || StartIndex >= (long)this.settings.AcquisitionSamples || this.RecordSetID == -1)
            {
                return 0;
            }

            int startIndex = StartIndex * 2;
            int numberOfHalfWords = Count * 2;

            int[] readData;
            uint offset = 0;
            int totalBytesRead = 0;
            int bytesThisRun, numberOfHalfWordsLeft;

            // Check to see if pull is larger then max buffer size
            if (numberOfHalfWords > this.dataCache.ReadBufferSize)
            {
                bytesThisRun = this.dataCache.ReadBufferSize;
            }
            else
            {
                bytesThisRun = numberOfHalfWords;
            }

            offset = (uint)startIndex;
            numberOfHalfWordsLeft = numberOfHalfWords;
            int dataIndex = 0;

            int bytesRead;
            do
            {
                bytesRead = (int)this.dataCache.ReadData(this.RecordSetID, this.ID, offset, (uint)bytesThisRun, out readData);

                // A read of zero ints ends the loop early, so the returned count can be less than
                // requested.
                if (bytesRead == 0)
                {
                    break;
                }

                del(bytesRead, dataIndex, readData);
                totalBytesRead += bytesRead;

                offset += (uint)bytesRead;
                numberOfHalfWordsLeft -= bytesRead;
                // The next target index in complex samples is half the ints consumed.
                dataIndex += bytesRead / 2;

                // When the remainder fits in one chunk, the final read is shrunk to exactly the
                // remainder.
                if ((numberOfHalfWordsLeft - bytesThisRun) <= 0)
                {
                    bytesThisRun = numberOfHalfWordsLeft;
                }

            }
            while (numberOfHalfWordsLeft > 0);

            // Converts ints read back to complex samples.
            return totalBytesRead / 2;
        }

        /// <summary>
        /// Actual conversion of 24bit data to a IQData via a delegate.
        /// </summary>
        /// <param name="numInts">Number of int32 values to do work on</param>
        /// <param name="iqOffset">offset to start puting the data into the array</param>
        /// <param name="dataBuffer">data coming from the retrieval</param>
        private void StuffDataInIQArray(int numInts, int iqOffset, int[] dataBuffer)
        {
            int retArrayIndex = iqOffset;
            IQ dataVal;
            // Assumes numInts is even; each pair (I, Q) is scaled into one IQ point.
            for (uint x = 0; x < numInts; x += 2)
            {
                dataVal.I = (float)(dataBuffer[x] * this.scalingFactor);
                dataVal.Q = (float)(dataBuffer[x + 1] * this.scalingFactor);
                this.getDataArray[retArrayIndex++] = dataVal;
            }
        }

        /// <summary>
        /// Writes the raw data to the data file via a delegate.
        /// </summary>
        /// <param name="numInts">Number of int32 values to do work on</param>
        /// <param name="iqOffset">offset to start puting the data into the array</param>
        /// <param name="data">data coming from the retrieval</param>
        private void StuffDataInDataFile(int numInts, int iqOffset, int[] data)
        {
            this.writeDataFile.WriteSamples(data, 0, numInts);
        }

        /// <summary>
        /// Returns an object containing the settings for the external IF source
        /// </summary>
        public object GetDataSettingsObject()
        {
            return this.settings;
        }

        int IRecord.ID
        {
            get { return base.ID; }
            set { base.ID = value; }
        }

        int IRecord.RecordSetID
        {
            get
            {
                return base.RecordSetID;
            }
            set
            {
                base.RecordSetID = value;
            }
        }

        IStatusCondition[] IRecord.StatusConditions
        {
            get
            {
                return base.StatusConditions;
            }
        }

        double IRecord.Length
        {
            get
            {
                return base.Length;
            }
        }

        double IRecord.PreAcquisitionLength
        {
            get
            {
                return base.PreAcquisitionLength;
            }
        }

        double IRecord.PostAcquisitionLength
        {
            get
            {
                return base.PostAcquisitionLength;
            }
        }

        decimal IRecord.TriggerPosition
        {
            get
            {
                return base.TriggerPosition;
            }
        }

        TimeStamp IRecord.Timestamp
        {
            get
            {
                return base.Timestamp;
            }
        }

        int IRecord.RecordGroup
        {
            get
            {
                return base.RecordGroup;
            }
        }

        int IRecord.FastFrameID
        {
            get
            {
                return base.FastFrameID;
            }
        }

        int IRecord.NumberRecordsInFastFrame
        {
            get
            {
                return base.NumberRecordsInFastFrame;
            }
        }

        int IRecord.FastFrameRecordID
        {
            get
            {
                return base.FastFrameRecordID;
            }
        }

        bool IRecord.RealTime
        {
            get
            {
                return base.RealTime;
            }
        }
        #endregion
    }
}
