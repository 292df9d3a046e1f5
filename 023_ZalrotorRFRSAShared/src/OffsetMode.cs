using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum OffsetMode {
        End,
        Mid,
        Beginning,
        Undefined,
        // Values that no member above stands for.
        Decimal,
        Integer,
        AlwaysDigitWide,
        AlwaysDigitWidePlus,
        PercentRange,
        Relative,
        Aligned,
        Value
    }
}
