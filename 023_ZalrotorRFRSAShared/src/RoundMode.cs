/*
 * Serializable rounding modes, Significant through None, valued 0 to 4.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum RoundMode {
        Significant,
        Decimal,
        Fixed,
        BaseUnits,
        None
    }
}
