/*
 * Wraps a native CISPR detector. It answers whether a detector type is a CISPR type by passing it
 * to the native library. It reads a simulation switch from the local-machine registry, and that
 * read also sets the simulated acquisition count in m_simAcqs. Disposal follows the standard
 * pattern: native resources are released on the disposing path and finalization is suppressed.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public unsafe partial class CISPRWrapper : IDisposable
    {
        private DspLibrary.CISPRDetector* m_dspl;

        private bool m_simulation;

        private int m_simAcqs;

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsCISPRDetector(DetectorType detector)
        {
            bool result;
            // The managed DetectorType is cast to the native enum by numeric value, so both enums
            // need matching member values.
            result = DspLibrary.Is_CISPR_Detector((DspLibrary.DetectorType) detector);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool InSimulationMode()
        {
            bool inSimulation;
            RegistryKey rsaKey;
            RegistryKey vendorKey = null;
            rsaKey = null;
            object value = null;
            try
            {
                // Cleared first, so a missing vendor or RSA key, or an exception thrown before the
                // value is read, leaves the count at zero.
                this.m_simAcqs = 0;
                vendorKey = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Zalrotor");
                if (vendorKey == null)
                {
                    inSimulation = false;
                }
                else
                {
                    rsaKey = vendorKey.OpenSubKey("RSA");
                    if (rsaKey == null)
                    {
                        inSimulation = false;
                    }
                    else
                    {
                        value = rsaKey.GetValue("CISPRSimulation");
                        if (value != null)
                        {
                            // A stored value that is not a boxed int throws here, and the catch
                            // then returns false.
                            this.m_simAcqs = (int) value;
                        }

                        // A zero or missing value sets the count to 10. So when the value is
                        // absent, the result is false but the count is still 10.
                        if (this.m_simAcqs == 0)
                        {
                            this.m_simAcqs = 10;
                        }

                        inSimulation = (value != null);
                    }
                }
            }
            catch (Exception)
            {
                inSimulation = false;
            }

            return inSimulation;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseNativeResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
