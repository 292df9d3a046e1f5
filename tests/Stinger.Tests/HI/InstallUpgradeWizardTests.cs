/*
 * Runs the whole program and walks the Install Upgrade wizard with a made-up key. It checks that
 * the third page is the failure page and says "not valid", and that the option key and enabled
 * options are unchanged. The wizard's pages are modal, so the menu click blocks the window thread.
 * User's WinForms timer, created on that same thread, keeps ticking inside each modal loop and
 * answers the pages. The Scope collection keeps this test from running alongside others in that
 * collection.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Stinger.Tests.Start;

namespace Stinger.Tests.HI
{
    [Collection("Scope")]
    public class InstallUpgradeWizardTests
    {
        /// <summary>
        /// Goes through the wizard's modal pages the way a user does: Next on the first page, a
        /// key and Next on the second, then Cancel on whatever page follows, noting each page.
        /// </summary>
        class User
        {
            /// <summary>
            /// Pages in the order they were first handled. They let a page that is still closing be
            /// skipped, and the assertions check their count and types afterwards.
            /// </summary>
            public readonly List<Form> Pages = new List<Form>();
            public string FailMessage;
            readonly string key;
            /// <summary>
            /// A WinForms timer ticks through the message loop of the thread that created it, so
            /// User must be built on the window's thread, which it is inside the Invoke delegate.
            /// </summary>
            readonly Timer timer = new Timer();

            public User(string key)
            {
                this.key = key;
                timer.Interval = 100;
                timer.Tick += delegate { Act(); };
                timer.Start();
            }

            static Control Find(Form form, string name)
            {
                // Searches nested controls and takes the first match. If the name is absent, the
                // empty result makes the indexing throw.
                return form.Controls.Find(name, true)[0];
            }

            void Act()
            {
                // The wizard's page is the newest visible page form (the main window is open too).
                Form page = null;
                // Later forms in OpenForms overwrite earlier ones, so the last visible wizard form
                // found wins.
                foreach (Form f in Application.OpenForms)
                    if (f.Visible && f.GetType().Name.StartsWith("InstallUpgrade"))
                        page = f;
                // A page already handled is skipped, so ticks while it closes or before the next
                // one shows do nothing.
                if (page == null || !page.Visible || Pages.Contains(page))
                    return;
                Pages.Add(page);

                if (page is InstallUpgradeStart)
                    ((Button)Find(page, "buttonNext")).PerformClick();
                else if (page is InstallUpgradeEnterKey)
                {
                    Find(page, "textBoxNewKey").Text = key;
                    ((Button)Find(page, "buttonNext")).PerformClick();
                }
                else if (page is InstallUpgradeFail)
                {
                    FailMessage = Find(page, "labelFail").Text;
                    ((Button)Find(page, "buttonCancel")).PerformClick();
                }
                else
                {
                    // Any page other than the three known ones ends the walk. The timer stops and
                    // the page closes, so the modal chain unwinds and PerformClick returns.
                    timer.Stop();
                    page.Close();
                }
            }

            public void Done()
            {
                // Runs only after the menu click has returned, so no later tick can act on forms
                // outside the wizard.
                timer.Stop();
                timer.Dispose();
            }
        }

        static AnalysisWindow FindWindow()
        {
            foreach (Form form in Application.OpenForms)
                if (form is AnalysisWindow && form.Visible)
                    return (AnalysisWindow)form;
            return null;
        }

        [Fact]
        public void WizardRefusesAKeyAndSaysSo()
        {
            using (RunningSystem running = new RunningSystem())
            {
                LancerSystem system = running.System;
                string keyBefore = system.Options.EnabledOptions.OptionKeyString;
                string[] optionsBefore = system.Options.EnabledOptions.EnabledOptionsStrings;

                AnalysisWindow window = null;
                Assert.True(RunningSystem.WaitFor(() => (window = FindWindow()) != null, 60), "no main window");

                // Tools, Install Upgrade... on the main window's thread: the wizard's pages are
                // modal over the window.
                User user = null;
                // Invoke blocks until the delegate finishes, that is, until the wizard has closed.
                // So user and its pages are complete when the assertions run.
                window.Invoke((MethodInvoker)delegate
                {
                    user = new User("ABCD-EFGH-IJKL-MNOP");
                    // The first item of the Tools menu is clicked, with the & mnemonic ignored in
                    // the menu's text.
                    foreach (MenuItem menu in window.Menu.MenuItems)
                        if (menu.Text.Replace("&", "") == "Tools")
                            menu.MenuItems[0].PerformClick();
                    user.Done();
                });

                // Three pages: the start page, the key page, then the failure page that was
                // cancelled.
                Assert.Equal(3, user.Pages.Count);
                Assert.IsType<InstallUpgradeFail>(user.Pages[2]);
                Assert.Contains("not valid", user.FailMessage);
                // Refusing the key must leave both the key string and the enabled option list
                // exactly as they were.
                Assert.Equal(keyBefore, system.Options.EnabledOptions.OptionKeyString);
                Assert.Equal(optionsBefore, system.Options.EnabledOptions.EnabledOptionsStrings);
            }
        }
    }
}
