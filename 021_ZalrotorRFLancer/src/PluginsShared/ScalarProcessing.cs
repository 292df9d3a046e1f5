using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Processing for <see cref="IScalarResult"/> objects.
    /// </summary>
    public class ScalarProcessing : IDisposable
    {
        #region Private Algorithm Classes

        /// <summary>
        /// Strategy for folding one new value into a running scalar. A call to Reset starts the
        /// count again.
        /// </summary>
        private interface IScalarAlgorithm
        {
            void Reset();

            void Add(double input, ref double running, UnitsType units);

            bool FullResultsComplete { get; }
        }

        private class NormalScalar : IScalarAlgorithm
        {
            public NormalScalar(IProcessedTraceParameters parameters)
            {
            }

            public void Reset()
            {
            }

            public void Add(double input, ref double running, UnitsType units)
            {
                // Normal mode replaces the running value every time, including with invalid or NaN
                // input.
                running = input;
            }

            public bool FullResultsComplete
            {
                get
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// This counts the contributions toward the target number of traces. Counting stops at the
        /// target, and the current number is published to the parameters.
        /// </summary>
        private abstract class ProcessedTraceBase
        {
            private IProcessedTraceParameters parameters;
            private int countCurrent;
            private int countTarget;
            private bool countEnabled;

            protected ProcessedTraceBase(IProcessedTraceParameters parameters)
            {
                this.parameters = parameters;

                if (parameters != null)
                {
                    countEnabled = parameters.EnableCountedTraceProcessing.Value;
                    countTarget = (int)Math.Round(parameters.NumberOfProcessedTraces.Value);
                }

                // A missing, zero or negative target is treated as 1, so completion can always be
                // reached.
                if (countTarget <= 0)
                {
                    countTarget = 1;
                }

                Reset();
            }

            public void Reset()
            {
                countCurrent = 0;
            }

            public bool FullResultsComplete
            {
                get
                {
                    // With counting disabled, the result is always reported as complete.
                    return !countEnabled || countCurrent >= countTarget;
                }
            }

            protected int AddBase()
            {
                int j = countCurrent;

                // Once the target is reached, n stays at the target, so the average becomes a
                // moving weighted average. For example, with target 4, each new input then weighs
                // 1/4. Without counting n keeps growing, as for traces.
                if (countCurrent < (countEnabled ? countTarget : int.MaxValue))
                {
                    j = ++countCurrent;
                }

                if (parameters != null)
                {
                    parameters.CurrentProcessedTraceNumber.Value = countEnabled ? j : 0;
                }

                return j;
            }
        }

        private class AverageScalar : ProcessedTraceBase, IScalarAlgorithm
        {
            public AverageScalar(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            public void Add(double input, ref double running, UnitsType units)
            {
                int n = this.AddBase();
                running = this.AddToRunningAverage(input, running, n, units);
            }

            private double AddToRunningAverage(double input, double average, int n, UnitsType units)
            {
                // An invalid input leaves the average unchanged. The first valid value after a
                // reset seeds the average directly.
                if (input == ScalarResult.InvalidValue || double.IsNaN(input))
                {
                    return average;
                }
                else if (average == ScalarResult.InvalidValue || double.IsNaN(average))
                {
                    return input;
                }

                double value;
                // Averaging happens in watts, then the result is converted back. For example,
                // averaging -10 dBm and -20 dBm with n = 2 gives 0.055 mW, which is about -12.6
                // dBm, not -15 dBm.
                if (AmplitudeConverter.SupportsUnits(units))
                {
                    double p = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(input), units, UnitsType.W);
                    double pAverage = (double)AmplitudeConverter.convert(RSAMath.SafeConvert(average), units, UnitsType.W);
                    decimal newAverage = RSAMath.SafeConvert((p + ((n - 1) * pAverage)) / n);
                    value = (double)AmplitudeConverter.convert(newAverage, UnitsType.W, units);
                }
                else
                {
                    // Units with no power conversion are averaged linearly: (input + (n-1)*avg)/n.
                    value = ((input + ((n - 1) * average)) / n);
                }

                return value;
            }
        }

        private class MaxHoldScalar : ProcessedTraceBase, IScalarAlgorithm
        {
            public MaxHoldScalar(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            public void Add(double input, ref double running, UnitsType units)
            {
                AddBase();
                double newVal = input;

                // An invalid input keeps the held value, and a valid one replaces an invalid held
                // value.
                if (input == ScalarResult.InvalidValue || double.IsNaN(input))
                {
                    newVal = running;
                }
                else
                {
                    if (running != ScalarResult.InvalidValue && !double.IsNaN(running))
                    {
                        newVal = Math.Max(running, newVal);
                    }
                }

                running = newVal;
            }
        }

        private class MinHoldScalar : ProcessedTraceBase, IScalarAlgorithm
        {
            public MinHoldScalar(IProcessedTraceParameters parameters)
                : base(parameters)
            {
            }

            public void Add(double input, ref double running, UnitsType units)
            {
                AddBase();
                double newVal = input;

                if (input == ScalarResult.InvalidValue || double.IsNaN(input))
                {
                    newVal = running;
                }
                else
                {
                    if (running != ScalarResult.InvalidValue && !double.IsNaN(running))
                    {
                        newVal = Math.Min(running, newVal);
                    }
                }

                running = newVal;
            }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="ScalarProcessing"/>.
        /// </summary>
        public ScalarProcessing()
        {
            // At construction the mode is None and the parameters are null, so this starts as a
            // pass-through with counting disabled.
            algorithm = CreateAlgorithm(this.processing, processedParameters);
        }

        /// <summary>
        /// Resets processing to the initial state.  Called when the acquisition is configured.
        /// </summary>
        public void ResetProcessing()
        {
            if (algorithm != null)
            {
                algorithm.Reset();
            }

            if (result != null)
            {
                ((IResult)result).Invalidate();
            }

            // NaN marks the value as empty, so the next averaged or held value seeds from the
            // input.
            _value = double.NaN;
            fullResultsComplete = false;
        }

        /// <summary>
        /// Sets the value on the associated <see cref="IScalarResult"/> object.
        /// </summary>
        /// <param name="timeSpan">time span of acquisitions that contributed to the result</param>
        public void SetValue(AcquisitionTimeSpan timeSpan)
        {
            SetValue(timeSpan, true);
        }

        /// <summary>
        /// Sets the value on the associated <see cref="IScalarResult"/> object.
        /// </summary>
        /// <param name="timeSpan">time span of acquisitions that contributed to the result</param>
        /// <param name="fullResult">given all Add() calls are to set this result, can this be a full result?</param>
        public void SetValue(AcquisitionTimeSpan timeSpan, bool fullResult)
        {
            if (result != null)
            {
                // fix for SD01126 where Invalidate the result if _value is not a valid number.
                // _value could be invalid due to initial measurement taken or hold process reset.
                if (_value == ScalarResult.InvalidValue || double.IsNaN(_value))
                {
                    ((IResult)result).Invalidate();
                }
                else
                {
                    result.SetValue(_value, timeSpan, _units, fullResult);
                }
            }
        }

        /// <summary>
        /// <see cref="IScalarResult"/> object associated with <see cref="ScalarProcessing"/>.
        /// </summary>
        public IScalarResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        /// <summary>
        /// Trace Processing Mode.
        /// </summary>
        public TraceProcessing Processing
        {
            get
            {
                return processing;
            }
            set
            {
                if (processing != value)
                {
                    processing = value;
                    // A new algorithm restarts counting, but the running value is kept.
                    algorithm = CreateAlgorithm(processing, this.processedParameters);
                }
            }
        }

        /// <summary>
        /// Sets parameter associated with trace processing.
        /// </summary>
        public IEnumParameter<TraceProcessing> ProcessingParameter
        {
            set
            {
                if (processingParameter != value)
                {
                    processingParameter = value;
                    // This subscribes every time the parameter changes. The handler applies the
                    // current value at once.
                    helper.Add(value, new EventHandler(OnProcesssingChanged), false);
                    OnProcesssingChanged(value, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Sets parameter associated with number of averages.
        /// </summary>
        public INumericParameter NumberAveragesParameter
        {
            set
            {
                numberAveragesParameter = value;
                helper.Add(value, new EventHandler(OnNumberAveragesProcessedTracesChanged), false);
                OnNumberAveragesProcessedTracesChanged(value, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets parameters associated with trace processing.
        /// </summary>
        public IProcessedTraceParameters ProcessedParameters
        {
            set
            {
                processedParameters = value;
                // value must not be null. Setting this also replaces any NumberAveragesParameter
                // that was set before.
                numberAveragesParameter = value.NumberOfProcessedTraces;

                helper.Add(value.NumberOfProcessedTraces, new EventHandler(OnNumberAveragesProcessedTracesChanged), false);
                helper.Add(value.Enable, new EventHandler(OnEnabledChanged), false);
                helper.Add(value.ResetProcessing, new EventHandler(OnResetProcessingChanged), false);
                helper.Add(value.Active, new EventHandler(OnActiveChanged), false);
                helper.Add(value.EnableCountedTraceProcessing, new EventHandler(OnEnableCountChanged), false);

                OnNumberAveragesProcessedTracesChanged(value.NumberOfProcessedTraces, EventArgs.Empty);
                OnEnabledChanged(value.Enable, EventArgs.Empty);
                OnActiveChanged(value.Active, EventArgs.Empty);
                OnEnableCountChanged(value.EnableCountedTraceProcessing, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reflects whether or not current processing is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        /// <summary>
        /// Gets number of averages.
        /// </summary>
        public int NumberAverages
        {
            get
            {
                return numberAverages;
            }
        }

        /// <summary>
        /// Whether or not the given number of measurement values has been processed.
        /// </summary>
        public bool FullResultsComplete
        {
            get
            {
                return fullResultsComplete;
            }
        }

        /// <summary>
        /// Add a scalar value to be processed.
        /// </summary>
        /// <param name="val">scalar value.</param>
        /// <param name="timeSpan">acquisition time span that the scalar value occurred within.</param>
        /// <param name="units">units of scalar value.</param>
        public void Add(double val, AcquisitionTimeSpan timeSpan, UnitsType units)
        {
            Add(val, timeSpan, units, true, true);
        }
        
        /// <summary>
        /// Add a scalar value to be processed.
        /// </summary>
        /// <param name="val">scalar value.</param>
        /// <param name="timeSpan">acquisition time span that the scalar value occurred within.</param>
        /// <param name="units">units of scalar value.</param>
        /// <param name="setValue">Whether or not to set new value on scalar result object.</param>
        /// <param name="fullResult">given all Add() calls are to set this result, can this be a full result?
        /// almost all Add() calls will set their results at the end and so can only be a fullResult
        /// when their results are complete.  Some Results have multiple Add()'s per result, so
        /// FullResult is part of Add() rather than IResult</param>
        public void Add(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool setValue, bool fullResult)
        {
            if (algorithm != null)
            {
                _units = units;

                algorithm.Add(val, ref _value, this._units);
                // Completion is sampled after each add, and the result is only flagged full once
                // counting is complete.
                fullResultsComplete = algorithm.FullResultsComplete;

                if (setValue)
                {
                    SetValue(timeSpan, fullResult && fullResultsComplete);
                }
            }
        }

        /// <summary>
        /// Resets processing.
        /// </summary>
        public void Reset()
        {
            Initialize();

            if (result != null)
            {
                // This writes NaN with an invalid time span, unlike SetValue, which would
                // invalidate the result.
                result.SetValue(_value, AcquisitionTimeSpan.InvalidTimeSpan);
            }
        }

        private void Initialize()
        {
            ResetProcessing();
        }

        /// <summary>
        /// Processing value has changed. 
        /// </summary>
        private void OnNumberAveragesProcessedTracesChanged(object sender, EventArgs e)
        {
            if (numberAveragesParameter != null)
            {
                numberAverages = (int)Math.Round(numberAveragesParameter.Value);
            }

            algorithm = CreateAlgorithm(processing, processedParameters);
        }

        /// <summary>
        /// Processing value has changed. 
        /// </summary>
        private void OnProcesssingChanged(object sender, EventArgs e)
        {
            this.processing = processingParameter.Value;
            algorithm = CreateAlgorithm(this.processing, processedParameters);
        }

        /// <summary>
        /// Handle enabled changed.
        /// </summary>
        private void OnEnabledChanged(object sender, EventArgs e)
        {
            this.enabled = processedParameters.Enable.Value;
        }

        /// <summary>
        /// Handle on reset processing changed.
        /// </summary>
        private void OnResetProcessingChanged(object sender, EventArgs e)
        {
            ResetProcessing();
        }

        /// <summary>
        /// Handle on active changed.
        /// </summary>
        private void OnActiveChanged(object sender, EventArgs e)
        {
            this.active = processedParameters.Active.Value;
        }

        /// <summary>
        /// Handle on enable count changed.
        /// </summary>
        private void OnEnableCountChanged(object sender, EventArgs e)
        {
            this.algorithm = CreateAlgorithm(this.processing, this.processedParameters);
        }

        /// <summary>
        /// Create an <see cref="IScalarAlgorithm"/> based on trace processing and parameters.
        /// </summary>
        private IScalarAlgorithm CreateAlgorithm(TraceProcessing processing, IProcessedTraceParameters parameters)
        {
            IScalarAlgorithm algorithm = null;

            switch (processing)
            {
                case TraceProcessing.None:
                    algorithm = new NormalScalar(parameters);
                    break;

                case TraceProcessing.Average:
                    algorithm = new AverageScalar(parameters);
                    break;

                case TraceProcessing.MaxHold:
                    algorithm = new MaxHoldScalar(parameters);
                    break;

                case TraceProcessing.MinHold:
                    algorithm = new MinHoldScalar(parameters);
                    break;

                // Hold and unknown modes have no algorithm, so Add ignores values and the last
                // result stays.
                default:
                    algorithm = null;
                    break;
            }

            return algorithm;
        }

        /// <summary>
        /// Dispose handlers.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose helper to release handlers.
            helper.Dispose();
        }

        // Result associated with processing.
        private IScalarResult result;
        // Parameter associated with trace processing.
        private IEnumParameter<TraceProcessing> processingParameter;
        // Trace processing mode
        private TraceProcessing processing = TraceProcessing.None;
        // Number of averages.
        private int numberAverages = 1;

        // Parameter associated with number of averages.
        private INumericParameter numberAveragesParameter;
        // Parameters associated with current trace processing.
        private IProcessedTraceParameters processedParameters;
        // Current scalar value.
        private double _value;
        // Current setting of enabled.
        private bool enabled = true;
        // Current setting of active.
        private bool active = true;
        // Current units type of scalar value.
        private UnitsType _units = UnitsType.dBm;
        // Whether or not the current scalar result has been fully processed.
        private bool fullResultsComplete;
        // Current processing algorithm.
        private IScalarAlgorithm algorithm;
        // IsdbNotifyHelper to manage notifications.
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
    }
}
