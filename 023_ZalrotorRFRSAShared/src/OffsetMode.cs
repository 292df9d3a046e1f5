using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum OffsetMode {
        End,
        Mid,
        Beginning,
        Undefined,
        // Values that no member above stands for.
        Log,
        Linear,
        Decimal,
        Integer,
        // Other names that callers use for the values above.
        BeginningConstraint = Beginning,
        Start = Beginning,
        Low = Beginning,
        EndConstraint = End,
        MiddleConstraint = Mid,
        Center = Mid,
        Middle = Mid,
        None = Undefined,
        // Values that no member above stands for.
        AlwaysDigitWide,
        AlwaysDigitWidePlus,
        PercentRange,
        Relative,
        Aligned,
        // Other names that callers use for the values above.
        Bottom = Beginning,
        Top = End,
        OFFSET_FROM_REF = Mid,
    }
}
