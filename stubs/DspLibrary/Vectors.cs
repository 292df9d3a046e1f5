// Stand-in for the maker's native DSP library (DspLibrary / DSPL): its vector types.
// A vector is an unmanaged struct holding a pointer to its elements, its length and its capacity;
// complex vectors store I and Q side by side (Q right after I).
using System;

public unsafe partial class DspLibrary
{
    public struct VecReal32
    {
        internal float* m_data;
        internal int m_count;
        internal int m_capacity;
    }

    public static VecReal32* VecReal32_New(int n)
    {
        VecReal32* p = (VecReal32*)malloc((uint)sizeof(VecReal32));
        VecReal32_Zero(p, n);
        return p;
    }

    /// <summary>Releases the elements of a vector, leaving it empty (for vectors held inside structs).</summary>
    public static void VecReal32_Free(VecReal32* p)
    {
        if (p != null)
        {
            free(p->m_data);
            p->m_data = null;
            p->m_count = 0;
            p->m_capacity = 0;
        }
    }

    public static void VecReal32_Delete(VecReal32* p)
    {
        if (p != null)
        {
            VecReal32_Free(p);
            free(p);
        }
    }

    /// <summary>Sets the length to n, keeping the first elements; new elements are zero.</summary>
    public static void VecReal32_Resize(VecReal32* p, int n)
    {
        if (n < 0)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        if (n > p->m_capacity)
        {
            float* data = (float*)malloc((uint)(n * 1 * sizeof(float)));
            for (int i = 0; i < p->m_count * 1; i++)
            {
                data[i] = p->m_data[i];
            }
            free(p->m_data);
            p->m_data = data;
            p->m_capacity = n;
        }
        for (int i = p->m_count * 1; i < n * 1; i++)
        {
            p->m_data[i] = 0;
        }
        p->m_count = n;
    }

    /// <summary>Sets the length to n with every element zero.</summary>
    public static void VecReal32_Zero(VecReal32* p, int n)
    {
        p->m_count = 0;
        VecReal32_Resize(p, n);
    }

    public static int VecReal32_Count(VecReal32* p)
    {
        return p->m_count;
    }

    public static float VecReal32_Item(VecReal32* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data[i];
    }

    public static float* VecReal32_Ptr(VecReal32* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data + i;
    }

    public struct VecReal64
    {
        internal double* m_data;
        internal int m_count;
        internal int m_capacity;
    }

    public static VecReal64* VecReal64_New(int n)
    {
        VecReal64* p = (VecReal64*)malloc((uint)sizeof(VecReal64));
        VecReal64_Zero(p, n);
        return p;
    }

    /// <summary>Releases the elements of a vector, leaving it empty (for vectors held inside structs).</summary>
    public static void VecReal64_Free(VecReal64* p)
    {
        if (p != null)
        {
            free(p->m_data);
            p->m_data = null;
            p->m_count = 0;
            p->m_capacity = 0;
        }
    }

    public static void VecReal64_Delete(VecReal64* p)
    {
        if (p != null)
        {
            VecReal64_Free(p);
            free(p);
        }
    }

    /// <summary>Sets the length to n, keeping the first elements; new elements are zero.</summary>
    public static void VecReal64_Resize(VecReal64* p, int n)
    {
        if (n < 0)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        if (n > p->m_capacity)
        {
            double* data = (double*)malloc((uint)(n * 1 * sizeof(double)));
            for (int i = 0; i < p->m_count * 1; i++)
            {
                data[i] = p->m_data[i];
            }
            free(p->m_data);
            p->m_data = data;
            p->m_capacity = n;
        }
        for (int i = p->m_count * 1; i < n * 1; i++)
        {
            p->m_data[i] = 0;
        }
        p->m_count = n;
    }

    /// <summary>Sets the length to n with every element zero.</summary>
    public static void VecReal64_Zero(VecReal64* p, int n)
    {
        p->m_count = 0;
        VecReal64_Resize(p, n);
    }

    public static int VecReal64_Count(VecReal64* p)
    {
        return p->m_count;
    }

    public static double VecReal64_Item(VecReal64* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data[i];
    }

    public static double* VecReal64_Ptr(VecReal64* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data + i;
    }

    public struct VecInt16
    {
        internal short* m_data;
        internal int m_count;
        internal int m_capacity;
    }

    public static VecInt16* VecInt16_New(int n)
    {
        VecInt16* p = (VecInt16*)malloc((uint)sizeof(VecInt16));
        VecInt16_Zero(p, n);
        return p;
    }

    /// <summary>Releases the elements of a vector, leaving it empty (for vectors held inside structs).</summary>
    public static void VecInt16_Free(VecInt16* p)
    {
        if (p != null)
        {
            free(p->m_data);
            p->m_data = null;
            p->m_count = 0;
            p->m_capacity = 0;
        }
    }

