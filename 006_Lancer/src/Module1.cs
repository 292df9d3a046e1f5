/*
 * Declares a static interop layer made of two parts. The first is a block of fixed-address static
 * fields whose names refer to startup, per-domain and exit-list state. The second is a long run of
 * extern bindings to native exports: a C++ signal-processing library in the DSPL namespace, the
 * C++ standard library, the C and C++ runtimes, and Win32. No binding has a managed body, so data
 * crosses as raw pointers, enums and primitives, and callers must keep their buffers fixed and
 * manage the lifetime of each native object. Most native member functions are bound with ThisCall,
 * which makes the first pointer argument the C++ this pointer. Free functions use Cdecl and Win32
 * calls use StdCall.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Diagnostics;
using Microsoft.VisualC;
using System.Resources;
using System.Runtime.Versioning;
using DSPL;
using std;

internal partial class Module1
{
    #region unnamed_entries

    /// <summary>
    /// FixedAddressValueType keeps this static at one address for its whole lifetime, so a pointer
    /// to it taken once stays valid across garbage collections. The field is a signed int, so in
    /// unchecked code, incrementing past int.MaxValue (2147483647) wraps to int.MinValue.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializedCount;

    /// <summary>
    /// One of four fields typed with the nested State type, along with nativeInitState,
    /// perProcessInitState and perAppDomainInitState. All four share one set of values and can be
    /// compared directly. Each has its own fixed storage, so writing one never changes another.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress.State vtablesInitState;

    /// <summary>
    /// A managed bool occupies one byte in memory. Any native reader of this fixed address must
    /// read a single byte, not a four-byte BOOL. With a four-byte read, the three neighbouring
    /// bytes would be folded into the test.
    /// </summary>
    [FixedAddressValueType]
    internal static bool isDefaultDomain;

    /// <summary>
    /// Separate fixed storage of the same State type as vtablesInitState. Reading or writing it has
    /// no effect on the other three State fields.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress.State nativeInitState;

    /// <summary>
    /// Signed int at a fixed address, so its address can be passed to an int* parameter such as
    /// InterlockedIncrement's. That call returns the incremented value; for example, it turns 2
    /// into 3 and returns 3.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainCount;

    /// <summary>
    /// A third State-typed field. The fixed address lets a pointer to it outlive any single call,
    /// unlike an ordinary static whose storage the runtime may move.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress.State perProcessInitState;

    /// <summary>
    /// The fourth State-typed field. Like the others, its only declared constraint is the State
    /// type itself; no initial value is given, so it starts at that type's default.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress.State perAppDomainInitState;

    /// <summary>
    /// Unsigned, so a size held here is never negative. In unchecked code, decrementing it from
    /// zero wraps to uint.MaxValue (4294967295), so any count-down has to test for zero first.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Points into a sequence of parameterless unmanaged function pointers
    /// (delegate*&lt;void&gt;*). Stepping it by one moves by the size of one function pointer: 4
    /// bytes in a 32-bit process and 8 in a 64-bit one.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Same element type as the begin field. With both set, end minus begin counts the
    /// function-pointer slots between them. For example, begin 0x1000 and end 0x1010 in a 32-bit
    /// process give four slots.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Untyped, pointer-sized slot. The fixed address means a pointer to this field can be given to
    /// interlocked or native code and still be valid later.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* nativeStartupLock;

    /// <summary>
    /// A plain int rather than the State type used by the four progress fields. Code that compares
    /// it has to agree on the raw integer values, because the type itself carries no named states.
    /// </summary>
    [FixedAddressValueType]
    internal static int nativeStartupState;

    #endregion unnamed_entries

    #region unmanaged_extracted_functions

    /// <summary>
    /// ThisCall binding. The first pointer is the strstreambuf instance the native member runs on,
    /// and a pointer of the same type comes back. The int is passed by value.
    /// </summary>
    [DllImport("", EntryPoint = "?_Init@strstreambuf@std@@QAEXHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe strstreambuf* StrstreambufInit(strstreambuf* p0, int p1);

    /// <summary>
    /// Void member that takes only the instance pointer. Its effect is on the native object itself,
    /// so managed code can observe it only through later calls on the same pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?_Tidy@strstreambuf@std@@IAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StrstreambufTidy(strstreambuf* p0);

    /// <summary>
    /// strstreambuf::str freezes the buffer and returns a pointer to its first character, so the
    /// array is not moved or freed by the stream until it is unfrozen. The sbyte pointer carries no
    /// length, and a terminating zero is present only if one was written.
    /// </summary>
    [DllImport("", EntryPoint = "?str@strstreambuf@std@@QAEPADXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StrstreambufStr(strstreambuf* p0);

    /// <summary>
    /// Constructor binding. The first pointer must address raw storage big enough for the native
    /// engine object. The call constructs the object in place and returns the same address; it
    /// allocates nothing on the managed side.
    /// </summary>
    [DllImport("", EntryPoint = "??0?$linear_congruential@I$0FKAAA@$0BDDD@$0A@@tr1@std@@QAE@I@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe am* LinearCongruentialConstruct(am* p0);

    /// <summary>
    /// ThisCall member: the first pointer is the instance, the second pointer and the int are
    /// arguments, and a pointer of the instance type is returned.
    /// </summary>
    [DllImport("", EntryPoint = "?open@_Winit@std@@QAEPAV_Iosb@2@PBDH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ap* WinitOpen(ap* p0, al* p1, int p2);

    /// <summary>
    /// Returns a float pointer into native memory, not a managed array. The interop layer hands raw
    /// pointer returns back unchanged, so every read through it must stay inside the length the
    /// native object owns.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEPAMH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float* OutconvReal32Array(o* p0, int p1);

    /// <summary>
    /// Scalar counterpart of OutconvReal32Array. For the same kind of int argument it returns one
    /// float by value, so nothing outlives the call.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEMH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float OutconvReal32(o* p0, int p1);

    /// <summary>
    /// Returns a pointer to Cplx32 values. Because Cplx32 is passed as a raw pointer type, elements
    /// are read in place through the pointer without any marshaling step.
    /// </summary>
    [DllImport("", EntryPoint = "?OutconvInterleaved@DSPL@@QAEPATCplx32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe Cplx32* OutconvCplx32(p* p0, int p1);

    /// <summary>
    /// Overload that takes a caller-supplied Cplx32 destination before the int. The destination
    /// carries no length, so it must be large enough for what the int argument requests. It has to
    /// stay fixed for the duration of the call.
    /// </summary>
    [DllImport("", EntryPoint = "?OutconvInterleaved@DSPL@@QAEPATCplx32@2@PAU32@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe Cplx32* OutconvCplx32(p* p0, Cplx32* p1, int p2);

    /// <summary>
    /// Binds a different native member from the two OutconvCplx32 overloads and returns void, so no
    /// converted data reaches managed code from this call.
    /// </summary>
    [DllImport("", EntryPoint = "?OutconvInterleaved@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DiscardOutconvCplx32(p* p0, int p1);

    /// <summary>
    /// Returns a pointer to Cplx64 elements owned by native code. Reads must respect the native
    /// buffer's extent, since the pointer itself does not carry one.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEPATCplx64@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe Cplx64* OutconvCplx64(r* p0, int p1);

    /// <summary>
    /// Destination-pointer form for Cplx64. C# picks it over the two-argument overload whenever a
    /// Cplx64 pointer is passed between the instance and the int.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEPATCplx64@2@PAU32@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe Cplx64* OutconvCplx64(r* p0, Cplx64* p1, int p2);

    /// <summary>
    /// One of five Discard bindings that share a single export. The others are DiscardOutconvInt16,
    /// DiscardOutconvInt32, DiscardOutconvReal64 and DiscardOutconvReal32. Only the C# type of the
    /// instance pointer differs, so each caller passes its own pointer type without a cast.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DiscardOutconvCplx64(r* p0, int p1);

    /// <summary>
    /// One of six GetPtsPerSweepSegment bindings that share a single export; the others are the
    /// UInt32, Int16, Real64, Real32 and Cplx32 variants. The int comes back by value, with no
    /// argument beyond the instance.
    /// </summary>
    [DllImport("", EntryPoint = "?getNumPtsPerSweepSegment@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPtsPerSweepSegmentCplx64(r* p0);

    /// <summary>
    /// Returns a short pointer into native storage. Index it only within bounds known from the
    /// native object; the declaration adds no bounds of its own.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEPAGH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe short* OutconvInt16Array(v* p0, int p1);

    /// <summary>
    /// Scalar form returning one short by value. C# distinguishes it from OutconvInt16Array by name
    /// only, since both take the same argument list.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEGH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe short OutconvInt16(v* p0, int p1);

    /// <summary>
    /// Shares its export with the other four Discard bindings. The void return means any converted
    /// value stays on the native side.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DiscardOutconvInt16(v* p0, int p1);

    /// <summary>
    /// Returns an int pointer. Reading past the native buffer through it is not checked by the
    /// runtime, because raw pointer arithmetic in C# never bounds-checks.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEPAIH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int* OutconvInt32Array(w* p0, int p1);

    /// <summary>
    /// Returns one int by value for the int argument. The instance pointer must refer to a live
    /// native object for the whole call.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEII@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int OutconvInt32(w* p0, int p1);

    /// <summary>
    /// Third of the five Discard bindings on the shared export, typed for the Int32 instance
    /// pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DiscardOutconvInt32(w* p0, int p1);

    /// <summary>
    /// Binds a different export from the six shared GetPtsPerSweepSegment bindings, although its C#
    /// shape (instance in, int out) is the same.
    /// </summary>
    [DllImport("", EntryPoint = "?getNumPtsPerSweepSegment@DSPL@@QAEIXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPtsPerSweepSegmentInt32(w* p0);

    /// <summary>
    /// Returns a uint pointer into native memory. Values read through it are unsigned, so a stored
    /// 0xFFFFFFFF reads as 4294967295 rather than -1.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEPAKH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint* OutconvUInt32Array(x* p0, int p1);

    /// <summary>
    /// Returns one uint by value for the int argument. Converting it to int without a checked
    /// context maps values above int.MaxValue to negatives.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEKH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint OutconvUInt32(x* p0, int p1);

    /// <summary>
    /// Void ThisCall member on an ACLR instance with no other arguments. It changes only the state
    /// of that native object.
    /// </summary>
    [DllImport("", EntryPoint = "?ClearWriteStatus@ACLR@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ClearWriteStatus(ACLR* p0);

    /// <summary>
    /// Returns a float by value from the ACLR instance. No status accompanies it, so this binding
    /// cannot report a failure.
    /// </summary>
    [DllImport("", EntryPoint = "?Application_Attenuation@ACLR@DSPL@@QAEMXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetApplicationAttenuation(ACLR* p0);

    /// <summary>
    /// The VecReal32 pointer gives the native member the address of the caller's vector object.
    /// That object must stay alive and unmoved until the call returns; the int is passed by value
    /// after it.
    /// </summary>
    [DllImport("", EntryPoint = "?ModifyBurstThreshold@ACLR@DSPL@@QAEXPATVecReal32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ModifyBurstThreshold(ACLR* p0, VecReal32* p1, int p2);

    /// <summary>
    /// Takes the ACLR instance and one VecReal32 pointer and returns void. Any output can only
    /// appear inside the objects those pointers address.
    /// </summary>
    [DllImport("", EntryPoint = "?CalcEDC@ACLR@DSPL@@QAEXPATVecReal32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CalcEdc(ACLR* p0, VecReal32* p1);

    /// <summary>
    /// No-argument void member on the ACLR instance. Calling it has no managed-side effect.
    /// </summary>
    [DllImport("", EntryPoint = "?ResetCalc@ACLR@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetCalc(ACLR* p0);

    /// <summary>
    /// Passes a single int by value to the ACLR instance; nothing comes back.
    /// </summary>
    [DllImport("", EntryPoint = "?SetDesiredBurstPowerDec@ACLR@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetDesiredBurstPowerDec(ACLR* p0, int p1);

    /// <summary>
    /// The bool pointer is a raw pointer to one managed byte, which matches the one-byte C++ bool
    /// the native side sees. The outcome returns by value as ReturnState.
    /// </summary>
    [DllImport("", EntryPoint = "?CalcACLR@ACLR@DSPL@@QAE?AW4ReturnState@2@PA_NPATVecCplx32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ReturnState CalcAclrWithStatus(ACLR* p0, bool* p1, VecCplx32* p2, int p3);

    /// <summary>
    /// Overload without the bool pointer. Both CalcAclr forms report through the ReturnState value
    /// they return, and C# picks between them by argument count.
    /// </summary>
    [DllImport("", EntryPoint = "?CalcACLR@ACLR@DSPL@@QAE?AW4ReturnState@2@PATVecCplx32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ReturnState CalcAclr(ACLR* p0, VecCplx32* p1, int p2);

    /// <summary>
    /// Under ThisCall, the single VecCplx32 pointer is what travels in the this position. It must
    /// therefore refer to a live native object.
    /// </summary>
    [DllImport("", EntryPoint = "?NormalizeSpur2GateLeadingTrailing@ACLR@DSPL@@QAEXPATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void NormalizeSpur2GateLeadingTrailing(VecCplx32* p0);

    /// <summary>
    /// Two-argument GetProcessedIQ. C# overload resolution picks between this and the one-argument
    /// GetProcessedIQ by the presence of the int, and the two bind different native entry points.
    /// </summary>
    [DllImport("", EntryPoint = "?GetnormalizedSpur2GateLeadingTrailing@ACLR@DSPL@@QAEPAVecCplx32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecCplx32* GetProcessedIQ(VecCplx32* p0, int p1);

    /// <summary>
    /// Eighteen arguments in a fixed order: the ACLR pointer, ten further pointers, four floats,
    /// two ints and a final float. Nothing checks the order at run time, so swapping two same-typed
    /// arguments compiles but changes their meaning. The FIRFilterTypeTag pointer needs addressable
    /// storage for the enum value.
    /// </summary>
    [DllImport("", EntryPoint = "?setupFlatnessCorrection@ACLR@DSPL@@QAEHPATVecReal32@2@PATVecInt32@2@000PAW4FIRFilterTypeTag@2@PAV32@2PATVecInt16@2@MMMMHHM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetupFlatnessCorrection(ACLR* p0, VecReal32* p1, VecInt32* p2, VecReal32* p3, VecReal32* p4, VecReal32* p5, VecReal32* p6, FIRFilterTypeTag* p7, VecReal32* p8, VecReal32* p9, VecInt16* p10, float p11, float p12, float p13, float p14, int p15, int p16, float p17);

    /// <summary>
    /// Takes a VecInt16 pointer as the only argument. Under ThisCall it occupies the this position,
    /// so it must address a live native vector.
    /// </summary>
    [DllImport("", EntryPoint = "?ClearEDC@ACLR@DSPL@@QAEXPATVecInt16@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ClearEdcInt16(VecInt16* p0);

    /// <summary>
    /// Returns a VecInt16 pointer for the given int. It overloads the one-argument ResultsEdcInt16,
    /// and C# chooses between them by whether the int is supplied.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_EDC_g1@ACLR@DSPL@@QAEPATVecInt16@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecInt16* ResultsEdcInt16(VecInt16* p0, int p1);

    /// <summary>
    /// Two-argument ResultsPsd. It binds a different export from the one-argument form, chosen at
    /// compile time by arity.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_PSD_g1@ACLR@DSPL@@QAEPATVecReal32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecReal32* ResultsPsd(VecReal32* p0, int p1);

    /// <summary>
    /// Void call on a VecReal32 pointer passed in the this position. It returns nothing, so its
    /// effect shows only in that vector.
    /// </summary>
    [DllImport("", EntryPoint = "?ClearPSD@ACLR@DSPL@@QAEXPATVecReal32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ClearPsd(VecReal32* p0);

    /// <summary>
    /// One-argument ResultsPsd returning a VecReal32 pointer. The returned pointer refers to native
    /// memory whose lifetime the native side controls.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_PSD_g1@ACLR@DSPL@@QAEPATVecReal32@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecReal32* ResultsPsd(VecReal32* p0);

    /// <summary>
    /// One-argument ResultsEdcInt32. Paired by name with the two-argument overload that takes an
    /// extra int.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_EDC_g1@ACLR@DSPL@@QAEPATVecInt32@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecInt32* ResultsEdcInt32(VecInt32* p0);

    /// <summary>
    /// Int32 counterpart of ClearEdcInt16, with the VecInt32 pointer in the this position.
    /// </summary>
    [DllImport("", EntryPoint = "?ClearEDC@ACLR@DSPL@@QAEXPATVecInt32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ClearEdcInt32(VecInt32* p0);

    /// <summary>
    /// Returns a pointer of the same ACLR type it receives. The returned address may or may not
    /// equal the argument, so callers should use the returned one.
    /// </summary>
    [DllImport("", EntryPoint = "?get_tuningResults@ACLR@DSPL@@QAEPAU42@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ACLR* GetTuningResults(ACLR* p0);

    /// <summary>
    /// Void ThisCall on a pointer of a short-named type. Any release it performs concerns native
    /// memory only.
    /// </summary>
    [DllImport("", EntryPoint = "?freeCCDFTable@ap@layout@OpenSource@@AAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeCcdfTable(ap* p0);

    [DllImport("", EntryPoint = "?seed@?$linear_congruential@I$0FKAAA@$0BDDD@$0A@@tr1@std@@AAEXI@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SeedLinearCongruential(am* p0);

    [DllImport("", EntryPoint = "?vform@?$num_put@DV?$ostreambuf_iterator@DU?$char_traits@D@std@@@std@@V?$allocator@D@2@@std@@MAE?AV?$ostreambuf_iterator@DU?$char_traits@D@std@@@2@V32@AAVios_base@2@DPBD2@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe an* NumPutVform(an* p0, int p1);

    /// <summary>
    /// Cdecl, so no this pointer is passed and the caller pops the argument afterwards. The result
    /// is an untyped pointer into native memory.
    /// </summary>
    [DllImport("", EntryPoint = "?_Allocate@_Charalloc@std@@SAPAXII@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CharAllocate(uint p0);

    /// <summary>
    /// ThisCall with an int by value, returning a pointer of the instance's type.
    /// </summary>
    [DllImport("", EntryPoint = "?put@?$num_put@DV?$ostreambuf_iterator@DU?$char_traits@D@std@@@std@@V?$allocator@D@2@@std@@QBE?AV?$ostreambuf_iterator@DU?$char_traits@D@std@@@2@V32@AAVios_base@2@DJ@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe an* NumPutLong(an* p0, int p1);

    /// <summary>
    /// ios_base::width() with no argument returns the current field width. It is 0 unless set, and
    /// standard formatted output resets it to 0 after most insertions.
    /// </summary>
    [DllImport("", EntryPoint = "?width@ios_base@std@@QBEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int IosWidth(ios_base* p0);

    [DllImport("", EntryPoint = "?_Get@?$messages@D@std@@QBEPBDHPBDH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int MessagesGet(al* p0, sbyte* p1, int p2);

    [DllImport("", EntryPoint = "?_Getcat@?$ctype@D@std@@SAKPAPBVfacet@locale@2@PBV42@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte CtypeGetCat(am* p0);

    /// <summary>
    /// width(n) stores n and returns the previous width. For example, starting from 0, width(8)
    /// returns 0 and a following width() returns 8. Overloaded with the getter by arity.
    /// </summary>
    [DllImport("", EntryPoint = "?width@ios_base@std@@QAEHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int IosWidth(ios_base* p0, int p1);

    [DllImport("", EntryPoint = "?_Id_cnt@id@locale@std@@0HA", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void LocaleIdCount(al* p0);

    [DllImport("", EntryPoint = "?put@?$num_put@DV?$ostreambuf_iterator@DU?$char_traits@D@std@@@std@@V?$allocator@D@2@@std@@QBE?AV?$ostreambuf_iterator@DU?$char_traits@D@std@@@2@V32@AAVios_base@2@D@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe an* NumPutChar(am* p0);

    /// <summary>
    /// U1 marshals the return as one byte to match C++ bool. bad() is true only when badbit is set,
    /// not when only failbit or eofbit is set.
    /// </summary>
    [DllImport("", EntryPoint = "?bad@ios_base@std@@QBE_NXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool IosBad(ios_base* p0);

    [DllImport("", EntryPoint = "?clear_index@_Locimp@locale@std@@CAXH_N@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void LocaleClearIndex(al* p0);

    [DllImport("", EntryPoint = "?_Cln@?$ctype@D@std@@IAAXPADPBD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool CtypeClean();

    [DllImport("", EntryPoint = "?get_precision@failure@ios_base@std@@UBEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int IosPrecision(ios_base* p0);

    [DllImport("", EntryPoint = "?_Fiopen@_Iosb@std@@SAPAU_iobuf@@PBDHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void IosbFiopen(an* p0);

    [DllImport("", EntryPoint = "?__CxxExceptionFilter@@YAHPAXPAU_EXCEPTION_POINTERS@@H0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool CxxFilterException(int* p0, int* p1);

    [DllImport("", EntryPoint = "?message@?$messages@D@std@@QBEPADHHPBD@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int MessagesMessage(al* p0, sbyte p1);

    [DllImport("", EntryPoint = "?_Getstat@Timevec@tr1@std@@CA?AW4SecondsValidity@12@O@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int TimevecGetStat();

    [DllImport("", EntryPoint = "?_Getctype@?$ctype@D@std@@QBEPBFXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe al* CtypeGetCtype(am* p0);

    [DllImport("", EntryPoint = "?_Parse_cursor_nmax@?$messages@D@std@@AAAKPBD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint MessagesParseCursor(sbyte* p0);

    /// <summary>
    /// Cdecl counterpart of CharAllocate. It takes the block's pointer and returns nothing, so a
    /// failed release is not reported to the caller.
    /// </summary>
    [DllImport("", EntryPoint = "?_Deallocate@_Charalloc@std@@SAXPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CharDeallocate(void* p0);

    /// <summary>
    /// std::exception::what returns a null-terminated C string owned by the exception object. The
    /// string is valid only while that object lives, so convert it, for example with
    /// Marshal.PtrToStringAnsi, before the object is destroyed.
    /// </summary>
    [DllImport("", EntryPoint = "?what@exception@std@@UBEPBDXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* ExceptionWhat(cb* p0);

    [DllImport("", EntryPoint = "??1exception@std@@UAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ExceptionDestroy(exception* p0);

    /// <summary>
    /// The @ prefix makes the C# keyword new usable as a method name. Global operator new returns
    /// an untyped block of the requested size, which must be released with delete and not with
    /// HeapFree or another allocator.
    /// </summary>
    [DllImport("", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);

    [DllImport("", EntryPoint = "?__CxxUnregisterExceptionObject@@YAXPAXH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", EntryPoint = "?__CxxQueryExceptionSize@@YAHXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("", EntryPoint = "?__CxxDetectRethrow@@YAHPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow(void* p0);

    [DllImport("", EntryPoint = "?__CxxRegisterExceptionObject@@YAHPAXPAU_EXCEPTION_POINTERS@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", EntryPoint = "?__CxxExceptionFilter@@YAHPAXPAU_EXCEPTION_POINTERS@@H0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// Copy assignment returns the left-hand object, as C++ assignment does. Both pointers must
    /// address objects that are already constructed.
    /// </summary>
    [DllImport("", EntryPoint = "??4?$allocator@D@std@@QAEAAV01@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe cb* AllocatorAssign(cb* p0, cb* p1);

    [DllImport("", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    /// <summary>
    /// Constructor binding. The pointer must address storage already sized for the object, because
    /// the call builds the object in place and allocates nothing.
    /// </summary>
    [DllImport("", EntryPoint = "??0?$allocator@D@std@@QAE@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AllocatorConstruct(cb* p0);

    /// <summary>
    /// Copy assignment between two existing exception objects. The first is overwritten and
    /// returned, and the second is left unchanged.
    /// </summary>
    [DllImport("", EntryPoint = "??4exception@std@@QAEAAV01@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe exception* ExceptionAssign(exception* p0, exception* p1);

    [DllImport("", EntryPoint = "?_Winit@std@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void WinitInit(am* p0);

    [DllImport("", EntryPoint = "??4?$num_put@DV?$ostreambuf_iterator@DU?$char_traits@D@std@@@std@@V?$allocator@D@2@@std@@QAEAAV012@ABV012@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe an* NumPutAssign(an* p0);

    [DllImport("", EntryPoint = "?Initialize@SWZeroSpan@DSPL@@QAEXPATx@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeUInt32(x* p0, int p1);

    [DllImport("", EntryPoint = "?getNumPtsPerSweepSegment@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPtsPerSweepSegmentUInt32(x* p0);

    [DllImport("", EntryPoint = "?getNumPtsPerSweepSegment@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPtsPerSweepSegmentInt16(v* p0);

    /// <summary>
    /// Returns a double pointer into native memory. Each step of the pointer advances by 8 bytes,
    /// and nothing bounds it on the managed side.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEPANH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double* OutconvReal64Array(q* p0, int p1);

    /// <summary>
    /// Fourth of the five Discard bindings on the shared export, typed for the Real64 instance
    /// pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DiscardOutconvReal64(q* p0, int p1);

    /// <summary>
    /// Scalar Real64 form returning one double by value. No pointer survives the call, so there is
    /// no lifetime to manage.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAENH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double OutconvReal64(q* p0, int p1);

    /// <summary>
    /// Shares the GetPtsPerSweepSegment export with five other bindings and differs only in its
    /// instance pointer type.
    /// </summary>
    [DllImport("", EntryPoint = "?getNumPtsPerSweepSegment@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPtsPerSweepSegmentReal64(q* p0);

    /// <summary>
    /// Fifth of the Discard bindings on the shared export, typed for the Real32 instance pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Outconv@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DiscardOutconvReal32(o* p0, int p1);

    /// <summary>
    /// Real32-typed binding of the shared GetPtsPerSweepSegment export. It returns an int by value.
    /// </summary>
    [DllImport("", EntryPoint = "?getNumPtsPerSweepSegment@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPtsPerSweepSegmentReal32(o* p0);

    /// <summary>
    /// Cplx32-typed binding of the shared GetPtsPerSweepSegment export. With it, every typed
    /// instance in the Outconv family has a matching way to read its count.
    /// </summary>
    [DllImport("", EntryPoint = "?getNumPtsPerSweepSegment@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPtsPerSweepSegmentCplx32(p* p0);

    /// <summary>
    /// Void ThisCall member that takes only the SWZeroSpan instance. Callers see its effect only
    /// through later calls on the same instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@SWZeroSpan@DSPL@@QAEXPATx@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeZeroSpan(SWZeroSpan* p0);

    /// <summary>
    /// The long and double pointers must address caller storage for single values. They are
    /// followed by three by-value arguments: a double, a long and a double. The marshaler does not
    /// check this order. Outcome comes back as a DSPLErrorCodeTag value, not as an exception.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@SWZeroSpan@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PAJPANMJN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ConfigureZeroSpan(SWZeroSpan* p0, long* p1, double* p2, double p3, long p4, double p5);

    /// <summary>
    /// Passes a real vector, a complex vector and a PowerUnit enum by value. Both vectors must stay
    /// alive and unmoved for the duration of the call.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@SWZeroSpan@DSPL@@QAEXPATVecReal32@2@PATVecCplx32@2@W4PowerUnit@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeZeroSpanBuffers(SWZeroSpan* p0, VecReal32* p1, VecCplx32* p2, PowerUnit p3);

    /// <summary>
    /// Same argument list as InitializeZeroSpanBuffers, so the same vectors and PowerUnit value can
    /// be handed to either binding.
    /// </summary>
    [DllImport("", EntryPoint = "?reInit@SWZeroSpan@DSPL@@QAEXPATVecReal32@2@PATVecCplx32@2@W4PowerUnit@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ReinitZeroSpan(SWZeroSpan* p0, VecReal32* p1, VecCplx32* p2, PowerUnit p3);

    /// <summary>
    /// Two-double SetupZeroSpan. It binds a different native member from the one-argument
    /// SetupZeroSpan, and C# chooses by whether the doubles are passed.
    /// </summary>
    [DllImport("", EntryPoint = "?ModifyRBW@SWZeroSpan@DSPL@@QAEPAU12@NN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe SWZeroSpan* SetupZeroSpan(SWZeroSpan* p0, double p1, double p2);

    /// <summary>
    /// One-argument SetupZeroSpan returning an SWZeroSpan pointer. Use the returned pointer, since
    /// nothing here shows it equals the argument.
    /// </summary>
    [DllImport("", EntryPoint = "?Setup@SWZeroSpan@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe SWZeroSpan* SetupZeroSpan(SWZeroSpan* p0);

    /// <summary>
    /// Cdecl free function with two doubles and a double result. It overloads the one-argument form
    /// by arity.
    /// </summary>
    [DllImport("", EntryPoint = "?roundNearestEven_DSPL@@YANNN@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double RoundNearestEven(double p0, double p1);

    /// <summary>
    /// One-argument overload of RoundNearestEven. A float argument is widened to double before the
    /// call, so it compiles without a cast.
    /// </summary>
    [DllImport("", EntryPoint = "?roundNearestEven_DSPL@@YANN@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double RoundNearestEven(double p0);

    /// <summary>
    /// Like ConfigureZeroSpan, a thiscall on the instance at p0; the other five arguments are caller data.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@SWZeroSpan@DSPL@@IAE?AW4DSPLErrorCodeTag@2@PAJPANMJN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ConfigureZeroSpanStatic(SWZeroSpan* p0, long* p1, double* p2, float p3, int p4, double p5);

    /// <summary>
    /// One-argument GetProcessedIQ on a different export from the two-argument overload. It returns
    /// a VecCplx32 pointer owned by native code.
    /// </summary>
    [DllImport("", EntryPoint = "?get_ProcessedIQ@ACLR@DSPL@@QAEPATVecCplx32@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecCplx32* GetProcessedIQ(VecCplx32* p0);

    /// <summary>
    /// Void member on the AudioDemodSupport instance. After it runs, treat any pointers previously
    /// returned from that instance as unknown.
    /// </summary>
    [DllImport("", EntryPoint = "?Free@AudioDemodSupport@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeAudioDemod(AudioDemodSupport* p0);

    /// <summary>
    /// The float pointer carries no length, so it must address at least as many floats as the
    /// native side writes. Fixing a float array in C# supplies such a buffer.
    /// </summary>
    [DllImport("", EntryPoint = "?GetPolynomialCoefficients@AudioDemodSupport@DSPL@@QAEXPATVecUInt32@2@PAN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetPolynomialCoefficients(AudioDemodSupport* p0, VecUInt32* p1, float* p2);

    /// <summary>
    /// The VecUInt32 pointer sits in the this position and a VecUInt32 pointer comes back. It may
    /// be the same object, but the signature alone does not say so.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_Rates@AudioDemodSupport@DSPL@@QAEPATVecUInt32@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecUInt32* ResultsRates(VecUInt32* p0);

    /// <summary>
    /// Returns a float by value from the AudioDemodSupport instance. There is no status, so
    /// failures cannot be distinguished from a genuine value.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_max_fm_dev@AudioDemodSupport@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float ResultsMaxFmDev(AudioDemodSupport* p0);

    /// <summary>
    /// Instance overload of AudioDemodFactor. C# picks this form when given an AudioDemodSupport
    /// pointer, and the static Cdecl form when given a board type and a double.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_max_pm_dev@AudioDemodSupport@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float AudioDemodFactor(AudioDemodSupport* p0);

    /// <summary>
    /// Two float pointers, each needing writable storage for one float, such as the address of a
    /// local taken with &amp;.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_gain_stage_one@AudioDemodSupport@DSPL@@QAEXPAN0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResultsGainStageOne(AudioDemodSupport* p0, float* p1, float* p2);

    /// <summary>
    /// A long pointer and a float pointer. A C# long is 64 bits wide, so the long pointer must
    /// address eight writable bytes.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_IF_freq@AudioDemodSupport@DSPL@@QAEXPA_JPAN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResultsIfFreq(AudioDemodSupport* p0, long* p1, float* p2);

    /// <summary>
    /// A VecInt32 pointer and a float pointer after the instance. Both must remain valid until the
    /// call returns.
    /// </summary>
    [DllImport("", EntryPoint = "?CalculateFeedForward1st2ndorderGains@AudioDemodSupport@DSPL@@QAEXPATVecInt32@2@PAN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CalculateFeedForwardGains(AudioDemodSupport* p0, VecInt32* p1, float* p2);

    /// <summary>
    /// Same argument shape as CalculateFeedForwardGains but a different export, so the two are not
    /// interchangeable despite matching C# types.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_OL_2ndordergains@AudioDemodSupport@DSPL@@QAEXPATVecInt32@2@PAN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResultsOpenLoopGains(AudioDemodSupport* p0, VecInt32* p1, float* p2);

    /// <summary>
    /// A single int pointer after the instance. It needs four writable bytes, for example from a
    /// local int passed as &amp;value.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_Concur@AudioDemodSupport@DSPL@@QAEXPAH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResultsConcur(AudioDemodSupport* p0, int* p1);

    /// <summary>
    /// Sixteen arguments: the instance, two enums, two doubles, a float, four ints, then three
    /// bool-float pairs. Each bool is marked U1, so it is marshaled as a one-byte value, the size
    /// of a C++ bool.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@AudioDemodSupport@DSPL@@QAEXW4AudioModulationTypeTag@2@W4AcqBoardTypeTag@2@NNM0HHH_NM1M@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureAudioDemod(AudioDemodSupport* p0, AudioModulationTypeTag p1, AcqBoardTypeTag p2, double p3, double p4, float p5, int p6, int p7, int p8, int p9, [MarshalAs(UnmanagedType.U1)] bool p10, float p11, [MarshalAs(UnmanagedType.U1)] bool p12, float p13, [MarshalAs(UnmanagedType.U1)] bool p14, float p15);

    /// <summary>
    /// Static Cdecl overload of AudioDemodFactor. No instance is passed, and the caller pops the
    /// board type and the double after the call.
    /// </summary>
    [DllImport("", EntryPoint = "?getAgilentBWfactor@AudioDemodSupport@DSPL@@SANW4AcqBoardTypeTag@2@N@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float AudioDemodFactor(AcqBoardTypeTag p0, double p1);

    /// <summary>
    /// Cdecl free call taking a double and a float and returning a double. A float passed in the
    /// first position is widened implicitly.
    /// </summary>
    [DllImport("", EntryPoint = "?getSamplingRate@AudioDemodSupport@DSPL@@SANNM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double GetSamplingRate(double p0, float p1);

    /// <summary>
    /// Returns a pointer of the AudioDemodSupport type after acting on the given instance. Later
    /// calls should use the returned pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?initialize@AudioDemodSupport@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe AudioDemodSupport* InitializeAudioDemod(AudioDemodSupport* p0);

    /// <summary>
    /// Returns a pointer to pointers. Dereference it once to get each float pointer and twice to
    /// reach a value; neither level carries a length.
    /// </summary>
    [DllImport("", EntryPoint = "?getSourceIPoints@DigitalSource@DSPL@@QAEPAPANH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float** GetSourceIPoints(cz* p0, int p1);

    /// <summary>
    /// Binds the same export as ReleaseCcdf with an identical signature, so either name reaches the
    /// same native member.
    /// </summary>
    [DllImport("", EntryPoint = "?Free@CCDF@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeCcdf(CCDF* p0);

    /// <summary>
    /// Void member on the IQTReader instance. Pointers obtained earlier from that reader should not
    /// be relied on after it.
    /// </summary>
    [DllImport("", EntryPoint = "?Free@IQTReader@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeIqtReader(IQTReader* p0);

    /// <summary>
    /// Void member on a MatReal32 instance. The instance pointer itself stays owned by whoever
    /// created it.
    /// </summary>
    [DllImport("", EntryPoint = "?free@MatReal32@DSPL@@IAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeMatReal32(MatReal32* p0);

    /// <summary>
    /// Returns a MatReal32 pointer. Code that follows should use the returned address rather than
    /// assume it equals the argument.
    /// </summary>
    [DllImport("", EntryPoint = "?Allocate@MatReal32@DSPL@@QAEPAV12@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe MatReal32* AllocateMatReal32(MatReal32* p0);

    /// <summary>
    /// Returns a CCDF pointer after acting on the given one. Pairs by name with FreeCcdf and
    /// ReleaseCcdf, which share one export.
    /// </summary>
    [DllImport("", EntryPoint = "?Allocate@CCDF@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CCDF* AllocateCcdf(CCDF* p0);

    /// <summary>
    /// The U4 marshal attribute passes the bool as a 32-bit value to match the native parameter.
    /// </summary>
    [DllImport("", EntryPoint = "?generateSym8PSKIdealConst@AudioDemodSupport@DSPL@@SAXPATVecCplx32@2@PADJ@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GenerateSym8PskIdealConst(VecCplx32* p0, sbyte* p1, [MarshalAs(UnmanagedType.U4)] bool p2);

    /// <summary>
    /// Returns a one-byte bool through U1. The two ints and the FrameHeader pointer come before the
    /// VecCplx32 pointer, and the marshaler does not check that order.
    /// </summary>
    [DllImport("", EntryPoint = "?validateFrame@IQTReader@DSPL@@QAE_NPATVecCplx32@2@HHPATFrameHeader@2@PATVecReal32@2@I@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ValidateFrameIQ(IQTReader* p0, int p1, int p2, FrameHeader* p3, VecCplx32* p4);

    /// <summary>
    /// Real-vector counterpart with a FrameHeader pointer and two VecReal32 pointers. It also
    /// returns a one-byte bool.
    /// </summary>
    [DllImport("", EntryPoint = "?validateFrame@IQTReader@DSPL@@QAE_NPATFrameHeader@2@PATVecReal32@2@1@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ValidateFrameReal(IQTReader* p0, FrameHeader* p1, VecReal32* p2, VecReal32* p3);

    /// <summary>
    /// The sbyte pointer is a raw char pointer. Pass a fixed byte array or a block from
    /// Marshal.StringToHGlobalAnsi, and keep it alive and null-terminated for the whole call.
    /// </summary>
    [DllImport("", EntryPoint = "?getHWInfo@IQTReader@DSPL@@QAEPAVHWInfo@2@PADHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe IQTReader* GetHwInfo(IQTReader* p0, sbyte* p1);

    /// <summary>
    /// Returns a UnitTestRecorder pointer for the instance it is given, by the ThisCall convention.
    /// </summary>
    [DllImport("", EntryPoint = "?initialize@UnitTestRecorder@DSPL@@QAEKXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe UnitTestRecorder* InitializeUnitTestRecorder(UnitTestRecorder* p0);

    /// <summary>
    /// Same export and signature as FreeCcdf, so calling both on one instance runs the native
    /// member twice.
    /// </summary>
    [DllImport("", EntryPoint = "?Free@CCDF@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ReleaseCcdf(CCDF* p0);

    /// <summary>
    /// Two VecReal32 pointers after the CCDF instance. Each must address a live native vector
    /// object.
    /// </summary>
    [DllImport("", EntryPoint = "?getScatterPlotData@CCDF@DSPL@@QAEXPATVecReal32@2@0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetScatterPlotData(CCDF* p0, VecReal32* p1, VecReal32* p2);

    /// <summary>
    /// GetTickCount returns milliseconds since system start as a 32-bit value. It wraps to 0 after
    /// 2^32 ms, about 49.7 days, so compute elapsed time with unsigned subtraction (end minus
    /// start), which stays correct across a single wrap.
    /// </summary>
    [DllImport("", EntryPoint = "?GetTickCount@@YGKXZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetTickCount();

    /// <summary>
    /// Takes a CCDFResults pointer and a VecCplx32 pointer. Both are passed as addresses, so the
    /// CCDFResults storage must already exist.
    /// </summary>
    [DllImport("", EntryPoint = "?getResults@CCDF@DSPL@@QAEXPAUCCDFResults@2@PATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetCcdfResults(CCDF* p0, CCDFResults* p1, VecCplx32* p2);

    /// <summary>
    /// Same argument list as ConfigureCcdf but returns void. Any status from this binding can reach
    /// the caller only through the int pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?configureWithStatus@CCDF@DSPL@@QAEXPAHPAUCCDFParameters@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureCcdfWithStatus(CCDF* p0, int* p1, CCDFParameters* p2);

    /// <summary>
    /// Returns a DSPLErrorCodeTag and also takes an int pointer. The caller therefore gets a
    /// returned code plus whatever the native side stores through the pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@CCDF@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PAHPAUCCDFParameters@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ConfigureCcdf(CCDF* p0, int* p1, CCDFParameters* p2);

    /// <summary>
    /// VecReal64 pointer in the this position, returning a VecReal64 pointer. The returned object
    /// is native-owned.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@IFNormalization@DSPL@@QAEPATVecReal64@2@PATVecReal64@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecReal64* InitializeIfNormalizationVector(VecReal64* p0);

    /// <summary>
    /// Acts on a CubicHermiteInterpolation instance and returns a pointer of the same type.
    /// </summary>
    [DllImport("", EntryPoint = "?fillCubicHermiteStructVals@internal_IFN@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CubicHermiteInterpolation* FillCubicHermiteStructVals(CubicHermiteInterpolation* p0);

    /// <summary>
    /// Real-vector ProcessCwAmplitude. It differs from the complex overload only in the third
    /// argument's type, which selects the native member at compile time.
    /// </summary>
    [DllImport("", EntryPoint = "?process@CWSignalAmplitudeEstimator@DSPL@@QAEXPAMPATVecReal32@2@HM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessCwAmplitude(CWSignalAmplitudeEstimator* p0, float* p1, VecReal32* p2, float p3, float p4);

    /// <summary>
    /// Complex-vector ProcessCwAmplitude. The float pointer needs storage for one float, and the
    /// two trailing floats pass by value.
    /// </summary>
    [DllImport("", EntryPoint = "?process@CWSignalAmplitudeEstimator@DSPL@@QAEXPAMPATVecCplx32@2@HM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessCwAmplitude(CWSignalAmplitudeEstimator* p0, float* p1, VecCplx32* p2, float p3, float p4);

    /// <summary>
    /// Returns a CWSignalAmplitudeEstimator pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?initialize@CWSignalAmplitudeEstimator@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CWSignalAmplitudeEstimator* InitializeCwAmplitudeEstimator(CWSignalAmplitudeEstimator* p0);

    /// <summary>
    /// Passes a complex and a real vector and returns a DSPLErrorCodeTag. Both vectors must stay
    /// unmoved until the call returns.
    /// </summary>
    [DllImport("", EntryPoint = "?process@DigitalIQDownconverter@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PAVecCplx32@2@PAVecReal32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessDownconverter(DigitalIQDownconverter* p0, VecCplx32* p1, VecReal32* p2);

    /// <summary>
    /// No-argument void member on the downconverter. It changes only the native object's state.
    /// </summary>
    [DllImport("", EntryPoint = "?DiscardDecimatedSamples@DigitalIQDownconverter@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DiscardDecimatedSamples(DigitalIQDownconverter* p0);

    /// <summary>
    /// Another no-argument void member on the downconverter. Its effect, like
    /// DiscardDecimatedSamples', can be observed only through later calls.
    /// </summary>
    [DllImport("", EntryPoint = "?ResetDslFir@DigitalIQDownconverter@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetDslFir(DigitalIQDownconverter* p0);

    /// <summary>
    /// Three pointers (double, int, double), then three doubles, an int and a U1 bool. Each pointer
    /// must address storage for at least one element.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@DigitalIQDownconverter@DSPL@@QAEXPANPAH0NNNHH_N@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureDownconverter(DigitalIQDownconverter* p0, double* p1, int* p2, double* p3, double p4, double p5, double p6, int p7, [MarshalAs(UnmanagedType.U1)] bool p8);

    /// <summary>
    /// Returns a DigitalIQDownconverter pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@DigitalIQDownconverter@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DigitalIQDownconverter* InitializeDownconverter(DigitalIQDownconverter* p0);

    /// <summary>
    /// Two VecCplx32 pointers after the instance, both addressing live native vector objects.
    /// </summary>
    [DllImport("", EntryPoint = "?getSourcePoints@DigitalSource@DSPL@@QAEXPATVecCplx32@2@0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetSourcePoints(DigitalSource* p0, VecCplx32* p1, VecCplx32* p2);

    /// <summary>
    /// Takes a double and returns a double from the DigitalSource instance. No status accompanies
    /// the value.
    /// </summary>
    [DllImport("", EntryPoint = "?getFineGridSpacing_Hz@DigitalSource@DSPL@@QAENN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetFineGridSpacingHz(DigitalSource* p0, double p1);

    /// <summary>
    /// The double and int pointers carry no length of their own. The buffers they address must
    /// cover whatever the native side reads, and the trailing int passes by value.
    /// </summary>
    [DllImport("", EntryPoint = "?setSourceIPoints@DigitalSource@DSPL@@QAEXPANPAHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetSourceIPoints(DigitalSource* p0, double* p1, int* p2, int p3);

    /// <summary>
    /// No-argument getter returning an int. It differs from GetRegionOfInterest, which takes an
    /// int, by both name and export.
    /// </summary>
    [DllImport("", EntryPoint = "?getRegionsOfInterest@DigitalSource@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetRegionsOfInterest(DigitalSource* p0);

    /// <summary>
    /// Takes an int and returns an int. Out-of-range values are not checked on the managed side.
    /// </summary>
    [DllImport("", EntryPoint = "?getRegionOfInterest@DigitalSource@DSPL@@QAEHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetRegionOfInterest(DigitalSource* p0, int p1);

    /// <summary>
    /// Returns a double by value from the DigitalSource instance.
    /// </summary>
    [DllImport("", EntryPoint = "?getTotalDsSpan_Hz@DigitalSource@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetTotalDsSpanHz(DigitalSource* p0);

    /// <summary>
    /// Returns an int, not a bool. No bool conversion is applied by the interop layer, so the
    /// caller sees the raw integer and must decide how to test it.
    /// </summary>
    [DllImport("", EntryPoint = "?isfromDSMemory@DigitalSource@DSPL@@QAEHNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int IsFromDsMemory(DigitalSource* p0, double p1, double p2);

    /// <summary>
    /// Three doubles by value after the instance. Their order must match the native parameter list.
    /// </summary>
    [DllImport("", EntryPoint = "?setDigitalSourceDataInfo@DigitalSource@DSPL@@QAEXNNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetDigitalSourceDataInfo(DigitalSource* p0, double p1, double p2, double p3);

    /// <summary>
    /// Returns a DigitalSource pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?initialize@DigitalSource@DSPL@@QAEPAVecCplx64@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DigitalSource* InitializeDigitalSource(DigitalSource* p0);

    /// <summary>
    /// A VecReal32 pointer, a double pointer and a VecCplx32 pointer after the instance. The double
    /// pointer needs storage for at least one double.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@DigitalZoom@DSPL@@QAEXPATVecReal32@2@0PATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessDigitalZoom(DigitalZoom* p0, VecReal32* p1, double* p2, VecCplx32* p3);

    /// <summary>
    /// Three doubles, a WindowType enum and a final double, returning an int. The enum passes as
    /// its underlying integer value.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@DigitalZoom@DSPL@@QAEHNNNW4WindowType@2@N@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ConfigureDigitalZoom(DigitalZoom* p0, double p1, double p2, double p3, WindowType p4, double p5);

    /// <summary>
    /// Takes three doubles and returns a DigitalZoom pointer. Later calls should use the returned
    /// pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@DigitalZoom@DSPL@@QAEPAV12@NNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DigitalZoom* InitializeDigitalZoom(DigitalZoom* p0, double p1, double p2, double p3);

    /// <summary>
    /// Takes a float, an int and two floats, and returns a DitherSignalDetector pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@DitherSignalDetector@DSPL@@QAEPAV12@MHMM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DitherSignalDetector* InitializeDitherDetector(DitherSignalDetector* p0, float p1, int p2, float p3, float p4);

    /// <summary>
    /// Passes a raw bool pointer without U1 because it is a pointer: it addresses one managed byte,
    /// matching a one-byte C++ bool. The three float pointers each need one float of storage.
    /// </summary>
    [DllImport("", EntryPoint = "?process@DitherSignalDetector@DSPL@@QAEX_NPAM00PATVecReal32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessDitherDetector(DitherSignalDetector* p0, bool* p1, float* p2, float* p3, float* p4, VecReal32* p5);

    /// <summary>
    /// Returns a float by value from the LancerDpsaSupport instance.
    /// </summary>
    [DllImport("", EntryPoint = "?getDispersion@LancerDpsaSupport@DSPL@@QAEMXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetDispersion(LancerDpsaSupport* p0);

    /// <summary>
    /// Same export and signature as GetDpsaResultVectors, so the two names are interchangeable.
    /// </summary>
    [DllImport("", EntryPoint = "?getResult@LancerDpsaSupport@DSPL@@QAEXPATVecInt32@2@0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetDpsaResult(LancerDpsaSupport* p0, VecInt32* p1, VecInt32* p2);

    /// <summary>
    /// Two VecInt32 pointers after the instance. It binds a different export from GetDpsaStatus,
    /// which takes no vectors and returns an int.
    /// </summary>
    [DllImport("", EntryPoint = "?getStatus@LancerDpsaSupport@DSPL@@QAEXPATVecInt32@2@0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetDpsaStatusVectors(LancerDpsaSupport* p0, VecInt32* p1, VecInt32* p2);

    /// <summary>
    /// Alias of GetDpsaResult on the same export, taking the same two VecInt32 pointers.
    /// </summary>
    [DllImport("", EntryPoint = "?getResult@LancerDpsaSupport@DSPL@@QAEXPATVecInt32@2@0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetDpsaResultVectors(LancerDpsaSupport* p0, VecInt32* p1, VecInt32* p2);

    /// <summary>
    /// Returns a double by value. No error channel exists in this binding.
    /// </summary>
    [DllImport("", EntryPoint = "?getOptimalZoomSpan@LancerDpsaSupport@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetOptimalZoomSpan(LancerDpsaSupport* p0);

    /// <summary>
    /// Returns a double by value from the same instance type as GetOptimalZoomSpan.
    /// </summary>
    [DllImport("", EntryPoint = "?getOptimalBw@LancerDpsaSupport@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetOptimalBw(LancerDpsaSupport* p0);

    /// <summary>
    /// Returns an int, as opposed to the void GetDpsaStatusVectors. C# distinguishes the two only
    /// by name.
    /// </summary>
    [DllImport("", EntryPoint = "?getStatus@LancerDpsaSupport@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetDpsaStatus(LancerDpsaSupport* p0);

    /// <summary>
    /// Two int pointers, each addressing four writable bytes.
    /// </summary>
    [DllImport("", EntryPoint = "?getResults@LancerDpsaSupport@DSPL@@QAEXPAH0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetDpsaResults(LancerDpsaSupport* p0, int* p1, int* p2);

    /// <summary>
    /// Reports through DpsaSupportErrorTag, not DSPLErrorCodeTag, so its codes must be checked
    /// against that enum.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@LancerDpsaSupport@DSPL@@QAE?AW4DpsaSupportErrorTag@2@MMMH3@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DpsaSupportErrorTag ConfigureDpsa(LancerDpsaSupport* p0, float p1, float p2, float p3, int p4, WindowType p5);

    /// <summary>
    /// This is a static StdCall call. Both float pointers must address buffers as large as the native
    /// code expects from the int arguments.
    /// </summary>
    [DllImport("", EntryPoint = "?lancerBwDispersionEstimation@DSPL@@YGXPAM0MHHHW4WindowType@1@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DpsaSupportErrorTag EstimateBwDispersion(float* p0, float* p1, float p2, int p3, int p4, int p5, WindowType p6);

    /// <summary>
    /// Four ints by value; returns a LancerDpsaSupport pointer for the instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@LancerDpsaSupport@DSPL@@QAEPAV12@HHHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe LancerDpsaSupport* InitializeDpsa(LancerDpsaSupport* p0, int p1, int p2, int p3, int p4);

    /// <summary>
    /// Two-argument ResultsEdcInt32. C# picks it over the one-argument overload whenever the int is
    /// supplied.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_EDC_g1@ACLR@DSPL@@QAEPATVecInt32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecInt32* ResultsEdcInt32(VecInt32* p0, int p1);

    /// <summary>
    /// Returns a VecCplx64 pointer after acting on the given vector.
    /// </summary>
    [DllImport("", EntryPoint = "?free@VecCplx64@DSPL@@IATESAXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecCplx64* FreeVecCplx64(VecCplx64* p0);

    /// <summary>
    /// Void binding on a VecCplx64 pointer, with a different export from FreeVecCplx64.
    /// </summary>
    [DllImport("", EntryPoint = "?free@VecCplx64@DSPL@@QBE?AT12@K@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ReleaseVecCplx64(VecCplx64* p0);

    /// <summary>
    /// One-argument ResultsEdcInt16, completing the pair with the two-argument overload.
    /// </summary>
    [DllImport("", EntryPoint = "?Results_EDC_g1@ACLR@DSPL@@QAEPATVecInt16@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecInt16* ResultsEdcInt16(VecInt16* p0);

    /// <summary>
    /// Returns a GPDemodInterface pointer. The caller should not assume the instance is still
    /// usable afterwards.
    /// </summary>
    [DllImport("", EntryPoint = "?Free@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe GPDemodInterface* FreeGpDemod(GPDemodInterface* p0);

    /// <summary>
    /// No-argument void member on the GPDemodInterface instance.
    /// </summary>
    [DllImport("", EntryPoint = "?SetupGPDemod@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetupGpDemod(GPDemodInterface* p0);

    /// <summary>
    /// Takes a GPDemodResults pointer and a VecCplx32 pointer and returns a DSPLErrorCodeTag. The
    /// results storage must exist before the call.
    /// </summary>
    [DllImport("", EntryPoint = "?process@GPDemodInterface@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PAUEvmCommonResults@2@PATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessGpDemod(GPDemodInterface* p0, GPDemodResults* p1, VecCplx32* p2);

    /// <summary>
    /// No-argument void member on the demodulator instance. It changes only native state.
    /// </summary>
    [DllImport("", EntryPoint = "?ResetResults@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetGpDemodResults(GPDemodInterface* p0);

    /// <summary>
    /// Passes a GPEVMReferenceTypeTag enum by value.
    /// </summary>
    [DllImport("", EntryPoint = "?ConfigureEVMRef@GPDemodInterface@DSPL@@QAEXW4GPEVMReferenceTypeTag@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureEvmRef(GPDemodInterface* p0, GPEVMReferenceTypeTag p1);

    /// <summary>
    /// No-argument void member. It pairs by name with ConfigureEvmRef.
    /// </summary>
    [DllImport("", EntryPoint = "?FreeEVMref@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeEvmRef(GPDemodInterface* p0);

    /// <summary>
    /// Passes one float by value. A double needs an explicit cast, since C# has no implicit
    /// double-to-float conversion.
    /// </summary>
    [DllImport("", EntryPoint = "?setPPMOffset@GPDemodInterface@DSPL@@QAEXM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetPpmOffset(GPDemodInterface* p0, float p1);

    /// <summary>
    /// No-argument void member on the demodulator.
    /// </summary>
    [DllImport("", EntryPoint = "?DisableFIR1@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DisableFir1(GPDemodInterface* p0);

    /// <summary>
    /// No-argument void member; its effect shows only through later processing calls.
    /// </summary>
    [DllImport("", EntryPoint = "?TurnOffDecimation@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void TurnOffDecimation(GPDemodInterface* p0);

    /// <summary>
    /// Passes one int by value.
    /// </summary>
    [DllImport("", EntryPoint = "?overrideGroupDelayForErrorVector@GPDemodInterface@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void OverrideGroupDelayForErrorVector(GPDemodInterface* p0, int p1);

    /// <summary>
    /// No-argument void member on the demodulator.
    /// </summary>
    [DllImport("", EntryPoint = "?disableChanCompForErrorVector@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DisableChanCompForErrorVector(GPDemodInterface* p0);

    /// <summary>
    /// No-argument void member on the demodulator.
    /// </summary>
    [DllImport("", EntryPoint = "?enableOffLineTxChanCorr@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EnableOffLineTxChanCorr(GPDemodInterface* p0);

    /// <summary>
    /// Passes a GPBurstDetectionModeTag enum by value as its underlying integer.
    /// </summary>
    [DllImport("", EntryPoint = "?ConfigureBurstDetection@GPDemodInterface@DSPL@@QAEXW4GPBurstDetectionModeTag@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureBurstDetection(GPDemodInterface* p0, GPBurstDetectionModeTag p1);

    /// <summary>
    /// One float by value; no status returns.
    /// </summary>
    [DllImport("", EntryPoint = "?setLimitingFactor@GPDemodInterface@DSPL@@QAEXM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetLimitingFactor(GPDemodInterface* p0, float p1);

    /// <summary>
    /// U1 marshals the bool as a single byte to match the native bool parameter.
    /// </summary>
    [DllImport("", EntryPoint = "?setEnableVsaTrigger@GPDemodInterface@DSPL@@QAEX_N@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetEnableVsaTrigger(GPDemodInterface* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    /// <summary>
    /// No-argument void member on the demodulator.
    /// </summary>
    [DllImport("", EntryPoint = "?TurnOffFineFreqComp@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void TurnOffFineFreqComp(GPDemodInterface* p0);

    /// <summary>
    /// Passes a VecInt16 pointer, which must address a live native vector.
    /// </summary>
    [DllImport("", EntryPoint = "?ConfigureDistortionBypassMask@GPDemodInterface@DSPL@@QAEXPAVecInt16@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureDistortionBypassMask(GPDemodInterface* p0, VecInt16* p1);

    /// <summary>
    /// Two VecReal32 pointers after the instance; both must outlive the call.
    /// </summary>
    [DllImport("", EntryPoint = "?ConfigureManualMask@GPDemodInterface@DSPL@@QAEXPATVecReal32@2@0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureManualMask(GPDemodInterface* p0, VecReal32* p1, VecReal32* p2);

    /// <summary>
    /// No-argument void member on the demodulator.
    /// </summary>
    [DllImport("", EntryPoint = "?setBypassGroupDelayforRRC@GPDemodInterface@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetBypassGroupDelayForRrc(GPDemodInterface* p0);

    /// <summary>
    /// A FIRFilterTypeTag enum and a float by value. ConfigureFirFilter2 has the same argument
    /// shape but binds a different export.
    /// </summary>
    [DllImport("", EntryPoint = "?ConfigureSecondFIR1@GPDemodInterface@DSPL@@QAEXW4FIRFilterTypeTag@2@M@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureSecondFir1(GPDemodInterface* p0, FIRFilterTypeTag p1, float p2);

    /// <summary>
    /// One int by value.
    /// </summary>
    [DllImport("", EntryPoint = "?setUsefsymdiv@GPDemodInterface@DSPL@@QAEXH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetUseFsymDiv(GPDemodInterface* p0, int p1);

    /// <summary>
    /// Two ints by value, in the order the native member expects.
    /// </summary>
    [DllImport("", EntryPoint = "?ConfigureLTA@GPDemodInterface@DSPL@@QAEXHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureLta(GPDemodInterface* p0, int p1, int p2);

    /// <summary>
    /// Takes a GPModulationTypeTag and returns an int. It differs from GetGroupDelayForFilter,
    /// which returns a float and takes three more arguments.
    /// </summary>
    [DllImport("", EntryPoint = "?getGroupDelay@GPDemodInterface@DSPL@@QAEHW4GPModulationTypeTag@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetGroupDelay(GPDemodInterface* p0, GPModulationTypeTag p1);

    /// <summary>
    /// No-argument getter returning an int.
    /// </summary>
    [DllImport("", EntryPoint = "?getGroupDelayAtBypassRRC@GPDemodInterface@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetGroupDelayAtBypassRrc(GPDemodInterface* p0);

    /// <summary>
    /// No-argument int getter. It differs from GetBypassGroupDelayForFilter, which returns a float
    /// and takes four arguments.
    /// </summary>
    [DllImport("", EntryPoint = "?getBypassGroupDelay@GPDemodInterface@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetBypassGroupDelay(GPDemodInterface* p0);

    /// <summary>
    /// No-argument int getter on the demodulator.
    /// </summary>
    [DllImport("", EntryPoint = "?getOnlineGroupDelayforRRC@GPDemodInterface@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetOnlineGroupDelayForRrc(GPDemodInterface* p0);

    /// <summary>
    /// Same enum-plus-float shape as ConfigureSecondFir1 on another export, so the two are not
    /// substitutes.
    /// </summary>
    [DllImport("", EntryPoint = "?ConfigureFirFilter2@GPDemodInterface@DSPL@@QAEXW4FIRFilterTypeTag@2@M@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureFirFilter2(GPDemodInterface* p0, FIRFilterTypeTag p1, float p2);

    /// <summary>
    /// One float by value.
    /// </summary>
    [DllImport("", EntryPoint = "?setFreqOffset@GPDemodInterface@DSPL@@QAEXM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetFreqOffset(GPDemodInterface* p0, float p1);

    /// <summary>
    /// One float by value.
    /// </summary>
    [DllImport("", EntryPoint = "?setCarrierAlpha@GPDemodInterface@DSPL@@QAEXM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetCarrierAlpha(GPDemodInterface* p0, float p1);

    /// <summary>
    /// One double by value. A float argument is widened implicitly.
    /// </summary>
    [DllImport("", EntryPoint = "?setSampleRate@GPDemodInterface@DSPL@@QAEXN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetSampleRate(GPDemodInterface* p0, double p1);

    /// <summary>
    /// The third argument is a double here, whereas GetGroupDelayForFilter takes a float there. A
    /// value such as 0.35f widens implicitly for this binding, while a double needs an explicit
    /// cast for the sibling.
    /// </summary>
    [DllImport("", EntryPoint = "?getBypassGroupDelay@GPDemodInterface@DSPL@@QAEMW4GPModulationTypeTag@2@NW4FIRFilterTypeTag@2@M@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetBypassGroupDelayForFilter(GPDemodInterface* p0, GPModulationTypeTag p1, double p2, FIRFilterTypeTag p3, float p4);

    /// <summary>
    /// Returns a float. The enum, float, enum and float arguments pass by value in the native
    /// order.
    /// </summary>
    [DllImport("", EntryPoint = "?getGroupDelay@GPDemodInterface@DSPL@@QAEMW4GPModulationTypeTag@2@MW4FIRFilterTypeTag@2@M@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetGroupDelayForFilter(GPDemodInterface* p0, GPModulationTypeTag p1, float p2, FIRFilterTypeTag p3, float p4);

    /// <summary>
    /// One double by value.
    /// </summary>
    [DllImport("", EntryPoint = "?setBPSKSymRate@GPDemodInterface@DSPL@@QAEXN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetBpskSymRate(GPDemodInterface* p0, double p1);

    /// <summary>
    /// Passes a GPModulationTypeTag by value.
    /// </summary>
    [DllImport("", EntryPoint = "?configureModType@GPDemodInterface@DSPL@@QAEXW4GPModulationTypeTag@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureModType(GPDemodInterface* p0, GPModulationTypeTag p1);

    /// <summary>
    /// Throws the C++ object at the first pointer, described by the ThrowInfo, and does not return
    /// normally. A C++ exception reaching managed code through interop surfaces as an SEHException.
    /// </summary>
    [DllImport("", EntryPoint = "?_CxxThrowException@@YGXPAXPAU_s__ThrowInfo@@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    /// <summary>
    /// Returns a HiResIFNormalization pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@HiResIFNormalization@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HiResIFNormalization* InitializeHiResIfNormalization(HiResIFNormalization* p0);

    /// <summary>
    /// Eleven arguments: the instance, a VecUInt32 pointer, a double pointer, two ints, a double,
    /// three VecReal64 pointers, a double and a FreqBandNo enum. They must be given in exactly this
    /// order.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessHiRes@HiResIFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecUInt32@2@PANHHNPATVecReal64@2@2223W4FreqBandNo@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessHiResRaw(HiResIFNormalization* p0, VecUInt32* p1, double* p2, int p3, int p4, double p5, VecReal64* p6, VecReal64* p7, VecReal64* p8, double p9, FreqBandNo p10);

    /// <summary>
    /// Nine VecReal64 pointers after the instance. Each must address a live native vector, and C#
    /// types cannot tell them apart if misordered.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessHiRes@HiResIFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal64@2@2223333@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessHiResVectors(HiResIFNormalization* p0, VecReal64* p1, VecReal64* p2, VecReal64* p3, VecReal64* p4, VecReal64* p5, VecReal64* p6, VecReal64* p7, VecReal64* p8, VecReal64* p9);

    /// <summary>
    /// Three VecReal64 pointers, one VecCplx32 pointer and four doubles. The three ProcessHiRes
    /// bindings differ in C# only by name.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessHiRes@HiResIFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal64@2@22PATVecCplx32@2@NNNN333222@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessHiResIQ(HiResIFNormalization* p0, VecReal64* p1, VecReal64* p2, VecReal64* p3, VecCplx32* p4, double p5, double p6, double p7, double p8);

    [DllImport("", EntryPoint = "?Initialization@IFNormalization@DSPL@@IAEXQAN0P6XPAX@Z1P6X10@ZPATVecReal64@2@33H1122@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeIfNormalizationTables(VecReal64* p0, VecReal64* p1, int* p2);

    /// <summary>
    /// Void binding on a VecReal64 pointer. After it, the vector's contents should not be read.
    /// </summary>
    [DllImport("", EntryPoint = "?free@VecReal64@DSPL@@IATESAXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeVecReal64(VecReal64* p0);

    /// <summary>
    /// Takes a double and returns a double from the IFNormalization instance.
    /// </summary>
    [DllImport("", EntryPoint = "?getSlopeFactorFromFreq@IFNormalization@DSPL@@QAENN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetSlopeFactorFromFreq(IFNormalization* p0, double p1);

    /// <summary>
    /// No-argument void member on the IFNormalization instance.
    /// </summary>
    [DllImport("", EntryPoint = "?allocate@IFNormalization@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AllocateIfNormalization(IFNormalization* p0);

    /// <summary>
    /// No-argument void member on the same instance type as AllocateIfNormalization.
    /// </summary>
    [DllImport("", EntryPoint = "?reset@IFNormalization@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetIfNormalization(IFNormalization* p0);

    /// <summary>
    /// Twelve arguments, with three U1 bools placed after the first, third and fifth vector
    /// pointers. Each bool travels as one byte, and the two doubles close the list.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@IFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal64@2@2N20NP878NP879P8788@__clrcall@MMMMMMMMMM@Z233333333@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessIfNormalizationFull(IFNormalization* p0, VecReal64* p1, VecReal64* p2, [MarshalAs(UnmanagedType.U1)] bool p3, VecReal64* p4, VecReal64* p5, [MarshalAs(UnmanagedType.U1)] bool p6, VecReal64* p7, VecReal64* p8, [MarshalAs(UnmanagedType.U1)] bool p9, double p10, double p11);

    /// <summary>
    /// Two double pointers after the instance. Each must address a buffer the native side can read
    /// or write in full.
    /// </summary>
    [DllImport("", EntryPoint = "?copyInterpolationArray@internal_IFN@DSPL@@QAEXPAN0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CopyInterpolationArray(IFNormalization* p0, double* p1, double* p2);

    /// <summary>
    /// Void counterpart that takes three VecReal64 pointers. Unlike ProcessIfNormalization, it
    /// returns no status.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@IFNormalization@DSPL@@QAEXPATVecReal64@2@11@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessIfNormalizationVectors(IFNormalization* p0, VecReal64* p1, VecReal64* p2, VecReal64* p3);

    [DllImport("", EntryPoint = "?getInterpolationStruct@internal_IFN@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetInterpolationStruct(IFNormalization* p0);

    [DllImport("", EntryPoint = "?1__m_freeStructMem@CubicHermiteInterpolation@internal_IFN@DSPL@@QAEPAV23@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeInterpolationStruct(IFNormalization* p0);

    /// <summary>
    /// A FreqBandNo enum, three VecReal64 pointers and two doubles, returning a DSPLErrorCodeTag.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessNewIFSigPath@IFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@W4FreqBandNo@2@PATVecReal64@2@2N444NN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessNewIfSigPath(IFNormalization* p0, FreqBandNo p1, VecReal64* p2, VecReal64* p3, VecReal64* p4, double p5, double p6);

    /// <summary>
    /// Like ProcessNewIfSigPath but with one trailing double instead of two. Its status is also
    /// returned.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessCwTone@IFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@W4FreqBandNo@2@PATVecReal64@2@2NN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessCwTone(IFNormalization* p0, FreqBandNo p1, VecReal64* p2, VecReal64* p3, VecReal64* p4, double p5);

    /// <summary>
    /// Two VecReal64 pointers and a double; returns a DSPLErrorCodeTag.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessNewPathSwitchPoint@IFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal64@2@20N@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessNewPathSwitchPoint(IFNormalization* p0, VecReal64* p1, VecReal64* p2, double p3);

    [DllImport("", EntryPoint = "?last@?$VecReal64@N@DSPL@@QBE?AV?$IterRandomAccessor@N@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VecReal64* VecReal64Last(VecReal64* p0, double* p1);

    /// <summary>
    /// No-argument void member on an IFNormalization-typed pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?allocate@internal_IFN@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AllocateInternalIfn(IFNormalization* p0);

    /// <summary>
    /// No-argument void member on the same pointer type.
    /// </summary>
    [DllImport("", EntryPoint = "?reset@internal_IFN@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetInternalIfn(IFNormalization* p0);

    /// <summary>
    /// No-argument void member; nothing is returned.
    /// </summary>
    [DllImport("", EntryPoint = "?reset_pathComp@CubicHermiteInterpolation@internal_IFN@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetPathComp(IFNormalization* p0);

    /// <summary>
    /// No-argument void member.
    /// </summary>
    [DllImport("", EntryPoint = "?Process_pathComp@internal_IFN@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessPathComp(IFNormalization* p0);

    /// <summary>
    /// Three VecReal64 pointers and two doubles; returns a DSPLErrorCodeTag, which the void
    /// ProcessIfNormalizationVectors does not.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@IFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal64@2@211NN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessIfNormalization(IFNormalization* p0, VecReal64* p1, VecReal64* p2, VecReal64* p3, double p4, double p5);

    /// <summary>
    /// A VecReal32 pointer and a VecCplx32 pointer after the instance.
    /// </summary>
    [DllImport("", EntryPoint = "?getMeasData@InstantVectorMeas@DSPL@@QAEXPATVecReal32@2@PATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetInstantMeasData(InstantVectorMeas* p0, VecReal32* p1, VecCplx32* p2);

    /// <summary>
    /// A real vector, a complex vector and a float by value.
    /// </summary>
    [DllImport("", EntryPoint = "?processIQ@InstantVectorMeas@DSPL@@QAEXPATVecReal32@2@PATVecCplx32@2@M@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessInstantIQ(InstantVectorMeas* p0, VecReal32* p1, VecCplx32* p2, float p3);

    /// <summary>
    /// Same C# argument list as GetInstantMeasData but a different export, chosen by name.
    /// </summary>
    [DllImport("", EntryPoint = "?getMeasData@InstantVectorMeas@DSPL@@QAEXPATVecCplx32@2@0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetInstantMeasDataCplx(InstantVectorMeas* p0, VecReal32* p1, VecCplx32* p2);

    /// <summary>
    /// Same C# argument list as the other two GetInstantMeasData bindings. Only the name selects
    /// which export runs.
    /// </summary>
    [DllImport("", EntryPoint = "?getMeasData@InstantVectorMeas@DSPL@@QAEXPATVecCplx32@2@PATVecReal32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetInstantMeasDataMixed(InstantVectorMeas* p0, VecReal32* p1, VecCplx32* p2);

    /// <summary>
    /// Returns an InstantVectorMeas pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@InstantVectorMeas@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe InstantVectorMeas* InitializeInstantVectorMeas(InstantVectorMeas* p0);

    /// <summary>
    /// Returns a double by value from the IQTReader.
    /// </summary>
    [DllImport("", EntryPoint = "?getCurrentIFFreq@IQTReader@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetCurrentIfFreq(IQTReader* p0);

    /// <summary>
    /// Returns a double by value from the IQTReader.
    /// </summary>
    [DllImport("", EntryPoint = "?getCurrentMixerFreq@IQTReader@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetCurrentMixerFreq(IQTReader* p0);

    /// <summary>
    /// Returns a double by value from the IQTReader.
    /// </summary>
    [DllImport("", EntryPoint = "?getCurrentRefLevel@IQTReader@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetCurrentRefLevel(IQTReader* p0);

    /// <summary>
    /// Returns an int by value from the IQTReader.
    /// </summary>
    [DllImport("", EntryPoint = "?getCurrentRGSet@IQTReader@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetCurrentRgSet(IQTReader* p0);

    /// <summary>
    /// Returns a double by value from the IQTReader.
    /// </summary>
    [DllImport("", EntryPoint = "?getCurrentRGValue@IQTReader@DSPL@@QAENXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double GetCurrentRgValue(IQTReader* p0);

    /// <summary>
    /// Returns an int by value from the IQTReader.
    /// </summary>
    [DllImport("", EntryPoint = "?getCurrentNumSweeps@IQTReader@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetCurrentNumSweeps(IQTReader* p0);

    /// <summary>
    /// Three-int ReadIQData returning an int. C# picks it over the two-int overload by argument
    /// count.
    /// </summary>
    [DllImport("", EntryPoint = "?readIQData@IQTReader@DSPL@@QAEHHHHPATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReadIQData(IQTReader* p0, int p1, int p2, int p3, VecCplx32* p4);

    /// <summary>
    /// Two-int ReadIQData returning a U1 bool. It binds a different export from the int-returning
    /// overload.
    /// </summary>
    [DllImport("", EntryPoint = "?readIQData@IQTReader@DSPL@@QAE_NHHPATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ReadIQData(IQTReader* p0, int p1, int p2, VecCplx32* p3);

    /// <summary>
    /// Blocks until a message arrives for the calling thread. Returns 0 for WM_QUIT, -1 on error
    /// and nonzero otherwise, so a loop should continue only while the result is greater than 0. A
    /// null window and a 0,0 filter range accept any message.
    /// </summary>
    [DllImport("", EntryPoint = "?GetMessageA@@YGHPAUtagMSG@@PAUHWND__@@II@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3);

    /// <summary>
    /// Returns at once: nonzero if a message was available, zero if not. The last argument chooses
    /// removal, 0 (PM_NOREMOVE) leaving the message queued and 1 (PM_REMOVE) taking it.
    /// </summary>
    [DllImport("", EntryPoint = "?PeekMessageA@@YGHPAUtagMSG@@PAUHWND__@@III@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PeekMessageA(tagMSG* p0, HWND__* p1, uint p2, uint p3, uint p4);

    /// <summary>
    /// Sends the message to its window procedure and returns that procedure's result. It normally
    /// follows TranslateMessage for each retrieved message.
    /// </summary>
    [DllImport("", EntryPoint = "?DispatchMessageA@@YGHPAUtagMSG@@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DispatchMessageA(tagMSG* p0);

    /// <summary>
    /// Turns virtual-key messages into character messages posted to the queue, and returns nonzero
    /// when it translated one. The original message still has to be dispatched.
    /// </summary>
    [DllImport("", EntryPoint = "?TranslateMessage@@YGHPAUtagMSG@@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int TranslateMessage(tagMSG* p0);

    /// <summary>
    /// One int by value; returns a NarrowbandIFNormalization pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@NarrowbandIFNormalization@DSPL@@QAEPAV12@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe NarrowbandIFNormalization* InitializeNarrowbandIfNormalization(NarrowbandIFNormalization* p0, int p1);

    /// <summary>
    /// Eleven arguments mirroring ProcessHiResRaw's shape but with a VecInt32 first vector and
    /// three ints. The order must be exact.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessNarrowband@NarrowbandIFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecInt32@2@PANHHH22223W4FreqBandNo@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessNarrowbandRaw(NarrowbandIFNormalization* p0, VecInt32* p1, double* p2, int p3, int p4, int p5, VecReal64* p6, VecReal64* p7, VecReal64* p8, double p9, FreqBandNo p10);

    /// <summary>
    /// Three VecReal64 pointers, a VecReal32 pointer, an int and two doubles; returns a
    /// DSPLErrorCodeTag.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessNarrowband@NarrowbandIFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal64@2@223PATVecReal32@2@NN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessNarrowband(NarrowbandIFNormalization* p0, VecReal64* p1, VecReal64* p2, VecReal64* p3, VecReal32* p4, int p5, double p6, double p7);

    /// <summary>
    /// A VecInt32 pointer, a VecReal32 pointer and three ints; returns nothing.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessNarrowbandHIP@NarrowbandIFNormalization@DSPL@@QAEXPATVecInt32@2@PATVecReal32@2@HHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessNarrowbandHip(NarrowbandIFNormalization* p0, VecInt32* p1, VecReal32* p2, int p3, int p4, int p5);

    /// <summary>
    /// One export with four bindings: this VecReal64 overload, the double-pointer overload, and the
    /// two SanitizeWidebandFilterCoefs overloads. C# picks within each pair by the first pointer's
    /// type.
    /// </summary>
    [DllImport("", EntryPoint = "?sanitizeFilterCoefs@DSPL@@YAXPAN0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SanitizeNarrowbandFilterCoefs(VecReal64* p0, int* p1);

    /// <summary>
    /// Double-pointer overload on the shared export. The double and int pointers need buffers the
    /// native side can use in full.
    /// </summary>
    [DllImport("", EntryPoint = "?sanitizeFilterCoefs@DSPL@@YAXPAN0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SanitizeNarrowbandFilterCoefs(double* p0, int* p1);

    /// <summary>
    /// No-argument void member on the OBWxdBBW instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@OBWxdBBW@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeObw(OBWxdBBW* p0);

    /// <summary>
    /// Returns a DSPLErrorCodeTag with no other arguments. It pairs by name with
    /// CleanUpExceptionPeakResults.
    /// </summary>
    [DllImport("", EntryPoint = "?allocateExceptionPeakResults@OBWxdBBW@DSPL@@QAE?AW4DSPLErrorCodeTag@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag AllocateExceptionPeakResults(OBWxdBBW* p0);

    /// <summary>
    /// One float pointer needing four writable bytes; the outcome returns as DSPLErrorCodeTag.
    /// </summary>
    [DllImport("", EntryPoint = "?getFC@OBWxdBBW@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PAM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag GetObwFc(OBWxdBBW* p0, float* p1);

    /// <summary>
    /// Four float pointers, each needing storage for one float. The status returns separately as
    /// DSPLErrorCodeTag.
    /// </summary>
    [DllImport("", EntryPoint = "?getUpperLowerSpan@OBWxdBBW@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PAM000@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag GetUpperLowerSpan(OBWxdBBW* p0, float* p1, float* p2, float* p3, float* p4);

    /// <summary>
    /// Six float pointers in a fixed order. C# cannot catch a swapped pair because all six share
    /// one type.
    /// </summary>
    [DllImport("", EntryPoint = "?getUpperLowerFrequency@OBWxdBBW@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PAM00000@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag GetUpperLowerFrequency(OBWxdBBW* p0, float* p1, float* p2, float* p3, float* p4, float* p5, float* p6);

    /// <summary>
    /// A VecReal32 pointer and a DSPLErrorCodeTag result.
    /// </summary>
    [DllImport("", EntryPoint = "?getBinsP@OBWxdBBW@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag GetBinsPower(OBWxdBBW* p0, VecReal32* p1);

    /// <summary>
    /// Returns a DSPLErrorCodeTag and takes only the instance.
    /// </summary>
    [DllImport("", EntryPoint = "?cleanUpExceptionPeakResults@OBWxdBBW@DSPL@@QAE?AW4DSPLErrorCodeTag@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag CleanUpExceptionPeakResults(OBWxdBBW* p0);

    /// <summary>
    /// Complex counterpart of GetBinsPower, taking a VecCplx32 pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?getBinsIQ@OBWxdBBW@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag GetBinsIQ(OBWxdBBW* p0, VecCplx32* p1);

    /// <summary>
    /// Sixteen arguments: two pointers (int and double), three doubles, a float, a WindowType,
    /// three floats, an int, a DetectorType, an int, a U1 bool and a double. They must be passed in
    /// exactly this order.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@OBWxdBBW@DSPL@@IAE?AW4DSPLErrorCodeTag@2@PAHPANNNMW4WindowType@2@MMMHW4DetectorType@2@H_NN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ConfigureObw(OBWxdBBW* p0, int* p1, double* p2, double p3, double p4, double p5, float p6, WindowType p7, float p8, float p9, float p10, int p11, DetectorType p12, int p13, [MarshalAs(UnmanagedType.U1)] bool p14, double p15);

    /// <summary>
    /// ThisCall on a single OBWxdBBW pointer, returning a pointer of the same type.
    /// </summary>
    [DllImport("", EntryPoint = "?customObwAssignOperator_DSPL@OBWxdBBW@DSPL@@IAEPAV12@ABV12@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe OBWxdBBW* AssignObw(OBWxdBBW* p0);

    /// <summary>
    /// A double pointer, a float pointer and a VecCplx32 pointer; returns a one-byte bool through
    /// U1.
    /// </summary>
    [DllImport("", EntryPoint = "?GetIQPtColAtCrfSpur@PhaseNoise@DSPL@@QAE_NPANPAMPATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GetIQPtColAtCrfSpur(PhaseNoise* p0, double* p1, float* p2, VecCplx32* p3);

    /// <summary>
    /// Two doubles and a float by value; returns an int.
    /// </summary>
    [DllImport("", EntryPoint = "?GetNumPoints@PhaseNoise@DSPL@@QAEHNNM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetPhaseNoiseNumPoints(PhaseNoise* p0, double p1, double p2, float p3);

    /// <summary>
    /// Returns a float by value from the PhaseNoise instance.
    /// </summary>
    [DllImport("", EntryPoint = "?GetAvgSpurPhase@PhaseNoise@DSPL@@QAEMXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetAvgSpurPhase(PhaseNoise* p0);

    /// <summary>
    /// Returns a float by value from the PhaseNoise instance.
    /// </summary>
    [DllImport("", EntryPoint = "?GetStdSpurPhase@PhaseNoise@DSPL@@QAEMXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetStdSpurPhase(PhaseNoise* p0);

    /// <summary>
    /// Returns a float by value from the PhaseNoise instance.
    /// </summary>
    [DllImport("", EntryPoint = "?GetAvgSpurPower@PhaseNoise@DSPL@@QAEMXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetAvgSpurPower(PhaseNoise* p0);

    /// <summary>
    /// Returns a float by value from the PhaseNoise instance.
    /// </summary>
    [DllImport("", EntryPoint = "?GetStdSpurPower@PhaseNoise@DSPL@@QAEMXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetStdSpurPower(PhaseNoise* p0);

    /// <summary>
    /// Spectrum form of PhaseNoise configuration: a VecReal32 pointer, two ints and a DetectorType.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@PhaseNoise@DSPL@@QAEXPATVecReal32@2@HHW4DetectorType@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigurePhaseNoiseSpectrum(PhaseNoise* p0, VecReal32* p1, int p2, int p3, DetectorType p4);

    /// <summary>
    /// IQ form: a VecCplx32 pointer, a double and two ints. It binds a different export from the
    /// spectrum form.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@PhaseNoise@DSPL@@QAEXPATVecCplx32@2@NHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigurePhaseNoiseIQ(PhaseNoise* p0, VecCplx32* p1, double p2, int p3, int p4);

    /// <summary>
    /// No-argument void member on the PhaseNoise instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Free@PhaseNoise@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreePhaseNoise(PhaseNoise* p0);

    /// <summary>
    /// No-argument void member; results surface only through the getters on the same instance.
    /// </summary>
    [DllImport("", EntryPoint = "?ComputeSpurPhase@PhaseNoise@DSPL@@AAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ComputeSpurPhase(PhaseNoise* p0);

    /// <summary>
    /// U1 passes the bool as one byte to match the native parameter.
    /// </summary>
    [DllImport("", EntryPoint = "?SetValid@PhaseNoise@DSPL@@QAEX_N@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetPhaseNoiseValid(PhaseNoise* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    /// <summary>
    /// No-argument void member on the PhaseNoise instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Reset@PhaseNoise@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetPhaseNoise(PhaseNoise* p0);

    /// <summary>
    /// One int by value.
    /// </summary>
    [DllImport("", EntryPoint = "?resizeResultsBuffers@PhaseNoise@DSPL@@IAEXW4PhaseResultTypeTag@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResizeResultsBuffers(PhaseNoise* p0, int p1);

    /// <summary>
    /// Same shape as ResizeResultsBuffers but a different export.
    /// </summary>
    [DllImport("", EntryPoint = "?resizeNoiseBuffers@PhaseNoise@DSPL@@IAEXW4PhaseResultTypeTag@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResizeNoiseBuffers(PhaseNoise* p0, int p1);

    /// <summary>
    /// Two doubles by value; returns nothing.
    /// </summary>
    [DllImport("", EntryPoint = "?ComputePhaseSpectrum@PhaseNoise@DSPL@@AAEXNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ComputePhaseSpectrum(PhaseNoise* p0, double p1, double p2);

    /// <summary>
    /// Two doubles by value, the same shape as ComputePhaseSpectrum on another export.
    /// </summary>
    [DllImport("", EntryPoint = "?ComputeOffsetArray@PhaseNoise@DSPL@@AAEXNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ComputeOffsetArray(PhaseNoise* p0, double p1, double p2);

    /// <summary>
    /// ThisCall on one PhaseNoise pointer, returning the same type.
    /// </summary>
    [DllImport("", EntryPoint = "?operator_private_PhaseNoise_DSPL@PhaseNoise@DSPL@@AAEPAV12@ABV12@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe PhaseNoise* AssignPhaseNoise(PhaseNoise* p0);

    /// <summary>
    /// Two float pointers, each needing storage for one float.
    /// </summary>
    [DllImport("", EntryPoint = "?getGaussianResults@RBWFilter@DSPL@@AAEXPAMPANO@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetGaussianResults(RBWFilter* p0, float* p1, float* p2);

    /// <summary>
    /// Real-vector overload of InitializeRbwForProcessing with two floats and an int. C# selects it
    /// by the vector pointer type.
    /// </summary>
    [DllImport("", EntryPoint = "?initializeForProcessing@RBWFilter@DSPL@@QAEXPATVecReal32@2@MMH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeRbwForProcessing(RBWFilter* p0, VecReal32* p1, float p2, float p3, int p4);

    /// <summary>
    /// UInt32-vector overload with one more int than the real-vector form.
    /// </summary>
    [DllImport("", EntryPoint = "?initializeForProcessing@RBWFilter@DSPL@@QAEXPATVecUInt32@2@MMHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeRbwForProcessing(RBWFilter* p0, VecUInt32* p1, float p2, float p3, int p4, int p5);

    /// <summary>
    /// A long pointer needing eight writable bytes, a float pointer and two floats by value.
    /// </summary>
    [DllImport("", EntryPoint = "?getGaussianResults@RBWFilter@DSPL@@AAEXPANPAMMM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetGaussianResultsScaled(RBWFilter* p0, long* p1, float* p2, float p3, float p4);

    /// <summary>
    /// Two float pointers after the RBWFilter instance.
    /// </summary>
    [DllImport("", EntryPoint = "?getFDGaussianResults@RBWFilter@DSPL@@AAEXPATVecReal32@2@PAM1@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void GetFdGaussianResults(RBWFilter* p0, float* p1, float* p2);

    /// <summary>
    /// Real-vector ResizeFilteredSweep with one int.
    /// </summary>
    [DllImport("", EntryPoint = "?resizeFilteredSweep@RBWFilter@DSPL@@QAEXPATVecReal32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResizeFilteredSweep(RBWFilter* p0, VecReal32* p1, int p2);

    /// <summary>
    /// UInt32-vector ResizeFilteredSweep with two ints, chosen by the vector pointer type.
    /// </summary>
    [DllImport("", EntryPoint = "?resizeFilteredSweep@RBWFilter@DSPL@@QAEXPATVecUInt32@2@HH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResizeFilteredSweep(RBWFilter* p0, VecUInt32* p1, int p2, int p3);

    /// <summary>
    /// A single VecUInt32 pointer, which travels in the this position.
    /// </summary>
    [DllImport("", EntryPoint = "?detectGaussianCorners@RBWFilter@DSPL@@AAEXPAUVecUInt32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DetectGaussianCorners(VecUInt32* p0);

    /// <summary>
    /// One-float GetCutoffFrequency; C# chooses between the two overloads by arity.
    /// </summary>
    [DllImport("", EntryPoint = "?getCutoffFrequency@RBWFilter@DSPL@@QAEMM@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetCutoffFrequency(RBWFilter* p0, float p1);

    /// <summary>
    /// No-argument GetCutoffFrequency returning a float.
    /// </summary>
    [DllImport("", EntryPoint = "?getCutoffFrequency@RBWFilter@DSPL@@QAEMXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetCutoffFrequency(RBWFilter* p0);

    /// <summary>
    /// No-argument void member on the RBWFilter.
    /// </summary>
    [DllImport("", EntryPoint = "?free@RBWFilter@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeRbwFilter(RBWFilter* p0);

    /// <summary>
    /// Copies from the second RBWFilter into the first and returns the first. Both must already be
    /// constructed.
    /// </summary>
    [DllImport("", EntryPoint = "?customRBWAssignOperator_DSPL@RBWFilter@DSPL@@QAEPAV12@ABV12@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe RBWFilter* AssignRbwFilter(RBWFilter* p0, RBWFilter* p1);

    /// <summary>
    /// No-argument void member on the Spline instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Free@Spline@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeSpline(Spline* p0);

    /// <summary>
    /// One double by value.
    /// </summary>
    [DllImport("", EntryPoint = "?SetIncrement@Spline@DSPL@@QAEXN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetSplineIncrement(Spline* p0, double p1);

    /// <summary>
    /// One double by value, on a different export from SetSplineIncrement.
    /// </summary>
    [DllImport("", EntryPoint = "?SetValue@Spline@DSPL@@QAEXN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetSplineValue(Spline* p0, double p1);

    /// <summary>
    /// ThisCall on one Spline pointer, returning the same type.
    /// </summary>
    [DllImport("", EntryPoint = "?customSplineAssignOperator_DSPL@Spline@DSPL@@QAEPAV12@ABV12@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe Spline* AssignSpline(Spline* p0);

    /// <summary>
    /// One int by value; returns a float.
    /// </summary>
    [DllImport("", EntryPoint = "?getSpuriousLevel@Spurious@DSPL@@QAEMH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe float GetSpuriousLevel(Spurious* p0, int p1);

    /// <summary>
    /// A VecReal32 pointer and two ints; returns nothing.
    /// </summary>
    [DllImport("", EntryPoint = "?setResultsFromDoubleBufferSpectrum@Spurious@DSPL@@AAEXPATVecReal32@2@HH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetResultsFromDoubleBufferSpectrum(Spurious* p0, VecReal32* p1, int p2, int p3);

    /// <summary>
    /// A VecCplx32 pointer and three ints, returning a DSPLErrorCodeTag, unlike the void spectrum
    /// form.
    /// </summary>
    [DllImport("", EntryPoint = "?setResultsFromDoubleBufferIQ@Spurious@DSPL@@AAE?AW4DSPLErrorCodeTag@2@PATVecCplx32@2@HHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag SetResultsFromDoubleBufferIQ(Spurious* p0, VecCplx32* p1, int p2, int p3, int p4);

    /// <summary>
    /// Shortest Configure form: two tag pointers and an int.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@Spurious@DSPL@@QAEXPAURangeTuningInfoTag@2@PAURangeSettingTag@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureSpurious(Spurious* p0, RangeTuningInfoTag* p1, RangeSettingTag* p2, int p3);

    /// <summary>
    /// Adds a U1 bool, two floats, two doubles and an int after the two tag pointers.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@Spurious@DSPL@@QAEXPAURangeTuningInfoTag@2@PAURangeSettingTag@2@_NMMNNH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureSpuriousRange(Spurious* p0, RangeTuningInfoTag* p1, RangeSettingTag* p2, [MarshalAs(UnmanagedType.U1)] bool p3, float p4, float p5, double p6, double p7, int p8);

    /// <summary>
    /// Adds two SteppedSpectrum pointers between the doubles and a trailing U1 bool. C# tells the
    /// three Configure forms apart by name.
    /// </summary>
    [DllImport("", EntryPoint = "?Configure@Spurious@DSPL@@QAEXPAURangeTuningInfoTag@2@PAURangeSettingTag@2@_NNNPAUSteppedSpectrum@2@1_N@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConfigureSpuriousStepped(Spurious* p0, RangeTuningInfoTag* p1, RangeSettingTag* p2, [MarshalAs(UnmanagedType.U1)] bool p3, double p4, double p5, SteppedSpectrum* p6, SteppedSpectrum* p7, [MarshalAs(UnmanagedType.U1)] bool p8);

    /// <summary>
    /// Returns a Spurious pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?initialize@Spurious@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe Spurious* InitializeSpurious(Spurious* p0);

    [DllImport("", EntryPoint = "?new@ge@scpi@Slicer@Tallalor@@QAEAAU123@ABU123@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ge* AssignGe(ge* p0, ge* p1);

    /// <summary>
    /// Declared without DllImport. MethodImplOptions.Unmanaged with PreserveSig marks an unmanaged
    /// method whose signature is used exactly as written. It raises a _com_error for the given
    /// HRESULT and does not return normally.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _com_issue_error(int p0);

    /// <summary>
    /// Sets the VARIANT to VT_EMPTY. Run it on any fresh VARIANT before it is used as a VariantCopy
    /// destination.
    /// </summary>
    [DllImport("", EntryPoint = "?VariantInit@@YGXPAUtagVARIANT@@@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void VariantInit(tagVARIANT* p0);

    /// <summary>
    /// Returns a handle to the calling process's default heap, or null on failure. The handle must
    /// not be freed.
    /// </summary>
    [DllImport("", EntryPoint = "?GetProcessHeap@@YGPAXXZ", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* GetProcessHeap();

    /// <summary>
    /// Frees the destination's current contents, then copies the source into it, so the destination
    /// must already hold a valid VARIANT. Returns an HRESULT that is 0 (S_OK) on success.
    /// </summary>
    [DllImport("", EntryPoint = "?VariantCopy@@YGJPAUtagVARIANT@@0@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    /// <summary>
    /// Returns nonzero on success and zero on failure, when Marshal.GetLastWin32Error gives the
    /// reason because SetLastError is on. The block must come from the heap passed first, such as
    /// GetProcessHeap's.
    /// </summary>
    [DllImport("", EntryPoint = "?HeapFree@@YGHPAXI0@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int HeapFree(void* p0, uint p1, void* p2);

    /// <summary>
    /// Atomically adds one and returns the new value; for example, 5 becomes 6 and 6 is returned.
    /// The target must be aligned on a 32-bit boundary.
    /// </summary>
    [DllImport("", EntryPoint = "?InterlockedIncrement@@YGJPAJ@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InterlockedIncrement(int* p0);

    /// <summary>
    /// Cdecl free function: two VecReal32 pointers, an int and a DetectorType, with the caller
    /// popping all four.
    /// </summary>
    [DllImport("", EntryPoint = "?peakDetectFastFFT@DSPL@@YAXPATVecReal32@1@0HW4DetectorType@1@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void PeakDetectFastFft(VecReal32* p0, VecReal32* p1, int p2, DetectorType p3);

    /// <summary>
    /// No-argument ResultsSweepPeak on the SteppedSpectrum instance.
    /// </summary>
    [DllImport("", EntryPoint = "?results_sweep_peakWithDetectorState@SteppedSpectrum@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResultsSweepPeak(SteppedSpectrum* p0);

    /// <summary>
    /// Range overload with two VecReal32 pointers, two ints and a DetectorType.
    /// </summary>
    [DllImport("", EntryPoint = "?results_sweep_peakWithDetectorState@SteppedSpectrum@DSPL@@QAEXPATVecReal32@2@00HHW4DetectorType@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResultsSweepPeakRange(SteppedSpectrum* p0, VecReal32* p1, VecReal32* p2, int p3, int p4, DetectorType p5);

    /// <summary>
    /// IQ overload with a VecReal32, a VecCplx32 and an int. The three ResultsSweepPeak forms
    /// differ in C# name.
    /// </summary>
    [DllImport("", EntryPoint = "?results_sweep_peakWithDetectorState@SteppedSpectrum@DSPL@@QAEXPATVecReal32@2@PATVecCplx32@2@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResultsSweepPeakIQ(SteppedSpectrum* p0, VecReal32* p1, VecCplx32* p2, int p3);

    /// <summary>
    /// Cdecl with nineteen arguments, which the caller pops after the call. The pointers, doubles,
    /// enums, ints and the U1 bool must appear in exactly this order, since nothing checks it.
    /// </summary>
    [DllImport("", EntryPoint = "?setupIt@DSPL@@YAXPAV?$VecReal64@N@1@0PAV?$VecInt32@H@1@11PANMN22NNHPATRBWFilter@1@3W4WindowType@1@H@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetupSteppedSpectrum(SteppedSpectrum* p0, VecReal64* p1, VecReal64* p2, VecInt32* p3, VecInt32* p4, double* p5, double* p6, double p7, double p8, double p9, WindowType p10, int p11, double p12, double p13, int p14, DetectorType p15, [MarshalAs(UnmanagedType.U1)] bool p16, double p17, int p18);

    /// <summary>
    /// Returns an int from the SteppedSpectrum instance.
    /// </summary>
    [DllImport("", EntryPoint = "?HI_res_span_for_results@SteppedSpectrum@DSPL@@QAEHXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int HiResSpanForResults(SteppedSpectrum* p0);

    /// <summary>
    /// Passes a PowerUnit enum by value.
    /// </summary>
    [DllImport("", EntryPoint = "?convert_results_log@SteppedSpectrum@DSPL@@QAEXW4PowerUnit@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ConvertResultsLog(SteppedSpectrum* p0, PowerUnit p1);

    /// <summary>
    /// Returns a SteppedSpectrum pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?initialize@SteppedSpectrum@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe SteppedSpectrum* InitializeSteppedSpectrum(SteppedSpectrum* p0);

    /// <summary>
    /// A double pointer, an int pointer and two doubles after the CISPRDetector instance.
    /// </summary>
    [DllImport("", EntryPoint = "?initParams@CISPRDetector@DSPL@@IAEXNNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitCisprParams(CISPRDetector* p0, double* p1, int* p2, double p3, double p4);

    /// <summary>
    /// Cdecl free function returning a one-byte bool through U1 for a DetectorType.
    /// </summary>
    [DllImport("", EntryPoint = "?needsCispr@DSPL@@YA_NW4DetectorType@1@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool NeedsCispr(DetectorType p0);

    /// <summary>
    /// Three double pointers, a double and a DetectorType. Each pointer needs storage for what the
    /// native side writes.
    /// </summary>
    [DllImport("", EntryPoint = "?computeCisprRawParams@DSPL@@YAXQANQAH2ND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ComputeCisprRawParams(double* p0, double* p1, double* p2, double p3, DetectorType p4);

    /// <summary>
    /// One double by value; returns a U1 bool.
    /// </summary>
    [DllImport("", EntryPoint = "?gilfillan@CISPRDetector@DSPL@@QAE_NN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool Gilfillan(CISPRDetector* p0, double p1);

    /// <summary>
    /// Double overload of RightSidedNormal. An int argument such as 2 picks the float overload
    /// instead, because C# prefers float when converting from int.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double RightSidedNormal(double p0);

    /// <summary>
    /// Double overload; pass 2.0, not 2, to reach it.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal_log@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double RightSidedNormalLog(double p0);

    /// <summary>
    /// Double overload on a Cdecl export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_inverse_icdf@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalInverseIcdf(double p0);

    /// <summary>
    /// Double overload on a Cdecl export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_inv@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalCdfInv(double p0);

    /// <summary>
    /// Double overload on a Cdecl export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_pdf@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalPdf(double p0);

    /// <summary>
    /// Double overload on a Cdecl export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalCdf(double p0);

    /// <summary>
    /// Double overload on a Cdecl export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_double@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalCdfDouble(double p0);

    /// <summary>
    /// Binds the same export as the double RightSidedNormal; only the C# name differs.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double RightSidedNormalConst(double p0);

    /// <summary>
    /// Same export as the double RightSidedNormalLog.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal_log@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double RightSidedNormalLogConst(double p0);

    /// <summary>
    /// Same export as the double NormalInverseIcdf.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_inverse_icdf@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalInverseIcdfConst(double p0);

    /// <summary>
    /// Same export as the double NormalCdfInv.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_inv@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalCdfInvConst(double p0);

    /// <summary>
    /// Same export as the double NormalPdf.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_pdf@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalPdfConst(double p0);

    /// <summary>
    /// Same export as the double NormalCdf.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalCdfConst(double p0);

    /// <summary>
    /// Same export as the double NormalCdfDouble.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_double@DSPL@@YAND@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double NormalCdfDoubleConst(double p0);

    /// <summary>
    /// Float overload on its own export. RightSidedNormal(2.0f) and RightSidedNormal(2) both
    /// resolve here.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal@DSPL@@YAMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float RightSidedNormal(float p0);

    /// <summary>
    /// Float overload on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal_log@DSPL@@YAMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float RightSidedNormalLog(float p0);

    /// <summary>
    /// Float overload on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_inverse_icdf@DSPL@@YAMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalInverseIcdf(float p0);

    /// <summary>
    /// Float overload on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_inv@DSPL@@YAMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalCdfInv(float p0);

    /// <summary>
    /// Float overload on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_pdf@DSPL@@YAMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalPdf(float p0);

    /// <summary>
    /// Float overload on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf@DSPL@@YAMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalCdf(float p0);

    /// <summary>
    /// Float overload on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_double@DSPL@@YAMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalCdfDouble(float p0);

    /// <summary>
    /// Float Const form on an export separate from the float RightSidedNormal.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal@DSPL@@YA?BMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float RightSidedNormalConst(float p0);

    /// <summary>
    /// Float Const form on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?right_sided_normal_log@DSPL@@YA?BMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float RightSidedNormalLogConst(float p0);

    /// <summary>
    /// Float Const form on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_inverse_icdf@DSPL@@YA?BMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalInverseIcdfConst(float p0);

    /// <summary>
    /// Float Const form on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_inv@DSPL@@YA?BMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalCdfInvConst(float p0);

    /// <summary>
    /// Float Const form on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_pdf@DSPL@@YA?BMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalPdfConst(float p0);

    /// <summary>
    /// Float Const form on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf@DSPL@@YA?BMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalCdfConst(float p0);

    /// <summary>
    /// Float Const form on its own export.
    /// </summary>
    [DllImport("", EntryPoint = "?normal_cdf_double@DSPL@@YA?BMM@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern float NormalCdfDoubleConst(float p0);

    /// <summary>
    /// Two doubles and a VecCplx32 pointer after the writer instance.
    /// </summary>
    [DllImport("", EntryPoint = "?wtsignal_start@VSAFileWriter@DSPL@@QAEXNNPATVecCplx32@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void WriteSignalStart(VSAFileWriter* p0, double p1, double p2, VecCplx32* p3);

    /// <summary>
    /// The sbyte pointer is a raw char buffer that must be null-terminated and stay fixed for the
    /// call. Returns a VSAFileWriter pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?initialize@VSAFileWriter@DSPL@@QAEPAV12@PADPBD@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe VSAFileWriter* InitializeVsaFileWriter(VSAFileWriter* p0, sbyte* p1);

    /// <summary>
    /// One int by value; returns a WidebandIFNormalization pointer.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@WidebandIFNormalization@DSPL@@QAEPAV12@H@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe WidebandIFNormalization* InitializeWidebandIfNormalization(WidebandIFNormalization* p0, int p1);

    /// <summary>
    /// Eleven arguments in the same shape as ProcessNarrowbandRaw but with a VecUInt32 first
    /// vector.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessWideband@WidebandIFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecUInt32@2@PANHHH22223W4FreqBandNo@2@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessWidebandRaw(WidebandIFNormalization* p0, VecUInt32* p1, double* p2, int p3, int p4, int p5, VecReal64* p6, VecReal64* p7, VecReal64* p8, double p9, FreqBandNo p10);

    /// <summary>
    /// Three VecReal64 pointers, a VecCplx32 pointer, an int and two doubles; returns a
    /// DSPLErrorCodeTag.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessWideband@WidebandIFNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecReal64@2@223PATVecCplx32@2@HNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessWideband(WidebandIFNormalization* p0, VecReal64* p1, VecReal64* p2, VecReal64* p3, VecCplx32* p4, int p5, double p6, double p7);

    /// <summary>
    /// A VecUInt32 pointer, a VecCplx32 pointer and three ints; returns nothing.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessWidebandHIP@WidebandIFNormalization@DSPL@@QAEXPATVecUInt32@2@PATVecCplx32@2@HHH@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessWidebandHip(WidebandIFNormalization* p0, VecUInt32* p1, VecCplx32* p2, int p3, int p4, int p5);

    /// <summary>
    /// Wideband VecReal64 overload on the export shared with the two narrowband sanitize bindings.
    /// </summary>
    [DllImport("", EntryPoint = "?sanitizeFilterCoefs@DSPL@@YAXPAN0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SanitizeWidebandFilterCoefs(VecReal64* p0, int* p1);

    /// <summary>
    /// Wideband double-pointer overload on the same shared export.
    /// </summary>
    [DllImport("", EntryPoint = "?sanitizeFilterCoefs@DSPL@@YAXPAN0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SanitizeWidebandFilterCoefs(double* p0, int* p1);

    /// <summary>
    /// No-argument void member on the ping-pong instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Initialize@WidebandPingPongNormalization@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializePingPong(WidebandPingPongNormalization* p0);

    /// <summary>
    /// No-argument Process. It is overloaded with the vector forms, and C# chooses among them by
    /// arguments.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@WidebandPingPongNormalization@DSPL@@QAEXXZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessPingPong(WidebandPingPongNormalization* p0);

    /// <summary>
    /// Two double pointers needing buffers the native side can use in full.
    /// </summary>
    [DllImport("", EntryPoint = "?assignInterpolatedCorrVals@WidebandPingPongNormalization@DSPL@@AAEXQAN0@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AssignInterpolatedCorrVals(WidebandPingPongNormalization* p0, double* p1, double* p2);

    /// <summary>
    /// Seven VecReal64 pointers after the instance, all of one C# type, so their order is
    /// unchecked.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@WidebandPingPongNormalization@DSPL@@QAEXPATVecReal64@2@333333@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessPingPongVectors(WidebandPingPongNormalization* p0, VecReal64* p1, VecReal64* p2, VecReal64* p3, VecReal64* p4, VecReal64* p5, VecReal64* p6, VecReal64* p7);

    /// <summary>
    /// Four VecCplx64 pointers after the instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@WidebandPingPongNormalization@DSPL@@QAEXPATVecCplx64@2@333@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessPingPongCplx(WidebandPingPongNormalization* p0, VecCplx64* p1, VecCplx64* p2, VecCplx64* p3, VecCplx64* p4);

    /// <summary>
    /// Overload with an int and two VecReal32 pointers, distinguished from the VecCplx64 form by
    /// argument types.
    /// </summary>
    [DllImport("", EntryPoint = "?Process@WidebandPingPongNormalization@DSPL@@QAEXHPATVecReal32@2@1@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessPingPongCplx(WidebandPingPongNormalization* p0, int p1, VecReal32* p2, VecReal32* p3);

    /// <summary>
    /// Double, int, double and int pointers in alternation. Each needs storage the native side can
    /// use.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessHIP@WidebandPingPongNormalization@DSPL@@QAEXQANHQAH1@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ProcessPingPongHip(WidebandPingPongNormalization* p0, double* p1, int* p2, double* p3, int* p4);

    /// <summary>
    /// A VecUInt32 pointer, two ints and two doubles; returns a DSPLErrorCodeTag.
    /// </summary>
    [DllImport("", EntryPoint = "?ProcessWideband@WidebandPingPongNormalization@DSPL@@QAE?AW4DSPLErrorCodeTag@2@PATVecUInt32@2@HHNN@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe DSPLErrorCodeTag ProcessPingPongWideband(WidebandPingPongNormalization* p0, VecUInt32* p1, int p2, int p3, double p4, double p5);

    /// <summary>
    /// Returns a WidebandPingPongNormalization pointer for the given instance.
    /// </summary>
    [DllImport("", EntryPoint = "?Spectrum@WidebandPingPongNormalization@DSPL@@QAEPAV12@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe WidebandPingPongNormalization* PingPongSpectrum(WidebandPingPongNormalization* p0);

    /// <summary>
    /// Declared like _com_issue_error without DllImport. It returns an untyped pointer and takes no
    /// arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// Cdecl runtime call that ends the process after reporting the given runtime error number.
    /// </summary>
    [DllImport("", EntryPoint = "?_amsg_exit@@YAXH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    /// <summary>
    /// Declared without DllImport. It initializes the buffer-overrun check cookie, which must
    /// happen before any function relying on that cookie runs, or the check fails when such a
    /// function returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    /// <summary>
    /// Suspends the thread for the given milliseconds; for example, 250 is a quarter second.
    /// Sleep(0) gives up the rest of the time slice to other ready threads.
    /// </summary>
    [DllImport("", EntryPoint = "?Sleep@@YGXK@Z", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    [DllImport("", EntryPoint = "?_CxxThrowException@@YAXPBXPBU_s__ThrowInfo@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ReportError(string p0, Exception p1);

    [DllImport("", EntryPoint = "?_CxxThrowException@@YAXPBXPBU_s__ThrowInfo@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ReportError(string p0);

    [DllImport("", EntryPoint = "?_CxxThrowException@@YAXPAXPAU_s__ThrowInfo@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RaiseNativeException();

    [DllImport("", EntryPoint = "?_CxxThrowException@@YAXPAXPAU_s__ThrowInfo@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ChainExceptions(Exception p0, Exception p1);

    [DllImport("", EntryPoint = "?_CxxThrowException@@YAXPBXPBU_s__ThrowInfo@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterHandler(EventHandler p0);

    /// <summary>
    /// Runs C runtime exit processing, such as registered atexit functions and stream flushing,
    /// then returns to the caller without ending the process.
    /// </summary>
    [DllImport("", EntryPoint = "?_cexit@@YAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    /// <summary>
    /// Cdecl exception filter taking the exception pointers block and returning an int filter code.
    /// </summary>
    [DllImport("", EntryPoint = "?__FrameUnwindFilter@@YAHPAU_EXCEPTION_POINTERS@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Calls the installed terminate handler, which is abort unless one was set, and never returns.
    /// </summary>
    [DllImport("", EntryPoint = "?terminate@@YAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    [DllImport("", EntryPoint = "?getloc@facet@locale@std@@UAE?AVlocale@2@XZ", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe locale.facet* FacetGetLoc(locale.facet* p0);

    [DllImport("", EntryPoint = "?_set_se_translator@@YAP6AXIPAU_EXCEPTION_POINTERS@@@ZP6AXI0@Z@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetSeTranslator(int p0);

    [DllImport("", EntryPoint = "?_set_new_handler@@YAP6AHI@ZP6AHI@Z@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetNewHandler(int p0);

    /// <summary>
    /// Undecorated C export. abort ends the process at once without running atexit handlers or
    /// managed finalizers and, unlike _cexit, never returns.
    /// </summary>
    [DllImport("", EntryPoint = "abort", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void abort();

    /// <summary>
    /// Encodes a pointer with a per-process value. _decode_pointer(_encode_pointer(x)) returns x
    /// within the same process.
    /// </summary>
    [DllImport("", EntryPoint = "_encode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* p0);

    /// <summary>
    /// Inverse of _encode_pointer in the same process. Decoding a value that was never encoded
    /// yields an unrelated pointer.
    /// </summary>
    [DllImport("", EntryPoint = "_decode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* p0);

    /// <summary>
    /// Returns the encoded form of null, which equals _encode_pointer of a null pointer. Comparing
    /// against it checks for encoded null without decoding.
    /// </summary>
    [DllImport("", EntryPoint = "_encoded_null", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    #endregion unmanaged_extracted_functions
}
