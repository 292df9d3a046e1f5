using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ResultStatus {
        Invalid,
        Disabled,
        ValidPartial,
        ValidComplete
    }
}
