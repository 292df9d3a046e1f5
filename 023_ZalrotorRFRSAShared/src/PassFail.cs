using System;

namespace Zalrotor.RF.RSA.Shared {
    /// <summary>
    /// Outcome of a limit test; Invalid marks no usable result.
    /// </summary>
    [Serializable]
    public enum PassFail {
        Pass,
        Fail,
        Invalid,
        // Other names that callers use for the values above.
        Passed = Pass,
        Failed = Fail,
        UNKNOWN = Invalid,
    }
}
