/*
 * Each value is the power of ten of its prefix; for example, k = 3 for 10^3. Auto = None + 13 =
 * 13, just past T = 12.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MetricPrefix {
        z = -21,
        a = -18,
        f = -15,
        p = -12,
        n = -9,
        [ValueDescription("µ")]
        u = -6,
        m = -3,
        None = 0,
        k = 3,
        M = 6,
        G = 9,
        T = 12,
        Auto = None + 13, 
    }
}
