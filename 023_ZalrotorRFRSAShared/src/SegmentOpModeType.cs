/*
 * Segment editing states: adding, deleting, editing or none selected, valued 0 to 3.
 */
namespace Zalrotor.RF.RSA.Shared {
    public enum SegmentOpModeType {
        AddingSegment,
        DeletingSegment,
        EditingSegemnt,
        UnSelectedSegmentSate,
    }
}
