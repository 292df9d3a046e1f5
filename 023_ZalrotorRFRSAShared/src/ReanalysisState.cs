namespace Zalrotor.RF.RSA.Shared {
    /// <summary>
    /// Active means a replay is running, not just allowed.
    /// </summary>
    public enum ReanalysisState {
        Disabled,
        Enabled,
        Active
    }
}
