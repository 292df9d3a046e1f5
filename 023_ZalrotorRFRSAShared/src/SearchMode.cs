using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum SearchMode {
        LocalPeak,
        Maximum,
        Minimum,
        NextLeft,
        NextRight,
        NextLarger,
        NextSmaller,
        Default,
        None
    }
}
