/*
 * A producer reports changed, complete or stopped results, and consumers registered by an opaque
 * object token report when they have consumed them; events and optional delegates announce each
 * step.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Coordinates a producer of results with the consumers of those results.
    /// </summary>
    public interface IResultsCollectionParameter : IParameter
    {
        bool ProducerStopped { get; }

        bool ResultsAreComplete { get; }

        /// <summary>
        /// The returned object is the token later passed to UnregisterConsumer and
        /// ConsumerHasConsumedResults.
        /// </summary>
        object RegisterConsumer();

        /// <summary>
        /// The flag registers a consumer for complete results only.
        /// </summary>
        object RegisterConsumer(bool completeResultsOnly);

        void UnregisterConsumer(object consumerId);

        void ConsumerHasConsumedResults(object consumerId);

        void ProducerHasChangedResults();

        void ProducerHasChangedResults(bool resultsComplete);

        bool ProducerAvailable { get; set; }

        void ProducerHasStopped(bool stopped);

        void SetResultChangedDelegate(ResultsChangedDelegate del);

        void SetResultConsumedDelegate(ResultsConsumedDelegate del);

        event EventHandler ProducerStoppedChanged;

        event EventHandler ResultsChanged;

        event EventHandler ResultsConsumed;

        event EventHandler CompleteResultsConsumed;

        event EventHandler ResultsComplete;
    }
}
