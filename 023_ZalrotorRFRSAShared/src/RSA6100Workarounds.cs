using Microsoft.Win32;

namespace Zalrotor.RF.RSA.Shared
{
    public class RSA6100Workarounds
    {
        /// <summary>
        /// Reads HKLM\Software\Zalrotor\RSA "Workarounds". A missing key, a missing value, or a
        /// value that is not a boxed int gives 0.
        /// </summary>
        public static int Disable
        {
            get
            {
                RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey("Software");
                RegistryKey beltaraKey = softwareKey.OpenSubKey("Zalrotor");
                if (beltaraKey == null) return 0;
                RegistryKey rsaKey = beltaraKey.OpenSubKey("RSA");
                if (rsaKey == null) return 0;
                try
                {
                    // A non-int value makes the cast below throw, and the catch turns that into 0.
                    object o = rsaKey.GetValue("Workarounds");
                    if (o != null)
                        return (int)o;
                    return 0;
                }
                catch
                {
                    return 0;
                }
            }
        }

        private RSA6100Workarounds()
        {
        }
    }
}
