using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    // filter enums are duplicated because of namespace organization and ease of UI binding
    public enum ACPRFilterType
    {
        None,
        [ValueDescription("Root-raised Cosine")]
        RootRaisedCosine
    }
}
