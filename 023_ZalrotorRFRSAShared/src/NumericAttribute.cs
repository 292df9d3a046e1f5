using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum NumericAttribute {
        Value,
        Default,
        Minimum,
        Maximum,
        IncrementSize,
        IncrementProportion,
        // Other names that callers use for the values above.
        DefaultValue = Default,
    }
}
