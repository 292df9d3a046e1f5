/*
 * Sequential-layout user scaling for one dimension; ExplicitDim and ImplicitDim each end with one
 * instance.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UserView
    {
        public double userScale;
        /// <summary>
        /// ASCII string; 42 bytes reserve the units chars.
        /// </summary>
        public fixed char userUnits[21];
        /// <summary>
        /// userUnits before this field spans 42 bytes, because each fixed char element is two
        /// bytes.
        /// </summary>
        public double userOffset;
        public double pointDensity;
        public double dHRef;
        public double dTrigDelay;
    }
}
