using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The purpose of this control is to notify a ResultsCollection's "Consumer"
    /// that results are waiting and have been consumed. Since there is no
    /// weak-typed notification for visiblity changes or processing messages,
    /// this is the best way to provide the desired functionality.
    /// </summary>
    public class ResultsConsumerSynchronization : Control
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set before unregistering so a late ReportResultsConsumed does nothing after
                // disposal.
                disposed = true;
                helper.Dispose();
                if (results != null)
                {
                    results.UnregisterConsumer(consumerId);
                }
            }
            base.Dispose(disposing);
        }

        public IResultsCollectionParameter ResultsToSynchronize
        {
            set
            {
                // Setting the same collection again is ignored, so the consumer is not registered
                // twice.
                if (results != value)
                {
                    if (results != null)
                    {
                        results.UnregisterConsumer(consumerId);
                    }

                    results = value;

                    // Every registration gets a new ID; the old one was unregistered just above,
                    // so the collection never holds two IDs for this control.
                    consumerId = (results == null) ? null : results.RegisterConsumer();

                    helper.RemoveAll();

                    if (results != null)
                    {
                        helper.Add(results, "ResultsChanged", OnResultsChanged);
                        helper.Initialize();
                    }
                }
            }
        }

        private void OnResultsChanged(object sender, EventArgs e)
        {
            newResults = true;

            // Make sure a message to update the results arrives.  It will
            // do nothing if the results have already been consumed.
            if (this.IsHandleCreated)
            {
                // BeginInvoke posts the report to the UI thread without blocking the producer;
                // it runs directly only when there is no window handle to post to.
                this.BeginInvoke(new MethodInvoker(ReportResultsConsumed));
            }
            else
            {
                ReportResultsConsumed();
            }
        }

        public void ReportResultsConsumed()
        {
            // The newResults flag makes a second report for the same results do nothing, so extra
            // calls from painting are harmless.
            if (newResults && (!disposed) && (results != null) && (null != consumerId))
            {
                results.ConsumerHasConsumedResults(consumerId);
                newResults = false;
            }
        }

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IResultsCollectionParameter results = null;
        private object consumerId = null;
        private bool newResults = false;
        private bool disposed = false;
    }
}
