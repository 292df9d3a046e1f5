/*
 * Runs as a setup-time installer component. On install, it passes the application directory to
 * ScopeInstall.Install, then loads an external manager assembly by reflection and asks it whether
 * the SRM.xml in that directory may be installed. If allowed, it starts a loader executable with
 * that file and makes sure a fixed-size hidden cache file exists. If refused, it throws
 * InstallException before the loader or cache step. On uninstall, it runs the same loader with a
 * remove argument, waits for it, then deletes the application and cache directories.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Zalrotor.RF.Lancer.DigitizerSource;

namespace SignalVuRegistration
{
    // This class is an installer class for user when SignalVu is installed on
    // oscilloscopes 
    [RunInstaller(true)]
    public class SignalVuInstaller : Installer
    {
        // Constants. These strings should be kept up to date
        private const string isMgrDll = @"C:\Zalrotor\BeltaraISWDMgr.dll";
        private const string isMgrClass = "BeltaraISWDMgr";
        private const string loadSRMApp = @"C:\Zalrotor\LoadSRMIntoISD.exe";
        private const string signalVuDir = @"C:\Program Files\BeltaraApplications\SignalVu";
        private const string cacheDir = @"C:\SignalVu Files\Cache";
        private const string cacheFile = "cachefile0.bin";

        private IContainer components;

        public SignalVuInstaller()
        {
            //This call is required by the Designer.
            InitializeComponent();
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);

            string srmPath = Path.Combine(signalVuDir, @"SRM.xml");

            // Runs before the support check, so this step has already happened even when the check
            // later refuses the install.
            ScopeInstall.Install(signalVuDir);

            if (!IsSignalVuSupported(srmPath))
            {
                throw new InstallException("SignalVu not supported by this version of scope firmware");
            }
            // Load SignalVu
            Process.Start(loadSRMApp, srmPath);

            // Create Cachefile
            CreateCacheFile();
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);

            // Remove SignalVu
            Process remover = Process.Start(loadSRMApp, "-remove SignalVu");
            // Process.Start can return null when it starts no new process; otherwise waiting lets
            // removal finish before the files it uses are deleted.
            if (remover != null)
            {
                remover.WaitForExit();
            }

            // Remove files
            Directory.Delete(signalVuDir, true);
            // The cache directory exists only if CreateCacheFile ran, so it is checked before
            // deleting.
            if (Directory.Exists(cacheDir))
            {
                Directory.Delete(cacheDir, true);
            }
        }

        private bool IsSignalVuSupported(string srm)
        {
            bool isAllowed;

            // If the manager assembly is absent, the result is false, which makes Install throw.
            if (File.Exists(isMgrDll))
            {
                Assembly iSMgrAsm = Assembly.LoadFrom(isMgrDll);
                Type iSMgr = iSMgrAsm.GetType(isMgrClass);
                // Looks up a public static method taking exactly one string, then unboxes its
                // return value to bool.
                MethodInfo isAllowedMethod = iSMgr.GetMethod("isInstallAllowed", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(string) }, null);
                isAllowed = (bool)isAllowedMethod.Invoke(null, new object[] { srm });
            }
            else
            {
                // Method doesn't exist, so make no assumption
                isAllowed = false;
            }

            return isAllowed;
        }

        private void CreateCacheFile()
        {
            // Did cache file already exist ?
            string cachepath = Path.Combine(cacheDir, cacheFile);
            FileInfo fi = new FileInfo(cachepath);
            // A file of exactly the expected byte count is kept as is; any other size is deleted
            // and recreated below, so both size literals must stay equal.
            if (fi.Exists && fi.Length == (long)4294967296)
            {
                // Exists so no action required
                return;
            }
            else if (fi.Exists)
            {
                // Exists, but wrong size, so delete and recreate
                File.Delete(cachepath);
            }

            // Create directory
            Directory.CreateDirectory(cacheDir);
            // The Hidden attribute goes on the directory, not on the cache file itself.
            File.SetAttributes(cacheDir, FileAttributes.Hidden);

            // Create cachefile
            string filepath = cacheDir + @"\" + cacheFile;
            // fsutil's File CreateNew takes the path and a size in bytes; the quotes keep the
            // space in the directory path within one argument.
            string args = "File CreateNew \"" + filepath + "\" " + ((long)4294967296).ToString();
            ProcessStartInfo startInfo = new ProcessStartInfo(@"C:\Windows\system32\fsutil.exe", args);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            Process proc = Process.Start(startInfo);
            // Waiting means Install returns only after fsutil has finished creating the file.
            proc.WaitForExit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
