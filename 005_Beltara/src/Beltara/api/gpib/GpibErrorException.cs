using System;


namespace beltara.api.gpib
{
    /// <summary>
    /// Thrown for GPIB hardware failure
    /// </summary>
    [Serializable]
    public class GpibErrorException : SystemException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        internal GpibErrorException()
            : base("GPIB fault condition detected")
        {
        }


        /// <summary>
        /// Carries a caller-supplied message in place of the default fault text.
        /// </summary>
        public GpibErrorException(string s)
            : base(s)
        {
        }
    }
}
