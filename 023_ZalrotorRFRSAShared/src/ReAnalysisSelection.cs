using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ReanalysisSelection {
        LatestFastFrame,
        LatestRecord,
        // Values that no member above stands for.
        All,
        ComputeSelectedDataSource,
        SingleMeasurement,
        AnalysisParameters,
        SystemParameters,
        AnalyseHalf,
        Current,
    }
}
