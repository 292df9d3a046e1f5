using System;
using System.Security.Permissions;
using Win32 = Microsoft.Win32;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Handler the cache calls with the IDs of record sets it removes, so owners can drop their
    /// references to them.
    /// </summary>
    public delegate void RemoveRecordSetsDelegate(int[] recordSetIDs);

    /// <summary>
    /// Disk-backed store of captured records, addressed by record set ID and record ID. Initialize
    /// must run before use, since FileName stays empty until then.
    /// </summary>
    public interface IDataCache : IDisposable
    {
        /// <summary>
        /// maximum number of recordsets allowed in cache
        /// </summary>
        int MaxNumberOfRecordSets { get; }
        int TransferBufferSize { get; }
        int ReadBufferSize { get; }
        long FileSize { get; }
        /// <summary>
        /// file name for datacache, empty when datacache is not initialized.
        /// </summary>
        String FileName { get; }
        /// <summary>
        /// initialize the cache with default transferBufferSize and readBufferSize and maxNumberOfRecordSets.
        /// </summary>
        void Initialize(
            RemoveRecordSetsDelegate removeRecordSetsDelegate
            );
        /// <summary>
        /// initialize the cache with default maxNumberOfRecordSets.
        /// </summary>
        /// <param name="transferBufferSize">transfer buffer size, must be at least twice as large as readBufferSize</param>
        /// <param name="readBufferSize">read buffer size</param>
        void Initialize(
            RemoveRecordSetsDelegate removeRecordSetsDelegate,
            uint transferBufferSize,
            uint readBufferSize
            );
        /// <summary>
        /// Initialize the cache with default filesize
        /// </summary>
        /// <param name="transferBufferSize">transfer buffer size, must be at least twice as large as readBufferSize</param>
        /// <param name="readBufferSize">read buffer size</param>
        /// <param name="userMaxNumberOfRecordSets">if -1, uses the defult value in the system.</param>
        void Initialize(
            RemoveRecordSetsDelegate removeRecordSetsDelegate,
            uint transferBufferSize,
            uint readBufferSize,
            int userMaxNumberOfRecordSets
            );
        /// <summary>
        /// Overload that sets every size explicitly. A userMaxNumberOfRecordSets of -1 selects the
        /// system default, and transferBufferSize must be at least twice readBufferSize.
        /// </summary>
        void Initialize(
            RemoveRecordSetsDelegate removeRecordSetsDelegate,
            Int64 fileSize,
            uint transferBufferSize,
            uint readBufferSize,
            int userMaxNumberOfRecordSets
            );
        bool DisableHistory { get; set; }
        /// <summary>
        /// Starts writing one record. It hands back the transfer buffer to fill and how many fills
        /// are needed to cover requestedSize.
        /// </summary>
        void PrepareWrite(
            int recordSetID,
            int recordID,
            Int64 requestedSize,
            out int[] xfrBuffer,
            out int numberOfTransfersRequired
            );
        /// <summary>
        /// Commits numberSamples from the transfer buffer at offset within the record. Call it
        /// after PrepareWrite and before CloseWrite.
        /// </summary>
        void WriteData(
            int recordSetID,
            int recordID,
            Int64 offset,
            Int64 numberSamples
            );
        void CloseWrite(
            int recordSetID,
            int recordID
            );
        /// <summary>
        /// Returns the count actually read, which may be less than requestedCount. dataBuffer
        /// receives the samples starting at StartIndex.
        /// </summary>
        uint ReadData( 
            int recordSetID,
            int recordID,
            uint StartIndex,
            uint requestedCount,
            out int[] dataBuffer
            );
        void Clear();
        void ConfigureDataCache(
            DataCacheMode mode,
            int inMemoryOperationMemorySize
            );
        long GetFreeSize();

    }

    /// <summary>
    /// Explicit values keep stored or compared numbers stable if members are reordered.
    /// </summary>
    public enum PhysicalFileStatus
    {
        NotWritten = 0,
        PartiallyWritten = 1,
        Completed = 2
    }
}
