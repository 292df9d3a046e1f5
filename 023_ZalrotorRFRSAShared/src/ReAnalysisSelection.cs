using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ReanalysisSelection {
        LatestFastFrame,
        LatestRecord
    }
}
