namespace Zalrotor.RF.RSA.Shared {
    /// <summary>
    /// Active means a replay is running, not just allowed.
    /// </summary>
    public enum ReanalysisState {
        Disabled,
        Enabled,
        Active,
        // Values that no member above stands for.
        Actual,
        Synthetic,
        // Other names that callers use for the values above.
        InProgress = Active,
        Playback = Active,
        Analysis = Active,
        Cancel = Disabled,
    }
}
