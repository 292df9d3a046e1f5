/*
 * Sequential-layout per-frame timing and offset fields; WfmHeaderInfo holds one instance, placed
 * between its base info and curve info.
 */
using System.Runtime.InteropServices;

namespace Beltara.Scope.WaveformIO
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct PerFrameInfo
    {
        public uint realPointOffset;
        public double ttOffset;
        public double fractSec;
        public uint gmtSec;
    }
}
