using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public partial class ResultsCompleteOverlappedCommand
    {
        /// <summary>
        /// Waits for the results of the selected analysis; the operation-complete response is sent
        /// when they are complete, or at once when there is nothing to wait for.
        /// </summary>
        public virtual void StartWait()
        {
            m_tracer("ResultsCompleteOverlappedCommand.StartWait");
            IAnalysis analysis = CABase.Instance.GetSelectedAnalysis();
            m_waiter = new ResultsCompleteWait((analysis != null) ? analysis.SystemParameters : null, m_tracer);
            m_waiter.WaitComplete += new EventHandler(OnSendOPCDone);
            if (!m_waiter.StartWait())
            {
                OnSendOPCDone(this, EventArgs.Empty);
            }
        }
    }
}
