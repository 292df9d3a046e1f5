// Stand-in for the native half of the mixed-mode (C++/CLI) image that 013's Module1.cs was
// decompiled from: the MSVC C++ runtime, ATL and MFC types its start-up and copy helpers name, and
// the runtime's own state and start-up functions. None of it can be had or run here, and nothing on
// the managed paths of the remote interface calls it: the types carry only the fields Module1
// touches, and the functions stay native externs of the image (NativeImage) as they were.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>The mixed-mode image itself, where its native functions lived ("" in the original).</summary>
    internal const string NativeImage = "PiNativeWrapper.dll";

    /// <summary>The host's package shutdown event (a Win32 event handle) that ScopeProcess waits on;
    /// the host sets it, and no host gives one here.</summary>
    internal static void* pkgShutdownEvent;

    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static bool ajt;
    internal static bool aju;
    internal static bool ajv;
    internal static bool ake;
    internal static int ajw;
    internal static uint aki;
    internal static delegate*<void>* akj;
    internal static delegate*<void>* akk;
    internal static std._Fac_node* akp;

    internal enum __enative_startup_state
    {
        __uninitialized,
        __initializing,
        __initialized
    }

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void ang(ATL.cx* a, IUnknown* p);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void anj(ATL.cy* a);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void anl(ATL.cy* a, IUnknown* p);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void anm(dg* a);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void ann(dg* a);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern bool apa();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern bool apb();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void ape();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void aps(j.LanguageSupport* a);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void apv();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void aqh(object value);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern object aqi();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void aqj();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void aqv(std._Fac_node* a);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void _app_exit_callback();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void _exit_callback();
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern int _atexit_m_appdomain(delegate*<void> pf);
}

internal struct IUnknown { }
internal struct tagVARIANT { }
internal struct HKEY__ { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct _EXCEPTION_POINTERS { }
internal struct CArchive { }
internal struct CDumpContext { }
internal struct co { }
internal unsafe struct dg { public void* f_0; }
internal unsafe struct np { public void* f_0; }

namespace ATL
{
    internal struct bn { }
    internal struct bo { }
    internal struct bp { }
    internal struct bt { }
    internal struct cx { }
    internal struct cy { }
    internal struct CComCriticalSection { }
    internal struct CAtlReleaseManagedClassFactories { }
    internal unsafe struct CComBSTR { public char* f_0; }
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    internal struct CComVariant
    {
        [FieldOffset(0)] public ushort f_0;
        [FieldOffset(8)] public int f_8;
    }
    internal struct CFileTimeSpan { public long f_0; }
    internal unsafe struct CHandle { public void* f_0; }
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    internal unsafe struct CRegKey
    {
        [FieldOffset(0)] public HKEY__* f_0;
        [FieldOffset(8)] public int f_4;
    }
}

namespace std
{
    internal struct lk { }
    internal struct exception { }
    internal struct logic_error { }
    internal struct runtime_error { }
    internal struct NativeHandleBlock { }
    internal struct NativeValueBlock { }
    internal struct _Container_base_aux { }
    internal unsafe struct _Fac_node
    {
        public _Fac_node* f_0;
        public locale.facet* f_4;
    }
    internal struct locale
    {
        internal struct facet { }
    }
}

namespace j
{
    internal struct LanguageSupport { }
    internal class ThisModule { }
    internal class Progress
    {
        internal enum State
        {
            Unknown
        }
    }
}
