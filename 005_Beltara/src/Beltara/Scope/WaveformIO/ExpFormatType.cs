/*
 * Element encodings that the format field of ExplicitDim can take.
 */
namespace Beltara.Scope.WaveformIO
{
    internal enum ExpFormatType
    {
        EXPLICIT_INT16,
        EXPLICIT_INT32,
        EXPLICIT_UINT32,
        EXPLICIT_UINT64,
        EXPLICIT_FP32,
        EXPLICIT_FP64,
        EXPLICIT_UINT8,
        EXPLICIT_INT8,
        /// <summary>
        /// Its implicit value is 8, following the eight valid formats numbered 0 to 7.
        /// </summary>
        EXPLICIT_INVALID_FORMAT
    }
}
