/*
 * Sample layouts for the storageType field of ExplicitDim, with members implicitly numbered 0 to
 * 6.
 */
namespace Beltara.Scope.WaveformIO
{
    internal enum ExpStorateType
    {	
        EXPLICIT_SAMPLE,	
        EXPLICIT_MIN_MAX,	
        EXPLICIT_VERT_HIST,	
        EXPLICIT_HOR_HIST,	
        EXPLICIT_ROW_ORDER,	
        EXPLICIT_COLUMN_ORDER,
        EXPLICIT_INVALID_STORAGE
    }
}
