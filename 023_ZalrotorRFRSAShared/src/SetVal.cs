using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum SetVal {
        NotSet,
        OK,
        NoChange,
        Quantized,
        QuantizedNoChange,
        NoChangeDisabled
    }
}
