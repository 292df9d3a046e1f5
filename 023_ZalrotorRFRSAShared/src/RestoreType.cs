using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum RestoreType {
        AnalysisId,
        AnalysisType,
        CloneAnalysis,
        None
    }
}
