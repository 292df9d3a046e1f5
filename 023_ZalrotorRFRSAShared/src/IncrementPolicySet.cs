namespace Zalrotor.RF.RSA.Shared {
    using System;

    /// <summary>
    /// Chooses between the coarse and the fine increment step sets.
    /// </summary>
    [Serializable]
    public enum IncrementPolicySet {
        Coarse,
        Fine
    }
}
