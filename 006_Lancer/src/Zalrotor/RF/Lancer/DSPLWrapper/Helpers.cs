/*
 * Moves data between managed array types and DSPL native vectors through unsafe pointers, and
 * merges a new spectrum into a running one. The overloads come in pairs, one for each direction.
 * Managed-to-vector forms zero length vector elements, then copy source elements from start into
 * vector elements from 0 onward. Vector-to-managed forms set the managed array's Count to the
 * smaller of the requested count and the vector's count, then read. Shorter overloads supply start
 * 0, the array's Count or the vector's count and forward to a fuller overload. Where a null check
 * exists, a null managed array fails a debug assertion and throws ArgumentNullException.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using System.Diagnostics;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class Helper
    {
        /// <summary>
        /// Writes msg[start] through msg[start+length-1] into vector slots 0 through length-1. For
        /// example, start 10 and length 4 copies msg[10]..msg[13] into slots 0..3.
        /// </summary>
        static public unsafe void CopyIQ32(IQArray msg, DSPL.VecCplx32* point, int start, int length)
        {
			if (msg == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            DSPL.VecCplx32_Zero(point, length);

            int count = 0;

            IQ iqTemp = new IQ();

            // i walks the source from start while count walks the destination from 0, so the two
            // indices always differ by start.
            for (int i = start, iEnd = start + length; i < iEnd; i++, count++)
            {
                iqTemp = msg[i];
                *(float*)DSPL.VecCplx32_IInPtr(point, count) = iqTemp.I;
                *(float*)((IntPtr)DSPL.VecCplx32_IInPtr(point, count) + 4) = iqTemp.Q;
            }
        }

        /// <summary>
        /// Copies all of msg into vector slots 0 through msg.Count-1, with the same I-then-Q layout
        /// as the ranged overload.
        /// </summary>
        static public unsafe void CopyIQ32(IQArray msg, DSPL.VecCplx32* point)
        {
			if (msg == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            // Count is read once, so the zeroing and the loop use the same number of elements.
            int msgCount = msg.Count;

            DSPL.VecCplx32_Zero(point, msgCount);

            int count = 0;

            IQ iqTemp = new IQ();

            for (int i = 0; i < msgCount; i++, count++)
            {
                iqTemp = msg[i];
                *(float*)DSPL.VecCplx32_IInPtr(point, count) = iqTemp.I;
                *(float*)((IntPtr)DSPL.VecCplx32_IInPtr(point, count) + 4) = iqTemp.Q;
            }
        }

        /// <summary>
        /// Forwards to the four-argument pointer-first overload, passing n and a final 0.
        /// </summary>
        static public unsafe void CopyIQ32(DSPL.VecCplx32* point, IQArray msg, int n)
        {
            CopyIQ32(point, msg, n, 0);
        }

        /// <summary>
        /// Uses the vector's own element count as n.
        /// </summary>
        static public unsafe void CopyIQ32(DSPL.VecCplx32* point, IQArray msg)
        {
            CopyIQ32(point, msg, DSPL.VecCplx32_Count(point), 0);
        }

        /// <summary>
        /// Double-precision counterpart of the ranged CopyIQ32. Each complex slot is two 8-byte
        /// doubles, so Q is written 8 bytes past I.
        /// </summary>
        static public unsafe void CopyIQ64(IQDoubleArray msg, DSPL.VecCplx64* point, int start, int length)
        {
			if (msg == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            DSPL.VecCplx64_Zero(point, length);

            int count = 0;

            IQDouble IQTemp = new IQDouble();

            for (int i = start, iEnd = start + length; i < iEnd; i++, count++)
            {
                IQTemp = msg[i];
                *(double*)DSPL.VecCplx64_IInPtr(point, count) = IQTemp.I;
                *(double*)((IntPtr)DSPL.VecCplx64_IInPtr(point, count) + 8) = IQTemp.Q;
            }
        }

        /// <summary>
        /// Copies the whole array, from index 0 for msg.Count elements.
        /// </summary>
        static public unsafe void CopyIQ64(IQDoubleArray msg, DSPL.VecCplx64* point)
        {
            CopyIQ64(msg, point, 0, msg.Count);
        }

        /// <summary>
        /// Forwards the vector's element count as the number of elements.
        /// </summary>
        static public unsafe void CopyIQ64(DSPL.VecCplx64* point, IQDoubleArray msg)
        {
            CopyIQ64(point, msg, DSPL.VecCplx64_Count(point));
        }

        /// <summary>
        /// Copies dataArray[start+j] into vector element j, for j from 0 to length-1, after zeroing
        /// length elements.
        /// </summary>
        static public unsafe void CopyFloat(FloatArray dataArray, DSPL.VecReal32* vecCplx32Pointer, int start, int length)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            DSPL.VecReal32_Zero(vecCplx32Pointer, length);

            int i, iEnd;
            int j;

            // j restarts at 0 while i begins at start, so the vector is always filled from its
            // first element whatever start is.
            for (i = start, iEnd = start + length, j = 0; i < iEnd; i++, j++)
            {
                *DSPL.VecReal32_Ptr(vecCplx32Pointer, j) = dataArray[i];
            }
        }

        /// <summary>
        /// Whole-array form: start 0, length dataArray.Count.
        /// </summary>
        static public unsafe void CopyFloat(FloatArray dataArray, DSPL.VecReal32* vecCplx32Pointer)
        {
            CopyFloat(dataArray, vecCplx32Pointer, 0, dataArray.Count);
        }

        /// <summary>
        /// Reads vector elements from start into dataArray from index 0. The count is clamped to
        /// the vector's size minus start, so reads stop at the vector's end.
        /// </summary>
        static public unsafe void CopyFloat(DSPL.VecReal32* vecCplx32Pointer, FloatArray dataArray, int start, int length)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            // For a 100-element vector, start 90 and length 20 give Min(20, 10) = 10, so vector
            // elements 90..99 are read into dataArray[0..9].
            int newLength = Math.Min(length, DSPL.VecReal32_Count(vecCplx32Pointer) - start);
            // Count is set before writing, so afterwards it equals the number of elements read.
            dataArray.Count = newLength;

            for (int i = 0, iEnd = newLength, j = start; i < iEnd; i++, j++)
            {
                dataArray[i] = DSPL.VecReal32_Item(vecCplx32Pointer, j);
            }
        }

        /// <summary>
        /// Reads the first Min(n, vector count) elements from index 0. For example, n 50 on a
        /// 30-element vector leaves dataArray with 30 elements.
        /// </summary>
        static public unsafe void CopyFloat(DSPL.VecReal32* vecCplx32Pointer, FloatArray dataArray, int n)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            int newLength = Math.Min(n, DSPL.VecReal32_Count(vecCplx32Pointer));
            dataArray.Count = newLength;

            for (int i = 0, iEnd = newLength, j = 0; i < iEnd; i++, j++)
            {
                dataArray[i] = DSPL.VecReal32_Item(vecCplx32Pointer, j);
            }
        }

        /// <summary>
        /// Reads every element of the vector.
        /// </summary>
        static public unsafe void CopyFloat(DSPL.VecReal32* vecCplx32Pointer, FloatArray dataArray)
        {
            CopyFloat(vecCplx32Pointer, dataArray, DSPL.VecReal32_Count(vecCplx32Pointer));
        }

        /// <summary>
        /// Double counterpart of the ranged managed-to-vector CopyFloat, with the same zeroing and
        /// index mapping.
        /// </summary>
        static public unsafe void CopyDouble(DoubleArray dataArray, DSPL.VecReal64* vecCplx64Pointer, int start, int length)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
				throw new System.ArgumentNullException();
			}

            DSPL.VecReal64_Zero(vecCplx64Pointer, length);

            int i, iEnd;
            int j;

            for (i = start, iEnd = start + length, j = 0; i < iEnd; i++, j++)
            {
                *DSPL.VecReal64_Ptr(vecCplx64Pointer, j) = dataArray[i];
            }
        }

        static public unsafe void CopyDouble(DoubleArray dataArray, DSPL.VecReal64* vecCplx64Pointer)
        {
            CopyDouble(dataArray, vecCplx64Pointer, 0, dataArray.Count);
        }

        /// <summary>
        /// Clamps the same way as the ranged CopyFloat reader: newLength = Min(length, vector count
        /// - start), and vector element start+i lands in dataArray[i].
        /// </summary>
        static public unsafe void CopyDouble(DSPL.VecReal64* vecCplx64Pointer, DoubleArray dataArray, int start, int length)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            int newLength = Math.Min(length, DSPL.VecReal64_Count(vecCplx64Pointer) - start);
            dataArray.Count = newLength;

            for (int i = 0, iEnd = newLength, j = start; i < iEnd; i++, j++)
            {
                dataArray[i] = DSPL.VecReal64_Item(vecCplx64Pointer, j);
            }
        }

        /// <summary>
        /// Passing start 0 makes the copied count Min(n, vector count).
        /// </summary>
        static public unsafe void CopyDouble(DSPL.VecReal64* vecCplx64Pointer, DoubleArray dataArray, int n)
        {
            CopyDouble(vecCplx64Pointer, dataArray, 0, n);
        }

        /// <summary>
        /// Reads every element of the vector.
        /// </summary>
        static public unsafe void CopyDouble(DSPL.VecReal64* vecCplx64Pointer, DoubleArray dataArray)
        {
            CopyDouble(vecCplx64Pointer, dataArray, DSPL.VecReal64_Count(vecCplx64Pointer));
        }

        /// <summary>
        /// 16-bit counterpart of the managed-to-vector copies: dataArray[start+j] goes to vector
        /// element j.
        /// </summary>
        static public unsafe void CopyShort(ShortArray dataArray, DSPL.VecInt16* vecInt16Pointer, int start, int length)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            DSPL.VecInt16_Zero(vecInt16Pointer, length);

            int i, iEnd;
            int j;

            for (i = start, iEnd = start + length, j = 0; i < iEnd; i++, j++)
            {
                *DSPL.VecInt16_Ptr(vecInt16Pointer, j) = dataArray[i];
            }
        }

        static public unsafe void CopyShort(ShortArray dataArray, DSPL.VecInt16* vecInt16Pointer)
        {
            CopyShort(dataArray, vecInt16Pointer, 0, dataArray.Count);
        }

        /// <summary>
        /// This reader takes no start offset, so vector element i maps straight to dataArray[i].
        /// </summary>
        static public unsafe void CopyShort(DSPL.VecInt16* vecInt16Pointer, ShortArray dataArray, int n)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            // For example, n 8 on a 5-element vector copies 5 values and sets Count to 5.
            int newLength = Math.Min(n, DSPL.VecInt16_Count(vecInt16Pointer));
            dataArray.Count = newLength;

            for (int i = 0, iEnd = newLength; i < iEnd; i++)
            {
                dataArray[i] = DSPL.VecInt16_Item(vecInt16Pointer, i);
            }
        }

        static public unsafe void CopyShort(DSPL.VecInt16* vecInt16Pointer, ShortArray dataArray)
        {
            CopyShort(vecInt16Pointer, dataArray, DSPL.VecInt16_Count(vecInt16Pointer));
        }

        /// <summary>
        /// 32-bit integer counterpart of the managed-to-vector copies, with the same zeroing and
        /// index mapping.
        /// </summary>
        static public unsafe void CopyInt(IntArray dataArray, DSPL.VecInt32* vecInt32Pointer, int start, int length)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            DSPL.VecInt32_Zero(vecInt32Pointer, length);

            int i, iEnd;
            int j;

            for (i = start, iEnd = start + length, j = 0; i < iEnd; i++, j++)
            {
                *DSPL.VecInt32_Ptr(vecInt32Pointer, j) = dataArray[i];
            }
        }

        static public unsafe void CopyInt(IntArray dataArray, DSPL.VecInt32* vecInt32Pointer)
        {
            CopyInt(dataArray, vecInt32Pointer, 0, dataArray.Count);
        }

        /// <summary>
        /// Same clamped read as the short reader: Count becomes Min(n, vector count), and element i
        /// maps to index i.
        /// </summary>
        static public unsafe void CopyInt(DSPL.VecInt32* vecInt32Pointer, IntArray dataArray, int n)
        {
			if (dataArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            int newLength = Math.Min(n, DSPL.VecInt32_Count(vecInt32Pointer));
            dataArray.Count = newLength;

            for (int i = 0, iEnd = newLength; i < iEnd; i++)
            {
                dataArray[i] = DSPL.VecInt32_Item(vecInt32Pointer, i);
            }
        }

        static public unsafe void CopyInt(DSPL.VecInt32* vecInt32Pointer, IntArray dataArray)
        {
            CopyInt(vecInt32Pointer, dataArray, DSPL.VecInt32_Count(vecInt32Pointer));
        }

        /// <summary>
        /// Boxes each int from the vector into the caller's array. Array slots past the vector's
        /// count are left as they were.
        /// </summary>
        static public unsafe void CopyInt32(DSPL.VecInt32* vecInt32Pointer, ValueType[] copyArray)
        {
            int i;
            int iEnd = DSPL.VecInt32_Count(vecInt32Pointer);
            // The length check runs before any write, so a too-short array is left untouched and
            // IndexOutOfRangeException is thrown.
            if (iEnd > copyArray.GetLength(0)) throw new IndexOutOfRangeException();

            for (i = 0; i < iEnd; i++)
            {
                copyArray[i] = (ValueType)DSPL.VecInt32_Item(vecInt32Pointer, i);
            }
        }

        /// <summary>
        /// Allocates pOut with exactly the vector's count and fills it with boxed ints, so an empty
        /// vector yields a zero-length array.
        /// </summary>
        static public unsafe void CopyInt32(DSPL.VecInt32* vecInt32Pointer, out ValueType[] pOut)
        {
            int i;
            int iEnd = DSPL.VecInt32_Count(vecInt32Pointer);
            pOut = new ValueType[iEnd];

            for (i = 0; i < iEnd; i++)
            {
                pOut[i] = (ValueType)DSPL.VecInt32_Item(vecInt32Pointer, i);
            }
        }

        /// <summary>
        /// Same up-front length check as CopyInt32: the vector's count must not exceed copyArray's
        /// length, or nothing is copied and IndexOutOfRangeException is thrown.
        /// </summary>
        static public unsafe void CopyUInt32(DSPL.VecUInt32* vecUInt32Pointer, uint[] copyArray)
        {
            int i;
            int iEnd = DSPL.VecUInt32_Count(vecUInt32Pointer);
            if (iEnd > copyArray.GetLength(0)) throw new IndexOutOfRangeException();

            for (i = 0; i < iEnd; i++)
            {
                copyArray[i] = DSPL.VecUInt32_Item(vecUInt32Pointer, i);
            }
        }


        /// <summary>
        /// Copy the values from the <paramref name="uintArray"/> into
        /// the <paramref name="vecUInt32Pointer"/>.  This overload requires an index and
        /// count from the <paramref name="uintArray"/>.
        /// </summary>
        /// <param name="vecUInt32Pointer">Pointer to a vector of unsigned integers</param>
        /// <param name="uintArray">Array of unsigned integers</param>
        /// <param name="start">Index of the integer array</param>
        /// <param name="length">Number of elements to copy</param>
        static public unsafe void CopyUInt(UIntArray uintArray, DSPL.VecUInt32* vecUInt32Pointer, int start, int length)
        {
			if (uintArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            DSPL.VecUInt32_Zero(vecUInt32Pointer, length);

            int i, iEnd;
            int j;

            // Each uint is stored by reinterpreting its bits through an int pointer. unchecked
            // keeps values above int.MaxValue from throwing: for example, 4294967295 is written as
            // the bit pattern of -1, which is the same 32 bits.
            for (i = start, iEnd = start + length, j = 0; i < iEnd; i++, j++)
            {
                *(int*)DSPL.VecUInt32_Ptr(vecUInt32Pointer, j) = unchecked((int)uintArray[i]);
            }
        }


        /// <summary>
        /// Copy the values from the <paramref name="uintArray"/> into
        /// the <paramref name="vecUInt32Pointer"/>.
        /// </summary>
        /// <param name="uintArray">Array of unsigned integers</param>
        /// <param name="vecUInt32Pointer">Pointer to a vector of unsigned integers</param>
        static public unsafe void CopyUInt(UIntArray uintArray, DSPL.VecUInt32* vecUInt32Pointer)
        {
            CopyUInt(uintArray, vecUInt32Pointer, 0, uintArray.Count);
        }


        /// <summary>
        /// Copy the values from the <paramref name="vecUInt32Pointer"/> into
        /// the <paramref name="uintArray"/>.
        /// </summary>
        /// <param name="vecUInt32Pointer">Pointer to a vector of unsigned integers</param>
        /// <param name="uintArray">Array of unsigned integers</param>
        /// <param name="n">Number of elements to copy into the <paramref name="uintArray"/></param>
        static public unsafe void CopyUInt(DSPL.VecUInt32* vecUInt32Pointer, UIntArray uintArray, int n)
        {
			if (uintArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            // Clamps like the other readers. For example, n 8 with a 5-element vector copies 5
            // values.
            int newLength = Math.Min(n, DSPL.VecUInt32_Count(vecUInt32Pointer));
            uintArray.Count = newLength;

            for (int i = 0, iEnd = newLength; i < iEnd; i++)
            {
                uintArray[i] = DSPL.VecUInt32_Item(vecUInt32Pointer, i);
            }
        }


        /// <summary>
        /// Copy the values from the <paramref name="vecUInt32Pointer"/> into
        /// the <paramref name="uintArray"/>.
        /// </summary>
        /// <param name="vecUInt32Pointer">Pointer to a vector of unsigned integers</param>
        /// <param name="uintArray">Array of unsigned integers</param>
        static public unsafe void CopyUInt(DSPL.VecUInt32* vecUInt32Pointer, UIntArray uintArray)
        {
            CopyUInt(vecUInt32Pointer, uintArray, DSPL.VecUInt32_Count(vecUInt32Pointer));
        }


        /// <summary>
        /// Copy the values from the <paramref name="vecUInt32Pointer"/> into
        /// the <paramref name="intArray"/>.
        /// </summary>
        /// <param name="vecUInt32Pointer">Pointer to a vector of unsigned integers</param>
        /// <param name="intArray">Array of integers</param>
        /// <param name="n">Number of elements to copy into the <paramref name="intArray"/></param>
        static public unsafe void CopyUIntToInt(DSPL.VecUInt32* vecUInt32Pointer, IntArray intArray, int n)
        {
			if (intArray == null)
			{
				Debug.Assert(false);
                throw new System.ArgumentNullException();
			}

            // Clamps to Min(n, vector count) and resizes intArray to that count before filling it.
            int newLength = Math.Min(n, DSPL.VecUInt32_Count(vecUInt32Pointer));
            intArray.Count = newLength;

            for (int i = 0, iEnd = newLength; i < iEnd; i++)
            {
                // unchecked reinterprets values above int.MaxValue as negative ints. For example,
                // 3000000000 becomes -1294967296.
                intArray[i] = unchecked((int)DSPL.VecUInt32_Item(vecUInt32Pointer, i));
            }
        }


        /// <summary>
        /// Copy the values from the <paramref name="vecUInt32Pointer"/> into
        /// the <paramref name="intArray"/>.
        /// </summary>
        /// <param name="vecUInt32Pointer">Pointer to a vector of unsigned integers</param>
        /// <param name="intArray">Array of integers</param>
        static public unsafe void CopyUIntToInt(DSPL.VecUInt32* vecUInt32Pointer, IntArray intArray)
        {
            CopyUIntToInt(vecUInt32Pointer, intArray, DSPL.VecUInt32_Count(vecUInt32Pointer));
        }


        /// <summary>
        /// Merges one new spectrum, pointsIn, into spectrumOut bin by bin, treating both as dBm.
        /// num is the number of spectra merged so far, counting this one. Each loop runs to the
        /// vector's count and indexes spectrumOut with the same i. A detector value other than
        /// Average, Max or Min leaves spectrumOut unchanged.
        /// </summary>
        public static unsafe void CombineSpectrums(int num, DSPL.VecReal32* pointsIn, FloatArray spectrumOut, DetectorType detector)
        {
            switch (detector)
            {
                // The running mean is taken in linear power rather than in dB: new = (point +
                // (num-1)*old) / num, computed in watts. For example, with num 2, old 0 dBm (1 mW)
                // and new 4.77 dBm (3 mW) give 2 mW, about 3.01 dBm. With num 1, old gets zero
                // weight and the bin becomes the new point.
                case DetectorType.Average:
                    float numPassedIn = (float)num;
                    for (int i = 0; i < DSPL.VecReal32_Count(pointsIn); ++i)
                    {
                        // Casting a NaN or infinite float to decimal throws OverflowException, so
                        // such a bin in either spectrum stops the merge partway.
                        decimal dmTemp0 = AmplitudeConverter.convert((decimal)DSPL.VecReal32_Item(pointsIn, i),
                            UnitsType.dBm, UnitsType.W);
                        decimal dmTemp1 = AmplitudeConverter.convert((decimal)spectrumOut[i],
                            UnitsType.dBm, UnitsType.W);
                        decimal dmTemp2 = (decimal)numPassedIn;
                        decimal dmTemp3 = (decimal)(numPassedIn - 1) * dmTemp1;
                        decimal dmTemp4 = dmTemp0 + dmTemp3;
                        // Decimal division by zero throws DivideByZeroException, so num 0 fails at
                        // the first bin.
                        decimal dmTemp5 = dmTemp4 / dmTemp2;
                        float floatTemp0 = (float)AmplitudeConverter.convert(dmTemp5, UnitsType.W, UnitsType.dBm);

                        spectrumOut[i] = floatTemp0;
                    }
                    break;
                // Keeps the per-bin peak across spectra. dBm rises with power, so comparing dBm
                // values picks the same bin as comparing watts.
                case DetectorType.Max:
                    for (int i = 0; i < DSPL.VecReal32_Count(pointsIn); ++i)
                    {
                        spectrumOut[i] = Math.Max(DSPL.VecReal32_Item(pointsIn, i), spectrumOut[i]);
                    }
                    break;
                // Keeps the per-bin minimum across spectra, comparing the dBm values directly.
                case DetectorType.Min:
                    for (int i = 0; i < DSPL.VecReal32_Count(pointsIn); ++i)
                    {
                        spectrumOut[i] = Math.Min(DSPL.VecReal32_Item(pointsIn, i), spectrumOut[i]);
                    }
                    break;
            }
        }
    }
}
