using System;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Text of an exception for the error log.
    /// </summary>
    public class ExceptionHelper
    {
        /// <summary>
        /// The message of the exception followed by those of its inner exceptions.
        /// </summary>
        public static string Message(Exception e)
        {
            string message = string.Empty;
            for (Exception ex = e; ex != null; ex = ex.InnerException)
            {
                if (message.Length > 0)
                    message += " --> ";
                message += ex.GetType().Name + ": " + ex.Message;
            }
            return message;
        }

        private ExceptionHelper()
        {
        }
    }
}
