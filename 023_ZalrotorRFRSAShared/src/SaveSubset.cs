using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    [Flags]
    public enum SaveSubset {
        ApplicationSetup = 1 << 0,
        SavedSetup = 1 << 1,
        SavedSetupActiveWindow = 1 << 4,
        InheritedAnyAnalysisType = 1 << 2,
        InheritedSameAnalysisType = 1 << 3,
        SelectedTrace = 1 << 5,
        SelectedResults = 1 << 6,
        SelectedSetup = 1 << 11,
        AcquisitionData = 1 << 7,
        AcquisitionDataAndSetup = 1 << 8,
        Screen = 1 << 9,
        Result = 1 << 10,
        /// <summary>
        /// Restoring is bit 12, above all the subset bits, so it can be combined with any of them.
        /// </summary>
        Restoring = 1 << 12,
        /// <summary>
        /// All covers the three setup flags; AllPersistent leaves out SavedSetupActiveWindow.
        /// </summary>
        All = ApplicationSetup | SavedSetup | SavedSetupActiveWindow,
        AllPersistent = ApplicationSetup | SavedSetup,
        None = 0
    }
}
