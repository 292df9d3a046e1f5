/*
 * Declares a factory that opens a disk-cache file for writing or for reading and returns separate
 * writer and reader objects; every open option is passed as a raw unsigned flag value.
 */
using Win32 = Microsoft.Win32;

namespace Zalrotor.RF.Lancer.Sources
{
    public interface IFileDiskCache
    {
        IFileDiskCacheWriter CreateFileWrite( 
            uint DesiredAccess,
            uint ShareMode,
            uint SecurityAttributes,
            uint CreationDisposition,
            uint FlagsAndAttributes,
            int hTemplateFile);
        IFileDiskCacheReader CreateFileRead( 
            uint DesiredAccess,
            uint ShareMode,
            uint SecurityAttributes,
            uint CreationDisposition,
            uint FlagsAndAttributes,
            int hTemplateFile);
    }
}
