using System;
using System.Collections;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Class to determine whether or not an option is enabled.  This
    /// class is dependent on the values in <see cref="DPX_SwOptions"/> and
    /// <see cref="DPX_HwOptions"/>.
    /// </summary>
    public class EnabledOptionsEx : EnabledOptions, IAllOptions
    {
        /// <summary>
        /// Constructs a <see cref="EnabledOptions"/> object with the
        /// optional dependency checks for software and hardware option enums.
        /// </summary>
        /// <param name="swOptionsEnum">The software <see cref="Enum"/>> to "introspect".</param>
        /// <param name="hwOptionsEnum">The hardware <see cref="Enum"/>> to "introspect".</param>
        public EnabledOptionsEx(Type swOptionsEnum, Type hwOptionsEnum)
            :base(swOptionsEnum, hwOptionsEnum)
        {
            Initialize();
        }
        /// <summary>
        /// Whether or not all options are enabled.
        /// </summary>
        public bool Enabled
        {
            get { return m_allOptionsEnabled; }
        }

        /// <summary>
        /// Returns the message in the Restricted License.
        /// </summary>
        public string Message
        {
            get { return "Restricted License"; }
        }

        /// <summary>
        /// Determines whether or not the options are valid.  If the options are
        /// not valid, it returns a list of problems.
        /// </summary>
        /// <param name="problemsFound">The problem options.</param>
        /// <returns>Whether or not the options are valid.</returns>
        public bool ValidateOptions(out List<string> problemsFound)
        {
            bool isValid = true;

            problemsFound = new List<string>();
            // When option 0 enables all options, the dependency check is skipped and the options
            // are always reported as valid.
            if(!m_allOptionsEnabled)
            {
                // Enforce SW requires HW requirement.
                isValid = ValidateOptions(true, problemsFound, 
                    m_swType, m_hwType);

                // Enforce HW requires SW requirement.
                isValid &= ValidateOptions(false, problemsFound, 
                    m_hwType, m_swType);
            }

            return isValid;
        }

        /// <summary>
        /// Determines whether or not the specified software option is enabled.
        /// </summary>
        /// <param name="optionNumber">The software option to check.</param>
        /// <returns>Whether or not a software option is enabled.</returns>
        public override bool SoftwareOptionEnabled(int optionNumber) 
        {
            bool result = false;

            if (m_allOptionsEnabled)
            {
                // In all-enabled mode, a software option counts as enabled only if its required
                // hardware is present, or it has no requirement.
                result = m_SWOptions.ContainsKey(optionNumber);
            }
            else
            {
                result= base.SoftwareOptionEnabled(optionNumber);
            }

            return result;
        }

        #region Properties

        /// <summary>
        /// Gets all the enabled option strings.
        /// </summary>
        public override string[] EnabledOptionsStrings
        {
            get
            {
                string[] strings = null;
                if (m_allOptionsEnabled)
                {
                    strings = GetMyEnabledOptionsStrings(false);
                }
                else
                {
                    strings = base.GetEnabledOptionsStrings(false);
                }

                return strings;
            }
        }

        /// <summary>
        /// Gets all the enabled option short strings.
        /// </summary>
        public override string[] EnabledOptionsShortStrings
        {
            get
            {
                string[] strings = null;
                if (m_allOptionsEnabled)
                {
                    strings = GetMyEnabledOptionsStrings(true);
                }
                else
                {
                    strings = base.GetEnabledOptionsStrings(true);
                }

                return strings;
            }
        }
        #endregion

        /// <summary>
        /// Sets specified options to be enabled.
        /// </summary>
        /// <remarks>For debug purposes only.</remarks>
        /// <param name="mask">The list of software and hardware options to enable.</param>
        public override void SetSWOptionMask(OptionMaskWrapper mask) 
        {
            base.SetSWOptionMask(mask);
            Initialize();
        }

        #region Private Methods

        private void Initialize() 
        {
            // Software option 0 switches this object into all-enabled mode. Initialize must run
            // again whenever the mask changes, which SetSWOptionMask does.
            m_allOptionsEnabled = base.SoftwareOptionEnabled(0);

            if (m_allOptionsEnabled)
            {
                DetermineEnabledOptions(m_swType, m_hwType);
            }
        }

        private void DetermineEnabledOptions(Type swOptionsEnum, Type hwOptionsEnum) 
        {
            m_SWOptions = new Dictionary<int, AllOptionsEnabledOption>();

            DetermineEnabledOptions(swOptionsEnum, true, m_SWOptions);
        }

        private void DetermineEnabledOptions(Type optionsEnum, bool software, Dictionary<int, AllOptionsEnabledOption> options)
        {
            Array optArray = Enum.GetValues(optionsEnum);

            foreach(object opt in optArray)
            {
                bool visible, requiredOptionEnabled;
                int requiredOptionNumber;
                string description, shortDescription;

                OptionEnabled(opt, software, out requiredOptionEnabled, out requiredOptionNumber, out description, out shortDescription, out visible);

                // Add this option to the list of "supported options" if its required option
                // is enabled, it has no required option, or it is a HW option.
                if(!software || requiredOptionEnabled || requiredOptionNumber < 0)
                {
                    int optValue = (int) opt;
                    // Dictionary.Add throws if two enum members share a value, so the option enums
                    // must use distinct values.
                    options.Add(optValue, new AllOptionsEnabledOption(optValue, description, shortDescription, visible));
                }
            }
        }

        /// <summary>
        /// Returns whether the option itself is enabled. A required option number below zero means
        /// the option has no dependency. A software option's requirement is checked against
        /// hardware, and a hardware option's requirement against software.
        /// </summary>
        private bool OptionEnabled(object optionNumber, bool software,
            out bool requiredOptionEnabled, out int requiredOptionNumber,
            out string description, out string shortDescription, out bool visible)
        {
            requiredOptionEnabled = false;
            requiredOptionNumber = -1;
            description = null;
            shortDescription = null;
            visible = false;

            bool optEnabled = false;

            if(software)
            {
                optEnabled = base.SoftwareOptionEnabled((int) optionNumber);
            }
            else
            {
                optEnabled = HardwareOptionEnabled((int) optionNumber);
            }

            AttributedEnabledOption.GetInformation(optionNumber, 
                out description, out shortDescription,
                out requiredOptionNumber, out visible);

            if (requiredOptionNumber >= 0)
            {
                // If the other option is not set and a required option is set, return false to fail.
                if(software)
                {
                    requiredOptionEnabled = HardwareOptionEnabled(requiredOptionNumber);
                }
                else
                {
                    requiredOptionEnabled = base.SoftwareOptionEnabled(requiredOptionNumber);
                }

            }

            return optEnabled;
        }

        private bool ValidateOptions(bool software, List<string> problemsFound, Type optionsEnum, 
            Type requiredOptionsEnum)
        {
            bool isValid = true;

            Array optArray = Enum.GetValues(optionsEnum);

            foreach(object opt in optArray)
            {
                bool visible, requiredOptionEnabled, optEnabled;
                int requiredOptionNumber;

                string description, shortDescription;
                optEnabled = OptionEnabled(opt, software, out requiredOptionEnabled, 
                    out requiredOptionNumber, out description, out shortDescription, out visible);

                // An option is reported only when it is enabled, declares a requirement, and that
                // requirement is missing.
                if(optEnabled && requiredOptionNumber >= 0 && !requiredOptionEnabled)
                {
                    // The opttion is in error.
                    isValid = false;

                    // Get the display names in the error message.
                    object requiredOption = Enum.ToObject(requiredOptionsEnum, requiredOptionNumber);
                    string requiredOptDescription, requiredOptShortDescription;
                    // This call overwrites requiredOptionNumber and visible with values from the
                    // required option. Both are re-read on the next iteration before being used.
                    AttributedEnabledOption.GetInformation(requiredOption, 
                        out requiredOptDescription, out requiredOptShortDescription, 
                        out requiredOptionNumber, out visible);

                    if(software)
                    {
                        problemsFound.Add("\"" + description 
                            + "\" software option requires \"" 
                            + requiredOptDescription 
                            + "\" hardware to be installed\n");
                    }
                    else
                    {
                        problemsFound.Add("\"" + description 
                            + "\" hardware detected but \"" 
                            + requiredOptDescription 
                            + "\" software option not enabled\n");
                    }
                }
            }

            return isValid;
        }

        private string[] GetMyEnabledOptionsStrings(bool shortDescription)
        {
            ArrayList strings = new ArrayList();

            InternalGetOptionsStrings(strings, m_SWOptions, shortDescription);

            // Software strings come first, then the hardware strings supplied by the base class.
            base.GetEnabledHWOptionsStrings(strings, shortDescription);
            return strings.ToArray(typeof(String)) as String[];
        }
        

        private void InternalGetOptionsStrings(ArrayList strings, 
            Dictionary<int, AllOptionsEnabledOption> options, 
            bool shortDescription)
        {
            foreach(KeyValuePair<int, AllOptionsEnabledOption> op in options)
            {
                if(op.Value.ExternallyVisible)
                {
                    string value = shortDescription ? op.Value.ShortDescription : op.Value.Description; 
                    // Hidden options and options with no description for the requested form are
                    // left out of the list.
                    if(value != null && value != string.Empty)
                    {
                        strings.Add(value);
                    }
                }
            }
        }

        #endregion

        #region AllOptionsEnabledOption Class

        private class AllOptionsEnabledOption
        {
            public int OptionNumber;
            public string Description;
            public string ShortDescription;
            public bool ExternallyVisible;

            public AllOptionsEnabledOption(int optionNumber, string description, string shortDescription,
                bool externallyVisible)
            {
                this.OptionNumber = optionNumber;
                this.Description = description;
                this.ShortDescription = shortDescription;
                this.ExternallyVisible = externallyVisible;
            }
        }


        #endregion

        bool m_allOptionsEnabled;
        Dictionary<int, AllOptionsEnabledOption> m_SWOptions;
    }
}
