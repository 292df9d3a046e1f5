/*
 * Signals operation completion through Module1.gpibOpcOperationComplete when an OPC send finishes
 * or a pending wait is aborted, tracing each path and releasing the current waiter.
 */
using System;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Utilities;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public partial class ResultsCompleteOverlappedCommand : IOverlappedCommand
    {
        public bool DoneWaiting;
        /// <summary>
        /// Cleared by DisposeWaiter, so AbortWait signals only while a waiter is held, whereas
        /// OnSendOPCDone signals regardless.
        /// </summary>
        ResultsCompleteWait m_waiter;
        TraceFunc m_tracer;
        public ResultsCompleteOverlappedCommand(TraceFunc traceDel)
        {
            // Must not be null, because OnSendOPCDone calls it unconditionally.
            m_tracer = traceDel;
            DoneWaiting = false;
        }

        public virtual void AbortWait()
        {
            if (m_waiter != null)
            {
                Module1.gpibOpcOperationComplete(OpcCommandType.OpcResponse);
                m_tracer("ResultsCompleteOverlappedCommand.AbortWait");
                DisposeWaiter();
            }
        }

        public void OnSendOPCDone(object sender, EventArgs args)
        {
            m_tracer("ResultsCompleteOverlappedCommand.OnSendOPCDone");
            if (m_waiter != null)
            {
                DisposeWaiter();
            }
            Module1.gpibOpcOperationComplete(OpcCommandType.OpcResponse);
        }

        /// <summary>
        /// Disposes the waiter only if it implements IDisposable, then always drops the reference.
        /// </summary>
        void DisposeWaiter()
        {
            IDisposable option1 = m_waiter as IDisposable;
            if(option1 != null)
                option1.Dispose();
            m_waiter = null;
        }
    }
}
