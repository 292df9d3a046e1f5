/*
 * Reduces a sample array to at most a requested number of points by splitting it into equal
 * consecutive blocks and writing one value per block, or a max and min pair for MinMax. Decimate
 * picks the block size, sets the output count and hands off to one of four loops. Each loop
 * gathers the valid points of a block and writes its result when the index reaches the block's
 * last position. Points that IsValueValid rejects are left out of a block's peak or sum.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Class for decimating data from an FloatArray.
    /// </summary>
    public class WaveformDecimate
    {
        /// <summary>
        /// Method that defines how data blocks are decimated.
        /// </summary>
        public enum DecimationMethod : int
        {
            /// <summary>
            /// Minimum value of all points in a block displayed.
            /// </summary>
            [ValueDescription("-Peak")]
            Min = 0,

            /// <summary>
            /// Max value of all points in block displayed.
            /// </summary>
            [ValueDescription("+Peak")]
            Max = 1,

            /// <summary>
            /// Average value of all points in a block displayed.
            /// </summary>
            [ValueDescription("Average")]
            Average = 2,

            /// <summary>
            /// Both the minimum and maximum values of each block are displayed.
            /// </summary>
            [ValueDescription("+/-Peak")]
            MinMax = 3,
        }

        /// <summary>
        /// Decimates the input FloatArray using the specified method.
        /// </summary>
        /// <param name="input">Input data</param>
        /// <param name="output">Output data</param>
        /// <param name="maxOutputSize">Max size of output data</param>
        /// <param name="method">Decimation method</param>
        /// <param name="units">Units types</param>
        /// <param name="validator">Value validaton delegate</param>
        /// <returns>The decimation factor</returns>
        public static int Decimate(FloatArray input, FloatArray output, int maxOutputSize, DecimationMethod method, UnitsType units, ValueValidationDelegate validator)
        {
            // The block size is the input count divided by the maximum, rounded up, and never
            // below 1. For example, 1000 points with maxOutputSize 300 give ceil(3.33) = 4.
            int decimationFactor = Math.Max(1, (int)Math.Ceiling(input.Count / (double)maxOutputSize));
            // Integer division drops a partial last block. For example, 1002 points at factor 4
            // give 250 outputs, and the last 2 points are never written by the loops below.
            output.Count = input.Count / decimationFactor;

            switch (method)
            {
                case DecimationMethod.Max:
                    DecimateMax(input, output, decimationFactor, validator);
                    break;
                case DecimationMethod.Min:
                    DecimateMin(input, output, decimationFactor, validator);
                    break;
                case DecimationMethod.Average:
                    DecimateAvg(input, output, decimationFactor, units, validator);
                    break;
                case DecimationMethod.MinMax:
                    DecimateMinMax(input, output, decimationFactor, validator);
                    break;
                // Any value outside the four enum members gives an empty output, but the factor is
                // still returned.
                default:
                    output.Count = 0;
                    break;
            }

            return decimationFactor;
        }

        private static void DecimateMax(FloatArray input, FloatArray output, int decimationFactor, ValueValidationDelegate validator)
        {
            int toIndex = decimationFactor - 1;
            float valueCol = float.NegativeInfinity;
            int outFrom = 0;
            for (int i = 0; i < input.Count; i++)
            {
                float val = input[i];
                if (IsValueValid(val, validator))
                {
                    valueCol = Math.Max(valueCol, val);
                }

                // The block result is written at its last index, and the accumulator restarts at
                // negative infinity. A block whose points are all invalid therefore outputs
                // negative infinity.
                if ((i % decimationFactor) == toIndex)
                {
                    output[outFrom++] = valueCol;
                    valueCol = float.NegativeInfinity;
                }
            }
        }

        private static void DecimateMin(FloatArray input, FloatArray output, int decimationFactor, ValueValidationDelegate validator)
        {
            int toIndex = decimationFactor - 1;
            float valueCol = float.PositiveInfinity;
            int outFrom = 0;
            for (int i = 0; i < input.Count; i++)
            {
                float val = input[i];
                if (IsValueValid(val, validator))
                {
                    valueCol = Math.Min(valueCol, val);
                }

                // As in DecimateMax, a block with no valid points writes its starting value, here
                // positive infinity.
                if ((i % decimationFactor) == toIndex)
                {
                    output[outFrom++] = valueCol;
                    valueCol = float.PositiveInfinity;
                }
            }
        }

        private static void DecimateAvg(FloatArray input, FloatArray output, int decimationFactor, UnitsType units, ValueValidationDelegate validator)
        {
            int toIndex = decimationFactor - 1;
            double decimationDouble = decimationFactor;
            double dValue = 0;
            int outFrom = 0;
            float val;
            for (int i = 0; i < input.Count; i++)
            {
                // val keeps the raw float for validation, while d takes the same value widened to
                // double and may be replaced by its power.
                double d = val = input[i];
                if (IsValueValid(val, validator))
                {
                    // For logarithmic units each sample is converted to watts before summing, so
                    // the mean is taken over power and not over log values. For example, with
                    // factor 2, points of 1 W and 3 W average to 2 W.
                    if (IsLogUnits(units))
                    {
                        d = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(d), units, UnitsType.W);
                    }

                    dValue += d;
                }

                if ((i % decimationFactor) == toIndex)
                {
                    // The divisor is the full block size, which includes points skipped as
                    // invalid.
                    double avg = dValue / decimationDouble;
                    if (IsLogUnits(units))
                    {
                        // The power average is converted back into the caller's logarithmic units
                        // before it is stored.
                        avg = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(avg), UnitsType.W, units);
                    }

                    output[outFrom++] = (float)avg;
                    dValue = 0;
                }
            }
        }

        private static void DecimateMinMax(FloatArray input, FloatArray output, int decimationFactor, ValueValidationDelegate validator)
        {
            // increase the factor so that max and min will be both stored in the decimated array
            decimationFactor *= 2;
            int toIndex = decimationFactor - 1;
            float maxCol = float.NegativeInfinity;
            float minCol = float.PositiveInfinity;
            int outFrom = 0;
            float val;
            for (int i = 0; i < input.Count; i++)
            {
                val = input[i];
                if (IsValueValid(val, validator))
                {
                    maxCol = Math.Max(maxCol, val);
                    minCol = Math.Min(minCol, val);
                }

                // Each doubled block writes its max and then its min, so outputs alternate between
                // the two. For example, 1000 points at factor 4 form 125 blocks of 8, which fill
                // the 250 outputs set by Decimate.
                if ((i % decimationFactor) == toIndex)
                {
                    output[outFrom++] = maxCol;
                    output[outFrom++] = minCol;
                    maxCol = float.NegativeInfinity;
                    minCol = float.PositiveInfinity;
                }
            }
        }

        private static bool IsLogUnits(UnitsType units)
        {
            return UnitsTypeHelper.IsLogaramithic(units);
        }

        private static bool IsValueValid(float val, ValueValidationDelegate validator)
        {
            // A point counts only if it is not the WaveformPoint.InvalidValue marker, is not NaN,
            // and, when a validator is given, is accepted by it.
            return (val != WaveformPoint.InvalidValue) && !float.IsNaN(val) && ((validator == null) || validator(val));
        }
    }
}
