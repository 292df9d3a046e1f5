using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class Helper
    {
        /// <summary>
        /// Native-to-managed copy of n samples read from vector index start onward into msg from
        /// index 0; n is clamped to the vector's size and msg is resized to what is copied.
        /// </summary>
        static public unsafe void CopyIQ32(DSPL.VecCplx32* point, IQArray msg, int n, int start)
        {
            if (msg == null)
            {
                Debug.Assert(false);
                throw new System.ArgumentNullException();
            }

            int newLength = Math.Max(0, Math.Min(n, DSPL.VecCplx32_Count(point) - start));
            msg.Count = newLength;

            IQ iqTemp = new IQ();

            for (int i = 0, j = start; i < newLength; i++, j++)
            {
                iqTemp.I = *(float*)DSPL.VecCplx32_IInPtr(point, j);
                iqTemp.Q = *(float*)((IntPtr)DSPL.VecCplx32_IInPtr(point, j) + 4);
                msg[i] = iqTemp;
            }
        }

        /// <summary>
        /// Native-to-managed copy of n samples from index 0, clamped to the vector's size.
        /// </summary>
        static public unsafe void CopyIQ64(DSPL.VecCplx64* point, IQDoubleArray msg, int n)
        {
            if (msg == null)
            {
                Debug.Assert(false);
                throw new System.ArgumentNullException();
            }

            int newLength = Math.Min(n, DSPL.VecCplx64_Count(point));
            msg.Count = newLength;

            IQDouble iqTemp = new IQDouble();

            for (int i = 0; i < newLength; i++)
            {
                iqTemp.I = *(double*)DSPL.VecCplx64_IInPtr(point, i);
                iqTemp.Q = *(double*)((IntPtr)DSPL.VecCplx64_IInPtr(point, i) + 8);
                msg[i] = iqTemp;
            }
        }
    }
}
