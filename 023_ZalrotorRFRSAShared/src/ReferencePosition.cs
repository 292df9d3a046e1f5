using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ReferencePosition {
        MeasurementFrequency,
        AnalysisWindow,
        Value,
        // A value that no member above stands for.
        Right,
        // Other names that callers use for the values above: the frequency traces' relative
        // masks (Left) are placed at the measurement frequency, as the default mask expects.
        Center = MeasurementFrequency,
        Left = MeasurementFrequency,
        HighRef = Value,
    }
}
