using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ReferencePosition {
        MeasurementFrequency,
        AnalysisWindow,
        Value
    }
}
