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
        AlwaysDigitWide = Integer + 1,
        AlwaysDigitWidePlus,
        PercentRange,
        Relative,
        Aligned,
        Value,
        // Other names that callers use for the values above.
        Bottom = Beginning,
        Top = End,
        OFFSET_FROM_REF = Mid,
        // Log scales hold the top of graph (the reference level), linear ones the bottom.
        Log = End,
        Linear = Beginning,
    }
}
