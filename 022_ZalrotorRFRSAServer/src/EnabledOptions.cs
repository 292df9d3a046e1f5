/*
 * Records which options the instrument has. Software options are looked up in an option mask, and
 * hardware options in a list of option numbers. Two option enum types, given at construction,
 * supply the option numbers to walk. To build the description lists, every software enum value is
 * walked, then every hardware enum value. For each enabled value, the long or short description is
 * read from its attribute information. Only visible, non-empty descriptions are kept. The
 * application flag, option key string and unique id are plain stored values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The options the instrument has: software options from the option mask of the option
    /// key, hardware options as the hardware reports them.  The option enums carry the
    /// descriptions (EnabledOptionAttribute).
    /// </summary>
    public class EnabledOptions : RemotableObject, IEnabledOptions
    {
        /// <summary>
        /// Both types must be enums whose underlying type is int. Enum.GetValues rejects a non-enum
        /// type, and the (int) unboxing below fails for other underlying types.
        /// </summary>
        protected Type m_swType;
        protected Type m_hwType;

        /// <summary>
        /// Replaced as a whole by SetSWOptionMask and never edited in place here.
        /// </summary>
        OptionMaskWrapper m_swOptionMask = new OptionMaskWrapper();
        /// <summary>
        /// Kept free of duplicates by ChangeHW, so one Remove call takes an option fully away.
        /// </summary>
        List<int> m_hwOptions = new List<int>();
        bool m_applicationEnabled = true;
        string m_optionKeyString = null;
        ulong m_uniqueId = 0;

        public EnabledOptions(Type swOptionsEnum, Type hwOptionsEnum)
        {
            m_swType = swOptionsEnum;
            m_hwType = hwOptionsEnum;
        }

        public virtual bool SoftwareOptionEnabled(int optionNumber)
        {
            return m_swOptionMask.Get(optionNumber);
        }

        public bool HardwareOptionEnabled(int optionNumber)
        {
            return m_hwOptions.Contains(optionNumber);
        }

        /// <summary>
        /// Takes the software options from the mask of an option key.
        /// </summary>
        public virtual void SetSWOptionMask(OptionMaskWrapper mask)
        {
            m_swOptionMask = mask;
        }

        /// <summary>
        /// Marks a hardware option present or absent.
        /// </summary>
        public void ChangeHW(bool enable, int optionNumber)
        {
            // Enabling an option that is already listed changes nothing, and disabling an absent
            // option is a no-op because List.Remove just returns false.
            if (enable && !m_hwOptions.Contains(optionNumber))
                m_hwOptions.Add(optionNumber);
            else if (!enable)
                m_hwOptions.Remove(optionNumber);
        }

        public bool ApplicationEnabled
        {
            get { return m_applicationEnabled; }
            set { m_applicationEnabled = value; }
        }

        public string OptionKeyString
        {
            get { return m_optionKeyString; }
            set { m_optionKeyString = value; }
        }

        public ulong UniqueId
        {
            get { return m_uniqueId; }
            set { m_uniqueId = value; }
        }

        public virtual string[] EnabledOptionsStrings
        {
            get { return GetEnabledOptionsStrings(false); }
        }

        public virtual string[] EnabledOptionsShortStrings
        {
            get { return GetEnabledOptionsStrings(true); }
        }

        /// <summary>
        /// Descriptions of the enabled, visible software options, then of the hardware options.
        /// </summary>
        protected string[] GetEnabledOptionsStrings(bool shortDescription)
        {
            // Descriptions come out in the order Enum.GetValues gives, which is sorted by value
            // and not by declaration. All software descriptions come before any hardware
            // description.
            ArrayList strings = new ArrayList();
            foreach (object opt in Enum.GetValues(m_swType))
            {
                if (SoftwareOptionEnabled((int)opt))
                    AddOptionString(strings, opt, shortDescription);
            }
            GetEnabledHWOptionsStrings(strings, shortDescription);
            // ToArray with typeof(String) builds a String[], so the cast never yields null. With
            // no options enabled the result is an empty array.
            return strings.ToArray(typeof(String)) as String[];
        }

        protected void GetEnabledHWOptionsStrings(ArrayList strings, bool shortDescription)
        {
            foreach (object opt in Enum.GetValues(m_hwType))
            {
                if (HardwareOptionEnabled((int)opt))
                    AddOptionString(strings, opt, shortDescription);
            }
        }

        private void AddOptionString(ArrayList strings, object opt, bool shortDescription)
        {
            string description, shortDesc;
            int requiredOption;
            bool visible;
            AttributedEnabledOption.GetInformation(opt, out description, out shortDesc, out requiredOption, out visible);
            // The long and short lists are filtered separately. An option with a description but
            // an empty short description appears only in the long list.
            string value = shortDescription ? shortDesc : description;
            if (visible && !string.IsNullOrEmpty(value))
                strings.Add(value);
        }
    }
}
