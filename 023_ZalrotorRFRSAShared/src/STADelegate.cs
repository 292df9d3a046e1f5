using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This class is used by the Service Models for the Lancer and Aris projects. 
    /// It attemtps to enhance the overall performance when using the delegate on a service model
    /// by invoking COM components on the same thread and apartment.  If this class is to be used
    /// with a delegate to access the service model on which it lives, it should be 
    /// constructed and initialized on that thread and thread apartment from the constructor.  
    /// That is, it will establish an apartment (STA) context for internal COM components to be 
    /// instantiated in.
    /// The delegate should be listed in client code to be invoked via this object?s BlindInvoke or
    /// Invoke method.
    /// </summary>
    public class STADelegate
    {
        private STADelegator m_delegator;
        private Delegate m_delegate;

        /// <summary>
        /// A constructor that takes no parameters
        /// </summary>
        public STADelegate()
        {
            m_delegator = new STADelegator();
        }

        /// <summary>
        /// A constructor that takes a delegator object to handle invocations
        /// </summary>
        /// <param name="delegator">An object that invokes a delegate</param>
        public STADelegate(STADelegator delegator)
        {
            m_delegator = delegator;
        }

        /// <summary>
        /// Invoke without waiting for a return value
        /// </summary>
        /// <param name="args">The arguments to the delegate</param>
        public void BlindInvoke(object[] args)
        {
            // thinking about delegate multi cast
            Delegate[] delegates = m_delegate.GetInvocationList();
            // Each member of a multicast delegate goes through the delegator separately.
            foreach (Delegate del in delegates)
            {
                m_delegator.BlindInvoke(del, args);
            }
        }

        /// <summary>
        /// Invoke after a delegate returns
        /// </summary>
        /// <param name="args">Arguments to the delegate</param>
        /// <returns>return value</returns>
        public object Invoke(object[] args)
        {
            Object returnValue = null;
            // thinking about delegate multi cast
            Delegate[] delegates = m_delegate.GetInvocationList();
            foreach (Delegate del in delegates)
            {
                // Every handler runs, but only the last handler's result is returned.
                returnValue = m_delegator.Invoke(del, args);
            }
            return returnValue;
        }

        /// <summary>
        /// The external delegate to be called
        /// </summary>
        public Delegate Target
        {
            get { return m_delegate; }
            set { m_delegate = value; }
        }
    }
}
