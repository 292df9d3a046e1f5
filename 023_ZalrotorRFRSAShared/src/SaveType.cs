using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum SaveType {
        AnalysisId,
        None,
        // Values that no member above stands for.
        Initial,
        FullPersist,
        SaveToBeDeleted,
        SaveWithoutBackupCellIfNecesary,
    }
}
