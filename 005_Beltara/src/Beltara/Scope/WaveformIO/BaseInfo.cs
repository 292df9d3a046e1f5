/*
 * Sequential-layout record of point spacing, sweep and base type; WfmHeaderInfo embeds two, one
 * per explicit dimension.
 */
using System.Runtime.InteropServices;

namespace Beltara.Scope.WaveformIO
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct BaseInfo
    {
        public uint realPointSpacing;
        public int sweep;
        public int typeOfBase;
    }
}	
