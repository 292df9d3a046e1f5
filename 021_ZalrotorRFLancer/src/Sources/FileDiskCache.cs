using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Opens the data cache file for the cache's writer and reader. The arguments follow the Win32
    /// CreateFile flags that the callers pass (access, share mode, creation disposition); the file
    /// itself is read and written through FileStream.
    /// </summary>
    public class FileDiskCache : IFileDiskCache
    {
        const uint GENERIC_READ      = 0x80000000;
        const uint GENERIC_WRITE     = 0x40000000;
        const uint FILE_SHARE_READ   = 0x00000001;
        const uint FILE_SHARE_WRITE  = 0x00000002;
        const uint CREATE_NEW        = 1;
        const uint CREATE_ALWAYS     = 2;
        const uint OPEN_EXISTING     = 3;
        const uint OPEN_ALWAYS       = 4;
        const uint TRUNCATE_EXISTING = 5;
        const int DefaultCacheSize   = 4096;

        private string m_fileName;
        private int m_cacheSize;

        private FileDiskCache(string fileName, int cacheSize)
        {
            m_fileName = fileName;
            m_cacheSize = cacheSize;
        }

        public static IFileDiskCache CreateInstance(string fileName)
        {
            return new FileDiskCache(fileName, DefaultCacheSize);
        }

        /// <summary>
        /// cacheSize is the size in bytes of the write buffer kept in front of the file.
        /// </summary>
        public static IFileDiskCache CreateInstance(string fileName, int cacheSize)
        {
            return new FileDiskCache(fileName, cacheSize > 0 ? cacheSize : DefaultCacheSize);
        }

        public IFileDiskCacheWriter CreateFileWrite(uint DesiredAccess, uint ShareMode, uint SecurityAttributes,
            uint CreationDisposition, uint FlagsAndAttributes, int hTemplateFile)
        {
            FileStream stream = Open(DesiredAccess, ShareMode, CreationDisposition, m_cacheSize);
            return stream != null ? new Handle(stream) : null;
        }

        public IFileDiskCacheReader CreateFileRead(uint DesiredAccess, uint ShareMode, uint SecurityAttributes,
            uint CreationDisposition, uint FlagsAndAttributes, int hTemplateFile)
        {
            // The reader is not buffered: the writer changes the file under it between reads.
            FileStream stream = Open(DesiredAccess, ShareMode, CreationDisposition, 1);
            return stream != null ? new Handle(stream) : null;
        }

        /// <summary>
        /// Like CreateFile, a file that cannot be opened gives no handle (null) rather than an
        /// exception.
        /// </summary>
        private FileStream Open(uint desiredAccess, uint shareMode, uint creationDisposition, int bufferSize)
        {
            FileAccess access = 0;
            if ((desiredAccess & GENERIC_READ) != 0)
                access |= FileAccess.Read;
            if ((desiredAccess & GENERIC_WRITE) != 0)
                access |= FileAccess.Write;
            if (access == 0)
                access = FileAccess.Read;

            FileShare share = FileShare.None;
            if ((shareMode & FILE_SHARE_READ) != 0)
                share |= FileShare.Read;
            if ((shareMode & FILE_SHARE_WRITE) != 0)
                share |= FileShare.Write;

            FileMode mode;
            switch (creationDisposition)
            {
                case CREATE_NEW: mode = FileMode.CreateNew; break;
                case CREATE_ALWAYS: mode = FileMode.Create; break;
                case OPEN_ALWAYS: mode = FileMode.OpenOrCreate; break;
                case TRUNCATE_EXISTING: mode = FileMode.Truncate; break;
                case OPEN_EXISTING:
                default: mode = FileMode.Open; break;
            }

            try
            {
                return new FileStream(m_fileName, mode, access, share, bufferSize);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// One open file: reads, writes and seeks in the manner of ReadFile, WriteFile and
        /// SetFilePointerEx.
        /// </summary>
        private unsafe class Handle : IFileDiskCacheReader, IFileDiskCacheWriter
        {
            private FileStream m_stream;
            private byte[] m_buffer = new byte[0];

            public Handle(FileStream stream)
            {
                m_stream = stream;
            }

            public bool Read(void* pBuffer, Int32 NumberOfBytesToRead, Int32* pNumberOfBytesRead)
            {
                if (m_stream == null)
                    return false;
                if (m_buffer.Length < NumberOfBytesToRead)
                    m_buffer = new byte[NumberOfBytesToRead];

                int total = 0;
                while (total < NumberOfBytesToRead)
                {
                    int n = m_stream.Read(m_buffer, total, NumberOfBytesToRead - total);
                    if (n <= 0)
                        break;
                    total += n;
                }
                Marshal.Copy(m_buffer, 0, (IntPtr)pBuffer, total);
                if (pNumberOfBytesRead != null)
                    *pNumberOfBytesRead = total;
                return true;
            }

            public bool Write(void* pBuffer, Int32 NumberOfBytesToWrite, Int32* pNumberOfBytesWritten)
            {
                if (m_stream == null)
                    return false;
                if (m_buffer.Length < NumberOfBytesToWrite)
                    m_buffer = new byte[NumberOfBytesToWrite];

                Marshal.Copy((IntPtr)pBuffer, m_buffer, 0, NumberOfBytesToWrite);
                m_stream.Write(m_buffer, 0, NumberOfBytesToWrite);
                // Written data must be visible to the reader's own handle at once.
                m_stream.Flush();
                if (pNumberOfBytesWritten != null)
                    *pNumberOfBytesWritten = NumberOfBytesToWrite;
                return true;
            }

            /// <summary>
            /// dwMoveMethod is 0 (begin), 1 (current) or 2 (end); the new position is returned and,
            /// when lpDistanceToMoveHigh is given, also stored there.
            /// </summary>
            public Int64 Seek(Int64 lDistanceToMove, Int64* lpDistanceToMoveHigh, uint dwMoveMethod)
            {
                SeekOrigin origin = dwMoveMethod == 1 ? SeekOrigin.Current :
                    (dwMoveMethod == 2 ? SeekOrigin.End : SeekOrigin.Begin);
                long position = m_stream.Seek(lDistanceToMove, origin);
                if (lpDistanceToMoveHigh != null)
                    *lpDistanceToMoveHigh = position;
                return position;
            }

            public bool Close()
            {
                if (m_stream == null)
                    return false;
                m_stream.Close();
                m_stream = null;
                return true;
            }
        }
    }
}
