namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Notify the status condition is added or removed.
    /// </summary>
    /// <param name="mgr">A StatusConditionManager object contains all status condition.</param>
    /// <param name="condition">The status condition that is added or deleted.</param>
    /// <param name="added">A bool value indicating whether the status condition is added(true) or deleted(false)</param>
    public delegate void StatusConditionDelegate(IStatusConditionsManager mgr, IStatusCondition condition, bool added);
}
