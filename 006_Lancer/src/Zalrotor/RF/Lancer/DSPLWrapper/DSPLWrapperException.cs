/*
 * Turns an arbitrary exception into a DSPLWrapperException that carries the original's message,
 * except that out-of-memory exceptions pass through unchanged. NewException is the entry point,
 * and it builds the message with the release formatter, which keeps only e.Message.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public class DSPLWrapperException : System.ApplicationException
    {
        static public Exception NewException(Exception e)
        {
            Exception ex;

            // An out-of-memory exception is returned as the same object rather than wrapped, so
            // callers can still catch it by its own type.
            if (e is System.OutOfMemoryException)
            {
                ex = e;
            }
            else
            {
                ex = new DSPLWrapperException(e, CreateMessage(e));
            }

            return ex;
        }

        static string CreateMessage(DSPLException e)
        {
            string msg;

            msg = CreateReleaseMessage(e);

            return msg;
        }

        static string CreateMessage(Exception e)
        {
            string msg;

            msg = CreateReleaseMessage(e);

            return msg;
        }

        static string CreateDebugMessage(Exception e)
        {
            return e.Message
                + " StackTrace:" + e.StackTrace;
        }

        static string CreateReleaseMessage(Exception e)
        {
            return e.Message;
        }

        public string FileName;
        public int LineNumber;
        public int ErrorCode;

        DSPLWrapperException(Exception e, string message)
            : base (message)
        {
        }
    }
}
