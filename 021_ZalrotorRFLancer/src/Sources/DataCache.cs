/*
 * Keeps 32-bit values in a fixed-length ring, held either in an int array or in a cache file.
 * Records grouped into record sets sit back to back in the ring, and the oldest sets are evicted
 * to make room. Initialize claims one of four static slots, creates that slot's file and opens a
 * writer and reader on it; ConfigureDataCache then picks the mode. A write is PrepareWrite, which
 * reserves space and reports evicted set IDs to the delegate, then one WriteData per filled
 * transfer buffer, then CloseWrite. PrepareWrite, WriteData, CloseWrite and ReadData lock on the
 * instance.
 */
using System;
using System.IO;


namespace Zalrotor.RF.Lancer.Sources
{
    public class DataCache : IDataCache, IDisposable
    {
        /// <summary>
        /// Counted in 32-bit elements, not bytes. Initialize asks for four times this, so the
        /// default file is 10,485,760 × 4 = 41,943,040 bytes.
        /// </summary>
        public const long DataCacheFileSize = 10 * 1024 * 1024;
        public const long InMemFileSize = 10 * 1024 * 1024;
        /// <summary>
        /// Buffer sizes are element counts of int arrays. PrepareWrite splits a record into as many
        /// transfers of this many elements as it needs.
        /// </summary>
        public const int DefaultTransferBufferSize = 4096 * 1024;
        /// <summary>
        /// ReadData never returns more than this many elements in one call.
        /// </summary>
        public const int DefaultReadBufferSize = 2048 * 1024;
        /// <summary>
        /// Default capacity of the record-set ring. Once that many sets are held, adding another
        /// evicts the oldest even when free space remains.
        /// </summary>
        private const int DefaultMaxNofRecordSets = 64 * 1024;
        
        private bool isInitialized;
        private bool isDisposed;

        private RemoveRecordSetsDelegate m_removeRecordSetsDelegate;
        private RecordSetCollectionInfo m_recordSetCollectionInfo;
        /// <summary>
        /// Handed out by PrepareWrite for the caller to fill. WriteData copies from its start, and
        /// ReadData can serve the latest record straight from it.
        /// </summary>
        private int[] m_transferBuffer;
        private int[] m_readBuffer;
        /// <summary>
        /// The whole ring as an int array, allocated by ConfigureDataCache only in InMemoryCache
        /// mode.
        /// </summary>
        private int[] m_file;
        private int m_maxNumberOfRecordSets;

        /// <summary>
        /// Record reserved by the most recent PrepareWrite. WriteData, CloseWrite and ReadData's
        /// shortcut all compare their IDs against it, so it must be set before any of them runs.
        /// </summary>
        private RecordInfo m_latestRecordInfo;

        private DataCacheMode m_mode;

        /// <summary>
        /// Transfers needed for the latest record, as computed by PrepareWrite; 1 means the whole
        /// record fits in the transfer buffer.
        /// </summary>
        private int m_NofTransfers;
        /// <summary>
        /// Record offset at which the current transfer-buffer contents start, saved by WriteData
        /// for ReadData's shortcut.
        /// </summary>
        private long m_writeOffset;

        private FileWriterUnsafeInt32Array m_fw;
        private FileReaderUnsafeInt32Array m_fr;
        private int m_cacheID;
        /// <summary>
        /// Shared by all instances and guarded by a lock on the array. Each true entry is a free
        /// slot with its own cache file, so at most four instances can be initialized at once.
        /// </summary>
        private static bool[] availableCacheID = {true, true, true, true} ;

        private string m_cacheFileName;
        /// <summary>
        /// When set, a new record pushes out the other record sets. In physical mode, a record that
        /// fits in a single transfer is then never written to disk.
        /// </summary>
        private bool m_disableHistory = false;

        public IFileDiskCache DiskCache;


        public DataCache()
            : this(DefaultMaxNofRecordSets)
        {
        }

        public DataCache(int userMaxNumberOfRecordSets)
        {
            m_maxNumberOfRecordSets = userMaxNumberOfRecordSets;
        }

