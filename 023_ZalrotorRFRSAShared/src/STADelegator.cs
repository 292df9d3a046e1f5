/*
 * Runs delegates on the thread that created the delegator by sending them to a hidden Windows
 * Forms control owned by that thread. STADelegator is the public face and forwards every call to
 * STADelegatorImpl, which wraps MyControl. Invoke waits for the delegate's result, while
 * BlindInvoke queues the call and returns at once. Both paths swap in the ClientContext given at
 * construction around the call, except when an Invoke caller asks to keep its own.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Send requests to single and multiple threaded apartments
    /// </summary>
    public class STADelegator : RemotableObject, ILogicalThreadAffinative, IDisposable
    {
        private STADelegatorImpl impl;

        public STADelegator()
        {
            impl = new STADelegatorImpl(null);
        }

        public STADelegator(ClientContext context)
        {
            impl = new STADelegatorImpl(context);
        }

        public void BlindInvoke (Delegate d, object[] args)
        {
            impl.BlindInvoke(d,args);
        }

        public object Invoke(Delegate d, object[] args)
        {
            return impl.Invoke(false,d,args);
        }

        public object Invoke(bool inheritClientContext, Delegate d, object[] args)
        {
            return impl.Invoke(inheritClientContext,d,args);
        }

        /// <summary>
        /// The control is disposed after the base object; any later call that reaches the disposed
        /// control throws.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            impl.Dispose();
        }
    }

    // internal implementation class
    internal class STADelegatorImpl
    {
        internal class MyControl : Control
        {
            private ClientContext context;

            public MyControl(ClientContext context)
            {
                this.context = context;
            }

            private class InvokeTarget
            {
                public Delegate d;
                public object[] args;
                public ClientContext context;
                public InvokeTarget(Delegate d, object[] args, ClientContext context)
                {
                    this.d = d;
                    this.args = args;
                    this.context = context;
                }
            }

            public void MyBeginInvoke(Delegate d, object[] args)
            {
                InvokeTarget dListener = new InvokeTarget(d, args, context);
                BlindInvokee bl = new BlindInvokee(MyBlindInvokeTarget);
                BeginInvoke(bl, new object[] { dListener });
            }

            /// <summary>
            /// The context swap happens on the calling thread, and Control.Invoke then blocks until
            /// d has run on the control's thread; with invokeInherit true, the caller's current
            /// context stays in place.
            /// </summary>
            public object MyInvoke(Delegate d, object[] args, bool invokeInherit)
            {
                ClientContext saveContext = null;
                if (!invokeInherit)
                {
                    saveContext = ClientContext.Replace(context);
                }

                object ret = base.Invoke(d, args);

                if (!invokeInherit)
                {
                    ClientContext.Replace(saveContext);
                }

                return ret;
            }

            private delegate void BlindInvokee(InvokeTarget t);

            private void MyBlindInvokeTarget(InvokeTarget it)
            {
                ClientContext save = ClientContext.Replace(it.context);
                // Calls d through reflection, so an exception from d arrives wrapped in a
                // TargetInvocationException on the control's thread.
                it.d.Method.Invoke(it.d.Target, it.args);
                ClientContext.Replace(save);
            }
        }

        private MyControl m_invokeTarget;

        public STADelegatorImpl(ClientContext context)
        {
            m_invokeTarget = new MyControl(context);
            // Control.Invoke and BeginInvoke need a window handle; creating it here ties the
            // control to the constructing thread, which must keep pumping messages for queued
            // calls to run.
            m_invokeTarget.CreateControl();

            // force it to create a handle
            IntPtr handle = m_invokeTarget.Handle;
        } //STADelegator

        internal void BlindInvoke(Delegate d, object[] args)
        {
            // Blind calls always run under the delegator's own context, because the inherit flag
            // plays no part on that path.
            this.requestInvoke(false,d, args, true);
        } //BlindInvoke

        internal object Invoke(bool inheritClientContext, Delegate d, object[] args)
        {
            return this.requestInvoke(inheritClientContext,d,args,false);
        }

        internal void Dispose()
        {
            m_invokeTarget.Dispose();
        }

        private object requestInvoke(bool inheritClientContext, Delegate d, object[] args, bool blind)
        {
            // Rejects a null delegate before anything is queued, on both paths.
            if ( d == null )
            {
                throw new ArgumentNullException("Delegate is null");
            }

            object ret = null;
            if ( blind )
            {
                // A blind call returns null immediately, so the caller never sees d's result or
                // its exceptions.
                this.m_invokeTarget.MyBeginInvoke(d, args);
            }
            else
            {
                ret = this.m_invokeTarget.MyInvoke(d, args, inheritClientContext);
            }

            return ret;
        }
    }
}
