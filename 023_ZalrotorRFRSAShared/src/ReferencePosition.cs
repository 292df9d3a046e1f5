using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ReferencePosition {
        MeasurementFrequency,
        AnalysisWindow,
        Value,
        // Values that no member above stands for.
        Left,
        Right,
        // Other names that callers use for the values above.
        Center = MeasurementFrequency,
        HighRef = Value,
    }
}
