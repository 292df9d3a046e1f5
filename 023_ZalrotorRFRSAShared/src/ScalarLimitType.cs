using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ScalarLimitType {
        Lower,
        Upper,
        LowerAndUpper
    }
}
