using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum Severity {
        Uninitialized = 8,
        Informational = 7,
        Warning = 6,
        Low = 5,
        Medium = 4,
        High = 3,
        Severe = 2,
        Fatal = 1,
        // Other names that callers use for the levels above.
        Error = High,
        ERROR = High,
        Critical = Severe,
        LogicError = Severe,
        Bug = Severe,
        ClientError = Medium,
        ClientInfoNoError = Informational,
        ShutdownRelated = Informational,
        FATAL = Fatal,
        APPLICATION_FATAL = Fatal
    }
}
