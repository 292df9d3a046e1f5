using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum OffsetMode {
        End,
        Mid,
        Beginning,
        Undefined
    }
}
