namespace Zalrotor.RF.RSA.Shared {
    using System;

    /// <summary>
    /// Rules for stepping a numeric setting up or down.
    /// </summary>
    [Serializable]
    public enum IncrPolicy {
        IncrFixed,
        Incr125,
        Incr124,
        Incr1235,
        IncrProportion,
        Decade
    }
}
