/*
 * Set kinds for ReferenceFileData.setType; REFERENCE_SET aliases WFMSET_SINGLE, so both equal 0.
 */
namespace Beltara.Scope.WaveformIO
{
    internal enum WfmSetType
    {
        WFMSET_SINGLE,
        WFMSET_FASTFRAME,
        WFMSET_MIXED,
        WFMSET_INVALID,
        REFERENCE_SET = WFMSET_SINGLE
    }
}
