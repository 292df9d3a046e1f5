using System;
using System.Runtime.InteropServices;
using FileHandle = System.IntPtr;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// This class is used to accelerate I/Q data writing to the caching file.  Three such functions is 
    /// necessary for data caching implementation: 
    /// 1.  Create a file and open it with read/write access, and exclusive access for write.
    /// 1.  Write (copy) data to the disk, with byte offset and byte count.
    /// 2.  Change the byte offset of the disk file
    /// 3.  Close the disk file
    /// For tempory I/Q caching file, the file that contains the data is always accessed with both read and write (obviously).  The file 
    /// is created first (create new file) and it opens with sequential write.
    /// Other commonly used function, such as set file size and get file size, are not required for this implementation.
    /// </summary>
    internal class FileWriterUnsafeInt32Array
    {
        //Flags
        const uint GENERIC_READ      = 0x80000000;
        const uint GENERIC_WRITE     = 0x40000000;
        const uint FILE_SHARE_READ   = 0x00000001;
        const long FILE_BEGIN        = 0;
        const uint OPEN_EXISTING     = 3;

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code right after the call.
        /// </summary>
        [DllImport("kernel32", SetLastError=true)]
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
        /// Passing 0 as Overlapped makes this a plain synchronous write.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        unsafe static extern bool WriteFile(
           FileHandle hFile,      // handle to file
           void* pBuffer,         // data buffer
           int NumberOfBytesToWrite,  // number of bytes to write
           int* pNumberOfBytesWritten,  // number of bytes written
           int Overlapped          // overlapped buffer
        );
        /// <summary>
        /// With the Ex form the 64-bit distance is passed whole, and the pointer argument may be
        /// null when the new position is not needed.
        /// </summary>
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
        private long m_offset;

        public FileWriterUnsafeInt32Array(DataCache parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Open the file with write access; if it is used for I/Q data cache sotring, the access is random write and it is non-shared for write.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool Open(string FileName)
        {
            return OpenDiskCache(FileName);
        }
        private DataCache parent;
        private IFileDiskCacheWriter writer;

        private bool OpenDiskCache(string FileName)
        {
            // Arguments follow the Win32 CreateFile order. OPEN_EXISTING fails instead of creating
            // a file. FILE_SHARE_READ lets the reader open the cache while this write handle stays
            // open.
            writer = parent.DiskCache.CreateFileWrite(GENERIC_WRITE, FILE_SHARE_READ, 0, OPEN_EXISTING, 0, 0);
            // Failure is reported as false, not thrown.
            if (writer != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// .NET Framework can't random access write on a fileStream, so using Win32 APIs to write the cache data to the file directly.  On the other hand, there may be some impact on the overall speed of writing data to cache, but since caching is a small cost it is ignorable to use Win32 APIs.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private bool OpenWin32(string FileName)
        {
            handle = CreateFile(FileName, GENERIC_WRITE, FILE_SHARE_READ, 0, OPEN_EXISTING, 0, 0);
            if (handle != IntPtr.Zero)
            {
                return true;
            }
            return false;
        }
        public int Write(Int32[] buffer, int bufferOffset, int byteLength)
        {
            return WriteDiskCache(buffer, bufferOffset, byteLength);
        }
        private unsafe int WriteDiskCache(Int32[] buffer, int bufferOffset, int byteLength)
        {
            // Offset and length are in bytes but the array length is in Int32 elements, hence
            // times 4. Example: 1024 elements hold 4096 bytes, so offset 4000 with length 100 (end
            // 4100) throws, while an end of exactly 4096 passes.
            if (bufferOffset + byteLength > buffer.Length * 4)
            {
                throw new ApplicationException("DataCache : exceed array range");
            }
            int w = 0;
            // Pins the array so the garbage collector cannot move it while native code holds the
            // pointer, which is only valid inside this block.
            fixed (Int32* localBuffer = buffer)
            {
                // The cast to byte* makes bufferOffset count bytes; added to an Int32* it would
                // step four bytes per unit.
                writer.Write((byte*)localBuffer + bufferOffset, byteLength, &w);
            }
            // Returns the count reported through w rather than byteLength; it stays 0 if the
            // writer never sets it.
            return w;
        }
        /// <summary>
        /// Move the write pointer to a new position
        /// </summary>
        /// <param name="position">byte position to move the pointer</param>
        /// <returns>mostly likely returns the new position; a thrown exception may indicate that the execution failed.</returns>
        public unsafe long Seek(long position)
        {
            // Records the last requested position. FILE_BEGIN makes the seek absolute from the
            // start of the file.
            m_offset = position;
            return writer.Seek(position, null, (uint)FILE_BEGIN);
        }

        /// <summary>
        /// Close the file.
        /// </summary>
        /// <returns>Success or failure</returns>
        public bool Close()
        {
            return writer.Close();
        }
    }
}
