namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// The view identifiers a measurement registers its information under.
    /// </summary>
    public enum ViewApplications
    {
        Default = 0
    }
}
