using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// ASCII string
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 42)]
    [UnsafeValueType()]
    struct UserViewUnits
    {
        /// <summary>
        /// Size = 42 reserves the units bytes.
        /// </summary>
        public char FixedElementField;
    }

    /// <summary>
    /// Sequential; it is embedded inside each dimension struct, so changing its size moves every
    /// later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct UserView
    {
        public double userScale;
        public UserViewUnits userUnits;
        public double userOffset;
        public double pointDensity;
        public double dHRef;
        public double dTrigDelay;
    }
}
