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
        ExportSetup,
        // Values that no member above stands for.
        Plugin,
        FullSpan,
        // Other names that callers use for the values above.
        Trace = SaveTrace,
        Traces = SaveTrace,
        Result = ExportResults,
        Screen = ExportScreenDump,
        Picture = ExportScreenDump,
        Save = SaveSetup,
    }
}
