/*
 * Marker search modes valued 0 to 13: LocalPeak through None, then Center through Direct.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum SearchMode {
        LocalPeak,
        Maximum,
        Minimum,
        NextLeft,
        NextRight,
        NextLarger,
        NextSmaller,
        Default,
        None,
        // Values that no member above stands for.
        Center,
        CenterDelta,
        Reference,
        ReferenceDelta,
        Direct,
        // Other names that callers use for the values above.
        Peak = Maximum,
        PeakSearch = Maximum,
        NextPeak = LocalPeak,
        NextPeakUp = NextLarger,
        Higher = NextLarger,
        PeakHigher = NextLarger,
        NextPeakDown = NextSmaller,
        Lower = NextSmaller,
        PeakLower = NextSmaller,
        NextPeakLeft = NextLeft,
        Left = NextLeft,
        PeakLeft = NextLeft,
        NextPeakRight = NextRight,
        Right = NextRight,
        PeakRight = NextRight,
    }
}
