/*
 * Bridges a native command-parsing core and managed analysis code within one partial class. Native
 * imports and thin forwarders expose parser, DTO, status and runtime functions, and small helpers
 * marshal ANSI strings, BSTRs, VARIANTs, handles and fixed-offset struct fields. Command handlers
 * receive parser structures, read inputs from a DTO list and hand the work to CABase.Instance.
 * Each numbered Func_gpibBasicCmds wrapper catches any managed exception and passes it, with the
 * parse status, to HandleException. Module lifetime code shares the fixed-address static fields:
 * loading raises the ajw count, unloading runs the exit callbacks once, and exit lists, facet
 * cleanup and a depth-counted handle scope are built and torn down around that.
 */
using System;

internal unsafe partial class Module1
{
    #region VC_Extra_Globals

    /// <summary>
    /// FixedAddressValueType keeps each of these statics at one address for the life of the
    /// application domain, so raw pointers taken to them stay valid. exitSignaled is the once-only
    /// flag for the unload path: OnAppDomainUnload swaps in 1 with Interlocked.Exchange and goes on
    /// only when the old value was 0. ResetExitSignal sets it back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static int exitSignaled;

    /// <summary>
    /// This is one of four progress-state slots (E, J, O and R). Each slot is written here only by
    /// its own Reset method, which sets it to j.Progress.State.Unknown.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static j.Progress.State progressStateE;

    /// <summary>
    /// ResetUnloadHook clears this to false.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static bool unloadHooked;

    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static j.Progress.State progressStateJ;

    /// <summary>
    /// This gates OnAppDomainUnload: while the value is 0 the handler does nothing at all.
    /// ResetExitHook sets it back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static int exitHookInstalled;

    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static j.Progress.State progressStateO;

    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static j.Progress.State progressStateR;

    /// <summary>
    /// Capacity figure for the application-domain exit list. _initatexit_app_domain sets it to 32
    /// when it allocates the list.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Start of the application-domain exit list, held in the form EncodePointer returned.
    /// _initatexit_app_domain sets the start and end to the same value, so a freshly made list
    /// holds no entries.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// End marker of the application-domain exit list, also stored encoded. It equals
    /// __onexitbegin_app_domain right after setup.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Holds a GCHandle value as a raw pointer. GetManagedHandleValue turns it back into a GCHandle
    /// with FromIntPtr only when it is non-null. SetManagedHandleValue and EnterManagedHandleScope
    /// set it to null before they call aqh.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static void* managedHandle;

    /// <summary>
    /// Nesting count for the managed handle scope. EnterManagedHandleScope adds 1.
    /// ExitManagedHandleScope and ReleaseLockDepth each subtract 1 and call aqj when the count
    /// returns to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueTypeAttribute]
    internal static int lockDepth;

    #endregion

    #region VC_MethodData
    /// <summary>
    /// The forwarders in this region pass their arguments unchanged to the ScpiCore method of the
    /// same name and return its result. They add no checks or conversions of their own.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void EnumListAppend(EnumListSrun* p0, sbyte* p1) => ScpiCore.EnumListAppend(p0, p1);

    /// <summary>
    /// Takes the list to build in p0, followed by 48 string pointers, and forwards all of them in
    /// order to ScpiCore.ConstructEnumList. The return value is whatever list pointer ScpiCore
    /// hands back.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static EnumListSrun* ConstructEnumList(EnumListSrun* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8, sbyte* p9, sbyte* p10, sbyte* p11, sbyte* p12, sbyte* p13, sbyte* p14, sbyte* p15, sbyte* p16, sbyte* p17, sbyte* p18, sbyte* p19, sbyte* p20, sbyte* p21, sbyte* p22, sbyte* p23, sbyte* p24, sbyte* p25, sbyte* p26, sbyte* p27, sbyte* p28, sbyte* p29, sbyte* p30, sbyte* p31, sbyte* p32, sbyte* p33, sbyte* p34, sbyte* p35, sbyte* p36, sbyte* p37, sbyte* p38, sbyte* p39, sbyte* p40, sbyte* p41, sbyte* p42, sbyte* p43, sbyte* p44, sbyte* p45, sbyte* p46, sbyte* p47, sbyte* p48) => ScpiCore.ConstructEnumList(p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20, p21, p22, p23, p24, p25, p26, p27, p28, p29, p30, p31, p32, p33, p34, p35, p36, p37, p38, p39, p40, p41, p42, p43, p44, p45, p46, p47, p48);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void delete(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* @new(uint p0);

    /// <summary>
    /// Blocks for up to p1 milliseconds on the handle in p0 and returns a wait status. Because
    /// SetLastError is set, the Win32 error is readable through Marshal.GetLastWin32Error after a
    /// failed wait.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "WaitForSingleObject", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint WaitForSingleObject(void* p0, uint p1);

    /// <summary>
    /// gpibOpcOperationComplete calls this with -1, and the value is forwarded unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void AILsetOperationComplete(int p0) => ScpiCore.AILsetOperationComplete(p0);

