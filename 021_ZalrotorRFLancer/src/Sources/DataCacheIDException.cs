using System;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Thrown when the record set and record IDs asked for are not (or no longer) held by the
    /// data cache.
    /// </summary>
    public class DataCacheIDException : ApplicationException
    {
        public DataCacheIDException(string message)
            : base(message)
        {
        }
    }
}
