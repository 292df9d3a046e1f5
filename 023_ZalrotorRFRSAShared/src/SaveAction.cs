/*
 * Seven save and export actions valued 0 to 6 in declaration order, so reordering changes their
 * numbers.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum SaveAction {
        SaveAcquisitionData,
        SaveAcquisitionDataExport,
        SaveSetup,
        SaveTrace,
        ExportResults,
        ExportScreenDump,
        ExportSetup
    }
}
