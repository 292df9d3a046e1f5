using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>
    /// Native memory and GPIB calls of the managed SCPI code.
    /// </summary>
    internal static unsafe class PInvoke
    {
        /// <summary>Allocates size bytes of native memory; free releases it.</summary>
        public static void* alloc(uint size)
        {
            return Marshal.AllocHGlobal(new IntPtr(size)).ToPointer();
        }

        public static void free(void* block)
        {
            Marshal.FreeHGlobal(new IntPtr(block));
        }

        public static void gpibSetGPIBPrimaryAddress(ushort address)
        {
            Module1.gpibSetGPIBPrimaryAddress(address);
        }
    }
}
