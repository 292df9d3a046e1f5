/*
 * Application exception that pairs a message with the exception that caused it.
 */
using System;

namespace Zalrotor.RF.RSA.Server
{
    class SystemManagerException : ApplicationException
    {
        public SystemManagerException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }
}
