/*
 * Contracts for grammar registration, a client that invokes delegates with or without returning a
 * result and exposes an ID, and a trace callback.
 */
using System;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public interface IPI
    {
        void AddPIGrammar();
    }
    
    public interface IPIClient
    {
        object Invoke(Delegate d, object[] args);
        void BlindInvoke(Delegate d, object[] args);
        Int32 ID
        {
            get;
        }
    }
    public delegate void TraceFunc(string msg);
}