    /// <summary>
    /// gpibSetOperationPending calls this with -1.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void AILsetOperationPending(int p0) => ScpiCore.AILsetOperationPending(p0);
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??3@YAXPBX@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void DeleteConst(void* p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void AILReportError(int p0, sbyte* p1) => ScpiCore.AILReportError(p0, p1);

    /// <summary>
    /// Appends p1 to the NUL-terminated string already in p0 and returns p0. The destination must
    /// already have room for both strings plus one terminator.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "strcat", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern sbyte* strcat(sbyte* p0, sbyte* p1);

    /// <summary>
    /// Copies p1, including its terminator, into p0 and returns p0. p0 must be at least strlen(p1)
    /// + 1 bytes.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "strcpy", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern sbyte* strcpy(sbyte* p0, sbyte* p1);

    /// <summary>
    /// Counts the bytes before the first NUL, so a buffer holding "ABCDE" followed by NUL returns
    /// 5.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "strlen", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint strlen(sbyte* p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* AllocateBlock(uint p0);

    /// <summary>
    /// With ThisCall, p0 is the object pointer. CopyArchive calls this with an address 20 bytes
    /// into its own destination.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??0CArchive@@QAE@XZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern ATL.bt* ConstructArchive(ATL.bt* p0);

    /// <summary>
    /// Releases the resources of an initialized critical section. ReleaseCriticalSection passes its
    /// CComCriticalSection pointer here directly, reinterpreted as _RTL_CRITICAL_SECTION.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "DeleteCriticalSection", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Returns the length of the BSTR in bytes, not in characters. CopyBstrValue pairs it with
    /// SysAllocStringByteLen so the copy has exactly the same byte count.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "SysStringByteLen", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern uint SysStringByteLen(char* p0);

    /// <summary>
    /// ThrowIfFailed sends every failing code except E_OUTOFMEMORY here, and the code itself is
    /// passed along.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "AfxThrowOleException", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void AfxThrowOleException(int p0);

    /// <summary>
    /// ThrowIfFailed sends E_OUTOFMEMORY here. This function takes no argument, so the code value
    /// is not passed on.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "AfxThrowMemoryException", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void AfxThrowMemoryException();

    /// <summary>
    /// Allocates a BSTR holding p1 bytes copied from p0; when p0 is null, the bytes are left
    /// uninitialized. A null return means the allocation failed, and CopyBstr turns that into an
    /// exception.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "SysAllocStringByteLen", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

    /// <summary>
    /// VariantCopy frees whatever the destination already holds before it copies, which is why
    /// CopyVariant zeroes the destination's first field beforehand. A negative return value means
    /// the copy failed.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "VariantCopy", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??0exception@std@@AAE@ABV01@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern std.lk* CopyException(std.lk* p0, std.lk* p1);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??1exception@std@@UAE@XZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void DestroyException(std.lk* p0);

    /// <summary>
    /// LogicErrorWhat and RuntimeErrorWhat call this on the sub-object 12 bytes into their
    /// argument. The text it returns is handed on to their callers and is not freed by them.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "?what@exception@std@@UBEPBDXZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern sbyte* ExceptionWhat(std.lk* p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??0logic_error@std@@QAE@ABV01@@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern std.NativeHandleBlock* CopyLogicError(std.NativeHandleBlock* p0, std.NativeHandleBlock* p1);
    /// <summary>
    /// The result is the BoolSrun that ScpiCore produces, not a C# bool, so callers test it against
    /// BoolSrun values.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static BoolSrun HasParseTreeError(PTErrorSrun* p0) => ScpiCore.HasParseTreeError(p0);

    /// <summary>
    /// The PTErrorSrun passed as p5 has the same type that HasParseTreeError inspects.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void ParseCommandTree(ParseTreeSrun* p0, sbyte* p1, int* p2, CRRSrun p3, int p4, PTErrorSrun* p5) => ScpiCore.ParseCommandTree(p0, p1, p2, p3, p4, p5);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static SuffixDTO* ConstructSuffixDTO(SuffixDTO* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6) => ScpiCore.ConstructSuffixDTO(p0, p1, p2, p3, p4, p5, p6);

    /// <summary>
    /// There are two ConstructEnumDTO overloads. This one takes a prebuilt EnumListSrun plus one
    /// string; the other takes eight separate strings.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static EnumDTO* ConstructEnumDTO(EnumDTO* p0, EnumListSrun* p1, sbyte* p2) => ScpiCore.ConstructEnumDTO(p0, p1, p2);
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void SetStringBufValue(StringBufDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => ScpiCore.SetStringBufValue(p0, p1, p2, p3, p4);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static StringBufDTO* ConstructStringBufDTO(StringBufDTO* p0, int p1, BoolSrun p2) => ScpiCore.ConstructStringBufDTO(p0, p1, p2);

    /// <summary>
    /// GetEEInfoText1, GetEEInfoText2 and GetEEInfoText3 are separate forwarders that each read
    /// from the same EEInfoSrun pointer, alongside GetEEInfoErrorCode.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static sbyte* GetEEInfoText1(EEInfoSrun* p0) => ScpiCore.GetEEInfoText1(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static sbyte* GetEEInfoText2(EEInfoSrun* p0) => ScpiCore.GetEEInfoText2(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static sbyte* GetEEInfoText3(EEInfoSrun* p0) => ScpiCore.GetEEInfoText3(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static NumericDTO* ConstructNumericDTO(NumericDTO* p0, double p1, NumericOutputTypesSrun p2) => ScpiCore.ConstructNumericDTO(p0, p1, p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static ErrorCodeSrun GetEEInfoErrorCode(EEInfoSrun* p0) => ScpiCore.GetEEInfoErrorCode(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void ReportStatus(StatusHandlerSrun* p0, EEInfoSrun* p1, DriverSrun* p2) => ScpiCore.ReportStatus(p0, p1, p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static int GetStatusValue(StatusHandlerSrun* p0) => ScpiCore.GetStatusValue(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void DestroyEEInfo(EEInfoSrun* p0) => ScpiCore.DestroyEEInfo(p0);

    /// <summary>
    /// The Construct forwarders take the storage to initialize in p0 and return a pointer of the
    /// same type. The Destroy forwarders take the same storage.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static EEInfoSrun* ConstructEEInfo(EEInfoSrun* p0) => ScpiCore.ConstructEEInfo(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void DestroyParseStatus(ParseStatusSrun* p0) => ScpiCore.DestroyParseStatus(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static ParseStatusSrun* ConstructParseStatus(ParseStatusSrun* p0) => ScpiCore.ConstructParseStatus(p0);

    /// <summary>
    /// Copies at most p2 bytes and pads with NULs when the source is shorter. When the source is p2
    /// bytes or longer, p0 is left without a terminator: copying a 10-byte string with p2 = 4
    /// writes 4 bytes and no NUL.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "strncpy", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern sbyte* strncpy(sbyte* p0, sbyte* p1, uint p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static sbyte* GetEnumText(EnumDTO* p0, sbyte* p1, int p2) => ScpiCore.GetEnumText(p0, p1, p2);

    /// <summary>
    /// GetDtoCount reads the count of this same list from byte 8196.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static DTO* GetDtoAt(DTOListSrun* p0, int p1) => ScpiCore.GetDtoAt(p0, p1);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static BlockDTO* ConstructBlockDTO(BlockDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => ScpiCore.ConstructBlockDTO(p0, p1, p2, p3, p4);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void SetEnumValue(EnumDTO* p0, sbyte* p1, ParseStatusSrun* p2) => ScpiCore.SetEnumValue(p0, p1, p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static EnumDTO* ConstructEnumDTO(EnumDTO* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8) => ScpiCore.ConstructEnumDTO(p0, p1, p2, p3, p4, p5, p6, p7, p8);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static BoolDTO* ConstructBoolDTO(BoolDTO* p0, BoolSrun p1) => ScpiCore.ConstructBoolDTO(p0, p1);
    /// <summary>
    /// Copies p2 bytes from p1 to p0. The two ranges must not overlap.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "memcpy", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* memcpy(void* p0, void* p1, uint p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static NrfArrayDTO* ConstructNrfArrayDTO(NrfArrayDTO* p0, int p1, NumericOutputTypesSrun p2) => ScpiCore.ConstructNrfArrayDTO(p0, p1, p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static NrfDTO* ConstructNrfDTO(NrfDTO* p0, double p1, NumericOutputTypesSrun p2) => ScpiCore.ConstructNrfDTO(p0, p1, p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static StringBufDTO* ConstructStringBufDTO(StringBufDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => ScpiCore.ConstructStringBufDTO(p0, p1, p2, p3, p4);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static ArbAsciiDTO* ConstructArbAsciiDTO(ArbAsciiDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => ScpiCore.ConstructArbAsciiDTO(p0, p1, p2, p3, p4);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void AddDto(DTOListSrun* p0, DTO* p1, ParseStatusSrun* p2) => ScpiCore.AddDto(p0, p1, p2);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static NrfDTO* ConstructNrfDTO(NrfDTO* p0) => ScpiCore.ConstructNrfDTO(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void ReportErrorText(int p0, sbyte* p1, sbyte* p2, sbyte* p3) => ScpiCore.ReportErrorText(p0, p1, p2, p3);

    /// <summary>
    /// abortCmd calls this, on the ParseStatusSrun it received, after it sets Abort.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void CompleteOperation(ParseStatusSrun* p0) => ScpiCore.CompleteOperation(p0);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static void SetParseStatusError(ParseStatusSrun* p0, ErrorCodeSrun p1, sbyte* p2, sbyte* p3) => ScpiCore.SetParseStatusError(p0, p1, p2, p3);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??0exception@std@@QAE@ABQBD@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern std.exception* ConstructStdException(std.exception* p0, std.exception* p1);

    /// <summary>
    /// Fills p2 bytes at p0 with the low byte of p1 and returns p0; for example, p1 = 0x141 writes
    /// 0x41 into each byte.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "memset", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* memset(void* p0, int p1, uint p2);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??1exception@std@@UAE@XZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void DestroyStdException(std.exception* p0);
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* _getFiberPtrId();

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "__amsg_exit", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void _amsg_exit(int p0);
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void __security_init_cookie();

    /// <summary>
    /// Suspends the calling thread for p0 milliseconds. A value of 0 gives up the rest of the
    /// current time slice.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "Sleep", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void Sleep(uint p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "CxxThrowException", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ThrowLoadException(string p0, System.Exception p1);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "CxxThrowException", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ThrowLoadException(string p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "CxxThrowException", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ThrowPendingException();

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void ThrowNestedException(System.Exception p0, System.Exception p1);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void RegisterModuleUninitializer(System.EventHandler p0);

    /// <summary>
    /// Runs the C runtime's exit-time cleanup without ending the process. RunExitCleanup calls it
    /// only while ake is set, and then resets the startup state.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "_cexit", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void _cexit();

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// EncodePointer and DecodePointer are inverse transforms. The exit-list pointers are stored
    /// encoded and must be decoded before they are dereferenced.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "EncodePointer", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* _encode_pointer(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "DecodePointer", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* _decode_pointer(void* p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "<Missing>", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void* _encoded_null();

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "terminate", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void terminate();

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "??1facet@locale@std@@UAE@XZ", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.ThisCall)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern std.locale.facet* DestroyFacet(std.locale.facet* p0);

    /// <summary>
    /// LockRuntime and UnlockRuntime take a lock number. _Fac_tidy_m uses lock 0 and calls the two
    /// in matching order.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "_lock", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void LockRuntime(int p0);

    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "_unlock", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void UnlockRuntime(int p0);

    /// <summary>
    /// Ends the process abnormally and does not return. _AtModuleExit_m calls it when registering
    /// an exit function fails.
    /// </summary>
    [System.Runtime.InteropServices.DllImportAttribute(NativeImage, EntryPoint = "abort", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern void abort();
    #endregion

    #region VC_HelperData
    /// <summary>
    /// Fills an AnsiString from a managed string. f_0 receives an unmanaged ANSI copy that this
    /// struct then owns and that FreeAnsiString must release. f_1 is cleared, so
    /// AnsiStringToManaged on this struct returns null. A null s leaves both fields null.
    /// </summary>
    internal static unsafe AnsiString* AnsiStringFromString(AnsiString* a, string s)
    {
        a->f_1 = null;
        if (s != null)
        {
            // StringToHGlobalAnsi allocates through AllocHGlobal and throws OutOfMemoryException
            // rather than returning zero, so f_0 is either a valid buffer or the call never
            // reaches the assignment.
            System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(s);
            a->f_0 = (sbyte*)intPtr.ToPointer();
        }
        else
        {
           a->f_0 = null;
        }
        return a;
    }

    /// <summary>
    /// Returns the owned buffer in f_0, or null when none was allocated. It never looks at the
    /// borrowed pointer in f_1.
    /// </summary>
    internal static unsafe sbyte* AnsiStringToPointer(AnsiString* a)
    {
        if (a->f_0 != null)
        {
            return a->f_0;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Frees only f_0, the buffer AnsiStringFromString allocated, and leaves the borrowed f_1
    /// alone. A struct built by AnsiStringFromPointer has a null f_0, so nothing is freed for it.
    /// </summary>
    internal static unsafe void FreeAnsiString(AnsiString* a)
    {
        if (a->f_0 != null)
        {
            System.IntPtr intPtr = new System.IntPtr(a->f_0);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(intPtr);
        }
    }
    #endregion

    /// <summary>
    /// The GPIB hooks in this group, up to GpibShutdown, have empty bodies, so calls to them have
    /// no effect.
    /// </summary>
    internal static void gpibSetGPIBPrimaryAddress(ushort address)
    {
    }

    internal static void gpibSetAllOperationsComplete()
    {
    }

    internal static void gpibSetOpcEnableStatusBit([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool b)
    {
    }

    internal static void gpibSetOpcEnableQueueEntry([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool b)
    {
    }

    internal static void GpibInitialize()
    {
    }

    internal static void GpibStartRunning()
    {
    }

    internal static void AppsInterfaceStartup()
    {
    }

    internal static void GpibShutdown()
    {
    }

    /// <summary>
    /// Ignores cmd and marks an operation as pending by passing -1 to AILsetOperationPending.
    /// </summary>
    internal static void gpibSetOperationPending(Zalrotor.RF.RSA.Utilities.OpcCommandType cmd)
    {
        AILsetOperationPending(-1);
    }

    /// <summary>
    /// Counterpart of gpibSetOperationPending: it ignores cmd and passes -1 to
    /// AILsetOperationComplete.
    /// </summary>
    internal static void gpibOpcOperationComplete(Zalrotor.RF.RSA.Utilities.OpcCommandType cmd)
    {
        AILsetOperationComplete(-1);
    }

    /// <summary>
    /// Wraps a borrowed native pointer. c goes into f_1 and f_0 is set to null, so FreeAnsiString
    /// later frees nothing and the caller keeps ownership of c.
    /// </summary>
    internal static unsafe AnsiString* AnsiStringFromPointer(AnsiString* a, sbyte* c)
    {
        a->f_0 = null;
        a->f_1 = c;
        return a;
    }

    /// <summary>
    /// Reads only f_1, the borrowed pointer, and copies the text up to the first NUL into a new
    /// managed string; a null f_1 gives null. A struct filled by AnsiStringFromString has a null
    /// f_1 and so converts to null.
    /// </summary>
    internal static unsafe string AnsiStringToManaged(AnsiString* a)
    {
        if (a->f_1 != null)
        {
            System.IntPtr intPtr = new System.IntPtr(a->f_1);
            return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(intPtr);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Hands the code to one of two Afx functions. E_OUTOFMEMORY goes to AfxThrowMemoryException,
    /// which carries no code, and any other value goes to AfxThrowOleException together with the
    /// code. CopyBstr and CopyVariantOrThrow call this only after they detect a failure.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        if (hr == unchecked((int)0x8007000E)) /* E_OUTOFMEMORY */
            AfxThrowMemoryException();
        else
            AfxThrowOleException(hr);
    }

    /// <summary>
    /// Deletes the critical section at the start of the CComCriticalSection by reinterpreting the
    /// pointer as _RTL_CRITICAL_SECTION, and always returns 0.
    /// </summary>
    internal static unsafe int ReleaseCriticalSection(ATL.CComCriticalSection* a)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)a);
        return 0;
    }

    /// <summary>
    /// Copy-constructs by handing the source's interface pointer to ang, with the destination
    /// viewed as ATL.cx. The source keeps its own pointer.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.bn* CopyComPtr(ATL.bn* a, ATL.bn* lp)
    {
        ang((ATL.cx*)a, *(IUnknown**)lp);
        return a;
    }

    /// <summary>
    /// Copy-constructs by reading the source's IUnknown pointer and assigning it to the destination
    /// through AssignComQIPtr.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.bo* CopyComQIPtr(ATL.bo* a, ATL.bo* lp)
    {
        AssignComQIPtr((ATL.bp*)a, *(IUnknown**)lp);
        return a;
    }

    internal static unsafe void ReleaseComQIPtr(ATL.bp* a)
    {
        anj((ATL.cy*)a);
    }

    /// <summary>
    /// Copies src's BSTR into a and detects failure by comparing the two. A null source
    /// legitimately gives a null copy, but a non-null source that gives a null copy means the
    /// allocation failed, and ThrowIfFailed then raises the memory exception.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComBSTR* CopyBstr(ATL.CComBSTR* a, ATL.CComBSTR* src)
    {
        a->f_0 = CopyBstrValue(src);
        if ((!IsBstrNull(src)) && IsBstrNull(a))
            ThrowIfFailed(unchecked((int)0x8007000E)); /* E_OUTOFMEMORY */
        return a;
    }

    /// <summary>
    /// Returns a new BSTR with the same byte length as a's, built from SysStringByteLen and
    /// SysAllocStringByteLen, or null when a holds none. Working in bytes keeps embedded NULs and
    /// odd byte counts intact.
    /// </summary>
    internal static unsafe char* CopyBstrValue(ATL.CComBSTR* a)
    {
        if (IsBstrNull(a))
            return null;
        if (a->f_0 != null)
        {
            return SysAllocStringByteLen((sbyte*)a->f_0, SysStringByteLen(a->f_0));
        }
        else
        {
            return SysAllocStringByteLen(null, 0);
        }
    }

    /// <summary>
    /// A BSTR counts as null only when its pointer is null. An allocated empty BSTR is not null by
    /// this test.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsBstrNull(ATL.CComBSTR* a)
    {
        return a->f_0 == null;
    }

    /// <summary>
    /// Zeroes the destination's first field before copying, because VariantCopy clears the
    /// destination first and would otherwise act on uninitialized memory. The copy itself, and any
    /// throw, happen in CopyVariantOrThrow.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComVariant* CopyVariant(ATL.CComVariant* a, ATL.CComVariant* varSrc)
    {
        a->f_0 = 0;
        CopyVariantOrThrow(a, (tagVARIANT*)varSrc);
        return a;
    }

    internal static unsafe int InternalCopyVariant(ATL.CComVariant* a, tagVARIANT* pSrc)
    {
        int hr = VariantCopy((tagVARIANT*)a, pSrc);
        return hr;
    }

    /// <summary>
    /// On a negative code, sets the destination's first field to 10 and stores the code in f_8
    /// before ThrowIfFailed runs, so the object left behind holds the failing code. Non-negative
    /// codes, including positive ones, return normally.
    /// </summary>
    internal static unsafe void CopyVariantOrThrow(ATL.CComVariant* a, tagVARIANT* pSrc)
    {
        int hr = InternalCopyVariant(a, pSrc);
        if (hr < 0)
        {
            a->f_0 = 10;
            a->f_8 = hr;
            ThrowIfFailed(hr);
        }
    }

    /// <summary>
    /// Copies the single f_0 value from span into a.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CFileTimeSpan* CopyFileTimeSpan(ATL.CFileTimeSpan* a, ATL.CFileTimeSpan* span)
    {
        a->f_0 = span->f_0;
        return a;
    }

    /// <summary>
    /// Does no work and reports 0.
    /// </summary>
    internal static int _AfxInitManaged()
    {
        int result = 0;
        return result;
    }

    /// <summary>
    /// Constructs only the sub-object 20 bytes into a, through ConstructArchive, and returns a.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CArchive* CopyArchive(CArchive* a, CArchive* arSrc)
    {
        ConstructArchive((ATL.bt*)((byte*)a + 20));
        return a;
    }

    /// <summary>
    /// Leaves a unchanged and returns it.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CDumpContext* CopyDumpContext(CDumpContext* a, CDumpContext* dcSrc)
    {
        return a;
    }

    /// <summary>
    /// Treats both pointers as dg and copies through CopyDgObject, which also calls anm on the
    /// destination.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe co* CopyCoObject(co* a, co* cp)
    {
        CopyDgObject((dg*)a, (dg*)cp);
        return a;
    }

    /// <summary>
    /// Transfers the handle instead of duplicating it. DetachHandle takes h's handle and leaves h
    /// holding null, then AttachHandle stores the handle in a. Afterwards only a holds it.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CHandle* CopyHandle(ATL.CHandle* a, ATL.CHandle* h)
    {
        a->f_0 = null;
        AttachHandle(a, DetachHandle(h));
        return a;
    }

    /// <summary>
    /// Overwrites f_0 without releasing any handle already stored there. CopyHandle sets f_0 to
    /// null just before calling this.
    /// </summary>
    internal static unsafe void AttachHandle(ATL.CHandle* a, void* h)
    {
        a->f_0 = h;
    }

    /// <summary>
    /// Returns the stored handle and sets the field to null, so the caller becomes its only holder.
    /// </summary>
    internal static unsafe void* DetachHandle(ATL.CHandle* a)
    {
        void* result;
        void* h = a->f_0;
        a->f_0 = null;
        result = h;
        return result;
    }

    /// <summary>
    /// Returns a untouched.
    /// </summary>
    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ConstructReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* a)
    {
        return a;
    }

    /// <summary>
    /// Moves the key from key into a, the same way CopyHandle moves a handle. f_4 is copied first,
    /// but DetachRegKey zeroes key's f_4 and AttachRegKey zeroes a's, so both f_4 fields end as 0
    /// and only the HKEY actually moves.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CRegKey* CopyRegKey(ATL.CRegKey* a, ATL.CRegKey* key)
    {
        a->f_0 = null;
        a->f_4 = key->f_4;
        AttachRegKey(a, DetachRegKey(key));
        return a;
    }

    /// <summary>
    /// Returns the key and leaves the source with f_0 null and f_4 zero.
    /// </summary>
    internal static unsafe HKEY__* DetachRegKey(ATL.CRegKey* a)
    {
        HKEY__* result;
        HKEY__* hKey = a->f_0;
        a->f_0 = null;
        a->f_4 = 0;
        result = hKey;
        return result;
    }

    /// <summary>
    /// Stores hKey and sets f_4 to zero, whatever value it held before.
    /// </summary>
    internal static unsafe void AttachRegKey(ATL.CRegKey* a, HKEY__* hKey)
    {
        a->f_0 = hKey;
        a->f_4 = 0;
    }

    /// <summary>
    /// Passes a, viewed as ATL.cy, and lp to anl, then returns a so calls can be chained.
    /// </summary>
    internal static unsafe ATL.bp* AssignComQIPtr(ATL.bp* a, IUnknown* lp)
    {
        anl((ATL.cy*)a, lp);
        return a;
    }

    /// <summary>
    /// Copies cp's f_0 into a before calling anm, so anm receives a with the copied value already
    /// in place.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe dg* CopyDgObject(dg* a, dg* cp)
    {
        a->f_0 = cp->f_0;
        anm(a);
        return a;
    }

    internal static unsafe void ReleaseDgObject(dg* a)
    {
        ann(a);
    }

    /// <summary>
    /// Treats a zero at byte 2060 as success: when f_2060 is 0 the result is 1, and any other
    /// value, for example 5, gives 0.
    /// </summary>
    internal static unsafe BoolSrun IsParseStatusOk(ParseStatusSrun* a)
    {
        BoolSrun result = (BoolSrun)(a->f_2060 == 0 ? 1 : 0);
        return result;
    }

    /// <summary>
    /// Returns the int stored at f_24 reinterpreted as uint, so a stored -1 reads back as
    /// 4294967295.
    /// </summary>
    internal static unsafe uint GetKeywordValue(KeywordSrun* a)
    {
        uint result = (uint)a->f_24;
        return result;
    }

    /// <summary>
    /// Finds keyword i by address arithmetic. Entries are 36 bytes apart, starting 16 bytes into
    /// the header, so i = 2 gives offset 16 + 72 = 88. i must address an entry that actually exists
    /// in the header.
    /// </summary>
    internal static unsafe KeywordSrun* GetKeyword(HeaderSrun* a, int i)
    {
        KeywordSrun* result = (KeywordSrun*)((byte*)a + 16 + i * 36);
        return result;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std._Container_base_aux* CopyContainerBase(std._Container_base_aux* a, std._Container_base_aux* b)
    {
        return a;
    }

    /// <summary>
    /// The embedded exception sub-object sits 12 bytes into the logic_error, and ExceptionWhat is
    /// called on that address.
    /// </summary>
    internal static unsafe sbyte* LogicErrorWhat(std.logic_error* a)
    {
        sbyte* result;
        result = ExceptionWhat((std.lk*)((byte*)a + 12));
        return result;
    }

    /// <summary>
    /// Uses the same 12-byte offset as LogicErrorWhat, here for a runtime_error.
    /// </summary>
    internal static unsafe sbyte* RuntimeErrorWhat(std.runtime_error* a)
    {
        sbyte* result;
        result = ExceptionWhat((std.lk*)((byte*)a + 12));
        return result;
    }

    /// <summary>
    /// Reads the count from byte 8196 of the list. GetDtoAt indexes into the same list.
    /// </summary>
    internal static unsafe int GetDtoCount(DTOListSrun* a)
    {
        int result = a->f_8196;
        return result;
    }

    /// <summary>
    /// Reads the StatusHandlerSrun pointer stored at byte 1044 of the CPSrun.
    /// </summary>
    internal static unsafe StatusHandlerSrun* GetStatusHandler(CPSrun* a)
    {
        StatusHandlerSrun* result = a->f_1044;
        return result;
    }

    internal static unsafe void SetDtoFlag(DTO* a)
    {
        a->f_4 = 1;
    }

    /// <summary>
    /// Stores the enum in f_44 as its int value.
    /// </summary>
    internal static unsafe void SetNrfOutputType(NrfDTO* a, NumericOutputTypesSrun fType)
    {
        a->f_44 = (int)fType;
    }

    /// <summary>
    /// Returns the buffer pointer from f_36 and writes the size from f_24 through strsiz, which
    /// must point to writable memory.
    /// </summary>
    internal static unsafe sbyte* GetStringBuffer(StringBufDTO* a, int* strsiz)
    {
        *strsiz = a->f_24;
        sbyte* result = a->f_36;
        return result;
    }

    internal static unsafe int GetNrfArrayCount(NrfArrayDTO* a)
    {
        int result = a->f_56;
        return result;
    }

    /// <summary>
    /// GetNrfArrayCount gives the number of elements. The array holds float values, while
    /// ConstructNrfDTO takes a double.
    /// </summary>
    internal static unsafe float* GetNrfArrayData(NrfArrayDTO* a)
    {
        float* result = a->f_48;
        return result;
    }

    internal static unsafe void SetBlockFormat(BlockDTO* a, BlockFormatSrun f)
    {
        a->f_40 = (int)f;
    }

    /// <summary>
    /// Returns the buffer from f_32 and writes two sizes: f_24 goes out through bufsiz and f_28
    /// through datasiz. Both out pointers must be writable.
    /// </summary>
    internal static unsafe sbyte* GetBlockBuffer(BlockDTO* a, int* bufsiz, int* datasiz)
    {
        *bufsiz = a->f_24;
        *datasiz = a->f_28;
        sbyte* result = a->f_32;
        return result;
    }

    internal static unsafe BoolSrun GetBoolValue(BoolDTO* a)
    {
        BoolSrun result = (BoolSrun)a->f_24;
        return result;
    }

    #region Moved From StandAlone.cpp

    /// <summary>
    /// Passes the fixed values 0, 1 and 5, with the header and status, to VerifyHeader.
    /// verifyNodeSuffix differs only in passing 3, 1 and 9999. Func_gpibBasicCmds_47 and _55 both
    /// route here.
    /// </summary>
    internal static unsafe void verifyHeaderTraces(HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.VerifyHeader(0, 1, 5, header, status);
    }

    internal static unsafe void verifyNodeSuffix(HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.VerifyHeader(3, 1, 9999, header, status);
    }

    /// <summary>
    /// The handlers in this block follow two signature shapes: setters take one input list, and
    /// queries take an input list and an output list. Parameters named __unnamed exist only to fit
    /// those shapes and are never read.
    /// </summary>
    internal static unsafe void selectActiveWindowQuery(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist,
        DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SelectActiveWindowQuery( outputlist, status);
    }

    internal static unsafe void selectAllWindowQuery(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SelectAllWindowQuery( outputlist, status);
    }

    /// <summary>
    /// Receives header as a named parameter but, like the other handlers here, forwards only
    /// outlist and status.
    /// </summary>
    internal static unsafe void optimizeMeasWindowsQuery(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OptimizeMeasWindowQuery( outputlist, status);
    }
	
    /// <summary>
    /// Sets the Abort parameter and completes the operation only when GetSelectedAnalysisParameters
    /// returns an object. When it returns null, nothing further happens here and CompleteOperation
    /// is not called.
    /// </summary>
    internal static unsafe void abortCmd(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.IAnalysisParameters currentSettings = null;
        currentSettings = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedAnalysisParameters(status);
        if (null != currentSettings)
        {
            currentSettings.Abort.SetValue(true);
            CompleteOperation(status);

        }

    }
	
    /// <summary>
    /// Reads the boolean from inputlist before fetching the parameters, so the input is consumed
    /// even when no parameters come back. SetInitContinuous receives the current FreeRun parameter
    /// and the new value together.
    /// </summary>
    internal static unsafe void setInitCont(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.IAnalysisParameters ap = null;
        bool value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputBool(inputlist);
        ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedAnalysisParameters(status);
        if (null != ap)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetInitContinuous(ap, ap.FreeRun, value, status);
        }
    }

    /// <summary>
    /// Writes FreeRun into outlist through OutputBooleanParameter when parameters exist. Otherwise
    /// outlist is left as it was.
    /// </summary>
    internal static unsafe void qryInitCont(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, 
        DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.IAnalysisParameters ap = null;
        ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedAnalysisParameters(status);
        if (null != ap)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputBooleanParameter(ap.FreeRun, status, outputlist);
        }
    }
	
    internal static unsafe void turnMarkersOff(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetAllMarkersDisabled(status);
    }
	
    internal static unsafe void addMarker(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.MarkerAdd(status);
    }
	
    internal static unsafe void deleteMarker(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.MarkerDelete(status);
    }
	
    /// <summary>
    /// InputEnum returns a native string pointer, which goes straight to SetMarkerMode without
    /// conversion.
    /// </summary>
    internal static unsafe void setMarkerMode(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        sbyte* value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputEnum(inputlist);
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetMarkerMode(value, status);
    }
	
    internal static unsafe void qryMarkerMode(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryMarkerMode(outputlist, status);
    }
	
    /// <summary>
    /// The threshold, excursion, density and smoothing setters pass the raw input list to CABase,
    /// which reads the value from it. The matching queries write their results into outlist.
    /// </summary>
    internal static unsafe void setPeakThreshold(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetPeakThreshold(inputlist, status);
    }
	
    internal static unsafe void qryPeakThreshold(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryPeakThreshold(outputlist, status);
    }
	
    internal static unsafe void setPeakExcursion(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetPeakExcursion(inputlist, status);
    }
	
    internal static unsafe void qryPeakExcursion(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryPeakExcursion(outputlist, status);
    }
	
    internal static unsafe void setMarkerSignalDensityThreshold(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetMarkerSignalDensityThreshold(inputlist, status);
    }
	
    internal static unsafe void qryMarkerSignalDensityThreshold(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QryMarkerSignalDensityThreshold(outputlist, status);
    }
	
    internal static unsafe void setMarkerSignalDensityExcursion(CPSrun* __unnamed000, 
        DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetMarkerSignalDensityExcursion(inputlist, status);
    }
	
    internal static unsafe void qryMarkerSignalDensityExcursion(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist,
        DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QryMarkerSignalDensityExcursion(outputlist, status);
    }
	
    internal static unsafe void setMarkerSignalDensitySmoothing(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetMarkerSignalDensitySmoothing(inputlist, status);
    }
	
    internal static unsafe void qryMarkerSignalDensitySmoothing(CPSrun* __unnamed000, DTOListSrun* __unnamed001,
        DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QryMarkerSignalDensitySmoothing(outputlist, status);
    }
	
    /// <summary>
    /// Reorders the arguments for CABase so that dpsa comes first, then status, then the output
    /// list. Func_gpibBasicCmds_0 passes false and _1 passes true.
    /// </summary>
    internal static unsafe void updateRatio(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputList, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool dpsa)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.UpdateRatio(dpsa, status, outputList);
    }
	
    /// <summary>
    /// Reads the double before checking for parameters, then writes it to RFReferenceLevel through
    /// SetNumericParameter. It uses the Lancer-specific parameter set rather than
    /// IAnalysisParameters. Func_gpibBasicCmds_82 and _84 both call it.
    /// </summary>
    internal static unsafe void setRefLevel(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.Lancer.ILancerAnalysisParameters ap = null;
        double value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.InputDouble(inputlist);
        ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedLancerAnalysisParameters(status);
        if (null != ap)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetNumericParameter(ap.RFReferenceLevel, value, status);
        }
    }
	
    /// <summary>
    /// Writes RFReferenceLevel into outlist when Lancer parameters are available.
    /// Func_gpibBasicCmds_83 and _85 both call it.
    /// </summary>
    internal static unsafe void queryRefLevel(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003,
        HeaderSrun* __unnamed004, ParseStatusSrun* status)
    {
        Zalrotor.RF.Lancer.ILancerAnalysisParameters ap = null;
        ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedLancerAnalysisParameters(status);
        if (null != ap)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.OutputNumericParameter(ap.RFReferenceLevel, status, outputlist);
        }
    }
	
