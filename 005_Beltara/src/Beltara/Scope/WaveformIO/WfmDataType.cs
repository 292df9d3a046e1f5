/*
 * Data kinds for ReferenceFileData.dataType; WFMDATA_WFMDB follows WFMDATA_INVALID, so it takes
 * value 5.
 */
namespace Beltara.Scope.WaveformIO
{
    internal enum WfmDataType
    {
        WFMDATA_SCALAR_MEAS,
        WFMDATA_SCALAR_CONST,	
        WFMDATA_VECTOR,      	
        WFMDATA_PIXMAP,      	
        WFMDATA_INVALID,
        WFMDATA_WFMDB
    }
}
