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

        /// <summary>
        /// Sets the serial number and nomenclature that a key is checked against.
        /// </summary>
        /// <returns>true when both are given</returns>
        public bool SetProductInformation(string serialNumber, string productNomenclature)
        {
            m_serialNumber = serialNumber;
            m_productNomenclature = productNomenclature;
            return !string.IsNullOrEmpty(serialNumber) && !string.IsNullOrEmpty(productNomenclature);
        }

        /// <summary>
        /// Takes the key string to be checked by GetOptionMask.
        /// </summary>
        /// <returns>true when a key string is given</returns>
        public bool SetKey(string key)
        {
            m_optionKey = key;
            return !string.IsNullOrEmpty(key);
        }

        /// <summary>
        /// Decodes the options that the key enables into the mask. This build holds no key
        /// decoder, so no key string is accepted: every key is refused as BadKeystring and the
        /// mask is left as it was (no options enabled).
        /// </summary>
        public OptionKeyStatus GetOptionMask(OptionMaskWrapper mask)
        {
            return OptionKeyStatus.BadKeystring;
        }

        private string m_serialNumber;
        private string m_productNomenclature;
    }
}
