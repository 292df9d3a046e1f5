/*
 * Serializable marker mode: Absolute (0) or Delta (1).
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MarkerMode {
        Absolute,
        Delta
    }
}
