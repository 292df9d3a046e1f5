/*
 * Serializable outcome of a check: Pass, Fail or Invalid.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum PassFail {
        Pass,
        Fail,
        Invalid
    }
}
