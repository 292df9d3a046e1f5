/*
 * Callback given a results parameter and a completeness flag; it returns an object.
 */
namespace Zalrotor.RF.RSA.Shared {
    public delegate object ResultsChangedDelegate(IResultsCollectionParameter parameter, bool completeResults);
}