        /// <summary>
        /// Any value not above zero, including this -1, makes Initialize let FileDiskCache choose
        /// its own size.
        /// </summary>
        private int m_diskCacheSize = -1;
        /// <summary>
        /// Requested ring length in elements. Initialize replaces it with the length of the file
        /// that was actually created.
        /// </summary>
        private long m_fileSize = DataCacheFileSize;
        private uint m_transferBufferSize = DefaultTransferBufferSize;
        private uint m_readBufferSize = DefaultReadBufferSize;

        public DataCache(bool unused, int diskCacheSize)
            : this(DefaultMaxNofRecordSets)
        {
            m_diskCacheSize = diskCacheSize;
        }

        /// <summary>
        /// Closes both file handles, then gives the slot back and drops the large arrays. Once
        /// isDisposed is set, Initialize throws instead of reopening.
        /// </summary>
        public void Dispose()
        {
            if (m_fw != null)
            {
                m_fw.Close();
            }

            if (m_fr != null)
            {
                m_fr.Close();
            }

            // The slot index becomes free again for the next Initialize. Only an initialized
            // instance that has not been disposed yet holds a slot to give back.
            if (this.isInitialized && !this.isDisposed)
            {
                availableCacheID[m_cacheID] = true;
            }

            m_recordSetCollectionInfo = null;
            m_transferBuffer = null;
            m_readBuffer = null;
            m_file = null;

            GC.Collect();
            this.isDisposed = true;
        }

        public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate)
        {
            // Returns early when already initialized, so a repeat call keeps the existing file,
            // buffers and delegate.
            if(this.isInitialized)
            {
                return;
            }
            if(this.isDisposed)
            {
                throw new ApplicationException("DataCache : isDisposed");
            }
            // Creates the cache directory if it is missing and marks it hidden on every
            // initialization.
            Directory.CreateDirectory(CacheDir);
            DirectoryInfo info = new DirectoryInfo(CacheDir); 
            info.Attributes |= FileAttributes.Hidden;
            int iIndex = 0;
            // The slot search and claim happen under one lock, so two instances initializing at
            // the same time cannot take the same file.
            lock (availableCacheID)
            {
                for (iIndex = 0; iIndex < availableCacheID.Length; iIndex++)
                {
                    if (availableCacheID[iIndex] == true)
                    {
                        this.m_cacheFileName = this.GetCacheFileName(iIndex);
                        m_cacheID = iIndex;
                        availableCacheID[iIndex] = false;
                        break;
                    }
                }
            }
            // The loop only reaches the array length when no slot was free, for example for a
            // fifth live instance.
            if (iIndex == availableCacheID.Length)
            {
                throw new ApplicationException("DataCache : Too many cache instances");
            }

            // Try to get the file in the old location and move it into the new one.
            if (!File.Exists(this.m_cacheFileName))
            {
                // Looks for a file of the same name, such as cachefile0.bin, at the root of drive
                // C:, and moves it here when the cache directory has none.
                FileInfo oldCacheFileInfo = new FileInfo(m_cacheFileName);
                string oldCacheFilePath = Path.Combine("C:\\", oldCacheFileInfo.Name);
                if (File.Exists(oldCacheFilePath))
                {
                    File.Move(oldCacheFilePath, m_cacheFileName);
                }
            }

            this.m_removeRecordSetsDelegate = removeRecordSetsDelegate;

            MyWriter myWriter = new MyWriter();
            // CreateFile takes a byte count, four bytes per element, and reports failure as -1.
            // The byte size it returns, not the requested one, decides the ring length.
            long fileSizeByte = myWriter.CreateFile(this.m_cacheFileName, this.m_fileSize * 4);
            if (fileSizeByte == -1)
            {
                throw new ApplicationException("Error: Cache File Creation");
            }

            if (fileSizeByte % 4 != 0)
            {
                throw new ApplicationException("Error: Cache File size (in bytes) has to be multiple of 4.");
            }

            // For example, a 41,943,040-byte file gives a ring of 10,485,760 elements. The
            // collection is built with this length so its wrap arithmetic matches the file.
            this.m_fileSize = fileSizeByte / 4;

            this.m_recordSetCollectionInfo = new RecordSetCollectionInfo(this.m_maxNumberOfRecordSets, this.m_fileSize);
            this.m_transferBuffer = new int[this.m_transferBufferSize];
            this.m_readBuffer = new int[this.m_readBufferSize];
            // A positive diskCacheSize is passed on multiplied by 8; otherwise FileDiskCache picks
            // its own size.
            if (this.m_diskCacheSize > 0)
            {
                DiskCache = FileDiskCache.CreateInstance(this.m_cacheFileName, this.m_diskCacheSize * 8);
            }
            else
            {
                DiskCache = FileDiskCache.CreateInstance(this.m_cacheFileName);
            }
            // The writer and reader get separate handles on the same file. Both must open, or
            // Initialize throws before it marks itself initialized.
            this.m_fw = new FileWriterUnsafeInt32Array(this);
            this.m_fr = new FileReaderUnsafeInt32Array(this);

            if (this.m_fw.Open(this.m_cacheFileName) == false)
            {
                throw new ApplicationException("Error: DataCache cant open cache file " + this.m_cacheFileName);
            }
            if (this.m_fr.Open(this.m_cacheFileName) == false)
            {
                throw new ApplicationException("Error: DataCache cant open cache file " + this.m_cacheFileName);
            }

            this.isInitialized = true;
        }

