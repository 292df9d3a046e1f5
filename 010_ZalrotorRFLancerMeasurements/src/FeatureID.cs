namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// View identifiers of the measurements that name theirs; each has one view.
    /// </summary>
    public enum FeatureID
    {
        TimeOverview = 0
    }
}