    /// <summary>
    /// Takes no input value: whenever parameters exist, it sets RefreshHardwareSettings to true,
    /// and the input list is ignored.
    /// </summary>
    internal static unsafe void setUpdateSettings(CPSrun* __unnamed000, 
        DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.Shared.IAnalysisParameters ap = null;
        ap = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.GetSelectedAnalysisParameters(status);
        if (null != ap)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetBooleanParameter(ap.RefreshHardwareSettings, true, status);
        }
    }
	
    /// <summary>
    /// Ignores every argument except status and asks CABase for a system reset.
    /// </summary>
    internal static unsafe void rstCA2(CPSrun* cp, DTOListSrun* __unnamed001, DriverSrun* driver,
        HeaderSrun* __unnamed003, ParseStatusSrun* status)
    {
        Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SystemReset(status);
    }

    /// <summary>
    /// Each Func_gpibBasicCmds wrapper runs one handler inside try/catch. A caught System.Exception
    /// goes, with the same status, to HandleException and is not rethrown, so no managed exception
    /// leaves the wrapper unless HandleException throws one. This one calls updateRatio with dpsa
    /// set to false.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_0(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            updateRatio(cp, inlist, outlist, driver, header, status, false);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Identical to _0 except that updateRatio receives dpsa = true.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_1(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            updateRatio(cp, inlist, outlist, driver, header, status, true);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Query wrapper: the input and output lists go through to selectAllActiveMeasurementQuery
    /// unchanged.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_2(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            selectAllActiveMeasurementQuery(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// optimizeMeasWindowsQuery uses only outlist and status, so the other arguments passed here
    /// have no effect.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_3(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            optimizeMeasWindowsQuery(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Setter wrappers such as this one take a single DTO list and no output list. _5 is the
    /// matching query.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_4(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setColorSchemes(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Query counterpart of _4; it passes both the input and output lists.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_5(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryColorSchemes(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// turnMarkersOff, like addMarker and deleteMarker in _7 and _8, reads only status. The list
    /// and parser arguments are ignored.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_6(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            turnMarkersOff(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_7(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            addMarker(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_8(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            deleteMarker(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Sets the marker mode from an enum input; _10 reads it back into the output list.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_9(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setMarkerMode(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_10(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryMarkerMode(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _11 to _20 come in setter/query pairs: peak threshold, peak excursion, then signal density
    /// threshold, excursion and smoothing. Each setter passes the raw input list to CABase.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_11(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setPeakThreshold(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_12(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, 
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryPeakThreshold(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_13(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setPeakExcursion(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_14(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryPeakExcursion(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_15(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setMarkerSignalDensityThreshold(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_16(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryMarkerSignalDensityThreshold(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_17(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setMarkerSignalDensityExcursion(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_18(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryMarkerSignalDensityExcursion(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_19(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, 
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setMarkerSignalDensitySmoothing(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_20(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryMarkerSignalDensitySmoothing(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Setter for search enable; _22 is its query.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_21(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            enableSearch(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_22(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            enableSearchQry(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _23 to _32 are matchFeed/matchFeedQry pairs that differ only in the FeedType argument. The
    /// pairs pass Measured, Reference, MeasuredOutput1, ReferenceOutput1 and ResultOutput1, in that
    /// order.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_23(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeed(cp, dtolist, driver, header, status, FeedType.Measured);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_24(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.Measured);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_25(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeed(cp, dtolist, driver, header, status, FeedType.Reference);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_26(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.Reference);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_27(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeed(cp, dtolist, driver, header, status, FeedType.MeasuredOutput1);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_28(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.MeasuredOutput1);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_29(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, 
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeed(cp, dtolist, driver, header, status, FeedType.ReferenceOutput1);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_30(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.ReferenceOutput1);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_31(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeed(cp, dtolist, driver, header, status, FeedType.ResultOutput1);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_32(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.ResultOutput1);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _33/_34 and _35/_36 are setter/query pairs for searchOperation and selectFeed.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_33(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            searchOperation(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_34(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            searchOperationQry(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_35(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            selectFeed(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_36(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            selectFeedQry(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Calls loadLimitMask with true; _38 passes false and is otherwise identical.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_37(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            loadLimitMask(cp, dtolist, driver, header, status, true);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_38(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            loadLimitMask(cp, dtolist, driver, header, status, false);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Setter for the scalar limit; _40 is its query. _41 to _43 are query-only wrappers with no
    /// matching setter among these wrappers.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_39(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setScalarLimit(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_40(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            scalarLimitQry(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_41(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            failQry(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_42(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            reportQry(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_43(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            pointsQry(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _44 to _46 are load commands that each take a single list. Their save and export
    /// counterparts follow in _48 to _54.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_44(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            loadIQ(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_45(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            loadSetup(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_46(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            loadGenericTrace(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Takes only header and status, because verifyHeaderTraces needs nothing else. _55 is an exact
    /// duplicate of this wrapper.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_47(HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            verifyHeaderTraces(header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_48(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            saveIQ(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Calls exportAcqData with true; _50 passes false.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_49(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            exportAcqData(cp, dtolist, driver, header, status, true);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_50(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            exportAcqData(cp, dtolist, driver, header, status, false);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_51(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            exportMeasurementSettings(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_52(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            exportResults(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_53(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            saveSetup(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_54(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            saveGenericTrace(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_55(HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            verifyHeaderTraces(header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _56 to _79 call CABase directly with the full argument list instead of going through a local
    /// handler. They form setter/query pairs, plus the query-only entries _58 and _79 for the
    /// actual analysis and spectrum lengths.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_56(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetAnalysisLength(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_57(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryAnalysisLength(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_58(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryAnalysisLengthActual(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_59(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetAutoAnalysisLength(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_60(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryAutoAnalysisLength(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_61(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetAnalysisStartReference(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_62(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryAnalysisStartReference(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_63(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetAnalysisStart(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_64(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryAnalysisStart(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_65(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetAnalysisStartAuto(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_66(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryAnalysisStartAuto(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_67(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetPowerUnits(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_68(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryPowerUnits(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_69(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetMeasurementFrequency(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_70(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, 
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryMeasurementFrequency(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_71(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetSpectrumTimeMode(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_72(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QuerySpectrumTimeMode(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_73(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetSpectrumStart(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_74(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QuerySpectrumStart(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_75(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetSpectrumLength(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_76(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QuerySpectrumLength(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_77(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.SetAutoSpectrumLength(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_78(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QueryAutoSpectrumLength(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_79(CPSrun* cp, DTOListSrun* inlist, 
        DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.QuerySpectrumLengthActual(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Calls Reanalyze with ReanalysisSelection.Current; _81 passes All.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_80(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Reanalyze(cp, dtolist, driver, header, status,
                Zalrotor.RF.RSA.Shared.ReanalysisSelection.Current);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_81(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            Reanalyze(cp, dtolist, driver, header, status,
                Zalrotor.RF.RSA.Shared.ReanalysisSelection.All);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _82 and _84 make identical calls to setRefLevel, as do _83 and _85 to queryRefLevel, so two
    /// command entries share each behavior.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_82(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setRefLevel(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_83(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            queryRefLevel(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_84(CPSrun* cp, DTOListSrun* dtolist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setRefLevel(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_85(CPSrun* cp, DTOListSrun* inlist, 
        DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            queryRefLevel(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_86(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setUpdateSettings(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// abortCmd completes the operation itself on its success path. On an exception,
    /// HandleException receives the status instead.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_87(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            abortCmd(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _88 to _92 are query-only wrappers for the querySystErr family, and each passes both lists
    /// through.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_88(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, 
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            querySystErrAll(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_89(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            querySystErrCodeAll(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_90(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            querySystErrCode(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_91(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, 
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            querySystErrCount(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_92(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            querySystErr(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_93(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            queryOptions(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// rstCA2 reads only status, so the reset ignores the input list.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_94(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            rstCA2(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// _95 sets, and _96 reads, the continuous state backed by the FreeRun parameter.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_95(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setInitCont(cp, dtolist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_96(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            qryInitCont(cp, inlist, outlist, driver, header, status);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    /// <summary>
    /// Calls setInitImmediate with false; _98 passes true.
    /// </summary>
    internal static unsafe void Func_gpibBasicCmds_97(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver,
        HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setInitImmediate(cp, dtolist, driver, header, status, false);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    internal static unsafe void Func_gpibBasicCmds_98(CPSrun* cp, DTOListSrun* dtolist,
        DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
    {
        System.Exception ex = null;
        try
        {
            setInitImmediate(cp, dtolist, driver, header, status, true);
        }
        catch (System.Exception wrapped)
        {
            ex = wrapped;

            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.Instance.HandleException(status, ex);
        }
    }

    #endregion

    /// <summary>
    /// Reports true whenever __native_dllmain_reason holds anything other than uint.MaxValue. The
    /// attach and detach checks that follow compare the same field against 1 and 0.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainUnloading()
    {
        bool result = unchecked(__native_dllmain_reason != uint.MaxValue);
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainProcessAttach()
    {
        bool result = __native_dllmain_reason == 1U; /* 1 corresponds to process attach */
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainProcessDetach()
    {
        bool result = __native_dllmain_reason == 0U; /* 0 corresponds to process detach */
        return result;
    }

    /// <summary>
    /// Applies the same test as IsDllMainUnloading to __native_vcclrit_reason.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsVcclritUnloading()
    {
        bool result = unchecked(__native_vcclrit_reason != uint.MaxValue);
        return result;
    }

    /// <summary>
    /// True when the DllMain reason is uint.MaxValue, when the vcclrit reason is anything other
    /// than uint.MaxValue, or when the DllMain reason is neither 1 nor 0. For example, DllMain
    /// reason 1 with vcclrit reason uint.MaxValue makes every term false, so the result is false;
    /// DllMain reason 2 makes it true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsSafeForManagedCode()
    {
        bool result = unchecked(__native_dllmain_reason == uint.MaxValue) ||
                       unchecked(__native_vcclrit_reason != uint.MaxValue) ||
                       (__native_dllmain_reason != 1U) && (__native_dllmain_reason != 0U);
        return result;
    }

    /// <summary>
    /// Ignores cookie, passes a boxed int.MaxValue to GC.KeepAlive and returns 0.
    /// </summary>
    internal static unsafe int KeepManagedAlive(void* cookie)
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsStartupPending()
    {
        // The expression simplifies to (apa() && !ajt) || (apb() && !ajv && __native_startup_state
        // == __uninitialized). For example, apa() true with ajt false gives true whatever the
        // second half says, while the second half needs all three of its conditions.
        bool result = !(!apa() || ajt) || !(!apb() || ajv || __native_startup_state != __enative_startup_state.__uninitialized);
        return result;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsAppDomainUnloaded()
    {
        return aju;
    }

    /// <summary>
    /// Each Reset method writes one field back to its starting value: 0, false, or
    /// j.Progress.State.Unknown.
    /// </summary>
    internal static void ResetExitHook()
    {
        exitHookInstalled = 0;
    }

    internal static void ResetExitSignal()
    {
        exitSignaled = 0;
    }

    internal static void ResetUnloadHook()
    {
        unloadHooked = false;
    }

    internal static void ResetProgressStateO()
    {
        progressStateO = j.Progress.State.Unknown;
    }

    internal static void ResetProgressStateJ()
    {
        progressStateJ = j.Progress.State.Unknown;
    }

    internal static void ResetProgressStateR()
    {
        progressStateR = j.Progress.State.Unknown;
    }

    internal static void ResetProgressStateE()
    {
        progressStateE = j.Progress.State.Unknown;
    }

    /// <summary>
    /// Records the default-appdomain failure message in the handle before calling ape. Anything
    /// reading the handle's message after this point sees that text until it is replaced.
    /// </summary>
    internal static unsafe void InitializeDefaultAppDomain(j.LanguageSupport* a)
    {
        SetNativeHandleMessage((np*)a, "The C++ module failed to load while attempting to initialize " +
            "the default appdomain.\n");
        ape();
    }

    /// <summary>
    /// Sets the message for the registration stage, then registers OnAppDomainUnload through
    /// RegisterModuleUninitializer.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void InitializeUninitializer(j.LanguageSupport* a)
    {
        SetNativeHandleMessage((np*)a, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(OnAppDomainUnload);
    }

    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback and clears ajt. If ake is set, it then calls _cexit, returns
    /// __native_startup_state to __uninitialized and clears ake. ajv is cleared in every case.
    /// cookie is not read, and the result is always 0.
    /// </summary>
    internal static unsafe int RunExitCleanup(void* cookie)
    {
        _exit_callback();
        ajt = false;
        if (ake)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            ake = false;
        }
        ajv = false;
        return 0;
    }

    /// <summary>
    /// Prepared ahead and given a reliability contract so it can run during unload. It acts only
    /// when exitHookInstalled is nonzero and this call is the first to swap exitSignaled from 0 to
    /// 1, so repeated or concurrent unload events run the body once. ajw is decremented before
    /// _app_exit_callback, but apv runs afterwards and only if the count reached 0: a count of 1
    /// drops to 0 and triggers apv, while 2 drops to 1 and does not.
    /// </summary>
    [System.Runtime.ConstrainedExecution.PrePrepareMethodAttribute]
    [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void OnAppDomainUnload(object source, System.EventArgs arguments)
    {
        if (exitHookInstalled != 0 && System.Threading.Interlocked.Exchange(ref exitSignaled, 1) == 0)
        {
            bool unloadOccurred = System.Threading.Interlocked.Decrement(ref ajw) == 0;
            _app_exit_callback();
            if (unloadOccurred)
            {
                apv();
            }
        }
    }

    /// <summary>
    /// Undoes the reference LoadLanguageSupport took after a failed load: it decrements ajw, runs
    /// the app exit callback and calls apv if the count reached 0. If that cleanup throws,
    /// ThrowNestedException receives both the original innerException and the new exception; the
    /// bare catch passes null as the second.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void ReleaseOnFailure(j.LanguageSupport* a, System.Exception innerException)
    {
        try
        {
            bool unloadOccurred = System.Threading.Interlocked.Decrement(ref ajw) == 0;
            RunAppExitCallback();
            if (unloadOccurred)
            {
                apv();
            }
        }
        catch(System.Exception ex)
        {
            ThrowNestedException(innerException, ex);
        }
        catch
        {
            ThrowNestedException(innerException, null);
        }
    }

    /// <summary>
    /// Order matters here. The failure message is stored first. Then ajw is incremented, and the
    /// flag recording that is set, inside the finally of an empty try, which a thread abort cannot
    /// interrupt. Only then does aps do the load work. On any failure, ReleaseOnFailure undoes the
    /// increment only if it happened, and ThrowLoadException uses whatever message the handle holds
    /// at that moment.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContractAttribute(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void LoadLanguageSupport(j.LanguageSupport* a)
    {
        bool appDomainReferenceCountIncremented = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetNativeHandleMessage((np*)a, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref ajw);
                appDomainReferenceCountIncremented = true;
            }
            aps(a);
        }
        catch(System.Exception ex)
        {
            if (appDomainReferenceCountIncremented)
            {
                ReleaseOnFailure(a, ex);
            }
            ThrowLoadException(GetNativeHandleMessage((np*)a), ex);
        }
        catch
        {
            if (appDomainReferenceCountIncremented)
            {
                ReleaseOnFailure(a, null);
            }
            ThrowLoadException(GetNativeHandleMessage((np*)a), null);
        }
    }

    /// <summary>
    /// Gives a a fresh GCHandle slot and returns it. FreeNativeHandle must be called later to
    /// release that handle.
    /// </summary>
    internal static unsafe j.LanguageSupport* CreateNativeHandle(j.LanguageSupport* a)
    {
        AllocNativeHandle((np*)a);
        return a;
    }

    internal static unsafe void FreeNativeHandle(j.LanguageSupport* a)
    {
        FreeNativeCell((np*)a);
    }

    /// <summary>
    /// Allocates a Normal GCHandle with no target and stores its value in f_0.
    /// SetNativeHandleMessage later places a string in it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe np* AllocNativeHandle(np* a)
    {
        System.IntPtr intPtr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        a->f_0 = intPtr.ToPointer();
        return a;
    }

    /// <summary>
    /// Frees the GCHandle whose value is in f_0 and sets f_0 to null. It must run exactly once per
    /// AllocNativeHandle. Afterwards, converting the zero f_0 back to a GCHandle in the Get or Set
    /// helpers throws InvalidOperationException.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void FreeNativeCell(np* a)
    {
        System.IntPtr intPtr = new System.IntPtr(a->f_0);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr; 
        gCHandle.Free();
        a->f_0 = null;
    }

    /// <summary>
    /// Replaces the handle's target with t and returns a. The string stays reachable through the
    /// handle until the target is replaced or the handle is freed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe np* SetNativeHandleMessage(np* a, string t)
    {
        System.IntPtr intPtr = new System.IntPtr(a->f_0);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr; 
        gCHandle.Target = t;
        return a;
    }

    /// <summary>
    /// Casts the handle's target to string. Between AllocNativeHandle and the first
    /// SetNativeHandleMessage the target is null, so the result is null.
    /// </summary>
    internal static unsafe string GetNativeHandleMessage(np* a)
    {
        System.IntPtr intPtr = new System.IntPtr(a->f_0);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
        return (string)gCHandle.Target;
    }

    /// <summary>
    /// Rebuilds the GCHandle from managedHandle and returns it boxed as a ValueType. A null
    /// managedHandle gives null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe System.ValueType GetManagedHandleValue()
    {
        if (managedHandle != null)
        {
            System.IntPtr intPtr = new System.IntPtr(managedHandle);
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    /// <summary>
    /// Sets managedHandle to null before handing value to aqh.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void SetManagedHandleValue(object value)
    {
        managedHandle = null;
        aqh(value);
    }

    /// <summary>
    /// Tests aqi() for null. TryEnterManagedLock and TryExitManagedLock use this test so they never
    /// lock on null.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool HasManagedHandle()
    {
        bool result = aqi() != null;
        return result;
    }

    /// <summary>
    /// The first entry, when no handle exists, creates a new object, stores it through aqh and
    /// restarts lockDepth at 0. Every entry then adds 1, so two calls starting with no handle leave
    /// lockDepth at 2. Two ExitManagedHandleScope calls then bring it back to 0 and call aqj.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe void EnterManagedHandleScope()
    {
        if (!HasManagedHandle())
        {
            System.Object o = new System.Object();
            managedHandle = null;
            aqh(o);
            lockDepth = 0;
        }
        lockDepth = lockDepth + 1;
    }

    /// <summary>
    /// Decrements lockDepth and calls aqj when it reaches 0. ReleaseLockDepth does exactly the
    /// same.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static void ExitManagedHandleScope()
    {
        lockDepth = lockDepth - 1;
        if (lockDepth == 0)
        {
            aqj();
        }
    }

    /// <summary>
    /// Locks on the object returned by aqi(). Monitor.Enter throws ArgumentNullException when that
    /// object is null, which TryEnterManagedLock avoids by checking first. Each Enter needs a
    /// matching ExitManagedLock on the same thread.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static void EnterManagedLock()
    {
        System.Threading.Monitor.Enter(aqi());
    }

    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static void ExitManagedLock()
    {
        System.Threading.Monitor.Exit(aqi());
    }

    /// <summary>
    /// Enters the monitor only when a handle object exists and reports whether it did. A false
    /// result means no lock is held and no exit is owed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterManagedLock()
    {
        bool result = false;
        if (HasManagedHandle())
        {
            System.Threading.Monitor.Enter(aqi());
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Exits only when a handle object exists. Monitor.Exit throws SynchronizationLockException
    /// when the current thread does not own the lock.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitManagedLock()
    {
        bool result = false;
        if (HasManagedHandle())
        {
            System.Threading.Monitor.Exit(aqi());
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Enters one handle scope, adding 1 to lockDepth, and reports whether a handle now exists. The
    /// caller holds that depth count until ExitManagedHandleScope or ReleaseLockDepth gives it
    /// back.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool EnsureManagedHandle()
    {
        EnterManagedHandleScope();
        return HasManagedHandle();
    }

    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static void ReleaseLockDepth()
    {
        lockDepth = lockDepth - 1;
        if (lockDepth == 0)
        {
            aqj();
        }
    }

    /// <summary>
    /// Sets up the exit list in akj, akk and aki only when EnsureManagedHandle reports a handle;
    /// isLockReleasing is just the constant true used in that comparison. The list gets 8 * 16 =
    /// 128 bytes of unmanaged memory, stored encoded with its start and end equal so it begins
    /// empty, and aki is set to 32. Returns 1 after setup and 0 otherwise. The depth count that
    /// EnsureManagedHandle adds is not released here.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe int _initatexit_m()
    {
        bool isLockReleasing = true;
        int result = 0;
        if (EnsureManagedHandle() == isLockReleasing)
        {
            System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(8 * unchecked((int)(16u)));
            akj = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
            akk = akj;
            aki = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Performs the same setup as _initatexit_m, but for the application-domain fields, and returns
    /// 1 even when no handle exists and nothing was allocated.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe int _initatexit_app_domain()
    {
        bool isLockReleasing = true;
        if (EnsureManagedHandle() == isLockReleasing)
        {
            System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(8 * unchecked((int)(16u)));
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    /// <summary>
    /// Registers pf through _atexit_m_appdomain. Any nonzero result ends the process with abort
    /// rather than continuing without the exit entry.
    /// </summary>
    internal static unsafe void _AtModuleExit_m(delegate*<void> pf)
    {
        if (_atexit_m_appdomain(pf) != 0)
            abort();
    }

    /// <summary>
    /// Links a node: f_0 holds the next node and f_4 the facet, the same layout RegisterFacet
    /// writes into newly allocated nodes.
    /// </summary>
    internal static unsafe std._Fac_node* InitFacetNode(std._Fac_node* a, std._Fac_node* _Nextarg, std.locale.facet* _Facptrarg)
    {
        a->f_0 = _Nextarg;
        a->f_4 = _Facptrarg;
        return a;
    }

    /// <summary>
    /// Drains the facet list under runtime lock 0. The lock is taken inside the finally of an empty
    /// try, together with setting __isLockReleasing, so the outer finally unlocks exactly when the
    /// lock was taken. Each pass detaches the head from akp before destroying it, so akp always
    /// points at a live node or null. Flag 1 makes DestroyFacetNode free each node's memory as
    /// well.
    /// </summary>
    internal static unsafe void _Fac_tidy_m()
    {
        std._Fac_node* ptr;
        int lockNum;
        bool __isLockReleasing = false;
        lockNum = 0;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                LockRuntime(lockNum);
                __isLockReleasing = true;
            }
            while (akp != null)
            {
                ptr = akp;
                akp = akp->f_0;
                DestroyFacetNode(ptr, 1u);
            }
        }
        finally
        {
            if (__isLockReleasing)
            {
                UnlockRuntime(lockNum);
            }
        }
    }

    /// <summary>
    /// Runs aqv on the node, then deletes its memory only when bit 0 of b is set: b = 1 deletes,
    /// while b = 0 or 2 does not. The same address is returned either way.
    /// </summary>
    internal static unsafe void* DestroyFacetNode(std._Fac_node* a, uint b)
    {
        aqv(a);
        if ((b & 1U) != 0)
            delete((void*)a);
        return (void*)a;
    }

    internal static unsafe void RegisterFacet(std.locale.facet* a)
    {
        if (akp == null)
        {
            _AtModuleExit_m(&_Fac_tidy_m);
        }
        std._Fac_node* ptr = (std._Fac_node*)@new(8U);
        bool returning = false;
        std._Fac_node* ptr2;
        try
        {
            if (ptr != null)
            {
                ptr->f_0 = akp;
                ptr->f_4 = a;
                ptr2 = ptr;
            }
            else
            {
                ptr2 = null;
            }
            returning = true;
        }
        finally
        {
            if (!returning)
            {
                delete((void*)ptr);
            }
        }
        akp = ptr2;
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.NativeValueBlock* AssignMk(std.NativeValueBlock* a, std.NativeValueBlock* b)
    {
        return a;
    }

    /// <summary>
    /// Returns the handle of the module that contains j.ThisModule.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(j.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a 32-bit metadata token and resolves it to a method in this
    /// module through ResolveMethodHandle. It returns that method's native entry point from
    /// GetFunctionPointer. A value that is not a valid method token for this module makes
    /// ResolveMethodHandle throw.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        System.IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
