/*
 * Three-state answer held by the four stateFlags fields of CurveInfo.
 */
namespace Beltara.Scope.WaveformIO
{
    internal enum StateInfo
    {
        Yes,
        No,
        Maybe,
    }
}
