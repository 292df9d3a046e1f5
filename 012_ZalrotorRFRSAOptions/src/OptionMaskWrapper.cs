using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Options
{
    /// <summary>
    /// The set of enabled options, one flag per option number; an option never set is off.
    /// </summary>
    public class OptionMaskWrapper
    {
        private List<bool> m_options = new List<bool>();

        public OptionMaskWrapper()
        {
        }

        /// <summary>
        /// True when the option is enabled.
        /// </summary>
        public bool Get(int optionNumber)
        {
            return optionNumber >= 0 && optionNumber < m_options.Count && m_options[optionNumber];
        }

        public void Set(int optionNumber, bool enabled)
        {
            while (m_options.Count <= optionNumber)
            {
                m_options.Add(false);
            }
            m_options[optionNumber] = enabled;
        }
    }
}
