/*
 * Waits until every results-consumed parameter whose producer is available reports completion,
 * then raises WaitComplete. StartWait subscribes OnResultsComplete to each available result's
 * "CompleteResultsConsumed" notification through the notify helper, inside an ISDB transaction,
 * and records those results in a pending list. Each notification removes its sender from the list.
 * When the list empties, the handlers are removed, the code waits for stop unless free run is on,
 * and WaitComplete fires. If no producer is available, StartWait returns false and does the stop
 * wait itself instead of raising the event.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public class ResultsCompleteWait : RemotableObject, IDisposable
    {
        #region Private data members

        /// <summary>
        /// Results still awaited; StartWait fills it and OnResultsComplete drains it.
        /// </summary>
        private ArrayList m_waitingForResultCollection;
        private IResultsCollectionParameter[] m_results;
        private IAnalysisParameters m_parameters;
        private IsdbNotifyHelper m_helper;
        /// <summary>
        /// True when nothing was subscribed or once WaitComplete has fired; it stops the event from
        /// being raised again for the same StartWait.
        /// </summary>
        private bool m_waitComplete;
        private TraceFunc m_tracer;
        private StopWaiter m_stopWaiter;

        #endregion

        #region Constructor


        public ResultsCompleteWait(IAnalysisParameters pParameters, TraceFunc traceDelegate)
        {
            try
            {
                m_tracer = traceDelegate;
                m_tracer("ResultsCompleteWait::ResultsCompleteWait()");
                m_results = null;
                m_helper = new IsdbNotifyHelper();
                m_waitComplete = false;
                // With null parameters, m_results stays null, so StartWait returns false straight
                // away.
                if(pParameters == null)
                    return;
                m_parameters = pParameters;
                m_waitingForResultCollection = new ArrayList();

                m_results = pParameters.ResultsConsumedParameters;
            }
            catch
            {
                // Releases the helper and base resources before the exception is rethrown.
                Dispose();
                throw;
            }

        }


        #endregion

        #region Public methods

        [return:System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.U1)]
        public bool StartWait()
        {

            m_tracer("ResultsCompleteWait::StartWait()");

            if(m_results == null)
                return false;

            int count;

            m_waitingForResultCollection.Clear();
            bool bFreeRun = m_parameters.FreeRun.Value;
            bool wait = false;
            EventHandler resultCompleteHandler = OnResultsComplete;
            // The transaction stays open through the subscriptions and any stop wait, and is
            // disposed only after both.
            IDisposable transaction = RSASystem.System.ISDB.BeginTransaction();
            try
            {
                for(count = 0;count < m_results.Length;count++)
                {
                    if(m_results[count].ProducerAvailable)
                    {
                        // Results without an available producer are neither subscribed nor
                        // counted.
                        m_helper.Add((IDisposed2)m_results[count] ,"CompleteResultsConsumed", resultCompleteHandler, false);
                        m_waitingForResultCollection.Add(m_results[count]);
                        wait = true;
                    }
                }
            }
            catch(Exception){}

            // For example, with three results and none available and free run off, the call blocks
            // here, m_waitComplete becomes true, false is returned and WaitComplete never fires.
            if(!wait && !bFreeRun)
                WaitForStop();

            m_waitComplete = !(bool)wait;

            if(transaction != null)
                transaction.Dispose();

            return wait;
        }

        #endregion

        #region Public Events

        public event EventHandler WaitComplete;

        #endregion


        #region Private methods


        /// <summary>
        /// With two results subscribed, the first notification leaves a count of 1 and the second
        /// leaves 0, which triggers completion.
        /// </summary>
        private void OnResultsComplete(object sender, EventArgs e)
        {
            m_tracer("ResultsCompleteWait::OnResultsComplete()");
            // A sender that is not pending is ignored, but the count is still checked.
            if(m_waitingForResultCollection.Contains(sender))
                m_waitingForResultCollection.Remove(sender);

            int count = m_waitingForResultCollection.Count;

            if(  (count == 0) && (!m_waitComplete) )
            {
                // Handlers are removed before the stop wait and the event, so later notifications
                // are no longer delivered through them.
                Unsubscribe();

                if(!m_parameters.FreeRun.Value)
                    WaitForStop();
                EventHandler handler = WaitComplete;
                if(handler != null)
                    handler(this, System.EventArgs.Empty);
                m_waitComplete = true;
            }
        }

        private void Unsubscribe()
        {
            m_tracer("ResultsCompleteWait::Unsubscribe()");
            m_helper.RemoveAll();
        }

        private void WaitForStop()
        {
            m_tracer("ResultsCompleteWait::WaitForStop()");
            m_stopWaiter = new StopWaiter();
            m_stopWaiter.WaitForStop(m_parameters, 10000000);
        }

        private void ReleaseHelper()
        {
            m_tracer("ResultsCompleteWait::Dispose()");
            IDisposable helper = m_helper;
            if(helper != null)
                helper.Dispose();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// base.Dispose runs in finally, so base cleanup still happens if releasing the helper
        /// throws.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if(disposing)
            {
                try
                {
                    ReleaseHelper();
                }
                finally
                {
                    base.Dispose();
                }
            }
        }

        /// <summary>
        /// Replaces the base Dispose and routes through Dispose(true), which calls the base version
        /// itself.
        /// </summary>
        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
