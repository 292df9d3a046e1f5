using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum PassFailLimitComparison {
        [ValueDescription("fail")]
        Fail,
        [ValueDescription("pass")]
        Pass,
        // Values that no member above stands for.
        HasChanged
    }
}
