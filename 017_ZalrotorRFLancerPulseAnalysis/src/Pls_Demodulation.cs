/*
 * Part of a partial class that keeps pulse-demodulation state and turns per-pulse and pulse-train
 * figures into scalar and array results. Sample counts become seconds by measuring them from
 * m_analysisReferenceSamples and multiplying by m_sampleInterval. Per-pulse values are read at
 * fixed byte offsets from native records reached through unsafe pointers. Disposal follows the
 * standard pattern, in which only the disposing path does work.
 */
using System;
using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class Pls_Demodulation : IDisposable
    {
        private decimal m_sampleRate;
        /// <summary>
        /// Seconds per sample, used to turn a sample count into a time in both CalcPositionSeconds
        /// overloads.
        /// </summary>
        private double m_sampleInterval;
        /// <summary>
        /// Chooses which branch of n100percentRef supplies the 100 percent reference level.
        /// </summary>
        private PulseReferenceMode m_100percentRefMode;
        private int m_winStart;
        private int m_winLength;
        /// <summary>
        /// Absolute sample index that serves as time zero: it is subtracted from fragment offsets
        /// before they are scaled to seconds.
        /// </summary>
        private long m_analysisReferenceSamples;
        private int m_maxNumPulses;
        private bool m_analysisFinished;
        private bool m_disposed;
        private unsafe DSPL.PulseTrain* m_pDemod;
        private unsafe DSPL.SinglePulse* m_pResults;
        private unsafe DSPL.VecCplx32* m_cplxVector;

        /// <summary>
        /// Starts with the native pointers null and the sample rate zero.
        /// </summary>
        public unsafe Pls_Demodulation()
        {
            m_disposed = false;
            m_pDemod = null;
            m_cplxVector = null;
            m_sampleRate = 0m;
        }

        public int GetMinAnalysisWindowLength()
        {
            // Twice MinOffset is taken from a fixed 1024; for example, an offset of 12 gives 1000.
            return 1024 - MinOffset() * 2;
        }

        public void SetScalar(ref PulseScalarValue val, double newValue, UnitsType units, bool valid)
        {
            // The value is narrowed to float, and the valid flag passes through MapStatus with
            // false as its second argument.
            val.Set((float)newValue, units, MapStatus(valid, false));
        }

        public void SetScalar(ref PulseScalarValue val, double newValue, UnitsType units, DSPL.SinglePulseResultStateTag status)
        {
            val.Set((float)newValue, units, MapStatus(status, false));
        }

        public bool NotIncomplete(PulseValueStatus status)
        {
            // Returns true for any status other than the enum's zero value.
            return status != default(PulseValueStatus);
        }

        /// <summary>
        /// Fills the Min, Max and Avg slots for one result type, copies the FFT vector into its
        /// array result, and sets the spacing of that array's x-axis.
        /// </summary>
        private unsafe void SetStatisticsResults(IPulseTrainResultsInternal train, PulseResultType resultType, AcquisitionTimeSpan timeSpan, UnitsType scalarUnits, float minVal, float maxVal, float avgVal, DSPL.VecReal32* fftVector, int count, float avgRepRate)
        {
            SetScalarResult(train.GetResult(resultType, StatisticsType.Min), timeSpan, minVal, scalarUnits, count);
            SetScalarResult(train.GetResult(resultType, StatisticsType.Max), timeSpan, maxVal, scalarUnits, count);
            SetScalarResult(train.GetResult(resultType, StatisticsType.Avg), timeSpan, avgVal, scalarUnits, count);
            CopyFFTArrayResult(fftVector, train.GetArrayResult(resultType), count);
            if (avgRepRate > 0f)
            {
                // The x spacing is the repetition rate divided by the transform length; for
                // example, 1000 over 256 gives 3.90625 per bin.
                train.SetArrayResultXScaling(resultType, avgRepRate / (float)global::Module1.TransformLength((DSPL.SpectrumData*)fftVector));
            }
            else
            {
                // A rate of zero or less stores -1 instead of dividing.
                train.SetArrayResultXScaling(resultType, -1f);
            }
        }

        /// <summary>
        /// Same steps as SetStatisticsResults, but the ripple results are keyed by power units.
        /// </summary>
        private unsafe void SetStatisticsResultsRipple(IPulseTrainResultsInternal train, AcquisitionTimeSpan timeSpan, UnitsType scalarUnits, UnitsType powerUnits, float minVal, float maxVal, float avgVal, DSPL.VecReal32* fftVector, int count, float avgRepRate)
        {
            SetScalarResult(train.GetResultRipple(StatisticsType.Min, powerUnits), timeSpan, minVal, scalarUnits, count);
            SetScalarResult(train.GetResultRipple(StatisticsType.Max, powerUnits), timeSpan, maxVal, scalarUnits, count);
            SetScalarResult(train.GetResultRipple(StatisticsType.Avg, powerUnits), timeSpan, avgVal, scalarUnits, count);
            CopyFFTArrayResult(fftVector, train.GetArrayResultRipple(powerUnits), count);
            if (avgRepRate > 0f)
            {
                train.SetArrayResultXScalingRipple(powerUnits, avgRepRate / (float)global::Module1.TransformLength((DSPL.SpectrumData*)fftVector));
            }
            else
            {
                train.SetArrayResultXScalingRipple(powerUnits, -1f);
            }
        }

        private void SetScalarResult(IScalarResult result, AcquisitionTimeSpan timeSpan, float val, UnitsType units, int count)
        {
            // A count of zero or below invalidates the result instead of storing the value.
            if (count > 0)
            {
                result.SetValue(val, timeSpan, units);
            }
            else
            {
                result.Invalidate();
            }
        }

        private double CalcPositionSeconds(long fragmentOffset, int indexInFragment)
        {
            // Offsets are combined as long integers before scaling; for example, offset 5000,
            // reference 1000 and index 24 at 1e-8 s give 4024 × 1e-8 = 40.24 µs.
            return (fragmentOffset - m_analysisReferenceSamples + indexInFragment) * m_sampleInterval;
        }

        private unsafe double CalcPositionSeconds(long fragmentOffset, float x, int plsNo)
        {
            DSPL.SinglePulse* pulse = GetSglResults(plsNo);
            // The integer at byte offset 392 of the pulse record takes the place of the
            // in-fragment index.
            double seconds = (fragmentOffset - m_analysisReferenceSamples + *(int*)((byte*)pulse + 392)) * m_sampleInterval;
            // The fractional sample position x adds a sub-sample part to the time.
            seconds += x * m_sampleInterval;
            return seconds;
        }

        private unsafe float n100percentRef(Enum100percentRefPos pos, int plsNo)
        {
            DSPL.SinglePulse* pulse = GetSglResults(plsNo);
            // In the default mode, a zero flag byte at offset 400 yields NaN, and rise or fall
            // read floats at 448 or 456.
            if (m_100percentRefMode == default(PulseReferenceMode))
            {
                if (*((byte*)pulse + 400) == 0)
                {
                    return float.NaN;
                }
                if (pos == Enum100percentRefPos.Rise)
                {
                    return *(float*)((byte*)pulse + 448);
                }
                if (pos == Enum100percentRefPos.Fall)
                {
                    return *(float*)((byte*)pulse + 456);
                }
            }
            if (m_100percentRefMode == PulseReferenceMode.AVERAGE)
            {
                // AVERAGE mode needs the integer at offset 28 to equal 2 and returns one float, at
                // offset 32, for either edge.
                if (*(int*)((byte*)pulse + 28) != 2)
                {
                    return float.NaN;
                }
                if (pos == Enum100percentRefPos.Rise || pos == Enum100percentRefPos.Fall)
                {
                    return *(float*)((byte*)pulse + 32);
                }
            }
            // Any other combination of mode and position returns 0.
            return 0f;
        }

        protected virtual void Dispose(bool disposing)
        {
            // A call with disposing false does nothing.
            if (disposing)
            {
                vr();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Four members are aliases that share values with the first four, so they compare equal
        /// and cannot be separate switch cases.
        /// </summary>
        public enum NextFragmentStatus
        {
            InsufficientData = 0,
            MaxPulsesReached = 1,
            Continue = 2,
            Error = 3,
            CompleteNoMoreFragments = MaxPulsesReached,
            NormalNextFragment = Continue,
            NextFragmentReachedDataLimit = InsufficientData,
            NextFragmentReachedMemoryLimit = Error,
        }
    }
}
