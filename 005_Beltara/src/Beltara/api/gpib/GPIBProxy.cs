/*
 * Binds a set of static methods to functions exported by a native library through platform invoke,
 * giving managed code access to GPIB board and device operations. The runtime loads the library on
 * the first call; if it cannot find the library it throws DllNotFoundException, and if it cannot
 * find a function it throws EntryPointNotFoundException. Every binding uses the default DllImport
 * settings: ANSI string marshaling and the platform's default calling convention. Most bindings
 * are protected internal, and the private constructor blocks subclassing outside the class, so in
 * practice they are reachable only within this assembly. Four bindings are public.
 */
using System.Runtime.InteropServices;// DLLImport

namespace beltara.api.gpib
{
	
	/// <summary>
	/// The class holds no state of its own. Any state lives on the native side and is shared by
	/// every caller in the process.
	/// </summary>
	public class GPIBProxy
	{

		/// <summary>
		/// This binding is public, like gpibEventRouting, gpibUserEventsGet and
		/// gpibVariableEventsGet, so code outside this assembly can call it directly.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		public static extern int gpibAddressGet();

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibCount();

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibDevClear(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibDeviceStatus(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibEnableLocal(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibEnableRemote(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibError();

		[DllImport("AAMGPIBNative.dll")]
		public static extern void gpibEventRouting(int routingFlag, int bd, int adr, int timo);

		/// <summary>
		/// A bool return uses the default marshaling, which reads a four-byte native BOOL and
		/// treats any nonzero value as true.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern bool gpibIsVisaCallMonitorOn();

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern bool gpibIsVisaCallMonitorOutputOn();

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibLock(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibOffline(int board, int timeout);

		/// <summary>
		/// The runtime pins these arrays of primitive elements and passes them by address for the
		/// duration of the call, so the native side writes straight into the managed buffer. The
		/// length argument must not exceed the array's element count.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadBytes(int bd, int adr, sbyte[] b, int length, int term, int timo);

		/// <summary>
		/// The numbered variants differ only in the element type of the buffer: sbyte, short, int,
		/// float, then double.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataBytes1(int bd, sbyte[] b, int length, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataBytes2(int bd, short[] b, int length, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataBytes3(int bd, int[] b, int length, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataBytes4(int bd, float[] b, int length, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataBytes5(int bd, double[] b, int length, int term, int timo);

		/// <summary>
		/// These variants take vscale and voffset in addition to the buffer, and their numbering
		/// runs from short to double.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataDoubles1(int bd, short[] b, int length, double vscale, double voffset, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataDoubles2(int bd, int[] b, int length, double vscale, double voffset, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataDoubles3(int bd, float[] b, int length, double vscale, double voffset, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataDoubles4(int bd, double[] b, int length, double vscale, double voffset, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataShorts1(int bd, short[] b, int length, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataShorts2(int bd, int[] b, int length, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataShorts3(int bd, float[] b, int length, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibReadDataShorts4(int bd, double[] b, int length, int term, int timo);

		/// <summary>
		/// For a string return, the marshaler copies the native characters into a new managed
		/// string and then frees the native pointer with CoTaskMemFree, so the native side must
		/// allocate it in a way that call can release.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern string gpibReceive(int bd, int adr, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibReceiveSetup(int bd, int adr, int timo);

		/// <summary>
		/// The string is marshaled as a null-terminated ANSI copy. The separate len argument is
		/// passed through unchanged and is not derived from the string.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibSend(int bd, int adr, string str, int len, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibSendIFC(int board, int timeout);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibSendLLO(int board, int timeout);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibSendSetup(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibSetRWLS(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibSetVisaCallMonitorOutputOn(bool isOn);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibStatus();

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern bool gpibTestSRQ(int board, int wait);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibTrigger(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibUnlock(int bd, int adr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		public static extern string gpibUserEventsGet(int bd, int adr, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		public static extern string gpibVariableEventsGet(int bd, int adr, int term, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern bool gpibWaitSRQ(int board, int wait);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteBytes(int bd, int adr, sbyte[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteCommandBytes(sbyte[] bytes, int len, int addr, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataBytes1(int bd, sbyte[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataBytes2(int bd, short[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataBytes3(int bd, int[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataBytes4(int bd, float[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataBytes5(int bd, double[] b, int length, int eot, int timo);

		/// <summary>
		/// The numbering here runs from sbyte to double, one step lower than the read-side Shorts
		/// variants, which start at short.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataShorts1(int bd, sbyte[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataShorts2(int bd, short[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataShorts3(int bd, int[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataShorts4(int bd, float[] b, int length, int eot, int timo);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern int gpibWriteDataShorts5(int bd, double[] b, int length, int eot, int timo);

		/// <summary>
		/// The message is marshaled as ANSI, so characters outside the current code page may be
		/// replaced during conversion.
		/// </summary>
		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern bool gpibWriteToVisaCallMonitorOutput(string message);

		[DllImport("AAMGPIBNative.dll")]
		protected internal static extern void gpibClose();

		/// <summary>
		/// The private constructor prevents instances and derived classes; callers use the static
		/// bindings directly.
		/// </summary>
		private GPIBProxy() { }

	}
}
