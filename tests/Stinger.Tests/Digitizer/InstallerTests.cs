/*
 * Runs the SignalVuInstaller's install and uninstall against the current machine, with the current
 * directory set to a scratch folder, and checks what each leaves behind. Install must fail with a
 * "not supported" InstallException, roll back, and leave no cache folder. Uninstall must fail with
 * a Win32Exception while the program and cache folders it would remove are still present.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration.Install;
using System.IO;
using SignalVuRegistration;
using Xunit;

namespace Stinger.Tests.Digitizer
{
    [CollectionDefinition("Working folder", DisableParallelization = true)]
    public class WorkingFolderCollection { }

    // The installer's folders are Windows paths; here they land under a scratch working folder,
    // so these tests run alone.
    [Collection("Working folder")]
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// Absolute Windows paths the installer uses; the tests create or check them directly.
        /// </summary>
        const string ProgramDir = @"C:\Program Files\BeltaraApplications\SignalVu";
        const string CacheDir = @"C:\SignalVu Files\Cache";
        readonly string oldDir = Environment.CurrentDirectory;
        readonly string dir = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid());

        public InstallerTests()
        {
            Directory.CreateDirectory(dir);
            // The constructor changes the process-wide current directory and Dispose restores it,
            // which is why this collection runs without parallelism.
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            // The current directory is restored before the scratch folder is removed.
            Environment.CurrentDirectory = oldDir;
            // Mono maps the backslashes of those folder names differently when it deletes them.
            Process.Start("rm", "-rf \"" + dir + "\"").WaitForExit();
        }

        [Fact]
        public void InstallWithoutTheScopesProgramsIsRefusedAndRolledBack()
        {
            Hashtable state = new Hashtable();
            using (SignalVuInstaller installer = new SignalVuInstaller())
            {
                // Install must throw, and its message must say the setup is not supported.
                InstallException e = Assert.Throws<InstallException>(() => installer.Install(state));
                Assert.Contains("not supported", e.Message);
                // Rollback gets the same state table that Install filled, then the cache folder
                // must be absent.
                installer.Rollback(state);
            }
            Assert.False(Directory.Exists(CacheDir));
        }

        [Fact]
        public void UninstallWithoutTheScopesLoaderStopsBeforeRemovingAnything()
        {
            // Both folders exist beforehand, so their survival shows that uninstall stopped before
            // deleting them.
            Directory.CreateDirectory(ProgramDir);
            Directory.CreateDirectory(CacheDir);
            using (SignalVuInstaller installer = new SignalVuInstaller())
                Assert.Throws<Win32Exception>(() => installer.Uninstall(new Hashtable()));
            Assert.True(Directory.Exists(ProgramDir));
            Assert.True(Directory.Exists(CacheDir));
        }
    }
}
