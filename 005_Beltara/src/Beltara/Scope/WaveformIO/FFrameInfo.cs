using System.Runtime.InteropServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Fast-frame block that follows the wfm header. ReadFastFrameInfo reads nothing into it yet,
    /// so it holds no fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FFrameInfo
    {
    }
}