    public static void VecInt16_Delete(VecInt16* p)
    {
        if (p != null)
        {
            VecInt16_Free(p);
            free(p);
        }
    }

    /// <summary>Sets the length to n, keeping the first elements; new elements are zero.</summary>
    public static void VecInt16_Resize(VecInt16* p, int n)
    {
        if (n < 0)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        if (n > p->m_capacity)
        {
            short* data = (short*)malloc((uint)(n * 1 * sizeof(short)));
            for (int i = 0; i < p->m_count * 1; i++)
            {
                data[i] = p->m_data[i];
            }
            free(p->m_data);
            p->m_data = data;
            p->m_capacity = n;
        }
        for (int i = p->m_count * 1; i < n * 1; i++)
        {
            p->m_data[i] = 0;
        }
        p->m_count = n;
    }

    /// <summary>Sets the length to n with every element zero.</summary>
    public static void VecInt16_Zero(VecInt16* p, int n)
    {
        p->m_count = 0;
        VecInt16_Resize(p, n);
    }

    public static int VecInt16_Count(VecInt16* p)
    {
        return p->m_count;
    }

    public static short VecInt16_Item(VecInt16* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data[i];
    }

    public static short* VecInt16_Ptr(VecInt16* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data + i;
    }

    public struct VecInt32
    {
        internal int* m_data;
        internal int m_count;
        internal int m_capacity;
    }

    public static VecInt32* VecInt32_New(int n)
    {
        VecInt32* p = (VecInt32*)malloc((uint)sizeof(VecInt32));
        VecInt32_Zero(p, n);
        return p;
    }

    /// <summary>Releases the elements of a vector, leaving it empty (for vectors held inside structs).</summary>
    public static void VecInt32_Free(VecInt32* p)
    {
        if (p != null)
        {
            free(p->m_data);
            p->m_data = null;
            p->m_count = 0;
            p->m_capacity = 0;
        }
    }

    public static void VecInt32_Delete(VecInt32* p)
    {
        if (p != null)
        {
            VecInt32_Free(p);
            free(p);
        }
    }

    /// <summary>Sets the length to n, keeping the first elements; new elements are zero.</summary>
    public static void VecInt32_Resize(VecInt32* p, int n)
    {
        if (n < 0)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        if (n > p->m_capacity)
        {
            int* data = (int*)malloc((uint)(n * 1 * sizeof(int)));
            for (int i = 0; i < p->m_count * 1; i++)
            {
                data[i] = p->m_data[i];
            }
            free(p->m_data);
            p->m_data = data;
            p->m_capacity = n;
        }
        for (int i = p->m_count * 1; i < n * 1; i++)
        {
            p->m_data[i] = 0;
        }
        p->m_count = n;
    }

    /// <summary>Sets the length to n with every element zero.</summary>
    public static void VecInt32_Zero(VecInt32* p, int n)
    {
        p->m_count = 0;
        VecInt32_Resize(p, n);
    }

    public static int VecInt32_Count(VecInt32* p)
    {
        return p->m_count;
    }

    public static int VecInt32_Item(VecInt32* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data[i];
    }

    public static int* VecInt32_Ptr(VecInt32* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data + i;
    }

    public struct VecUInt32
    {
        internal uint* m_data;
        internal int m_count;
        internal int m_capacity;
    }

    public static VecUInt32* VecUInt32_New(int n)
    {
        VecUInt32* p = (VecUInt32*)malloc((uint)sizeof(VecUInt32));
        VecUInt32_Zero(p, n);
        return p;
    }

    /// <summary>Releases the elements of a vector, leaving it empty (for vectors held inside structs).</summary>
    public static void VecUInt32_Free(VecUInt32* p)
    {
        if (p != null)
        {
            free(p->m_data);
            p->m_data = null;
            p->m_count = 0;
            p->m_capacity = 0;
        }
    }

    public static void VecUInt32_Delete(VecUInt32* p)
    {
        if (p != null)
        {
            VecUInt32_Free(p);
            free(p);
        }
    }

    /// <summary>Sets the length to n, keeping the first elements; new elements are zero.</summary>
    public static void VecUInt32_Resize(VecUInt32* p, int n)
    {
        if (n < 0)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        if (n > p->m_capacity)
        {
            uint* data = (uint*)malloc((uint)(n * 1 * sizeof(uint)));
            for (int i = 0; i < p->m_count * 1; i++)
            {
                data[i] = p->m_data[i];
            }
            free(p->m_data);
            p->m_data = data;
            p->m_capacity = n;
        }
        for (int i = p->m_count * 1; i < n * 1; i++)
        {
            p->m_data[i] = 0;
        }
        p->m_count = n;
    }

