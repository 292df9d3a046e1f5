/*
 * Reading side of the disk cache; it works on raw pointers, so callers need an unsafe context and
 * a buffer that stays pinned or unmanaged during the call.
 */
using System;
using Win32 = Microsoft.Win32;

namespace Zalrotor.RF.Lancer.Sources
{
    unsafe public interface IFileDiskCacheReader
    {
        bool Read(
            void* pBuffer,
            Int32 NumberOfBytesToRead,
            Int32* pNumberOfBytesRead
            );
        Int64 Seek(
            Int64 lDistanceToMove,
            Int64* lpDistanceToMoveHigh,
            uint dwMoveMethod
            );
        bool Close();
    }
}
