/*
 * Defines an exception that carries a message and a wrapped cause.
 */
using System;

namespace Zalrotor.RF.RSA.Server
{
    class OutputException : System.ApplicationException

    {
        /// <summary>
        /// Both arguments pass unchanged to ApplicationException.
        /// </summary>
        public OutputException(String msg, Exception inner) :
            base(msg, inner)
        {
        }
    }
}
