using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Same layout as ExplicitDim up to refPt, then spacing and userView.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ImplicitDim
    {
        /// <summary>
        /// ASCII string - see Note on 64-bit strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 42)]
        [UnsafeValueType()]
 
        public struct UnitsString
        {
            /// <summary>
            /// Size = 42 holds the fixed units string.
            /// </summary>
            public char FixedElementField;
        }

        public double dimScale;
        public double offset;
        public uint size;
        public ImplicitDim.UnitsString units;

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
