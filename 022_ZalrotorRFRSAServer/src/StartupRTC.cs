using Microsoft.Win32;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Provides access to the name of the RTC component that is activated by the rfstest4 option
    /// </summary>
    public class StartupRTC
    {
        /// <summary>
        /// Specifies whether the RTC component is enabled
        /// </summary>
        public static bool Enabled
        {
            get
            {
                // Enabled only when the value exists; an empty value still counts as enabled.
                return GetRegistryValue() != null;
            }
        }

        /// <summary>
        /// The name of the RTC component
        /// </summary>
        public static string Name
        {
            get
            {
                // Gives null when the value is missing or is not a string.
                return GetRegistryValue() as string;
            }
        }

        private static object GetRegistryValue()
        {
            RegistryKey RTCKey;
            // Each key in the path may be missing, so every step checks for null; the opened keys
            // are never closed.
            RegistryKey root = Registry.LocalMachine.OpenSubKey("Software");
            RTCKey = (root == null) ? null : root.OpenSubKey("Zalrotor");
            RTCKey = (RTCKey == null) ? null : RTCKey.OpenSubKey("RSA");
            return (RTCKey == null) ? null : RTCKey.GetValue("RTC");
        }
    }
}
