/*
 * Four directions for stepping to the next peak. The later names are aliases, so NextLeft,
 * PeakHigherLeft and LeftInclusive all equal Left (1).
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MarkerNextPeakMode {
        Right,
        Left,
        Larger,
        Smaller,
        // Other names that callers use for the values above.
        NextRight = Right,
        PeakHigherRight = Right,
        NextLeft = Left,
        PeakHigherLeft = Left,
        LeftInclusive = Left,
        Higher = Larger,
        Up = Larger,
        Max = Larger,
        Lower = Smaller,
        Down = Smaller,
        Trough = Smaller,
    }
}
