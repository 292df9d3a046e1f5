using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MarkerAttribute {
        /// <summary>
        /// Marker values that can be read or set.
        /// </summary>
        MarkerX,
        MarkerDeltaX,
        MarkerY,
        MarkerDeltaY,
        // Values that no member above stands for.
        MarkerXValue,
        ActualValue,
        DomainValue,
        Position,
        DeltaPosition,
        Translated,
        Anchored,
        Delta,
        Value,
        None,
        // Other names that callers use for the values above.
        XValue = MarkerX,
        X = MarkerX,
        YValue = MarkerY,
        Y = MarkerY,
        DeltaXValue = MarkerDeltaX,
        XDelta = MarkerDeltaX,
        DeltaX = MarkerDeltaX,
        DeltaYValue = MarkerDeltaY,
        YDelta = MarkerDeltaY,
        // Other names that callers use for the values above.
        Current = MarkerX,
    }
}
