using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ResultType {
        Scalar,
        Waveform,
        PassFail,
        Undefined
    }
}
