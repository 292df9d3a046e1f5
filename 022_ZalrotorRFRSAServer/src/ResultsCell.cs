using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// This class defines a cell used to hold a collection of measurements or results. This cell keeps track of rules to decide on when producers of results should produce. Rules for production of results are based on when consumers of those results have been produced for the parameters they are consuming.
    /// </summary>
    public class ResultsCell : CompositeCell, IResultsCollectionParameter
    {

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsCell"/> class.
        /// </summary>
        /// <param name="db">The instance state database with the instrument parameter information.</param>
        /// <param name="name">The instrument parameter cell identification name.</param>
        public ResultsCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Every new cell starts with no producer available, nothing produced and the producer
            // marked stopped, so ProducerStopped reads true until a producer both becomes
            // available and reports that it runs.
            Initialize();
        }

        #endregion

        #region Public interface

        #region IResultsCollectionParameter implementation

        /// <summary>
        /// Determines if the producer for the results in this cell is stopped.
        /// </summary>
        /// <seealso cref="Zalrotor.RF.RSA.Shared.IParameter.Changed"/>
        public bool ProducerStopped
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    // Reports stopped when no producer is connected even if the producer never
                    // called ProducerHasStopped, so consumers need only one flag to know results
                    // will not arrive.
                    result = !m_producerAvailable || m_producerStopped;
                }
                return result;
            }
        }

        /// <summary>
        /// Determines if the results currently available are the complete results.
        /// </summary>
        /// <seealso cref="Zalrotor.RF.RSA.Shared.IParameter.Changed"/>
        public bool ResultsAreComplete
        {
            get
            {
                // Read without a transaction, unlike the other getters; the value is whatever the
                // last ProducerHasChangedResults call set.
                return m_resultsComplete;
            }
        }

        /// <summary>
        /// Call this function to register as a consumer of the results in this cell.  This is the method used if a consumer wants to use both partial and complete results (if available).
        /// </summary>
        /// <returns>An ID used to identify the consumer.  This ID must be used for some method calls that pass the ID.</returns>
        public object RegisterConsumer()
        {
            return RegisterConsumer(false);
        }

        /// <summary>
        /// Call this function to register as a consumer of the results in this cell.
        /// </summary>
        /// <param name="completeResultsOnly">True if you only want to use complete results, false if you will use partial results when/if available.</param>
        /// <returns>An ID used to identify the consumer.  This ID must be used for some method calls that pass the ID.</returns>
        /// <see cref="ProducerHasChangedResults"/> 
        /// <see cref="ConsumerHasConsumedResults"/>
        /// <see cref="UnregisterConsumer"/>
        public object RegisterConsumer(bool completeResultsOnly)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Each registration gets a new identifier object, so the same caller registering
                // twice counts as two consumers that must both respond.
                ConsumerIdentifier id = ConsumerIdentifier.NewConsumer(completeResultsOnly);
                m_consumers.Add(id);
                // A new consumer starts as responded, so registering during a round cannot hold
                // back the consumed notification for results it never saw.
                CheckAllResponded();
                return id;
            }
        }
        /// <summary>
        /// Call this function to remove a consumer from this cell.
        /// </summary>
        /// <param name="consumerId">ID of the consumer that was registered previously.</param>
        public void UnregisterConsumer(object consumerId)
        {
            // An ID of the wrong type or null is ignored rather than rejected, so unregistering
            // twice is harmless.
            ConsumerIdentifier id = consumerId as ConsumerIdentifier;
            if (id == null)
                return;

            using (ISDB.BeginImplicitTransaction())
            {
                m_consumers.Remove(id);
                // Removing the last consumer still outstanding can finish the round, so the check
                // runs again here.
                CheckAllResponded();
            }
        }

        /// <summary>
        /// Call this function when you are a consumer and you have acted on the results you are interested in.
        /// </summary>
        /// <param name="consumerId">ID of the consumer you registered previously.</param>
        /// <see cref="Zalrotor.RF.RSA.Shared.IParameter.Changed"/>
        public void ConsumerHasConsumedResults(object consumerId)
        {
            ConsumerIdentifier id = consumerId as ConsumerIdentifier;
            if (id == null)
                return;

            using (ISDB.BeginImplicitTransaction())
            {
                // Responses that arrive while nothing is produced are dropped; otherwise a late
                // reply from the previous round would count toward the next one.
                if (m_produced != resultsTypeProduced.None)
                {
                    m_consumers.SetResponded(id);
                    CheckAllResponded();
                }
            }
        }

        /// <summary>
        /// Call this method when you are a producer of results and you have a new set of results to be consumed.  The results are considered complete by default.
        /// </summary>
        /// <seealso cref="Zalrotor.RF.RSA.Shared.IParameter.Changed"/>
        public void ProducerHasChangedResults()
        {
            ProducerHasChangedResults(true);
        }

        /// <summary>
        /// Call this method when you are a producer of results and you have a new set of results to be consumed.
        /// </summary>
        /// <param name="resultsComplete">True if the results being produced are the complete results you intend to produce, false if you have only produced partial results and are still expecting to produce more to complete the results you are producing.</param>
        /// <see cref="Zalrotor.RF.RSA.Shared.IParameter.Changed"/>
        public void ProducerHasChangedResults(bool resultsComplete)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Starts a new round: every consumer must respond again before the results count
                // as consumed, even after partial results that were already consumed.
                m_consumers.ResetAllResponded();
                m_consumed = false;
                m_resultsComplete = resultsComplete;
                m_produced = resultsComplete ? resultsTypeProduced.Complete : resultsTypeProduced.Partial;

                // The return value from the changed delegate is kept and passed to the consumed
                // delegate at the end of this round; it is cleared first so a stopped producer
                // never hands on a stale value.
                m_resultsChangedReturn = null;
                if(!m_producerStopped && m_resultsChanged != null)
                    m_resultsChangedReturn = m_resultsChanged(this, resultsComplete);

                // Complete results raise both ResultsChanged and ResultsComplete; partial results
                // raise only ResultsChanged, and only complete results pass true as the new value.
                if (resultsComplete)
                    Changed(true, ChangeReason.Change1 | ChangeReason.Change2);
                else
                    Changed(null, ChangeReason.Change1);

                // Checked at once so that with no consumers, or none that wait for partial
                // results, the round finishes right away.
                CheckAllResponded();
            }
        }

        /// <summary>
        /// Gets or sets whether a producer of results is connected and available.
        /// </summary>
        public bool ProducerAvailable
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_producerAvailable;
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // Only a real transition acts, so setting the same value again raises no
                    // events.
                    if (m_producerAvailable != value)
                    {
                        m_producerAvailable = value;
                        // Losing the producer publishes an empty complete round, so consumers
                        // waiting on results are released instead of waiting on a producer that is
                        // gone.
                        if (!m_producerAvailable)
                        {
                            ProducerHasChangedResults(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Call this method when you are a producer of results and you have stopped producing.
        /// </summary>
        /// <param name="stopped">True if the producer has stopped producing, false if it produces again.</param>
        /// <see cref="Zalrotor.RF.RSA.Shared.IParameter.Changed"/>
        public void ProducerHasStopped(bool stopped)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Repeated calls with the same value do nothing, so the stopped event fires once
                // per transition.
                if (stopped != m_producerStopped)
                {
                    m_producerStopped = stopped;
                    if (stopped)
                    {
                        changeReason reason = changeReason.ProducerStopped;

                        // With nothing outstanding, stopping also signals both consumed events, so
                        // anyone waiting for consumption is not left waiting.
                        if (m_produced == resultsTypeProduced.None)
                        {
                            reason |=
                                changeReason.ResultsConsumed |
                                changeReason.CompleteResultsConsumed;
                        }
                        else
                            if (m_produced == resultsTypeProduced.Partial)
                            {
                                reason |=
                                    changeReason.CompleteResultsConsumed;
                            }

                        // Raised without a new value; restarting the producer raises no event
                        // here.
                        Changed((ChangeReason)reason);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the delegate that is called when the producer has changed the results.
        /// </summary>
        /// <param name="del">The delegate to call.</param>
        public void SetResultChangedDelegate(ResultsChangedDelegate del)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_resultsChanged = del;
            }
        }

        /// <summary>
        /// Sets the delegate that is called when the consumers have consumed the results.
        /// </summary>
        /// <param name="del">The delegate to call.</param>
        public void SetResultConsumedDelegate(ResultsConsumedDelegate del)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_resultsConsumed = del;
            }
        }

        /// <summary>
        /// Occurs when the stopped state of the producer of results changes.   Delegate type: System.EventHandler.
        /// </summary>
        public event EventHandler ProducerStoppedChanged
        {
            add { addEvent(value, ChangeReason.Change4); }
            remove { removeEvent(value, ChangeReason.Change4); }
        }

        /// <summary>
        /// Occurs when the producer of results is going to have a new result set to be consumed.  This event may occur more than once.   Delegate type: System.EventHandler.
        /// </summary>
        public event EventHandler ResultsChanged
        {
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }

        /// <summary>
        /// Occurs when the producer of results has produced complete results and another producer is no longer producing partial results for those same results.
        /// </summary>
        public event EventHandler ResultsComplete
        {
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }

        /// <summary>
        /// Occurs when consumers of the results in this cell have responded that they have consumed the results.
        /// </summary>
        public event EventHandler ResultsConsumed
        {
            add { addEvent(value, ChangeReason.Change3); }
            remove { removeEvent(value, ChangeReason.Change3); }
        }

        /// <summary>
        /// Occurs when consumers of the complete results in this cell have responded that they have consumed the results.  This is generated after the partial result consumers have responded, but the producer has not produced any more partial results.  The complete results consumed event will therefore not always be preceded by a partial results consumed event.
        /// </summary>
        public event EventHandler CompleteResultsConsumed
        {
            add { addEvent(value, ChangeReason.Change5); }
            remove { removeEvent(value, ChangeReason.Change5); }
        }

        #endregion


        #endregion

        #region Private state

        /// <summary>
        /// Tracks consumers in two sets by the results they wait for; the value is 1 when a
        /// consumer has responded this round and 0 when it has not.
        /// </summary>
        private class Consumers
        {

            private Dictionary<object, long> m_completeConsumers;
            private Dictionary<object, long> m_partialConsumers;

            /// <summary>
            /// Initializes a new instance of the <see cref="Consumers"/> class.
            /// </summary>
            public Consumers()
            {
                m_partialConsumers = new Dictionary<object, long>();
                m_completeConsumers = new Dictionary<object, long>();
            }

            /// <summary>
            /// Add a consumer to the consumer list.
            /// </summary>
            /// <param name="Id"></param>
            public void Add(ConsumerIdentifier Id)
            {
                if (Id.CompleteResultsOnly)
                    m_completeConsumers.Add(Id, 1);
                else
                    m_partialConsumers.Add(Id, 1);
            }

            /// <summary>
            /// Remove a consumer from the consumer list.
            /// </summary>
            /// <param name="Id"></param>
            public void Remove(ConsumerIdentifier Id)
            {
                if (Id.CompleteResultsOnly)
                {
                    // Unknown IDs are ignored, so removing twice does not throw.
                    if (m_completeConsumers.ContainsKey(Id))
                        m_completeConsumers.Remove(Id);
                }
                else
                {
                    if (m_partialConsumers.ContainsKey(Id))
                        m_partialConsumers.Remove(Id);
                }
            }

            /// <summary>
            /// Set a consumer to be responded in the consumer list.
            /// </summary>
            /// <param name="Id">consumer id</param>
            public void SetResponded(ConsumerIdentifier Id)
            {
                if (Id.CompleteResultsOnly)
                {
                    if (m_completeConsumers.ContainsKey(Id))
                        m_completeConsumers[Id] = 1;
                }
                else
                {
                    if (m_partialConsumers.ContainsKey(Id))
                        m_partialConsumers[Id] = 1;
                }
            }

            /// <summary>
            /// Reset all consumers as not responded.
            /// </summary>
            public void ResetAllResponded()
            {
                // The keys are copied first because changing a dictionary value while enumerating
                // its keys throws.
                object[] ids = new object[m_partialConsumers.Count];
                m_partialConsumers.Keys.CopyTo(ids, 0);
                foreach (object Id in ids)
                {
                    m_partialConsumers[Id] = 0;
                }

                ids = new object[m_completeConsumers.Count];
                m_completeConsumers.Keys.CopyTo(ids, 0);
                foreach (object Id in ids)
                {
                    m_completeConsumers[Id] = 0;
                }
            }

            /// <summary>
            /// Check if all consumers have responded.
            /// </summary>
            public bool AllResponded(bool completeResultsOnly)
            {
                bool result = true;

                // For complete results every consumer must respond; for partial results only
                // consumers that take partial results count, so complete-only consumers never
                // block a partial round.
                if (completeResultsOnly)
                {
                    // With no consumers the round counts as responded, so the results are consumed
                    // at once.
                    if (m_completeConsumers.Count + m_partialConsumers.Count > 0)
                        result = !m_completeConsumers.ContainsValue(0) && !m_partialConsumers.ContainsValue(0);
                }
                else
                {
                    if (m_partialConsumers.Count > 0)
                        result = !m_partialConsumers.ContainsValue(0);
                }

                return result;
            }

        }
        Consumers m_consumers;
        /// <summary>
        /// Starts stopped so no delegate runs before the producer says it produces.
        /// </summary>
        private bool m_producerStopped = true;
        bool m_consumed;
        resultsTypeProduced m_produced;
        bool m_producerAvailable;

        /// <summary>
        /// Represents the internal values for the results change reason.  Used to build up the change reason set to report to the consumer.
        /// </summary>
        /// <seealso cref="Zalrotor.RF.RSA.Shared.IParameter.Changed"/>
        [Flags]
        public enum changeReason
        {
            /// <summary>
            /// Child of this cell has been added.
            /// </summary>
            ChildAdded = 1 << 5,
            /// <summary>
            /// Child of this cell has been removed.
            /// </summary>
            ChildRemoved = 1 << 6,
            /// <summary>
            /// Child of this cell has changed.
            /// </summary>
            ChildChanged = 1 << 3,

            /// <summary>
            /// The results of a measurement have changed.
            /// </summary>
            ResultsChanged = 1 << 5,
            /// <summary>
            /// The results of a measurement are now the complete results.
            /// </summary>
            ResultsComplete = 1 << 6,
            /// <summary>
            /// Consumer has consumed values.  All results have been transferred to the user level.
            /// </summary>
            ResultsConsumed = 1 << 7,
            /// <summary>
            /// The producer of the results has stopped sending results.
            /// </summary>
            ProducerStopped = 1 << 8,
            /// <summary>
            /// Consumer has consumed complete results.  All results have been transferred to the user level.
            /// </summary>
            CompleteResultsConsumed = 1 << 9
        }


        /// <summary>
        /// None means no round is waiting to be consumed; it is set back to None as soon as a round
        /// is consumed.
        /// </summary>
        private enum resultsTypeProduced
        {
            None,
            Partial,
            Complete,
        }
        private ResultsChangedDelegate m_resultsChanged;
        private bool m_resultsComplete = false;
        private ResultsConsumedDelegate m_resultsConsumed;
        private ResultsCell.DelayedAction m_delayedAction;
        private bool m_waitForDelayedAction = false;
        private object m_resultsChangedReturn;

        /// <summary>
        /// This class is a callback object that is sent to the consumer to indicate when the set of results have been consumed.  THis is needed when some consumers need to do longer term processing to get the results consumed and until then we don't want the producer to do another round of producing more results.
        /// </summary>
        private class DelayedAction : IDelayedAction
        {
            /// <summary>
            /// Parent results cell that is being notified.
            /// </summary>
            private ResultsCell m_parent;

            /// <summary>
            /// Flag stating that the results consumer has completed this action.
            /// </summary>
            public bool IsCompleted = false;

            /// <summary>
            /// Initializes a new instance of the <see cref="DelayedAction"/> class.
            /// </summary>
            /// <param name="parent">The parent results cell.</param>
            public DelayedAction(ResultsCell parent)
            {
                m_parent = parent;
            }

            /// <summary>
            /// Called when the results consumer has completed consuming the results for this set of results.
            /// </summary>
            public void Completed()
            {
                // Ignore, if the action has already been completed
                if (IsCompleted == true)
                {
                    return;
                }

                m_parent.DelayedActionCompleted(this);
            }
        }


        /// <summary>
        /// returns the consumer identifier to use.
        /// </summary>
        public class ConsumerIdentifier : Identifier
        {
            private bool m_complete;

            private ConsumerIdentifier(bool completeResultsOnly)
            {
                m_complete = completeResultsOnly;
            }

            /// <summary>
            /// Creates a new consumer ID
            /// </summary>
            /// <param name="completeResultsOnly">should a partial or complete results set be consumed.</param>
            /// <returns>a new consumer id</returns>
            public static ConsumerIdentifier NewConsumer(bool completeResultsOnly)
            {
                return new ConsumerIdentifier(completeResultsOnly);
            }


            /// <summary>
            /// Gets whether to wait for complete results or not.
            /// </summary>
            public bool CompleteResultsOnly
            {
                get { return m_complete; }
            }
        }

        #endregion

        #region Private operations

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Initialize()
        {
            m_consumers = new Consumers();
            m_consumed = false;
            m_produced = resultsTypeProduced.None;
            m_producerAvailable = false;
            // A single instance is reused for every round and reset before each hand-off, so a
            // reference kept from an old round completes whatever round is current.
            this.m_delayedAction = new ResultsCell.DelayedAction(this);

            ClientNotifyPriority = NotifyPriority.MinPriority;
        }

        /// <summary>
        /// Checks if all the consumers have responded to a result set.  If all have responded and the results haven't been consumed, the results are consumed and are cleared out.
        /// </summary>
        void CheckAllResponded()
        {
            // The type of round decides which consumers must respond and whether the
            // complete-consumed event fires.
            bool completeResultsOnly = (m_produced == resultsTypeProduced.Complete);

            if (m_produced != resultsTypeProduced.None && m_consumers.AllResponded(completeResultsOnly) && !m_consumed)
            {
                // With a running producer and a consumed delegate, finishing is deferred until the
                // delegate's consumer calls Completed, so the producer does not start another
                // round while results are still in use.
                if (!m_producerStopped && m_resultsConsumed != null)
                {
                    // Flags are set before the call so that a delegate completing synchronously
                    // finishes the round at once.
                    m_delayedAction.IsCompleted = false;
                    m_waitForDelayedAction = true;

                    m_resultsConsumed(this, m_resultsChangedReturn, m_delayedAction, completeResultsOnly);
                }
                else
                {
                    // With a stopped producer or no delegate, the round is consumed immediately.
                    InternalDelayedActionCompleted(m_delayedAction);
                }
            }
        }

        /// <summary>
        /// This method is called when a delayed action has been completed.  This is for consumers that don't act on the results on this thread.
        /// </summary>
        /// <param name="delayedAction">The Delayed ACTION that is completed.</param>
        void DelayedActionCompleted(DelayedAction delayedAction)
        {
            // Completed may come from another thread, so the state is changed inside a transaction
            // like the public calls.
            using (ISDB.BeginImplicitTransaction())
            {
                // Ignored unless a hand-off is pending, so a Completed from a round already
                // finished has no effect.
                if (m_waitForDelayedAction && !delayedAction.IsCompleted)
                {
                    InternalDelayedActionCompleted(delayedAction);
                }
            }
        }

        /// <summary>
        /// Marks the current results as consumed and reports the consumption to the listeners.
        /// </summary>
        /// <param name="delayedAction"></param>
        void InternalDelayedActionCompleted(ResultsCell.DelayedAction delayedAction)
        {
            // Read before m_produced is reset, because the reset loses the round type.
            bool completeResultsOnly = (m_produced == resultsTypeProduced.Complete);

            m_waitForDelayedAction = false;

            // The shared instance is marked instead of the argument, which is the same object in
            // every call made here.
            m_delayedAction.IsCompleted = true;
            m_consumed = true;
            m_produced = resultsTypeProduced.None;
            if (completeResultsOnly == true)
                Changed(ChangeReason.Change3 | ChangeReason.Change5);
            else
                Changed(ChangeReason.Change3);
        }

        #endregion

    }
}