    /// <summary>Sets the length to n with every element zero.</summary>
    public static void VecUInt32_Zero(VecUInt32* p, int n)
    {
        p->m_count = 0;
        VecUInt32_Resize(p, n);
    }

    public static int VecUInt32_Count(VecUInt32* p)
    {
        return p->m_count;
    }

    public static uint VecUInt32_Item(VecUInt32* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data[i];
    }

    public static uint* VecUInt32_Ptr(VecUInt32* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data + i;
    }

    public struct VecCplx32
    {
        internal float* m_data;
        internal int m_count;
        internal int m_capacity;
    }

    public static VecCplx32* VecCplx32_New(int n)
    {
        VecCplx32* p = (VecCplx32*)malloc((uint)sizeof(VecCplx32));
        VecCplx32_Zero(p, n);
        return p;
    }

    /// <summary>Releases the elements of a vector, leaving it empty (for vectors held inside structs).</summary>
    public static void VecCplx32_Free(VecCplx32* p)
    {
        if (p != null)
        {
            free(p->m_data);
            p->m_data = null;
            p->m_count = 0;
            p->m_capacity = 0;
        }
    }

    public static void VecCplx32_Delete(VecCplx32* p)
    {
        if (p != null)
        {
            VecCplx32_Free(p);
            free(p);
        }
    }

    /// <summary>Sets the length to n, keeping the first elements; new elements are zero.</summary>
    public static void VecCplx32_Resize(VecCplx32* p, int n)
    {
        if (n < 0)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        if (n > p->m_capacity)
        {
            float* data = (float*)malloc((uint)(n * 2 * sizeof(float)));
            for (int i = 0; i < p->m_count * 2; i++)
            {
                data[i] = p->m_data[i];
            }
            free(p->m_data);
            p->m_data = data;
            p->m_capacity = n;
        }
        for (int i = p->m_count * 2; i < n * 2; i++)
        {
            p->m_data[i] = 0;
        }
        p->m_count = n;
    }

    /// <summary>Sets the length to n with every element zero.</summary>
    public static void VecCplx32_Zero(VecCplx32* p, int n)
    {
        p->m_count = 0;
        VecCplx32_Resize(p, n);
    }

    public static int VecCplx32_Count(VecCplx32* p)
    {
        return p->m_count;
    }

    /// <summary>Address of element i's I value; its Q value follows it.</summary>
    public static void* VecCplx32_IInPtr(VecCplx32* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data + 2 * i;
    }

    public struct VecCplx64
    {
        internal double* m_data;
        internal int m_count;
        internal int m_capacity;
    }

    public static VecCplx64* VecCplx64_New(int n)
    {
        VecCplx64* p = (VecCplx64*)malloc((uint)sizeof(VecCplx64));
        VecCplx64_Zero(p, n);
        return p;
    }

    /// <summary>Releases the elements of a vector, leaving it empty (for vectors held inside structs).</summary>
    public static void VecCplx64_Free(VecCplx64* p)
    {
        if (p != null)
        {
            free(p->m_data);
            p->m_data = null;
            p->m_count = 0;
            p->m_capacity = 0;
        }
    }

    public static void VecCplx64_Delete(VecCplx64* p)
    {
        if (p != null)
        {
            VecCplx64_Free(p);
            free(p);
        }
    }

    /// <summary>Sets the length to n, keeping the first elements; new elements are zero.</summary>
    public static void VecCplx64_Resize(VecCplx64* p, int n)
    {
        if (n < 0)
        {
            throw new ArgumentOutOfRangeException("n");
        }
        if (n > p->m_capacity)
        {
            double* data = (double*)malloc((uint)(n * 2 * sizeof(double)));
            for (int i = 0; i < p->m_count * 2; i++)
            {
                data[i] = p->m_data[i];
            }
            free(p->m_data);
            p->m_data = data;
            p->m_capacity = n;
        }
        for (int i = p->m_count * 2; i < n * 2; i++)
        {
            p->m_data[i] = 0;
        }
        p->m_count = n;
    }

    /// <summary>Sets the length to n with every element zero.</summary>
    public static void VecCplx64_Zero(VecCplx64* p, int n)
    {
        p->m_count = 0;
        VecCplx64_Resize(p, n);
    }

    public static int VecCplx64_Count(VecCplx64* p)
    {
        return p->m_count;
    }

    /// <summary>Address of element i's I value; its Q value follows it.</summary>
    public static void* VecCplx64_IInPtr(VecCplx64* p, int i)
    {
        if ((uint)i >= (uint)p->m_count)
        {
            throw new IndexOutOfRangeException();
        }
        return p->m_data + 2 * i;
    }
}
