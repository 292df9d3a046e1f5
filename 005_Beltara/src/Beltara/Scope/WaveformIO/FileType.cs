/*
 * Public classification of a waveform file's content, with Unknown covering none of the other
 * three.
 */
namespace Beltara.Scope.WaveformIO
{
    public enum FileType
    {
        Vector,
        Digital,
        WfmDb,
        Unknown
    }
}
