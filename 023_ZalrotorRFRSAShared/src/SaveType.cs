using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum SaveType {
        AnalysisId,
        None
    }
}
