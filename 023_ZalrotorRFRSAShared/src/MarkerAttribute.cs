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
        // Other names that callers use for the values above: a marker passes the attribute it
        // is asked for on to its trace, so each name is the same value as the one it stands for.
        XValue = MarkerX,
        X = MarkerX,
        MarkerXValue = MarkerX,
        Position = MarkerX,
        Translated = MarkerX,
        YValue = MarkerY,
        Y = MarkerY,
        Value = MarkerY,
        ActualValue = MarkerY,
        DeltaXValue = MarkerDeltaX,
        XDelta = MarkerDeltaX,
        DeltaX = MarkerDeltaX,
        DeltaPosition = MarkerDeltaX,
        Anchored = MarkerDeltaX,
        DeltaYValue = MarkerDeltaY,
        YDelta = MarkerDeltaY,
        Delta = MarkerDeltaY,
        DomainValue = MarkerDeltaY,
        // Other names that callers use for the values above: the demod readouts ask a marker's
        // time position as Current (symbol table) and as None (constellation), its plain X.
        Current = MarkerX,
        None = MarkerX,
    }
}
