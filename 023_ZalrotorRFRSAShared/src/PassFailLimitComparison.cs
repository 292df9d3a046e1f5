using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum PassFailLimitComparison {
        [ValueDescription("fail")]
        Fail,
        [ValueDescription("pass")]
        Pass
    }
}
