/*
 * Writing side of the disk cache, built on raw pointers; Write returns success as a bool and
 * reports the bytes written through a separate pointer instead.
 */
using System;
using System.Security.Permissions;
using Win32 = Microsoft.Win32;

namespace Zalrotor.RF.Lancer.Sources
{
    unsafe public interface IFileDiskCacheWriter
    {
        bool Write(
            void* pBuffer,
            Int32 NumberOfBytesToWrite,
            Int32* pNumberOfBytesWritten
            );
        Int64 Seek(
            Int64 lDistanceToMove,
            Int64* lpDistanceToMoveHigh,
            uint dwMoveMethod
            );
        bool Close();
    }
}