        /// <summary>
        /// This and the overloads below only store their values before delegating. The values take
        /// effect only when the base Initialize has not yet completed.
        /// </summary>
        public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate, uint transferBufferSize, uint readBufferSize)
        {
            this.m_transferBufferSize = transferBufferSize;
            this.m_readBufferSize = readBufferSize;

            this.Initialize(removeRecordSetsDelegate);
        }

        public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate, uint transferBufferSize, uint readBufferSize, int userMaxNumberOfRecordSets)
        {
            this.m_transferBufferSize = transferBufferSize;
            this.m_readBufferSize = readBufferSize;
            this.m_maxNumberOfRecordSets = userMaxNumberOfRecordSets;

            this.Initialize(removeRecordSetsDelegate);
        }

        public void Initialize(RemoveRecordSetsDelegate removeRecordSetsDelegate, long fileSize, uint transferBufferSize, uint readBufferSize, int userMaxNumberOfRecordSets)
        {
            this.m_transferBufferSize = transferBufferSize;
            this.m_readBufferSize = readBufferSize;
            this.m_fileSize = fileSize;
            this.m_maxNumberOfRecordSets = userMaxNumberOfRecordSets;
            this.Initialize(removeRecordSetsDelegate);
        }

        /// <summary>
        /// Asks for room equal to the whole ring, which evicts record sets from the oldest until
        /// the free size covers it. The evicted IDs are discarded rather than sent to the delegate.
        /// </summary>
        public void Clear()
        {
            this.m_recordSetCollectionInfo.CreateRoomForSize(this.m_fileSize);
        }

        /// <summary>
        /// Clears first. For InMemoryCache it then allocates a fresh zero-filled ring of m_fileSize
        /// ints; any other mode works on the file opened in Initialize.
        /// </summary>
        public void ConfigureDataCache(DataCacheMode mode, int inMemoryOperationMemorySize)
        {
            this.Clear(); // new test might have different file size

            this.m_mode = mode;
            if (mode == DataCacheMode.InMemoryCache)
            {
                this.m_file = new int[this.m_fileSize];
            }
        }

        /// <summary>
        /// Out-parameter form of PrepareWrite; the buffer it returns is the shared transfer buffer.
        /// </summary>
        public void PrepareWrite(int recordSetID, int recordID, long requestedSize, out int[] xfrBuffer, out int numberOfTransfersRequired)
        {
            xfrBuffer = null;
            numberOfTransfersRequired = this.PrepareWrite(ref xfrBuffer, recordSetID, recordID, requestedSize);
        }

        /// <summary>
        /// Reserves ring space for one record and returns how many transfer-buffer loads the caller
        /// must pass to WriteData.
        /// </summary>
        public int PrepareWrite(ref int[] buffer, int recordSetID, int recordID, long size)
        {
            lock (this)
            {
                int NofTransfers;
                if (size == 0)
                {
                    NofTransfers = 0;
                }
                else if (size > this.m_transferBufferSize)
                {
                    // Ceiling division. With the default 4,194,304-element buffer, a size of
                    // 10,000,000 gives 9,999,999 / 4,194,304 = 2, plus 1, so 3 transfers. A size
                    // of exactly 4,194,304 falls to the branch below and needs 1.
                    NofTransfers = (int)((size - 1) / this.m_transferBufferSize) + 1;
                }
                else
                {
                    NofTransfers = 1;
                }

                // The caller gets the same array on every call, so WriteData for one record must
                // finish before the next record is prepared.
                buffer = this.m_transferBuffer;
                this.m_NofTransfers = NofTransfers;

                // A record already cached under these IDs is rewritten in place. Its size must
                // match, and it is marked NotWritten until new data goes in.
                RecordInfo recordInfo = this.m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);
                if (recordInfo != null)
                {
                    if (size != recordInfo.m_occupiedSize)
                    {
                        ApplicationException e1 = new ApplicationException("Error: Same recordSetID and recordID pair");
                        throw e1;
                    }

                    this.m_latestRecordInfo = recordInfo;
                    this.m_latestRecordInfo.m_physicalFileStatus = PhysicalFileStatus.NotWritten;
                }
                else
                {
                    int[] removedRecordSetIDs = null;
                    // With history disabled, room for the whole ring is requested, so sets are
                    // evicted from the oldest until nothing else holds space. This set is spared
                    // only when it is the last one counted, and then its earlier records are
                    // emptied as needed. Otherwise only enough of the oldest sets go to fit size.
                    if (this.m_disableHistory)
                    {
                        removedRecordSetIDs = this.m_recordSetCollectionInfo.CreateRoomForSize(recordSetID, this.m_fileSize);
                    }
                    else
                    {
                        removedRecordSetIDs = this.m_recordSetCollectionInfo.CreateRoomForSize(size);
                    }

                    // The delegate receives null when nothing had to be evicted.
                    if (this.m_removeRecordSetsDelegate != null)
                    {
                        this.m_removeRecordSetsDelegate(removedRecordSetIDs);
                    }

                    RecordSetInfo removedRecordSetInfo = null;
                    // Adding a new set can push the oldest set out of the ring when the ring is at
                    // capacity, even when the space was already enough.
                    RecordSetInfo recordSetInfo = this.m_recordSetCollectionInfo.CreateAndAddRecordSetInfo(ref removedRecordSetInfo, recordSetID);

                    if (this.m_removeRecordSetsDelegate != null && removedRecordSetInfo != null)
                    {
                        // Only notify the controller if we've removed a full recordset rather than the data for just an individual record.
                        removedRecordSetIDs = new int[1] { removedRecordSetInfo.m_recordSetID };
                        this.m_removeRecordSetsDelegate(removedRecordSetIDs);
                    }

                    // The record takes the next free location, right after the previous record,
                    // wrapping at the ring's end.
                    this.m_latestRecordInfo = this.m_recordSetCollectionInfo.CreateAndAddRecordInfo(recordSetInfo, recordID, size);
                }

                return NofTransfers;
            }
        }

        /// <summary>
        /// Same steps as PrepareWrite, but it also hands the evicted IDs back through
        /// removedRecordSetIDs. That array is left untouched when the record already exists. A
        /// capacity eviction replaces it with a one-element array, so IDs from the earlier space
        /// eviction then reach only the delegate.
        /// </summary>
        public int PrepareWrite2(ref int[] buffer, ref int[] removedRecordSetIDs, int recordSetID, int recordID, long size)
        {
            lock (this)
            {
                int NofTransfers;
                if (size == 0)
                {
                    NofTransfers = 0;
                }
                else if (size > this.m_transferBufferSize)
                {
                    NofTransfers = (int)((size - 1) / this.m_transferBufferSize) + 1;
                }
                else
                {
                    NofTransfers = 1;
                }

                buffer = this.m_transferBuffer;
                this.m_NofTransfers = NofTransfers;

                RecordInfo recordInfo = this.m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);
                if (recordInfo != null)
                {
                    if (size != recordInfo.m_occupiedSize)
                    {
                        ApplicationException e1 = new ApplicationException("Error: Same recordSetID and recordID pair");
                        throw e1;
                    }

                    this.m_latestRecordInfo = recordInfo;
                    this.m_latestRecordInfo.m_physicalFileStatus = PhysicalFileStatus.NotWritten;
                }
                else
                {
                    if (this.m_disableHistory)
                    {
                        removedRecordSetIDs = this.m_recordSetCollectionInfo.CreateRoomForSize(recordSetID, this.m_fileSize);
                    }
                    else
                    {
                        removedRecordSetIDs = this.m_recordSetCollectionInfo.CreateRoomForSize(size);
                    }

                    if (this.m_removeRecordSetsDelegate != null)
                    {
                        this.m_removeRecordSetsDelegate(removedRecordSetIDs);
                    }

                    RecordSetInfo removedRecordSetInfo = null;
                    RecordSetInfo recordSetInfo = this.m_recordSetCollectionInfo.CreateAndAddRecordSetInfo(ref removedRecordSetInfo, recordSetID);

                    if (this.m_removeRecordSetsDelegate != null && removedRecordSetInfo != null)
                    {
                        removedRecordSetIDs = new int[1] { removedRecordSetInfo.m_recordSetID };
                        this.m_removeRecordSetsDelegate(removedRecordSetIDs);
                    }

                    this.m_latestRecordInfo = this.m_recordSetCollectionInfo.CreateAndAddRecordInfo(recordSetInfo, recordID, size);
                }

                return NofTransfers;
            }
        }

        /// <summary>
        /// Copies the first numberSamples elements of the transfer buffer into the latest record,
        /// starting offset elements into it. The IDs must be those of the last PrepareWrite.
        /// </summary>
        public void WriteData(int recordSetID, int recordID, long offset, long numberSamples)
        {
            lock (this)
            {
                RecordInfo recordInfo = this.m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);
                if (recordInfo != this.m_latestRecordInfo)
                {
                    ApplicationException e1 = new ApplicationException("The record is different from the latest one.");
                    throw e1;
                }

                // numberSamples counts elements, so it can be at most the transfer buffer's
                // length.
                if (numberSamples > this.m_transferBuffer.Length)
                {
                    ApplicationException e1 = new ApplicationException("Requested transfer is larger than buffer");
                    throw e1;
                }

                this.m_writeOffset = offset;

                if (this.m_mode == DataCacheMode.InMemoryCache)
                {
                    this.WriteInMemoryFile(recordInfo, offset, numberSamples);
                }
                else
                {
                    // With history disabled and a one-transfer record, nothing reaches disk. The
                    // data stays in the transfer buffer and the status stays NotWritten, so only
                    // ReadData's latest-record shortcut can serve it.
                    if (!this.m_disableHistory || this.m_NofTransfers > 1)
                    {
                        this.WritePhysicalFile(recordInfo, offset, numberSamples);
                        // The status becomes Completed only when CloseWrite runs after this.
                        recordInfo.m_physicalFileStatus = PhysicalFileStatus.PartiallyWritten;
                    }
                        
                }
            }
        }

        /// <summary>
        /// Ends the write of the latest record. Only a record that had data written to disk moves
        /// to Completed, so in-memory and skipped records keep NotWritten.
        /// </summary>
        public void CloseWrite(int recordSetID, int recordID)
        {
            lock (this)
            {
                bool b = this.CheckLatestIDs(recordSetID, recordID);
                if (b == false)
                {
                    ApplicationException e1 = new ApplicationException("Error: Given IDs and latest IDs are differnt");
                    throw e1;
                }

                if (this.m_latestRecordInfo.m_physicalFileStatus == PhysicalFileStatus.PartiallyWritten)
                {
                    this.m_latestRecordInfo.m_physicalFileStatus = PhysicalFileStatus.Completed;
                }
            }
        }

        /// <summary>
        /// Out-parameter form of ReadData; the buffer it returns is the shared read buffer, which
        /// the next read overwrites.
        /// </summary>
        public uint ReadData(int recordSetID, int recordID, uint StartIndex, uint requestedCount, out int[] dataBuffer)
        {
            dataBuffer = null;
            return this.ReadData(ref dataBuffer, recordSetID, recordID, StartIndex, requestedCount);
        }

        /// <summary>
        /// Copies up to ReadBufferSize elements of a record, starting offset elements in, into the
        /// read buffer, and returns how many it copied.
        /// </summary>
        public uint ReadData(ref int[] buffer, int recordSetID, int recordID, long offset, long size)
        {
            lock (this)
            {
                buffer = this.m_readBuffer;

                uint readSize = (uint)size;
                if (readSize > this.m_readBufferSize)
                {
                    readSize = this.m_readBufferSize;
                }

                RecordInfo recordInfo = null;
                
                // The IDs are checked against the latest record first, so at least one
                // PrepareWrite must have run before any read.
                if (this.CheckLatestIDs(recordSetID, recordID))
                {
                    recordInfo = this.m_latestRecordInfo;
                    // For a one-transfer record in physical mode, the data comes from the transfer
                    // buffer instead of the file. It is therefore readable before CloseWrite, and
                    // even when nothing went to disk.
                    if (this.m_mode == DataCacheMode.PhysicalCache && this.m_NofTransfers == 1)
                    {
                        if (offset + readSize > this.m_transferBufferSize)
                        {
                            readSize = (uint)(this.m_transferBufferSize - offset);
                        }

                        if (offset + readSize > recordInfo.m_occupiedSize)
                        {
                            readSize = (uint)Math.Max(0, recordInfo.m_occupiedSize - offset);
                        }

                        // Read element i maps to transfer element offset + i - m_writeOffset. For
                        // example, with the last WriteData at offset 0, a read of 50 elements at
                        // offset 100 copies transfer elements 100 to 149 into read elements 0 to
                        // 49.
                        long signedOffset = offset - this.m_writeOffset;

                        int i = 0;
                        if (signedOffset < 0)
                        {
                            i = -(int)signedOffset;
                            signedOffset = 0;
                        }

                        while (i < readSize)
                        {
                            this.m_readBuffer[i] = this.m_transferBuffer[signedOffset];
                            signedOffset++;
                            i++;
                        }

                        return readSize;
                    }
                }
                else
                {
                    recordInfo = this.m_recordSetCollectionInfo.IsInCache(recordSetID, recordID);
                    if (recordInfo == null)
                    {
                        throw new DataCacheIDException("Error: Given IDs are not in DataCache");
                    }
                }

                // Trims the read to the end of the record. For a record of 1,000 elements, a
                // request for 500 at offset 900 returns 100.
                if (offset + readSize > recordInfo.m_occupiedSize)
                {
                    readSize = (uint)(recordInfo.m_occupiedSize - offset);
                }

                if (this.m_mode == DataCacheMode.InMemoryCache)
                {
                    this.ReadInMemoryFile(buffer, recordInfo, offset, readSize);
                }
                else
                {
                    // In physical mode, only records closed by CloseWrite after a disk write can
                    // be read through the file.
                    if (recordInfo.m_physicalFileStatus != PhysicalFileStatus.Completed)
                    {
                        throw new DataCacheIDException("Error: Given IDs are not in Physical Disk");
                    }

                    this.ReadPhysicalFile(buffer, recordInfo, offset, readSize);
                }

                return readSize;
            }
        }

        public int MaxNumberOfRecordSets
        {
            get
            {
                return this.m_maxNumberOfRecordSets;
            }
        }

        public int TransferBufferSize
        {
            get
            {
                return (int)this.m_transferBufferSize;
            }
        }

        public int ReadBufferSize
        {
            get
            {
                return (int)this.m_readBufferSize;
            }
        }

        public long FileSize
        {
            get
            {
                return this.m_fileSize;
            }
        }

        /// <summary>
        /// Null until Initialize succeeds; afterwards the path of this instance's slot file.
        /// </summary>
        public string FileName
        {
            get
            {
                if (!this.isInitialized)
                {
                    return null;
                }
                return this.GetCacheFileName(this.m_cacheID);
            }
        }

        /// <summary>
        /// PrepareWrite and WriteData read this on each call, so a change applies from the next
        /// record on.
        /// </summary>
        public bool DisableHistory
        {
            get { return this.m_disableHistory; }
            set
            {
                if (this.m_disableHistory != value) this.m_disableHistory = value;
            }
        }

        /// <summary>
        /// Elements still unallocated in the ring, or 0 before Initialize.
        /// </summary>
        public long GetFreeSize()
        {
            if (this.m_recordSetCollectionInfo == null)
            {
                return 0;
            }
            return this.m_recordSetCollectionInfo.FreeSize;
        }

        /// <summary>
        /// Copies size elements from the transfer buffer to ring position m_location + offset,
        /// splitting at the ring's end. For example, with a ring of 100, location 95, offset 0 and
        /// size 10, the first loop fills 95 to 99 from buffer 0 to 4, and the second fills 0 to 4
        /// from buffer 5 to 9.
        /// </summary>
        private void WriteInMemoryFile(RecordInfo recordInfo, long offset, long size)
        {
            long recordLocation = recordInfo.m_location;

            if (recordLocation + offset + size <= this.m_fileSize)
            {
                long location = recordLocation + offset;
                for (int i = 0; i < size; i++)
                {
                    this.m_file[location] = this.m_transferBuffer[i];
                    location++;
                }

                return;
            }

            if (recordLocation + offset <= this.m_fileSize)
            {
                int bufferLocation = 0;
                for (long location = recordLocation + offset; location < this.m_fileSize; location++)
                {
                    this.m_file[location] = this.m_transferBuffer[bufferLocation];
                    bufferLocation++;
                }
                for (int location = 0; location < size + recordLocation + offset - this.m_fileSize; location++)
                {
                    this.m_file[location] = this.m_transferBuffer[bufferLocation];
                    bufferLocation++;
                }

                return;
            }
            
            {
                // Here the start itself lies past the end, for example location 95 and offset 10
                // on a ring of 100. Writing begins at 5 without a split.
                long location = recordLocation + offset - this.m_fileSize;
                
                for (int i = 0; i < size; i++)
                {
                    this.m_file[location] = this.m_transferBuffer[i];
                    location++;
                }
                
                return;
            }
        }

        /// <summary>
        /// Disk form of WriteInMemoryFile. Positions and counts passed to the writer are in bytes,
        /// four per element. A write that crosses the file end is split into a tail write and a
        /// write from byte 0.
        /// </summary>
        private void WritePhysicalFile(RecordInfo recordInfo, long offset, long size)
        {
            long recordLocation = recordInfo.m_location;

            if (recordLocation + offset + size <= this.m_fileSize)
            {
                this.m_fw.Seek((recordLocation + offset) * 4);
                this.m_fw.Write(this.m_transferBuffer, 0, (int)size * 4);

                return;
            }

            if (recordLocation + offset <= this.m_fileSize)
            {
                this.m_fw.Seek((recordLocation + offset) * 4);
                this.m_fw.Write(this.m_transferBuffer, 0, (int)(this.m_fileSize - (recordLocation + offset)) * 4);

                this.m_fw.Seek(0);
                this.m_fw.Write(
                    this.m_transferBuffer,
                    (int)(this.m_fileSize - (recordLocation + offset)) * 4,
                    (int)(size + recordLocation + offset - this.m_fileSize) * 4);

                return;
            }

            {
                this.m_fw.Seek((recordLocation + offset - this.m_fileSize) * 4);
                this.m_fw.Write(this.m_transferBuffer, 0, (int)size * 4);

                return;
            }
        }

        /// <summary>
        /// Mirror of WriteInMemoryFile with the same three cases, copying ring elements into buffer
        /// from index 0.
        /// </summary>
        private void ReadInMemoryFile(int[] buffer, RecordInfo recordInfo, long offset, uint readSize)
        {
            long recordLocation = recordInfo.m_location;

            if (recordLocation + offset + readSize <= this.m_fileSize)
            {
                long location = recordLocation + offset;

                for (int i = 0; i < readSize; i++)
                {
                    buffer[i] = this.m_file[location];
                    location++;
                }

                return;
            }

            if (recordLocation + offset <= this.m_fileSize)
            {
                int bufferLocation = 0;
                for (long location = recordLocation + offset; location < this.m_fileSize; location++)
                {
                    buffer[bufferLocation] = this.m_file[location];
                    bufferLocation++;
                }
                for (int location = 0; location < readSize + recordLocation + offset - this.m_fileSize; location++)
                {
                    buffer[bufferLocation] = this.m_file[location];
                    bufferLocation++;
                }

                return;
            }
            
            {
                long location = recordLocation + offset - this.m_fileSize;
                int bufferLocation = 0;
                
                for (int i = 0; i < readSize; i++)
                {
                    buffer[bufferLocation] = this.m_file[location];
                    location++;
                    bufferLocation++;
                }
                
                return;
            }
        }

        /// <summary>
        /// Mirror of WritePhysicalFile using the reader. The second part of a split read lands in
        /// buffer right after the bytes of the first part.
        /// </summary>
        private void ReadPhysicalFile(int[] buffer, RecordInfo recordInfo, long offset, uint readSize)
        {
            long recordLocation = recordInfo.m_location;

            if (recordLocation + offset + readSize <= this.m_fileSize)
            {
                this.m_fr.Seek((recordLocation + offset) * 4);
                this.m_fr.Read(buffer, 0, (int)readSize * 4);

                return;
            }

            if (recordLocation + offset <= this.m_fileSize)
            {
                this.m_fr.Seek((recordLocation + offset) * 4);
                this.m_fr.Read(buffer, 0, (int)(this.m_fileSize - (recordLocation + offset)) * 4);

                this.m_fr.Seek(0);
                this.m_fr.Read(
                    buffer,
                    (int)(this.m_fileSize - (recordLocation + offset)) * 4,
                    (int)(readSize + recordLocation + offset - this.m_fileSize) * 4);

                return;
            }

            {
                this.m_fr.Seek((recordLocation + offset - this.m_fileSize) * 4);
                this.m_fr.Read(buffer, 0, (int)readSize * 4);

                return;
            }
        }

        /// <summary>
        /// Reads fields of the record from the last PrepareWrite, so that record must already
        /// exist.
        /// </summary>
        private bool CheckLatestIDs(int recordSetID, int recordID)
        {
            if (this.m_latestRecordInfo.m_recordSetID == recordSetID &&
                this.m_latestRecordInfo.m_recordID == recordID)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The Cache subfolder of the application files directory, where each slot's file lives.
        /// </summary>
        private string CacheDir
        {
            get
            {
                return Path.Combine(Zalrotor.RF.RSA.Shared.ApplicationInformation.Info.AppFilesDirectory, "Cache");
            }
        }

        /// <summary>
        /// Slot 2, for example, maps to cachefile2.bin in that folder.
        /// </summary>
        private string GetCacheFileName(int i)
        {
            return Path.Combine(CacheDir, "cachefile" + i + ".bin");
        }
    }
}
