using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary> 
	/// This cell is used by cell-based measurements to provide a synchronization object
	/// between a producer (the measurement that is publishing a measured value) and a
	/// consumer (who wants a measured value and that is waiting for a producer to send one).
	/// </summary>
	/// <remarks>
	/// This is a leaf cell of a cell measurement command container structure that a cell 
	/// measurement has constructed.  It is not directly assigned to the ISDB by itself.
	/// </remarks>
    public class SynchronizationCell : Cell, ISynchronize
    {
        /// <summary>
        /// All producer and consumer state lives in this inner cell; this class only forwards to
        /// it.
        /// </summary>
        private ResultsCell m_resultsCell;

        ///<summary>Constructor which takes a parent database.</summary>
        public SynchronizationCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // m_resultsCell stays null until Initialize has run, so every member below depends on
            // this call.
            Initialize(db, name);
        }

        ///<summary>Register a consumer that will wait for values from a producer.</summary>
        public object RegisterConsumer()
        {
            return m_resultsCell.RegisterConsumer();
        }
        
        ///<summary>Unregister a consumer that no longer waits for values.</summary>
        public void UnregisterConsumer(object consumerId)
        {
            m_resultsCell.UnregisterConsumer(consumerId);
        }

		///<summary>Call to indicate that the consumer has gotten a value from a producer and can continue
		///waiting for another one.</summary>
        public void ConsumerHasConsumedEvent(object consumerId)
        {
            m_resultsCell.ConsumerHasConsumedResults(consumerId);
        }

        ///<summary>Call to indicate that the producer has produced a value.</summary>
        public void ProducerHasProducedEvent()
        {
            m_resultsCell.ProducerHasChangedResults();
        }

        ///<summary>Raised when a consumer has consumed a value.</summary>
        public event EventHandler EventConsumed
        {
            // Handlers are attached to the inner cell, not to this cell, so they must be removed
            // through the same event to detach.
            add
            {
                m_resultsCell.ResultsConsumed += value;
            }
            remove
            {
                m_resultsCell.ResultsConsumed -= value;
            }
        }
        ///<summary>Raised when a producer has produced a value.</summary>
        public event EventHandler EventProduced
        {
            add
            {
                m_resultsCell.ResultsComplete += value;
            }
            remove
            {
                m_resultsCell.ResultsComplete -= value;
            }
        }

        /// <summary>
        /// End any session-related data structures associated with this cell.
        /// </summary>
        public override void Dispose()
        {
            // The inner cell is disposed after the base, and the null check covers the case where
            // Initialize never created it.
            base.Dispose();
            if (m_resultsCell != null)
                m_resultsCell.Dispose();
        }

        private void Initialize(InstrumentStateDatabase db, string name)
        {
            // These flags keep the cell out of saving, touching and defaulting, since it holds
            // synchronization state rather than a setting.
            Savable = false;
            Touchable = false;
            Defaultable = false;
            // create internal cell to do the sync with
            m_resultsCell = new ResultsCell(db, name + ":resultCell");
        }
    }
}
