using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ScalarLimitType {
        Lower,
        Upper,
        LowerAndUpper,
        // Values that no member above stands for.
        EqualTo,
    }
}
