using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{

    /// <summary>
    /// Sequential; the 42-byte units block sits between size and min.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ExplicitDim
    {
        
        public double dimScale;
        public double offset;
        public uint size;
        /// <summary>
        /// ASCII string - see Note on 64-bit strings; 42 bytes reserve the units chars.
        /// </summary>
        public fixed char units[21];

        // Conditional fields
        public double min;
        public double max;
        public double resolution;
        public double refPnt;
        /// <summary>
        /// These are the conditional fields, which are read after units.
        /// </summary>
        public ExpFormatType format;
        public ExpStorateType storageType;
        public uint nValue;
        public uint overRange;
        public uint underRange;
        public uint highRange;
        public uint lowRange;

        /// <summary>
        /// User View (extension blocks) of this dimension
        /// </summary>
        public UserView userView;

   }
}
