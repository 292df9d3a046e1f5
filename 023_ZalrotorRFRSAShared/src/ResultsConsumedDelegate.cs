/*
 * Callback given a results parameter, an object, an IDelayedAction and a completeness flag.
 */
namespace Zalrotor.RF.RSA.Shared {
    public delegate void ResultsConsumedDelegate(IResultsCollectionParameter parameter, object resultsChangedReturn, IDelayedAction action, bool completeResults);
}
