/*
 * Result states valued 0 to 4 in declaration order, plus many aliases. OutOfMemory (4) is its own
 * value, and NoMemory names it. Eleven aliases equal Invalid (0), so Uninitialized, WarmingUp and
 * Error compare equal to Invalid. Full, Good and Calculated equal ValidComplete (3).
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ResultStatus {
        Invalid,
        Disabled,
        ValidPartial,
        ValidComplete,
        // A value that no member above stands for.
        OutOfMemory,
        // Other names that callers use for the values above.
        Full = ValidComplete,
        FULL_RESULTS = ValidComplete,
        Valid = ValidComplete,
        Good = ValidComplete,
        Available = ValidComplete,
        UpToDate = ValidComplete,
        CALCULATED = ValidComplete,
        Calculated = ValidComplete,
        Normal = ValidComplete,
        Partial = ValidPartial,
        PreviewValid = ValidPartial,
        INVALID = Invalid,
        None = Invalid,
        Error = Invalid,
        Failed = Invalid,
        BadData = Invalid,
        NoMemory = OutOfMemory,
        InvalidUnknown = Invalid,
        Invalidated = Invalid,
        NotSuitable = Invalid,
        Uninitialized = Invalid,
        WarmingUp = Invalid,
        ArmedOrNotReady = Invalid,
    }
}
