/*
 * Severity ranks where a smaller number means more severe, from Fatal = 1 up to Uninitialized = 8.
 */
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
        Fatal = 1
    }
}
