/*
 * Exception type that carries a message together with the exception that caused it.
 */
using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Server
{
    class MeasurementException : ApplicationException
    {
        /// <summary>
        /// Passes both to the base, so the cause stays readable as InnerException.
        /// </summary>
        public MeasurementException(string msg, Exception inner) 
            : base (msg, inner)
        {
        }
    }
}
