using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// These are the functions that will be performed on multiple times traces to 
    /// form a final WaveformResult.
    /// Some can be applied to a single WaveformResult
    /// </summary>
    public class WaveformProcessing : IDisposable
    {
        #region Trace Point Variables
        // Results we need to update on trace point
        private IScalarResult m_max;                // Max trace value
        private IScalarResult m_maxLocation;        // Max trace value, units of seconds or Hz
        private double m_maxValue;                  // Max Value
        private double m_maxLocationValue;          // Max location of Value;
        private IScalarResult m_min;                // Min trace value
        private IScalarResult m_minLocation;        // Min trace value, units of seconds or Hz
        private double m_minValue;                  // Min value
        private double m_minLocationValue;          // Min location of value
        private IScalarResult m_avg;                // Average of trace, units of seconds or Hz
        private double m_avgValue;                  // Average value
        #endregion
        #region Member data
        private IWaveformResult result;  // Place where these results will get used
        private IEnumParameter<TraceProcessing> traceProcessingParameter;
        private TraceProcessing traceProcessing;
        private INumericParameter numberAveragesParameter;
        private IProcessedTraceParameters processedTraceParameters;
        private IWaveform waveform;
        /// <summary>
        /// This is a cache of waveform to save time by not doing a cast every time
        /// </summary>
        private ImplicitXWaveform implicitXWaveform;

        /// <summary>
        /// When set to true, only call tracepoint once for entire acquisition, after 
        /// resetting the display.
        /// </summary>
        private bool m_tracePointOnlyWhenActive = true;

        /// <summary>
        /// Some processing like average has a count
        /// </summary>
        private int numberAverages = 1;

        /// <summary>
        /// If this is off, it doesn't pay attention to anything
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// This is the true state of LancerConstants.ACTIVE from spectrum/spec. analysis
        /// </summary>
        private bool active = true;

        /// <summary>
        /// this is the state of fullResults of the last full frame processed
        /// </summary>
        private bool fullResultsComplete = false;

        /// <summary>
        /// algorithms for processing.  Setting on change
        /// </summary>
        private ITraceAlgorithm algorithm;
        #endregion
        /// <summary>
        /// Constructor of WaveformProcessing
        /// </summary>
        public WaveformProcessing()
        {
            // traceProcessing still has its default value and processedTraceParameters is null
            // here. The initial algorithm is therefore built with no parameters, with a count
            // target of 1 and counting off.
            this.algorithm = CreateAlgorithm(traceProcessing, this.processedTraceParameters);
        }

        /// <summary>
        /// Resets this waveform trace, and all the results it was attached to.
        /// </summary>
        public void ResetProcessing()
        {
            // Without a waveform nothing is reset, not even the algorithm or fullResultsComplete.
            if (this.waveform == null)
            {
                return;
            }
            this.waveform.Invalidate();

            if (algorithm != null)
            {
                algorithm.Reset();
            }
            if (result != null)
            {
                result.Invalidate();
            }
            if (m_max != null)
            {
                m_max.Invalidate();
            }
            if (m_maxLocation != null)
            {
                m_maxLocation.Invalidate();
            }
            if (this.m_min != null)
            {
                m_min.Invalidate();
            }
            if (this.m_minLocation != null)
            {
                m_minLocation.Invalidate();
            }
            if (m_avg != null)
            {
                m_avg.Invalidate();
            }

            // Cleared so FullResultsComplete stays false until the next AddTrace reports
            // completion.
            this.fullResultsComplete = false;
        }

        /// <summary>
        /// Setting the timespan should always set the value.  This is the common case
        /// </summary>
        public void SetValue(AcquisitionTimeSpan timeSpan)
        {
            SetValue(timeSpan, true);
        }

        /// <summary>
        /// Normally SetValue should set values for everything.
        /// In calling AddTrace, true fullResults should be passed down
        /// when we have fully common complete results.  However,
        /// functions like minTest can quit early and want to make
        /// sure the display isn't updated until full processing is
        /// complete.  
        /// </summary>
        public void SetValue(AcquisitionTimeSpan timeSpan, bool fullResult)
        {
            if (result != null)
            {
                result.SetValue(this.waveform, timeSpan, fullResult);
            }
            SetTracePointValues(timeSpan, fullResult);
        }

        /// <summary>
        /// When set, Max will provide the max of all the points as
        /// they're processed.  Call this once, before processing.
        /// 
        /// MaxLocation provides a smaeple indexof the result
        /// </summary>
        public void SetupMaxLocation(IScalarResult max, IScalarResult maxLocation)
        {
            this.m_max = max;
            this.m_maxLocation = maxLocation;
        }

        public void SetupMinLocation(IScalarResult min, IScalarResult minLocation)
        {
            this.m_min = min;
            this.m_minLocation = minLocation;
        }


        public void SetupAverage(IScalarResult avg)
        {
            this.m_avg = avg;
        }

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

        /// <summary>
        /// Count of internal waveform object points
        /// </summary>
        public int Count
        {
            get
            {
                return (this.waveform != null) ? waveform.Count : 0;
            }
        }

        public IWaveformResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
                // Throws if value is null. The waveform is taken from the result itself, so
                // processing writes straight into what the result displays.
                this.waveform = result.GetPrefilteredValue();
                // Null when the waveform is not implicit-X. The cast is cached because AddTrace
                // and Reset use it on every call.
                implicitXWaveform = this.waveform as ImplicitXWaveform;
            }
        }

        public TraceProcessing MultiTraceProcessing
        {
            get
            {
                return traceProcessing;
            }
            set
            {
                // The algorithm is only rebuilt on a real change, because rebuilding drops the
                // accumulated average or hold state.
                if (traceProcessing != value)
                {
                    traceProcessing = value;
                    this.algorithm = CreateAlgorithm(traceProcessing, this.processedTraceParameters);
                }
            }
        }

        public IEnumParameter<TraceProcessing> MultiTraceProcessingParameter
        {
            set
            {
                // Skipping an identical parameter avoids registering the same change handler
                // twice.
                if (this.traceProcessingParameter == value)
                {
                    return;
                }
                this.traceProcessingParameter = value;
                // Registered with false, so the handler is called by hand on the next line to take
                // the current value at once.
                helper.Add(value, OnMultiTraceProcesssingChanged, false);     // Need to watch for change
                OnMultiTraceProcesssingChanged(value, EventArgs.Empty); // call to set variables
            }
        }

        public INumericParameter NumberAveragesParameter
        {
            set
            {
                this.numberAveragesParameter = value;
                // Each assignment adds another watcher; no earlier registration is removed.
                helper.Add(value, OnNumberAveragesProcessedTracesChanged, false);     // Need to watch for change
                OnNumberAveragesProcessedTracesChanged(value, EventArgs.Empty);         // call to set variables
            }
        }

        public IProcessedTraceParameters ProcessedTraceParameters
        {
            set
            {
                this.processedTraceParameters = value;
                // The trace count is read from the processed-trace parameters themselves, which
                // overrides any NumberAveragesParameter set earlier.
                this.numberAveragesParameter = value.NumberOfProcessedTraces;
                helper.Add(value.NumberOfProcessedTraces, OnNumberAveragesProcessedTracesChanged, false);
                helper.Add(value.Enable, OnEnabledChanged, false);
                // ResetProcessing has no initial call, because a reset is only wanted when that
                // parameter changes.
                helper.Add(value.ResetProcessing, OnResetProcessingChanged, false);
                helper.Add(value.Active, OnActiveChanged, false); //trace point processing changed
                helper.Add(value.EnableCountedTraceProcessing, OnEnableCountChanged, false);

                OnNumberAveragesProcessedTracesChanged(value.NumberOfProcessedTraces, EventArgs.Empty);
                // The handlers run in this order so that enabled and active are set before
                // counting mode rebuilds the algorithm.
                OnEnabledChanged(value.Enable, EventArgs.Empty);
                OnActiveChanged(value.Active, EventArgs.Empty);
                OnEnableCountChanged(value.EnableCountedTraceProcessing, EventArgs.Empty);
            }
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
        }

        public int NumberAverages
        {
            get
            {
                return this.numberAverages;
            }
        }
        /// <summary>
        /// If we're averaging N times, the fullResultsComplete is false
        /// until the last acquisition.
        /// </summary>
        public bool FullResultsComplete
        {
            get { return fullResultsComplete; }
        }

        /// <summary>
        /// X Units are applied to all data points
        /// </summary>
        public UnitsType XUnits
        {
            get
            {
                return this.waveform != null ? waveform.XUnits : UnitsType.None;
            }
        }

        /// <summary>
        /// Y Units are applied to all data points.  dBm is 
        /// common, but UnitsType.W gets a little funky.
        /// Units are in Watts, not dBm at this point.  So now
        /// you have to do the dBm conversion for user
        /// </summary>
        public UnitsType YUnits
        {
            get
            {
                return this.waveform != null ? waveform.YUnits : UnitsType.None;
            }
        }

        /// <summary>
        /// MinMax is an optimization that collapses data in n bins to
        /// sets of min/max points
        /// </summary>
        public bool MinMax
        {
            set
            {
                if (this.waveform != null)
                {
                    this.waveform.SetMinMax(value);
                }
            }
        }

        /// <summary>
        /// Reset is the first function called when starting to process results.
        /// Later, give the waveform a known scale and data values.
        /// </summary>
        public void Reset(int points, double start, double stop)
        {
            // Requires Result to have been set first; waveform and implicitXWaveform are null
            // until then.
            waveform.SetCount(points);
            // implicitXWaveform is null when the prefiltered waveform is not an ImplicitXWaveform,
            // so every SetXScaling path needs that waveform type.
            implicitXWaveform.SetXScaling(start, stop);
            Initialize();
        }


        /// <summary>
        /// Reset is the first function called when starting to process results.
        /// Later, give the waveform a known scale and data values.
        /// </summary>
        public void Reset(int points, double start, double stop, UnitsType units)
        {
            waveform.SetCount(points);
            implicitXWaveform.SetXScaling(start, stop, units);
            Initialize();
        }

        /// <summary>
        /// This is the most common version of AddTrace, where you hand data over in a 
        /// FloatArray object.
        /// 
        /// TimeSpan needed for results processing, and offset tells this function where to
        /// add this trace.  This is the most common version of AddTrace.  
        /// </summary>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan)
        {
            AddTrace(trace, offset, timeSpan, 0.0, 1.0, true, true, false);
        }

        /// <summary>
        /// Add a trace can set the value of a result, or it can superimpose it on 
        /// other data.   In this case, by default, SetValue is called.
        /// </summary>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, bool setValue)
        {
            AddTrace(trace, offset, timeSpan, 0.0, 1.0, setValue, true, false);
        }

        /// <summary>
        /// You can process trace points without calling setValue.
        /// If false is passed into setValue, it still does fullResult processing
        /// so you need to follow this with a call to setValuue
        /// </summary>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, bool setValue, bool fullResult)
        {
            AddTrace(trace, offset, timeSpan, 0.0, 1.0, setValue, fullResult, false);
        }

        /// <summary>
        /// Used by subclasses like spectrumProcessing and combi
        /// Gives data processing a start and stop window, without changing the waveform
        /// values.
        /// </summary>
        public void SetXScaling(double start, double stop)
        {
            implicitXWaveform.SetXScaling(start, stop);
        }

        /// <summary>
        /// Used by subclasses like spectrumProcessing and combi
        /// Gives data processing a start and stop window, without changing the waveform
        /// values.
        /// </summary>
        public void SetXScaling(double start, double stop, UnitsType units)
        {
            implicitXWaveform.SetXScaling(start, stop, units);
        }

        /// <summary>
        /// This does not reset the Waveform, and it does
        /// not affect the Waveform's scale or units.
        /// </summary>
        public void Reset()
        {
            Initialize();
            if (this.result != null)
            {
                // An invalid time span publishes the cleared waveform without marking it as a full
                // result.
                this.result.SetValue(this.waveform, AcquisitionTimeSpan.InvalidTimeSpan);
            }
        }

        public void Reset(int points)
        {
            waveform.SetCount(points);
            Initialize();
        }

  

        /// <summary>
        /// Add a trace that uses implicit data in the waveform X scaling to set
        /// new scaling. In this case, by default, SetValue is called.
        /// </summary>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop)
        {
            AddTrace(trace, offset, timeSpan, start, stop, true, true, false);
        }

        /// <summary>
        /// Add a trace that uses implicit data in the waveform X scaling to set
        /// new scaling
        /// </summary>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool setValue)
        {
            AddTrace(trace, offset, timeSpan, start, stop, false, UnitsType.None, setValue, true, false);
        }

        /// <summary>
        /// You can process trace points without calling setValue.
        /// If false is passed into setValue, it still does fullResult processing
        /// so you need to follow this with a call to setValuue
        /// </summary>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool setValue, bool fullResult)
        {
            AddTrace(trace, offset, timeSpan, start, stop, false, UnitsType.None, setValue, fullResult, false);
        }

        /// <summary>
        /// You can process trace points without calling setValue.
        /// If false is passed into setValue, it still does fullResult processing
        /// so you need to follow this with a call to setValuue
        /// </summary>
        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool setValue, bool fullResult, bool notContiguous)
        {
            AddTrace(trace, offset, timeSpan, start, stop, false, UnitsType.None, setValue, fullResult, notContiguous);
        }

        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool resetXScaling, UnitsType units)
        {
            // resetXScaling and units are forwarded, so this overload rescales X when asked.
            AddTrace(trace, offset, timeSpan, start, stop, resetXScaling, units, true, true, false);
        }

        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool resetXScaling, UnitsType units, bool setValue)
        {
            AddTrace(trace, offset, timeSpan, start, stop, resetXScaling, units, setValue, true, false);
        }

        public void AddTrace(FloatArray trace, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool resetXScaling, UnitsType units, bool setValue, bool fullResult, bool notContiguous)
        {
            if (this.algorithm != null)
            {
                // In MinMax mode each displayed point uses two trace entries, so the spacing is
                // based on half the entry count.
                int tracePoints = waveform.MinMax ? trace.Count / 2 : trace.Count;
                // A single point gets zero spacing to avoid dividing by zero. For example, 101
                // points over 0 to 1000 Hz give 10 Hz per step.
                double increment = tracePoints == 1 ? 0 : (stop - start) / (tracePoints - 1);
                // The algorithm writes into the waveform before the scaling, readouts and
                // contiguity flag below, which all read the updated points.
                algorithm.AddTrace(trace, waveform, offset, start, increment);
                if (resetXScaling)
                {
                    implicitXWaveform.SetXScaling(start, stop, units);
                }
                DoTracePointProcessing();
                // Captured before SetValue so that an incomplete average or hold cycle holds back
                // the full-result flag passed on below.
                fullResultsComplete = algorithm.FullResultsComplete;
                if (notContiguous)
                {
                    // Mark a last point of block
                    int index = offset + tracePoints - 1;
                    WaveformPoint newPoint = waveform[index];
                    newPoint.LastOfContiguous = true;
                    waveform.SetPoint(index, newPoint);
                }
                if (setValue)
                {
                    // The display only sees a full result when the caller claims one and the
                    // algorithm has reached its target count.
                    SetValue(timeSpan, fullResult && fullResultsComplete);
                }
            }
        }

        /// <summary>
        /// A little common code for unit and x scale initialization may
        /// just be n (one) point 
        /// </summary>
        private void Initialize()
        {
            // We need to finish initialize, don't kill units by
            // setting without coercion.
            UnitsType yunits = ((IWaveformInternal)waveform).YUnitsInternal;
            waveform.SetYUnits(yunits);
            UnitsType xUnits = ((IWaveformInternal)waveform).XUnitsInternal;
            waveform.SetXUnits(xUnits);
            // Runs last so the algorithm and all readouts are cleared after the units are settled.
            this.ResetProcessing();

        }

        private void OnNumberAveragesProcessedTracesChanged(object sender, EventArgs e)
        {
            if (this.numberAveragesParameter != null)
            {
                this.numberAverages = (int)Math.Round(this.numberAveragesParameter.Value);
            }
            // Any change to count or counted mode rebuilds the algorithm, which restarts the count
            // from zero.
            algorithm = CreateAlgorithm(traceProcessing, processedTraceParameters);
        }

        private void OnMultiTraceProcesssingChanged(object sender, EventArgs e)
        {
            // Throws if traceProcessingParameter is null. The setter above always assigns it
            // before calling this handler.
            this.traceProcessing = this.traceProcessingParameter.Value;
            algorithm = CreateAlgorithm(traceProcessing, processedTraceParameters);
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // processedTraceParameters must already be set; only the ProcessedTraceParameters
            // setter registers this handler.
            this.enabled = this.processedTraceParameters.Enable.Value;
        }

        private void OnResetProcessingChanged(object sender, EventArgs e)
        {
            ResetProcessing();
        }

        private void OnActiveChanged(object sender, EventArgs e)
        {
            this.active = processedTraceParameters.Active.Value;
            // On becoming active, the readouts are recomputed from the waveform as it is now. This
            // covers traces that arrived while processing was gated off.
            if (active)
            {
                DoTracePointProcessing();
                if (result != null)
                {
                    // Not sure it's always safe to assume full results
                    // were complete when switching to active mode
                    SetTracePointValues(result.TimeSpan, true);
                }
            }
        }

        private void OnEnableCountChanged(object sender, EventArgs e)
        {
            algorithm = CreateAlgorithm(traceProcessing, processedTraceParameters);
        }

        /// <summary>
        /// Perform trace point processing
        /// </summary>
        private void DoTracePointProcessing()
        {
            DoTracePointMinMaxProcessing();

            DoTracePointAvgProcessing();
        }

        /// <summary>
        /// If they've asked for MinMax processing, fill that out in trace point
        /// </summary>
        private void DoTracePointMinMaxProcessing()
        {
            if (m_min != null || m_max != null)
            {
                // With the gate on, the readouts keep their previous values while inactive.
                if (!m_tracePointOnlyWhenActive || active)
                {
                    Search(this.waveform, out m_maxValue, out m_maxLocationValue, out m_minValue, out m_minLocationValue);
                }
            }
        }

        /// <summary>
        /// If they've asked for average processing, fill that out in trace point
        /// </summary>
        private void DoTracePointAvgProcessing()
        {
            if (this.m_avg != null)
            {
                if (!m_tracePointOnlyWhenActive || active)
                {
                    m_avgValue = ComputeTraceAverage(this.waveform);
                }
            }
        }

        /// <summary>
        /// Find the max, and min of an arrya of floats
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="max"></param>
        /// <param name="maxLocation"></param>
        /// <param name="min"></param>
        /// <param name="minLocation"></param>
        private void Search(IWaveform wfm, out double max, out double maxLocationSeconds, out double min, out double minLocationSeconds)
        {
            // The sentinels remain when the waveform has points but none is valid. In that case
            // MinValue and MaxValue are published as the readings.
            max = double.MinValue;
            maxLocationSeconds = double.MinValue;
            min = double.MaxValue;
            minLocationSeconds = double.MinValue;

            if (wfm != null)
            {
                int len;
                WaveformPoint pt;

                len = wfm.Count;
                if (len > 0)
                {
                    for (int i = 0; i < len; i++)
                    {
                        pt = wfm[i];
                        // Only yMaximum is searched, so in MinMax mode the minimum readout is the
                        // lowest of the per-point maxima.
                        if (pt.yMaximum != WaveformPoint.InvalidValue && !float.IsNaN(pt.yMaximum))
                        {
                            if (pt.yMaximum < min)
                            {
                                min = pt.yMaximum;
                                // The location is the point's x value, in seconds or Hz depending
                                // on the waveform's X units.
                                minLocationSeconds = pt.x;
                            }

                            if (pt.yMaximum > max)
                            {
                                max = pt.yMaximum;
                                maxLocationSeconds = pt.x;
                            }
                        }
                    }
                }
                else
                {
                    // An empty waveform reports invalid values rather than the search sentinels.
                    min = max = ScalarResult.InvalidValue;
                    minLocationSeconds = maxLocationSeconds = ScalarResult.InvalidValue;
                }
            }
        }

        /// <summary>
        /// Compute the sum avg value
        /// </summary>
        private double ComputeTraceAverage(IWaveform wfm)
        {
            double avg = ScalarResult.InvalidValue;
            if (wfm != null)
            {
                int len = wfm.Count;
                if (len > 0)
                {
                    UnitsType yunits = ((IWaveformInternal) wfm).YUnitsInternal;
                    WaveformPoint pt;
                    double sum = 0.0;
                    int usedCount = 0;
                    for (int i = 0; i < len; i++)
                    {
                        pt = wfm[i];
                        if (pt.yMaximum != WaveformPoint.InvalidValue && !float.IsNaN(pt.yMaximum))
                        {
                            // Averaging is done in linear power. For example, -10 dBm and -20 dBm
                            // average to 0.055 mW, which is about -12.6 dBm, not -15 dBm.
                            sum += (double)AmplitudeConverter.convert(RSAMath.SafeConvert(pt.yMaximum), yunits, UnitsType.W);
                            usedCount++;
                        }
                    }
                    // When every point is invalid the result stays ScalarResult.InvalidValue, with
                    // no divide by zero.
                    if (0 < usedCount) // not all of data is invalid
                    {
                        avg = (double)AmplitudeConverter.convert((RSAMath.SafeConvert(sum / usedCount)), UnitsType.W, yunits);
                    }
                }
            }
            return avg;
        }

        /// <summary>
        /// Set the trace point values in the results from 
        /// the waveform processing above
        /// </summary>
        private void SetTracePointValues(AcquisitionTimeSpan timeSpan, bool fullResult)
        {
            if (this.waveform == null)
            {
                return;
            }

            // Readouts are only pushed while active, unless gating is turned off.
            if (!m_tracePointOnlyWhenActive || active)
            {
                if (m_max != null)
                {
                    this.m_max.SetValue(this.m_maxValue, timeSpan, this.waveform.YUnits, fullResult);
                }

                if (this.m_maxLocation != null)
                {
                    this.m_maxLocation.SetValue(this.m_maxLocationValue, timeSpan, fullResult);
                }

                if (this.m_min != null)
                {
                    this.m_min.SetValue(this.m_minValue, timeSpan, this.waveform.YUnits, fullResult);
                }

                if (this.m_minLocation != null)
                {
                    this.m_minLocation.SetValue(this.m_minLocationValue, timeSpan, fullResult);
                }

                if (this.m_avg != null)
                {
                    m_avg.SetValue(m_avgValue, timeSpan, this.waveform.YUnits, fullResult);
                }
            }
        }

        /// <summary>
        /// Create a TraceAlgorithm for multiple trace processing
        /// </summary>
        private ITraceAlgorithm CreateAlgorithm(TraceProcessing processing, IProcessedTraceParameters parameters)
        {
            ITraceAlgorithm t = null;
            switch (processing)
            {
                case TraceProcessing.None:
                    t = new NormalTrace(parameters);
                    break;
                case TraceProcessing.Average:
                    t = new AverageTrace(parameters);
                    break;
                case TraceProcessing.MaxHold:
                    t = new MaxHoldTrace(parameters);
                    break;
                case TraceProcessing.MinHold:
                    t = new MinHoldTrace(parameters);
                    break;
                case TraceProcessing.fcAverageRepetitive:
                    t = new AverageTrace(parameters) { Repeat = true };
                    break;
                case TraceProcessing.Hold:
                    t = new HoldTrace(this.waveform);
                    break;
                // An unknown mode gives a null algorithm, and AddTrace then ignores every trace.
                default:
                    t = null;
                    break;
            }
            return t;
        }

        public virtual void Dispose()
        {
            // Unregisters every parameter watcher added through helper.
            this.helper.Dispose();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so helper exists before any property
        /// setter can use it.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        #region Inner classes
        /// <summary>
        /// This is the interface to the Algorithms for multi trace processing
        /// </summary>
        private interface ITraceAlgorithm
        {
            /// <summary>
            /// Called when start of processing
            /// </summary>
            void Reset();

            /// <summary>
            /// Called for each packet that comes in
            /// It's up to the algorithm to know how many times it's been
            /// called. 
            /// </summary>
            void AddTrace(FloatArray trace, IWaveform wfm, int offset, double start, double increment);

            /// <summary>
            /// If we're averaging, need to know when processing is complete
            /// </summary>
            bool FullResultsComplete { get; }
        };

        /// <summary>
        /// In Normal Trace Mode, don't send waveform messages, but
        /// it does include Max/Min
        /// </summary>
        private class NormalTrace : ITraceAlgorithm
        {
            public NormalTrace(IProcessedTraceParameters parameters)
            {
            }

            public void Reset()
            {
                // No state to reset
            }

            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment)
            {
                try
                {
                    WaveformPoint newPoint;
                    // Reused for every sample. SetPoint receives each value before the next
                    // iteration overwrites its fields.
                    newPoint = new WaveformPoint();
                    bool minmax = waveform.MinMax;
                    for (int i = 0; i < trace.Count; i++)
                    {
                        // In MinMax mode the trace holds max/min pairs. Trace entries 0,1 → point
                        // 0, entries 2,3 → point 1, and so on.
                        int pt = (minmax) ? i / 2 : i;
                        newPoint.x = start + increment * pt;
                        int index = pt + offset;
                        newPoint.yMaximum = trace[i];
                        // The pre-increment consumes the paired minimum, so the loop steps two
                        // entries per point in MinMax mode. A trace with an odd count reads past
                        // its end here, and the catch below swallows that.
                        newPoint.yMinimum = minmax ? trace[++i] : newPoint.yMaximum;
                        waveform.SetPoint(index, newPoint);
                    }
                }
                catch (Exception e)
                {
                    string s = e.Message;
                }
            }

            public bool FullResultsComplete
            {
                get
                {
                    return true;
                }
            }
        };

        /// <summary>
        /// Base class for the different kinds of averaging we do
        /// </summary>
        private abstract class ProcessedTraceBase
        {
            private IProcessedTraceParameters parameters;

            /// <summary>
            /// This is a sentinel, to see if the sequence number is fresh or old
            /// After a soft reset, it needs a special condition to accept a sequence zero again
            /// </summary>
            private const int firstSegmentOffsetReset = int.MinValue;

            /// <summary>
            /// Count of the number of averages processed
            /// </summary>
            private int countCurrent = 0;

            /// <summary>
            /// For perf reasons, I think I need a target. There's no notification to turn this
            /// on and off on the fly......
            /// </summary>
            private int countTarget = 0;

            /// <summary>
            /// We want this set at the start.   In Ah and Bh mode it's too late 
            /// to set if you aren't using counted trace processing
            /// </summary>
            private bool countEnabled = false;

            /// <summary>
            /// Sequence number of first segment in averaging cycle
            /// Initialized to a special value to allow a sequence number of zero to
            /// be accepted the first time
            /// </summary>
            private int firstSegmentOffset = int.MinValue;

            /// <summary>
            /// Set for a repetitive average, whose count starts over once it reaches its target
            /// </summary>
            public bool Repeat = false;

            /// <summary>
            /// constructor of ProcessedTraceBase
            /// </summary>
            protected ProcessedTraceBase(IProcessedTraceParameters parameters)
            {
                this.parameters = parameters;
                // These settings are read only here; a change of count or mode takes effect
                // because the owner builds a new algorithm.
                if (parameters != null)
                {
                    countEnabled = parameters.EnableCountedTraceProcessing.Value;
                    // The count is rounded from a numeric parameter. Zero or negative values are
                    // raised to 1 below.
                    countTarget = (int)Math.Round(parameters.NumberOfProcessedTraces.Value);
                }
                if (countTarget <= 0)
                {
                    countTarget = 1;
                }
                Reset();
            }



            /// <summary>
            /// Called only when user says Reset, and start of averages
            /// </summary>
            public void Reset()
            {
                countCurrent = 0;
                firstSegmentOffset = firstSegmentOffsetReset;
            }
            /// <summary>
            /// If any of the derived classes need to know if we're at target...
            /// </summary>
            public bool FullResultsComplete
            {
                get
                {
                    // With counting off the result is always complete. With counting on it is
                    // complete once countTarget cycles have been seen.
                    return (!countEnabled || countCurrent >= countTarget);
                }
            }

            /// <summary>
            /// This function is really a record keeper, to recognize
            /// new acquisition cycles, and to update notifications
            /// that already have the current averaging / trace number
            /// </summary>
            /// <returns>Returns the current trace count</returns>
            protected int AddTraceBase(int offset)
            {
                // Look for start of a new acquisition cycle
                if (firstSegmentOffset == firstSegmentOffsetReset)
                {
                    // The offset of the first segment after a reset defines where each cycle
                    // begins.
                    firstSegmentOffset = offset;    // Set offset of first segment
                }
                // A repeating count starts over on the cycle after the one that reached the target.
                if (Repeat && countCurrent >= countTarget && offset == firstSegmentOffset)
                {
                    countCurrent = 0;
                }
                int ret = countCurrent;
                // Without counting the count keeps growing until int.MaxValue. With counting it
                // stops at the target, so later cycles reuse the same count.
                int max = countEnabled ? countTarget : int.MaxValue;
                // The count advances only when the cycle-start segment arrives again. The other
                // segments of a multi-segment trace share that cycle's count.
                if (countCurrent < max
                     && offset == firstSegmentOffset) // End of cycle when segments wrap to zero
                {
                    ret = ++countCurrent;
                }

                if (parameters != null)
                {
                    if (countEnabled)
                    {
                        parameters.CurrentProcessedTraceNumber.Value = ret;
                    }
                    else
                    {
                        // With counting off the trace number is reported as 0.
                        parameters.CurrentProcessedTraceNumber.Value = 0;
                    }
                }
                return ret;
            }
        }


        /// <summary>
        /// In average mode, we need to average traces.  We remember how many
        /// traces to average before sending the waveform response
        /// </summary>
        private class AverageTrace : ProcessedTraceBase, ITraceAlgorithm
        {
            public AverageTrace(IProcessedTraceParameters parameters)
                : base(parameters)
            {

            }

            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment)
            {
                // The count returned here is the weight n of the running average. Once the target
                // is reached it stops rising, so later traces are weighted 1/target, like an
                // exponential average.
                int avgCount = AddTraceBase(offset);

                WaveformPoint newPoint;
                newPoint = new WaveformPoint();
                bool minmax = waveform.MinMax;
                UnitsType unit = ((IWaveformInternal)waveform).YUnitsInternal;
                for (int i = 0; i < trace.Count; i++)
                {
                    int pt = (minmax) ? i / 2 : i;
                    newPoint.x = start + increment * pt;
                    int index = pt + offset;
                    WaveformPoint avgPoint = waveform[index];
                    float yInput;
                    // The input value is kept in yInput so that, outside MinMax mode, the minimum
                    // channel averages the same sample.
                    newPoint.yMaximum = AddToRunningAverage(yInput = trace[i], avgPoint.yMaximum, avgCount, unit);
                    newPoint.yMinimum = AddToRunningAverage(minmax ? trace[++i] : yInput, avgPoint.yMinimum, avgCount, unit);
                    waveform.SetPoint(index, newPoint);
                }
            }

            private float AddToRunningAverage(float yInput, float yAverage, int n, UnitsType units)
            {
                // An invalid input leaves the stored average unchanged.
                if (yInput == WaveformPoint.InvalidValue || float.IsNaN(yInput))
                {
                    return yAverage;
                }

                // The first valid input seeds the average directly, whatever n is.
                if (yAverage == WaveformPoint.InvalidValue || float.IsNaN(yAverage))
                {
                    return yInput;
                }

                float ret;
                if (AmplitudeConverter.SupportsUnits(units))
                {
                    double dinput = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(yInput), units, UnitsType.W);
                    double davg = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(yAverage), units, UnitsType.W);
                    // Running mean in watts: new = (x + (n-1)·avg)/n. For example, with n = 3, avg
                    // 3 mW and input 6 mW, the result is (6 + 2·3)/3 = 4 mW.
                    decimal dresult = RSAMath.SafeConvert((dinput + (n - 1) * davg) / n);
                    ret = (float)AmplitudeConverter.convert(dresult, UnitsType.W, units);
                }
                else
                {
                    // For units the converter cannot handle, the values are averaged as they are.
                    ret = (yInput + (n - 1) * yAverage) / n;
                }

                return ret;
            }
        };


        /// <summary>
        /// In Hold mode, the trace shown when hold was chosen is kept.  Only points
        /// that hold nothing (none shown yet, or a new point count) take the current data
        /// </summary>
        private class HoldTrace : ITraceAlgorithm
        {
            private WaveformPoint[] held;

            public HoldTrace(IWaveform waveform)
            {
                Take(waveform);
            }

            private void Take(IWaveform waveform)
            {
                held = new WaveformPoint[(waveform != null) ? waveform.Count : 0];
                for (int i = 0; i < held.Length; i++)
                {
                    held[i] = waveform[i];
                }
            }

            public void Reset()
            {
                // The held trace stays
            }

            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment)
            {
                if (held.Length != waveform.Count)
                {
                    Take(waveform);
                }
                bool minmax = waveform.MinMax;
                for (int i = 0; i < trace.Count; i++)
                {
                    int pt = (minmax) ? i / 2 : i;
                    int index = pt + offset;
                    if (!held[index].IsValid)
                    {
                        held[index] = new WaveformPoint(start + increment * pt, trace[i], minmax ? trace[i + 1] : trace[i]);
                    }
                    i += (minmax) ? 1 : 0;
                    waveform.SetPoint(index, held[index]);
                }
            }

            public bool FullResultsComplete
            {
                get
                {
                    return true;
                }
            }
        };

        /// <summary>
        /// In MaxHold mode, Maximum trace is remembered, and only 
        /// sent if it is larger than the last one seen
        /// </summary>
        private class MaxHoldTrace : ProcessedTraceBase, ITraceAlgorithm
        {
            public MaxHoldTrace(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment)
            {
                AddTraceBase(offset);

                WaveformPoint newPoint;
                newPoint = new WaveformPoint();
                for (int i = 0; i < trace.Count; i++)
                {
                    // There is no MinMax pairing here; each trace entry is treated as one point
                    // and written to both yMaximum and yMinimum.
                    int index = i + offset;
                    WaveformPoint currentPoint = waveform[index];
                    float v = trace[i];
                    if (v == WaveformPoint.InvalidValue || float.IsNaN(v))
                    {
                        // An invalid input keeps the held value, which may itself still be
                        // invalid.
                        v = currentPoint.yMaximum;
                    }
                    else if (currentPoint.yMaximum != WaveformPoint.InvalidValue && !float.IsNaN(currentPoint.yMaximum))
                    {
                        v = Math.Max(currentPoint.yMaximum, v);
                    }

                    newPoint.x = start + i * increment;
                    newPoint.yMaximum = newPoint.yMinimum = v;
                    waveform.SetPoint(index, newPoint);
                }
            }
        };

        /// <summary>
        /// In MinHold mode, minimum trace is remembered, and only 
        /// sent if it is smaller than the last one seen
        /// </summary>
        private class MinHoldTrace : ProcessedTraceBase, ITraceAlgorithm
        {
            public MinHoldTrace(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            public void AddTrace(FloatArray trace, IWaveform waveform, int offset, double start, double increment)
            {
                AddTraceBase(offset);

                WaveformPoint newPoint;
                newPoint = new WaveformPoint();
                for (int i = 0; i < trace.Count; i++)
                {
                    int index = i + offset;
                    WaveformPoint currentPoint = waveform[index];
                    float v = trace[i];
                    if (v == WaveformPoint.InvalidValue || float.IsNaN(v))
                    {
                        // An invalid input keeps the held minimum.
                        v = currentPoint.yMinimum;
                    }
                    else if (currentPoint.yMaximum != WaveformPoint.InvalidValue && !float.IsNaN(currentPoint.yMaximum))
                    {
                        v = Math.Min(currentPoint.yMinimum, v);
                    }

                    newPoint.x = start + i * increment;
                    newPoint.yMaximum = newPoint.yMinimum = v;
                    waveform.SetPoint(index, newPoint);
                }
            }
        };
        #endregion
    };


    /// <summary>
    /// A Trace that goes through a lot of implementations of IResult
    /// for Spectrum and Demod
    /// </summary>
    public class SpectrumTrace : WaveformProcessing, IImplicitFrequencySpectrumTrace, IExplicitFrequencySpectrumTrace, ISpectrumTrace
    {
        private IProcessedTraceParameters parameters;
        private TraceDetection detection = TraceDetection.PositivePeak;

        /// <summary>
        /// Constructor of SpectrumTrace
        /// </summary>
        public SpectrumTrace()
            : base()
        {

        }


        public IProcessedTraceParameters Parameters
        {
            set
            {
                this.parameters = value;
                // The field and the base setter both hold the same parameters object. The base
                // setter registers the change handlers.
                this.ProcessedTraceParameters = value;
            }
        }

        /// <summary>
        /// Gets or sets TraceDetection
        /// </summary>
        public TraceDetection Detection
        {
            get
            {
                return detection;
            }
            set
            {
                detection = value;
            }
        }

        /// <summary>
        /// Add a trace from the spectrum/specanalysis view, 
        /// fullResult set to off.  This just
        /// calls the generic WaveformProcessing functions
        /// </summary>
        public void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled, bool fullResult)
        {
            AddTrace(spectrum, offset, timeSpan, enabled, fullResult);
        }

        /// <summary>
        /// Add a trace from the old callers (spectrum/specanalysis views, DC tuning)
        /// which don't have the fullResult concept
        /// just calls AddTrace in waveformProcessing and sets fullResult to true.
        /// </summary>
        public void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled)
        {
            // The bool goes to setValue. The result is still published with fullResult set to
            // true.
            AddTrace(spectrum, offset, timeSpan, enabled);
        }

        /// <summary>
        /// Add a trace from the view name spectrum or spectrum analysis, 
        /// which will set fullResult true
        /// </summary>
        public void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan)
        {
            AddTrace(spectrum, offset, timeSpan);
        }

        /// <summary>
        /// Add a trace from the demod view
        /// </summary>
        public void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool fullResult)
        {
            // Always publishes the value, and the full result only counts when the algorithm's
            // cycle is also complete.
            AddTrace(spectrum, offset, timeSpan, start, stop, true, fullResult);
        }

        /// <summary>
        /// Add a trace from the old callers (IOTrending plugin) which didn't want to do fullResults
        /// Just calls generic AddTrace
        /// </summary>
        public void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop)
        {
            AddTrace(spectrum, offset, timeSpan, start, stop);
        }

        /// <summary>
        /// For AM/FM processing to keep discontiguous blocks independently processed, you 
        /// can set notContiguous True to break those regions up.
        /// </summary>
        public void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop, bool fullResults, bool notContiguous)
        {
            AddTrace(spectrum, offset, timeSpan, start, stop, true, fullResults, notContiguous);
        }

    }
}
