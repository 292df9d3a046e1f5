namespace Zalrotor.RF.RSA.Options
{
    /// <summary>
    /// Used internally by the RSA to unlock individual options.
    /// Each option key has a unique ID and a key string
    /// </summary>
    public class OptionKey
    {

        /// <summary>
        /// Zero until assigned; the shown code never sets another value, so every instance reports
        /// zero.
        /// </summary>
        private ulong m_uniqueId;

        private string m_optionKey;

        public OptionKey()
        {
            m_uniqueId = 0;
            // Key stays null here, so callers reading Key must handle null.
            m_optionKey = null;
        }

        /// <summary>
        /// Option key unique identifier
        /// </summary>
        public ulong UniqueId
        {
            get
            {
                return m_uniqueId;
            }
        }

        /// <summary>
        /// Option key string
        /// </summary>
        public string Key
        {
            get
            {
                return m_optionKey;
            }
        }
    }
}
