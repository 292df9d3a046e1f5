/*
 * ApplicationException subtype carrying a message plus the inner exception that caused it.
 */
using System;

namespace Zalrotor.RF.RSA.Server
{
    class AcquisitionSourceException : ApplicationException
    {
        public AcquisitionSourceException(string msg, Exception inner)
            :base(msg, inner)
        { }
        }
}
