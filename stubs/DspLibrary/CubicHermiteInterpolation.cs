// Stand-in for the maker's native DSP library (DspLibrary / DSPL): cubic Hermite interpolation
// with finite-difference (Catmull-Rom style) tangents, for float and double vectors.
using System;

public unsafe partial class DspLibrary
{
    public struct CubicHermiteInterpolation
    {
        private int m_unused;

        public static CubicHermiteInterpolation* Create()
        {
            return (CubicHermiteInterpolation*)malloc((uint)sizeof(CubicHermiteInterpolation));
        }

        public static void Destroy(CubicHermiteInterpolation* p)
        {
            free(p);
        }

        /// <summary>yOut at each xOut from the curve through (xIn, yIn); xIn must increase.</summary>
        public static void Apply(CubicHermiteInterpolation* p, VecReal32* xIn, VecReal32* yIn, VecReal32* xOut, VecReal32* yOut)
        {
            double[] r = HermiteMath.Interpolate(DspMath.ReadReal32(xIn), DspMath.ReadReal32(yIn), DspMath.ReadReal32(xOut));
            DspMath.WriteReal32(yOut, r, r.Length);
        }

        public static void Apply(CubicHermiteInterpolation* p, VecReal64* xIn, VecReal64* yIn, VecReal64* xOut, VecReal64* yOut)
        {
            double[] r = HermiteMath.Interpolate(Read(xIn), Read(yIn), Read(xOut));
            VecReal64_Zero(yOut, r.Length);
            for (int i = 0; i < r.Length; i++)
            {
                yOut->m_data[i] = r[i];
            }
        }

        private static double[] Read(VecReal64* v)
        {
            double[] x = new double[v->m_count];
            for (int i = 0; i < x.Length; i++)
            {
                x[i] = v->m_data[i];
            }
            return x;
        }
    }
}

internal static class HermiteMath
{
    public static double[] Interpolate(double[] x, double[] y, double[] xo)
    {
        int n = x.Length;
        if (n < 2 || y.Length < n)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Interpolation needs two points");
        }
        double[] m = new double[n];
        for (int k = 0; k < n; k++)
        {
            int a = Math.Max(0, k - 1), b = Math.Min(n - 1, k + 1);
            m[k] = (y[b] - y[a]) / (x[b] - x[a]);
        }
        double[] r = new double[xo.Length];
        int seg = 0;
        for (int i = 0; i < xo.Length; i++)
        {
            double t0 = xo[i];
            // the segment holding t0; outside the points the end segments extend
            while (seg < n - 2 && t0 > x[seg + 1])
            {
                seg++;
            }
            while (seg > 0 && t0 < x[seg])
            {
                seg--;
            }
            double h = x[seg + 1] - x[seg];
            double t = (t0 - x[seg]) / h;
            double t2 = t * t, t3 = t2 * t;
            r[i] = (2 * t3 - 3 * t2 + 1) * y[seg] + (t3 - 2 * t2 + t) * h * m[seg]
                 + (-2 * t3 + 3 * t2) * y[seg + 1] + (t3 - t2) * h * m[seg + 1];
        }
        return r;
    }
}
