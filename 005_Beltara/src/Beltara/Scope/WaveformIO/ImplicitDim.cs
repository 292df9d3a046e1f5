using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Same layout as ExplicitDim up to refPt, then spacing and userView.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ImplicitDim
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
        public double refPt;
        public uint spacing;

        /// <summary>
        /// User View (extension blocks) of this dimension
        /// </summary>
        public UserView userView;

    }
}
