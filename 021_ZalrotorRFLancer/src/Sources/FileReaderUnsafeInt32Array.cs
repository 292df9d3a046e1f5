using System;
using System.Runtime.InteropServices;
using FileHandle = System.IntPtr;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// This class is used to accelerate I/Q data reading from the caching file.  Three such functions is 
    /// necessary for data caching implementation: 
    /// 1.  Open a file with random read access by other process (share access mode: read)
    /// 1.  Read (copy) data from the disk, with byte offset and byte count.
    /// 2.  Change the byte offset of the disk file
    /// 3.  Close the disk file
    /// For tempory I/Q caching file, the file that contains the data is always accessed with both read and write (obviously).  The file 
    /// is created first (create new file) and it opens with sequential write.  Simple streaming read is not applicable since writing has to be done first
    /// before reading, and random access iteratively target different part of the writing file all the time.
    /// Other commonly used function, such as set file size and get file size, are not required for this implementation.
    /// </summary>
    internal class FileReaderUnsafeInt32Array
    {
        const uint GENERIC_READ = 0x80000000;
        const uint FILE_SHARE_READ = 0x00000001;
        const uint FILE_SHARE_WRITE = 0x00000002;
        const uint OPEN_EXISTING = 3;
        const long FILE_BEGIN = 0;

        [DllImport("kernel32", SetLastError = true)]
        static extern FileHandle CreateFile(
         string FileName,          // file name
         uint DesiredAccess,       // access mode
         uint ShareMode,           // share mode
         uint SecurityAttributes,  // Security Attributes
         uint CreationDisposition, // how to create
         uint FlagsAndAttributes,  // file attributes
         int hTemplateFile         // handle to template file
        );

        /// <summary>
        /// Passing 0 as Overlapped makes the read synchronous.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        unsafe static extern bool ReadFile(
           FileHandle hFile,      // handle to file
           void* pBuffer,         // data buffer
           int NumberOfBytesToRead,  // number of bytes to read
           int* pNumberOfBytesRead,  // number of bytes read
           int Overlapped          // overlapped buffer
        );
        [DllImport("kernel32", SetLastError = true)]
        unsafe static extern bool SetFilePointerEx(
           FileHandle hFile,		        // handle to file
           Int64 lDistanceToMove,	        // bytes to move pointer
           Int64* lpDistanceToMoveHigh,	// bytes to move pointer, new location high word, NULL if zero is fine
           uint dwMoveMethod				// starting point
        );
        [DllImport("kernel32", SetLastError = true)]
        static extern bool CloseHandle(
           FileHandle hObject   // handle to object
        );

        private FileHandle handle;
        private DataCache parent;
        private IFileDiskCacheReader reader;

        public FileReaderUnsafeInt32Array(DataCache parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Open the file with random read access; if it is used for I/Q data cache storing, the access is random read and it is shared for read for all sinks.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool Open(string FileName)
        {
            return OpenDiskCache(FileName);
        }
        private bool OpenDiskCache(string FileName)
        {
            // GENERIC_READ with FILE_SHARE_WRITE is needed because Win32 sharing requires each
            // open to permit the other's access; this lets the read handle coexist with the
            // writer's write handle. OPEN_EXISTING fails rather than creating the file, so the
            // writer side must have created it first.
            reader = parent.DiskCache.CreateFileRead(GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, 0, OPEN_EXISTING, 0, 0);
            // Failure is reported as false, not thrown.
            if (reader != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Opens the cache file directly through Win32 APIs for random access reading.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private bool OpenWin32(string FileName)
        {
            handle = CreateFile(FileName, GENERIC_READ, FILE_SHARE_WRITE, 0, OPEN_EXISTING, 0, 0);
            if (handle != IntPtr.Zero)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Read data from the file.
        /// </summary>
        /// <param name="buffer">buffer that receives the data read</param>
        /// <param name="bufferOffset">number of bytes offset in the buffer for the read operation</param>
        /// <param name="byteLength">number of bytes to read</param>
        /// <returns>Number of bytes read; a thrown exception may indicate that the execution failed.</returns>
        public int Read(Int32[] buffer, int bufferOffset, int byteLength)
        {
            return ReadDiskCache(buffer, bufferOffset, byteLength);
        }
        private unsafe int ReadDiskCache(Int32[] buffer, int bufferOffset, int byteLength)
        {
            // Offset and length count bytes while buffer.Length counts Int32 elements, hence times
            // 4. Example: 256 elements hold 1024 bytes, so offset 1000 with length 32 (end 1032)
            // throws, while an end of exactly 1024 passes.
            if (bufferOffset + byteLength > buffer.Length * 4)
            {
                throw new ApplicationException("DataCache : exceed array range");
            }
            int w = 0;
            // Pins the array so the garbage collector cannot move it while native code fills it;
            // the pointer is only valid inside this block.
            fixed (Int32* localBuffer = buffer)
            {
                // Casting to byte* first makes bufferOffset a byte offset; on an Int32* it would
                // advance four bytes per unit.
                reader.Read((byte*)localBuffer + bufferOffset, byteLength, &w);
            }
            // Returns the count reported through w, not byteLength; it stays 0 if the reader never
            // sets it.
            return w;
        }
        /// <summary>
        /// Move the read pointer to a new position
        /// </summary>
        /// <param name="position">byte position to move the pointer</param>
        /// <returns>mostly likely returns the new position; a thrown exception may indicate that the execution failed.</returns>
        public unsafe long Seek(long position)
        {
            // Records the last requested position.
            m_offset = position;
            // FILE_BEGIN is declared long, so it is cast to the uint move-method parameter; the
            // position is absolute from the start of the file.
            return reader.Seek(position, null, (uint)FILE_BEGIN);
        }
        private long m_offset;

        /// <summary>
        /// Close the file.
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            return reader.Close();
        }
    }

}
