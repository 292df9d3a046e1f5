// Stand-in for the maker's native DSP library (DspLibrary / DSPL) that the 006 DSPLWrapper classes
// wrap. That library cannot be had; this replacement carries only the types and members the callers
// use, computing in plain textbook form (FFTs through MathNet.Numerics).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The native library's free functions and nested types. Native objects are unmanaged structs that
/// hold a handle into a table of managed engines, so a pointer to one carries its state.
/// </summary>
public unsafe partial class DspLibrary
{
    protected DspLibrary()
    {
    }

    public enum DetectorType
    {
        Average = 0,
        Max = 1,
        Min = 2,
        MaxMin = 3,
        RMS = 4,
        Sample = 5,
        CISPRQPk = 6,
        CISPRAvg = 7,
        CISPRPk = 8
    }

    public enum WindowType
    {
        RECTANGLE = 0,
        BLACKMANHARRIS = 1,
        FLATTOP = 2,
        HANN = 3,
        GAUSSIAN = 4,
        CISPR = 5,
        MIL6DB = 6,
        KAISER = 7,
        HAMMING = 8,
        BLACKMAN = 9,
        BARTLETT = 10,
        TRIANGULAR = 11,
        TUKEY = 12,
        CHEBYSHEV = 13,
        USERDEFINED = 14,
        NONE = 15
    }

    public enum PowerUnit
    {
        dB = 0,
        dBm = 1,
        Linear = 2
    }

    public enum RangeType
    {
        Reference = 0,
        Spurious = 1
    }

    /// <summary>Allocates size bytes of zeroed unmanaged memory.</summary>
    public static void* malloc(uint size)
    {
        IntPtr p = Marshal.AllocHGlobal((IntPtr)(long)Math.Max(1u, size));
        byte* b = (byte*)p;
        for (uint i = 0; i < size; i++)
        {
            b[i] = 0;
        }
        return (void*)p;
    }

    public static void free(void* p)
    {
        if (p != null)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }

    public static bool Is_CISPR_Detector(DetectorType detector)
    {
        return detector == DetectorType.CISPRQPk || detector == DetectorType.CISPRAvg || detector == DetectorType.CISPRPk;
    }

    /// <summary>Raised by the library when its input is unusable; carries a DSPL error code.</summary>
    public class Error : Exception
    {
        public readonly int Code;

        public Error(int code, string message)
            : base(message)
        {
            Code = code;
        }
    }

    public const int ErrorInputDataTooShort = 8007;
    public const int ErrorInputParameters = 8044;
}

/// <summary>The library's second spelling, used by some wrappers; the same types and functions.</summary>
public unsafe class DSPL : DspLibrary
{
    private DSPL()
    {
    }
}

/// <summary>Table of the managed engines behind native object handles.</summary>
internal static class Handles
{
    private static readonly Dictionary<int, object> s_table = new Dictionary<int, object>();
    private static int s_next = 1;

    public static int Add(object engine)
    {
        lock (s_table)
        {
            int h = s_next++;
            s_table[h] = engine;
            return h;
        }
    }

    public static T Get<T>(int handle) where T : class
    {
        lock (s_table)
        {
            object o;
            if (!s_table.TryGetValue(handle, out o))
            {
                throw new ObjectDisposedException(typeof(T).Name);
            }
            return (T)o;
        }
    }

    public static void Remove(int handle)
    {
        lock (s_table)
        {
            s_table.Remove(handle);
        }
    }
}
