using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Sequential layout must match the file order field by field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct FileInfo
    {
        public ushort byteOrder;
        /// <summary>
        /// ASCII version string; 18 bytes reserve the version chars and a terminator.
        /// </summary>
        public fixed char version[9];
        /// <summary>
        /// Declared as char, so it is two bytes in managed code; keep that in mind when mapping to
        /// a one-byte field.
        /// </summary>
        public char digInByteCount;
        public int bytesInEof;
        public char bytesPerPoint;
        public int byteOffset;
        public int horzZoomScaleFactor;
        public float horzZoomPosition;
        public double vertZoomScaleFactor;
        public float vertZoomPosition;
        /// <summary>
        /// ASCII string; 66 bytes reserve the label chars and a terminator.
        /// </summary>
        public fixed char label[33];
        public int numOfFrames;
    }
}
