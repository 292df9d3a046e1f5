using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Provides support for computing trace math results
    /// </summary>
    public class SpectrumMathTrace : IDisposable
    {
        private ITraceParameters parameters;
        private IScalarResult m_max;
        private IScalarResult m_maxLocation;
        private double m_maxValue;
        private double m_maxLocationValue;
        private IScalarResult m_min;
        private IScalarResult m_minLocation;
        private double m_minValue;
        private double m_minLocationValue;
        private IScalarResult m_avg;
        private double m_avgValue;
        private IWaveformResult left;
        private IWaveformResult right;
        private IWaveformResult result;
        private ImplicitXSpectrumWaveform wfmResult;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private bool active = true;
        private bool m_tracePointOnlyWhenActive = true;
        private bool frozen = true;
        private bool enabled = true;

        /// <summary>
        /// Enumeration provides values for results of the ComputeMathResult method call
        /// </summary>
        public enum ComputeStatus
        {
            /// <summary>If frozen, no math computation is performed and this value is returned.</summary>
            Frozen,
            /// <summary>If the input data has different record lengths, no math is performed and this value is returned.</summary>
            CountMismatch,
            /// <summary>If the input data has different y-units, no math is performed and this value is returned.</summary>
            UnitsMismatch,
            /// <summary>
            /// If the left or right operands are not set, no math is performed and this value is returned.
            /// This value is also returned if Reset() has not been called.
            /// </summary>
            InvalidOperands,
            /// <summary>
            /// If the start and stop X values are not equal in the input waveforms, or the distance between the
            /// start and stop exceeds a certain threshold, no math is performed and this value is returned.
            /// </summary>
            XRangeMismatch,
            /// <summary>If the computation succeeds, this value is returned.</summary>
            Success,
            /// <summary>
            /// If the computation finishes but produces no meaningful results, this value is returned.
            /// This may occur if the input traces are the same length but their Y-Min or Y-Max fields are
            /// all InvalidPoint values (because, for instance, the RTSA FFT interface is not yet being called
            /// by measurement threads).
            /// </summary>
            NoResult,
            // Other names that callers use for the values above.
            NotCalculated = Frozen,
            MathOperandNotSelectedError = InvalidOperands,
            TruncatedTrace = CountMismatch,
            MathOperandOutOfDomainError = XRangeMismatch,
            UnableToCompute = XRangeMismatch,
            InvalidTrace = NoResult,
            DataIncomplete = NoResult,
        };

        /// <summary>
        /// Default constructor
        /// </summary>
        public SpectrumMathTrace()
        {
            // nothing to do
        }

        /// <summary>
        /// Dispose method. Releases the notification helper.
        /// </summary>
        public void Dispose()
        {
            helper.Dispose();
        }

        /// <summary>
        /// Resets the math trace computation system to initial state.
        /// You can use this method to clear out the existing value, reset the
        /// number of points in the computation, and clear some scalar trace point
        /// passthrough values.
        /// </summary>
        /// <param name="points">Number of points to reset with</param>
        public void Reset(int points)
        {
            // A new waveform is built on every reset, so any previous result and its point count
            // are discarded rather than resized.
            wfmResult = new ImplicitXSpectrumWaveform(points, false);
            wfmResult.YUnitsInternal = UnitsType.dBm;
            wfmResult.SetYUnits(UnitsType.dBm);
            wfmResult.SetCount(points);
            // The fresh waveform is invalidated before use, so nothing reads an uninitialised
            // trace before the first computation succeeds.
            SetResultInvalid();
            // Scalar outputs are reset only if their Setup methods have been called; unset ones
            // stay null and are skipped.
            if (m_max != null)
            {
                m_max.SetValue(ScalarResult.InvalidValue,
                    AcquisitionTimeSpan.InvalidTimeSpan, wfmResult.YUnits);
            }
            if (m_maxLocation != null)
            {
                m_maxLocation.SetValue(ScalarResult.InvalidValue,
                    AcquisitionTimeSpan.InvalidTimeSpan);
            }
            if (m_min != null)
            {
                m_min.SetValue(ScalarResult.InvalidValue,
                    AcquisitionTimeSpan.InvalidTimeSpan, wfmResult.YUnits);
            }
            if (m_minLocation != null)
            {
                m_minLocation.SetValue(ScalarResult.InvalidValue,
                    AcquisitionTimeSpan.InvalidTimeSpan);
            }
            if (m_avg != null)
            {
                m_avg.SetValue(ScalarResult.InvalidValue,
                    AcquisitionTimeSpan.InvalidTimeSpan, wfmResult.YUnits);
            }
        }

        /// <summary>
        /// Update the locally saved result with the given timeSpan.
        /// Also stores the expected value of the trace math computation (if any that have completed).
        /// </summary>
        /// <param name="timeSpan">TimeSpan of the result.</param>
        public void SetValue(AcquisitionTimeSpan timeSpan)
        {
            // Reset must have run for the waveform to be published; otherwise only the stored
            // trace point values are pushed.
            if (result != null && wfmResult != null)
            {
                result.SetValue(wfmResult, timeSpan);
            }
            SetTracePointValues(timeSpan);
        }

        /// <summary>
        /// Computes the math result, and sets the result value in this object.
        /// </summary>
        /// <param name="timeSpan">The TimeSpan value to add with the result.</param>
        /// <returns>Returns an appropriate value based on the outcome of the computation.</returns>
        public ComputeStatus ComputeMathResult(AcquisitionTimeSpan timeSpan)
        {
            return ComputeMathResult(timeSpan, true);
        }

        /// <summary>
        /// Computes the math result, but optionally sets the result value in this object.
        /// </summary>
        /// <param name="timeSpan">The TimeSpan value to add with the result.</param>
        /// <param name="setValue">If true, set the trace-math result value in this trace, otherwise
        /// just compute it and return.</param>
        /// <returns>Returns an appropriate value based on the outcome of the computation.</returns>
        public ComputeStatus ComputeMathResult(AcquisitionTimeSpan timeSpan, bool setValue)
        {
            // With setValue false nothing is computed or checked, yet Success is still returned.
            if (setValue == false)
            {
                return ComputeStatus.Success;
            }
            // A null waveform means Reset has not run since construction or since an operand
            // changed, because the operand setters clear it.
            if (wfmResult == null)
            {
                return ComputeStatus.InvalidOperands;
            }
            // The frozen check comes after the null check, so an unreset trace reports
            // InvalidOperands even while frozen.
            if (Frozen)
            {
                return ComputeStatus.Frozen;
            }
            if ((left == null) || (right == null))
            {
                SendInvalidResult();
                return ComputeStatus.InvalidOperands;
            }

            // Both casts assume the operand values implement IWaveformInternal; any other type
            // gives null and the Count access throws.
            IWaveformInternal lResult = left.GetValue() as IWaveformInternal;
            IWaveformInternal rResult = right.GetValue() as IWaveformInternal;
            if (lResult.Count != rResult.Count)
            {
                SendInvalidResult();
                return ComputeStatus.CountMismatch;
            }
            if (lResult.YUnits != rResult.YUnits)
            {
                SendInvalidResult();
                return ComputeStatus.UnitsMismatch;
            }
            double lStart, lStop, rStart, rStop;
            lResult.GetXRange(out lStart, out lStop);
            rResult.GetXRange(out rStart, out rStop);

            double xrange;
            double xSpan1 = lStop - lStart;
            double xSpan2 = rStop - rStart;
            // Spans are compared rather than endpoints, so traces that are offset in frequency but
            // equally wide can still be combined.
            if (RangesEqual(xSpan1, xSpan2, lResult.XIncrement, rResult.XIncrement, out xrange) == false)
            {
                SendInvalidResult();
                return ComputeStatus.XRangeMismatch;
            }

            // The output takes the operands' units, which match at this point; Reset set dBm only
            // as the default.
            wfmResult.YUnitsInternal = lResult.YUnits;
            wfmResult.SetYUnits(lResult.YUnits);

            int count = lResult.Count;
            double start = lStart;
            double stop = lStop;

            // override output
            int outputCount = count;

            // starting indexes of input waveforms
            int lIndex = 0;
            int rIndex = 0;

            // stopping indexes of input waveforms
            int lStopIndex = count - 1;
            int rStopIndex = count - 1;

            // When the starts differ, only the overlap of the two x ranges is used. The start
            // comes from the larger start value and the stop from the smaller stop value.
            if (lStart != rStart)
            {
                // start at larger x value
                if (lStart < rStart)
                {
                    start = rStart;
                    lIndex = lResult.GetIndexOfClosestPoint(start);
                    rIndex = 0;
                }
                else
                {
                    start = lStart;
                    lIndex = 0;
                    rIndex = rResult.GetIndexOfClosestPoint(start);
                }

                // stop at smaller x value
                if (lStop < rStop)
                {
                    stop = lStop;
                    lStopIndex = count - 1;
                    rStopIndex = rResult.GetIndexOfClosestPoint(stop);
                }
                else
                {
                    stop = rStop;
                    lStopIndex = lResult.GetIndexOfClosestPoint(stop);
                    rStopIndex = count - 1;
                }

                // Both input spans are capped at the shorter overlap so indexing stays in range
                // for both inputs. For example, rIndex 3 with rStopIndex 99, and lIndex 0 with
                // lStopIndex 97, give min(96, 97) + 1 = 97 points.
                outputCount = Math.Min(rStopIndex - rIndex, lStopIndex - lIndex) + 1;
                // The stop is scaled from the overlap span by the share of points kept. With
                // xrange 100, 97 of 100 points gives stop = start + 97.
                stop = start + (xrange * ((double)outputCount / count));
            }

            // A trace needs at least two points to define its x scaling, so fewer is reported as
            // NoResult.
            if (outputCount < 2)
            {
                SendInvalidResult();
                return ComputeStatus.NoResult;
            }

            wfmResult.SetCount(outputCount);
            wfmResult.SetXScaling(start, stop);

            int i;
            WaveformPoint tp;
            int ldsp = lIndex, rdsp = rIndex;
            tp = new WaveformPoint();
            for (i = 0; i < outputCount; i++)
            {
                // Both indexes advance together, so point i pairs left point lIndex + i with right
                // point rIndex + i.
                WaveformPoint lp = lResult[ldsp];  // point left
                WaveformPoint rp = rResult[rdsp];  // point right

                // Each point is the difference of the left and right values, in the same units. If
                // either side is invalid or NaN, the output point is invalid.
                bool lValid = (lp.yMaximum != WaveformPoint.InvalidValue && !Single.IsNaN(lp.yMaximum));
                bool rValid = (rp.yMaximum != WaveformPoint.InvalidValue && !Single.IsNaN(rp.yMaximum));
                tp.yMaximum = (lValid && rValid) ? (lp.yMaximum - rp.yMaximum) : WaveformPoint.InvalidValue;

                bool lValidInit = (lp.yMinimum != WaveformPoint.InvalidValue && !Single.IsNaN(lp.yMinimum));
                bool rValidInit = (rp.yMinimum != WaveformPoint.InvalidValue && !Single.IsNaN(rp.yMinimum));
                tp.yMinimum = (lValidInit && rValidInit) ? (lp.yMinimum - rp.yMinimum) : WaveformPoint.InvalidValue;

                // The x value is taken from the left trace even when the right trace's matching
                // point sits at a slightly different frequency.
                tp.x = lp.x;
                wfmResult.SetPoint(i, tp);

                ++ldsp;
                ++rdsp;
            }

            // Statistics must be computed before SetValue, because SetValue publishes the stored
            // max, min and average values.
            DoTracePointProcessing();
            SetValue(timeSpan);
            return ComputeStatus.Success;
        }

        /// <summary>
        /// The spans count as equal when they differ by no more than the smaller x increment. In
        /// that case the shorter span is returned in range.
        /// </summary>
        private bool RangesEqual(double rangeL, double rangeR, double? xIncrL, double? xIncrR, out double range)
        {
            bool equal = true;
            double diff = Math.Abs(rangeL - rangeR);
            range = rangeL;
            //if ranges aren't equal, but x increments are, we
            //can construct a range where the start and stop values aren't equal
            //However, we'll constrain the computation so that *at least* that one x increment is equal.
            //At the end of the computation, the final x range will be less than the span of the
            //original ranges provided. This is intentional.
            if (diff != 0.0)
            {
                // If either increment is unknown, spans that differ at all are treated as a
                // mismatch.
                bool incrMismatch = xIncrL.HasValue == false || xIncrR.HasValue == false;
                if (incrMismatch == false)
                {
                    double xIncrDiff = Math.Abs(Math.Min(xIncrL.Value, xIncrR.Value));
                    incrMismatch = diff > xIncrDiff;
                }
                if (incrMismatch)
                {
                    equal = false;
                }
                else
                {
                    // For example, spans of 100 and 99.5 with increments of 1 and 1 are within one
                    // increment, so the range becomes 99.5.
                    range = Math.Min(rangeL, rangeR);
                }
            }
            return equal;
        }

        /// <summary>
        /// Sets the result waveform
        /// </summary>
        public IWaveformResult Result
        {
            set
            {
                result = value;
            }
        }

        /// <summary>
        /// Sets the left operand result of the math computation
        /// </summary>
        public IWaveformResult LeftOperand
        {
            set
            {
                // Only a real change clears the result, which forces Reset to run again before the
                // next computation.
                if (left != value)
                {
                    left = value;
                    wfmResult = null;
                }
            }
        }

        /// <summary>
        /// Sets the right operand result of the math computation.
        /// </summary>
        public IWaveformResult RightOperand
        {
            set
            {
                if (right != value)
                {
                    right = value;
                    wfmResult = null;
                }
            }
        }

        /// <summary>
        /// Sets the trace parameters. 
        /// </summary>
        public ITraceParameters Parameters
        {
            // Each assignment adds handlers to the helper again, so it is meant to be set once.
            // The value must not be null.
            set
            {
                parameters = value;
                // The third argument to helper.Add presumably fires each handler once on
                // registration, seeding frozen, enabled and active.
                helper.Add(parameters.FreezeInView, OnFreezeChanged, true);
                helper.Add(parameters.Enable, OnEnableChanged, true);
                helper.Add(value.Active, OnActiveChanged, true);
                helper.Initialize();
            }
        }

        /// <summary>
        /// Returns true if the trace is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        /// <summary>
        /// Returns true if the trace is frozen.
        /// </summary>
        public bool Frozen
        {
            get
            {
                return frozen;
            }
        }

        /// <summary>
        /// Returns the number of points in the trace
        /// </summary>
        public int Count
        {
            get
            {
                if (wfmResult != null)
                {
                    return wfmResult.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Sets up the true max location processing give the max and maxLocation IScalarResult objects that will
        /// hold the result values.
        /// </summary>
        /// <param name="max">The object that stores the trace max</param>
        /// <param name="maxLocation">The object that stores the trace max location</param>
        public void SetupMaxLocation(IScalarResult max, IScalarResult maxLocation)
        {
            m_max = max;
            m_maxLocation = maxLocation;
        }

        /// <summary>
        /// Sets up the true min location processing give the min and minLocation IScalarResult objects that will
        /// hold the result values.
        /// </summary>
        /// <param name="min">The object that stores the trace min</param>
        /// <param name="minLocation">The object that stores the trace min location</param>
        public void SetupMinLocation(IScalarResult min, IScalarResult minLocation)
        {
            m_min = min;
            m_minLocation = minLocation;
        }

        /// <summary>
        /// Sets up the trace average processing given the avg IScalarResult object that will hold the average value.
        /// </summary>
        /// <param name="avg">The object that stores the trace average</param>
        public void SetupAverage(IScalarResult avg)
        {
            m_avg = avg;
        }


        /// <summary>
        /// true if trace point processing (i.e. min/max/etc detection) should only occur if the trace is active, false otherwise.
        /// </summary>
        public bool TracePointProcessingOnlyWhenActive
        {
            get
            {
                return m_tracePointOnlyWhenActive;
            }
            set
            {
                m_tracePointOnlyWhenActive = value;
            }
        }

        private void SetResultInvalid()
        {
            if (wfmResult != null)
            {
                wfmResult.Invalidate();
            }
        }

        private void SendInvalidResult()
        {
            SetResultInvalid();
            if (result != null && wfmResult != null)
            {
                result.Invalidate();
            }
        }

        private void OnFreezeChanged(object sender, EventArgs e)
        {
            frozen = parameters.FreezeInView.Value;
        }

        private void OnEnableChanged(object sender, EventArgs e)
        {
            enabled = parameters.Enable.Value;
        }

        private void OnActiveChanged(object sender, EventArgs e)
        {
            // On activation, the stored statistics are recomputed and republished with the last
            // result's time span, so they catch up on changes made while inactive.
            active = parameters.Active.Value;
            if (active)
            {
                DoTracePointProcessing();
                if (result != null)
                {
                    SetTracePointValues(result.TimeSpan);
                }
            }
        }
        //
        // ActiveChannelTracePointX methods
        //
        private void DoTracePointProcessing()
        {
            DoTracePointMinMaxProcessing();
            DoTracePointAvgProcessing();
        }

        private void DoTracePointMinMaxProcessing()
        {
            if ((m_min != null) || (m_max != null))
            {
                if (m_tracePointOnlyWhenActive == false || active)
                {
                    // Search writes directly into the stored fields, so the last values stay in
                    // place while processing is skipped.
                    Search(wfmResult, out m_maxValue, out m_maxLocationValue,
                        out m_minValue, out m_minLocationValue);
                }
            }
        }

        private void DoTracePointAvgProcessing()
        {
            if (m_avg != null)
            {
                if (m_tracePointOnlyWhenActive == false || active)
                {
                    m_avgValue = ComputeTraceAverage(wfmResult);
                }
            }
        }
        private void Search(IWaveform wfm, out double max, out double maxLocationSeconds,
            out double min, out double minLocationSeconds)
        {
            // If no point is valid, these values remain: max is MinValue and min is MaxValue.
            max = double.MinValue;
            maxLocationSeconds = double.MinValue;
            min = double.MaxValue;
            minLocationSeconds = double.MinValue;
            if (wfm != null)
            {
                int N = wfm.Count;
                if (N > 0)
                {
                    WaveformPoint p;
                    for (int i = 0; i < N; i++)
                    {
                        p = wfm[i];
                        // Only yMaximum is searched; yMinimum values do not affect the min or max
                        // results.
                        if ((p.yMaximum != WaveformPoint.InvalidValue) && (!Single.IsNaN(p.yMaximum)))
                        {
                            // Strict comparisons keep the first occurrence when several points
                            // share the same extreme value.
                            if (p.yMaximum < min)
                            {
                                min = p.yMaximum;
                                minLocationSeconds = p.x;
                            }
                            if (p.yMaximum > max)
                            {
                                max = p.yMaximum;
                                maxLocationSeconds = p.x;
                            }
                        }
                    }
                }
                else
                {
                    // A null waveform leaves the sentinel values above in place, while an empty
                    // waveform gives InvalidValue.
                    max = min = ScalarResult.InvalidValue;
                    maxLocationSeconds = minLocationSeconds = ScalarResult.InvalidValue;
                }
            }
        }

        private double ComputeTraceAverage(IWaveform wfm)
        {
            double avg = ScalarResult.InvalidValue;
            if (wfm != null)
            {
                int Number_of_Points = wfm.Count;

                if (Number_of_Points > 0)
                {
                    UnitsType wfm_units = (wfm as IWaveformInternal).YUnitsInternal;
                    WaveformPoint p;

                    double avg_local = ScalarResult.InvalidValue;

                    double sum = 0;
                    int valid = 0;
                    for (int i = 0; i < Number_of_Points; i++)
                    {
                        p = wfm[i];
                        if ((p.yMaximum != WaveformPoint.InvalidValue) && (!Single.IsNaN(p.yMaximum)))
                        {
                            // Power is averaged linearly in milliwatts, not in dB. For example, 0
                            // dBm and -10 dBm become 1 mW and 0.1 mW, whose mean of 0.55 mW is
                            // about -2.6 dBm.
                            sum += (double)AmplitudeConverter.convert(RSAMath.SafeConvert(p.yMaximum), wfm_units, UnitsType.W);
                            valid++;
                        }
                    }

                    if (valid > 0)
                    {
                        // The sum is divided by the total point count, not the valid count, so
                        // invalid points pull the average down.
                        avg_local = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(sum / Number_of_Points), UnitsType.W, wfm_units);
                    }

                    avg = avg_local;
                }
            }
            return avg;
        }

        private void SetTracePointValues(AcquisitionTimeSpan timeSpan)
        {
            if (wfmResult == null)
            {
                return;
            }
            // Values are published only when active, unless processing has been allowed while
            // inactive.
            if (!m_tracePointOnlyWhenActive || active)
            {
                if (m_max != null)
                {
                    m_max.SetValue(m_maxValue, timeSpan, wfmResult.YUnits);
                }
                if (m_maxLocation != null)
                {
                    m_maxLocation.SetValue(m_maxLocationValue, timeSpan);
                }
                if (m_min != null)
                {
                    m_min.SetValue(m_minValue, timeSpan, wfmResult.YUnits);
                }
                if (m_minLocation != null)
                {
                    m_minLocation.SetValue(m_minLocationValue, timeSpan);
                }
                if (m_avg != null)
                {
                    m_avg.SetValue(m_avgValue, timeSpan, wfmResult.YUnits);
                }
            }
        }
    }
}
