using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum RestoreType {
        AnalysisId,
        AnalysisType,
        CloneAnalysis,
        None,
        // Values that no member above stands for.
        FullUnpersist,
        Default,
        Create,
        // Other names that callers use for the values above.
        Clone = CloneAnalysis,
        RestoreByClone = CloneAnalysis,
        NoRestore = None,
        RestoreWithDefaultState = Default,
    }
}
