/*
 * Exception carrying a message plus the inner exception that caused it.
 */
using System;

namespace Zalrotor.RF.RSA.Server
{
    class AnalysisException : ApplicationException
    {
        /// <summary>
        /// Hands the message and cause unchanged to ApplicationException.
        /// </summary>
        public AnalysisException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }
}
