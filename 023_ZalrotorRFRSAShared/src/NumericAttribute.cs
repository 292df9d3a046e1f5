using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum NumericAttribute {
        Value,
        Default,
        Minimum,
        Maximum,
        IncrementSize,
        IncrementProportion
    }
}
