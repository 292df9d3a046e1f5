using System;

namespace Zalrotor.RF.RSA.Shared {
    /// <summary>
    /// Bit flags; results can be combined, and NoConsumerWait sits at 128 apart from the status
    /// bits.
    /// </summary>
    [Flags]
    public enum ProcessDataResult {
        FullResultsComplete = 1,
        PartialResultsComplete = 2,
        NoResults = 4,
        ErrorEncountered = 8,
        NoConsumerWait = 128
    }
}
