/*
 * Runs a modal dialog sequence that lets the user enter a new option key for the system. Start
 * shows an intro dialog, then a key-entry dialog filled in with product details and the current
 * options and key; cancelling either one ends the wizard. The entered key goes to the system's
 * internal SetOptionKey inside a loop. On acceptance, a success dialog shows the newly enabled
 * options and key. On rejection, a failure dialog either supplies another key to try or stops the
 * wizard.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    public class InstallUpdgradeWizard
    {
        IRSASystem m_system;
        Icon m_icon;

        /// <summary>
        /// Keeps the system that Start reads and updates, and the icon that every dialog it opens
        /// uses.
        /// </summary>
        public InstallUpdgradeWizard(IRSASystem system, Icon icon)
        {
            m_system = system;
            m_icon = icon;
        }

        public void Start()
        {
            // show dialog explaining purpose of wizard
            InstallUpgradeStart start = new InstallUpgradeStart();

            start.ProductNomenclature = m_system.ProductNomenclature;
            start.Icon = m_icon;

            start.ShowDialog();
            if (!start.Continue)
                return;

            // show dialog prompting for option key
            InstallUpgradeEnterKey enterKey = new InstallUpgradeEnterKey();

            enterKey.Icon = m_icon;

            // Built once so the success dialog can reuse it and show the same product, version and
            // serial lines.
            string productInformation = string.Empty;
            productInformation += m_system.ProductNomenclature + "\n";
            productInformation += "Version: 1.3.576\n";
            productInformation += "Serial Number: " + m_system.SerialNumber;
            enterKey.ProductInformation = productInformation;
            // Read before any key change, so the entry dialog shows the state from before this
            // run.
            enterKey.CurrentOptions = m_system.Options.EnabledOptions.EnabledOptionsStrings;
            enterKey.CurrentKey = m_system.Options.EnabledOptions.OptionKeyString;

            enterKey.ShowDialog();
            if (!enterKey.Continue)
                return;

            // validate key and repeatedly request key until it is valid or user cancels
            bool continueValidation = true;
            string key = enterKey.NewKey;

            while (continueValidation)
            {
                // The success branch reads EnabledOptions again after the call, so its dialog
                // shows the values the accepted key enabled.
                if ((this.m_system as IRSASystemInternal).SetOptionKey(key))
                {
                    // show dialog with key validation success
                    InstallUpgradeSuccess success = new InstallUpgradeSuccess();

                    success.ProductInformation = productInformation;
                    success.Options = m_system.Options.EnabledOptions.EnabledOptionsStrings;
                    success.Key = m_system.Options.EnabledOptions.OptionKeyString;

                    success.Icon = m_icon;

                    success.ShowDialog();
                    continueValidation = false;
                }
                else
                {
                    // show dialog with key validation failure
                    InstallUpgradeFail fail = new InstallUpgradeFail();

                    fail.Icon = m_icon;

                    fail.ShowDialog();

                    // If the user declines to retry, the loop ends and the new key is never used;
                    // otherwise it is tried on the next pass.
                    continueValidation = fail.Continue;
                    key = fail.NewOptionKey;
                }
            }
            // end installation
        }
    }
}
