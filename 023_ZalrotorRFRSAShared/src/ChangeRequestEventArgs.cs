using System;
namespace Zalrotor.RF.RSA.Shared
{
    public class ChangeRequestEventArgs : EventArgs
    {
        public ChangeRequestEventArgs(changeReasonTableEditor initRequest)
        {
            this.m_request = initRequest;
        }

        public ChangeRequestEventArgs(changeReasonTableEditor initRequest, double duplicateVal)
        {
            this.m_request = initRequest;
            // DuplicateVal stays 0 when built with the one-argument constructor.
            this.m_duplicateVal = duplicateVal;
        }

        /// <summary>
        /// requested changed mode
        /// </summary>
        public changeReasonTableEditor Request
        {
            get { return this.m_request;  }
        }

        /// <summary>
        /// if there are duplicate times, this is the data current time at the time. This can
        /// be used to indicate to the user which point to remove.
        /// </summary>
        public double DuplicateVal
        {
            get { return this.m_duplicateVal; }
        }

        /// <summary>
        /// requested changed mode
        /// </summary>
        private changeReasonTableEditor m_request;
        private double m_duplicateVal;
    }
}
