/*
 * Exception for save or restore failures that carries the affected FileName along with the message
 * and inner exception.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    public class SaveRestoreException : ApplicationException
    {
        public string FileName;

        public SaveRestoreException(string fileName, string message, Exception e)
            : base(message, e)
        {
            FileName = fileName;
        }
    }
}
