using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ResultType {
        Scalar,
        Waveform,
        PassFail,
        Undefined,
        // Other names that callers use for the values above.
        Trace = Waveform,
        PowerLevel = Scalar,
    }
}
