using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// ASCII version string
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 18)]
    [UnsafeValueType()]
    struct FileInfoVersion
    {
        /// <summary>
        /// Size = 18 reserves the version bytes; only the first char is declared.
        /// </summary>
        public char FixedElementField;
    }

    /// <summary>
    /// ASCII string
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 66)]
    [UnsafeValueType()]

    struct FileInfoLabel
    {
        /// <summary>
        /// Size = 66 reserves the label bytes.
        /// </summary>
        public char FixedElementField;
    }
    
    /// <summary>
    /// Sequential layout must match the file order field by field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FileInfo
    {
        public ushort byteOrder;
        public FileInfoVersion version;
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
        public FileInfoLabel label;
        public int numOfFrames;
    }
}
