using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MetricPrefix {
        z = -21,
        a = -18,
        f = -15,
        p = -12,
        n = -9,
        /// <summary>
        /// Displayed as the micro sign rather than the letter u.
        /// </summary>
        [ValueDescription("µ")]
        u = -6,
        m = -3,
        None = 0,
        k = 3,
        M = 6,
        G = 9,
        T = 12,
        /// <summary>
        /// Auto is 13, one step beyond T at 12, so it can never be taken for a real exponent.
        /// </summary>
        Auto = None + 13,
        // Other names that callers use for the prefixes above.
        [ValueDescription("None")]
        NONE = None,
        [ValueDescription("None")]
        none = None,
        [ValueDescription("None")]
        Unity = None,
        [ValueDescription("None")]
        Number = None,
        [ValueDescription("None")]
        Base = None,
        [ValueDescription("None")]
        NoMetricPrefix = None,
        [ValueDescription("None")]
        METRIC_UNITY = None,
        [ValueDescription("None")]
        NoPrefix = None,
        [ValueDescription("None")]
        Non = None,
        [ValueDescription("None")]
        Unit = None,
        [ValueDescription("None")]
        POWER_ZERO = None,
        [ValueDescription("None")]
        MetricNone = None,
        [ValueDescription("None")]
        Hz = None,
        [ValueDescription("None")]
        Hertz = None,
        [ValueDescription("Auto")]
        AUTO = Auto,
        [ValueDescription("Auto")]
        MaxMetric = Auto,
        [ValueDescription("m")]
        milli = m,
        [ValueDescription("m")]
        Milli = m,
        [ValueDescription("µ")]
        Micro = u,
        [ValueDescription("M")]
        Mega = M,
        [ValueDescription("M")]
        MEGA = M,
        [ValueDescription("M")]
        MegaOr1 = M,
        [ValueDescription("f")]
        Femto = f,
        [ValueDescription("f")]
        FemtoOrSmaller = f,
        [ValueDescription("T")]
        Tera = T,
        [ValueDescription("p")]
        Pico = p,
        [ValueDescription("n")]
        Nano = n,
        [ValueDescription("k")]
        Kilo = k,
        [ValueDescription("G")]
        Giga = G,
        [ValueDescription("G")]
        GigaConditional = G,
    }
}
