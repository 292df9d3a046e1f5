using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	#region MagnitudeVsTimeMeasurement

	/// <summary>
	/// Turns I/Q records into magnitude over time for three processed traces and a math trace. The
	/// span is either the user's span (Span method) or one derived from a requested time-domain
	/// bandwidth (TimeDomainBW method).
	/// </summary>
	internal class MagnitudeVsTimeMeasurement : SignalVsTimeMeasBase, IMagnitudeVsTimeMeasurement
	{
		/// <summary>
		/// Result points below this level are replaced with WaveformPoint.InvalidValue before they
		/// reach the traces.
		/// </summary>
		private const float MinValidValue = -200f;

		private MagnitudeVsTimeCells m_cells;
		private WaveformProcessing m_processedWaveform2;
		private WaveformProcessing m_processedWaveform3;
		private SpectrumMathTrace m_mathTrace;

		private SpanSelectMode m_mode;
		private DSPLWrapper.AmpVsTime m_dsplMeasAVT;
		private double m_spanForRequestedRBW;

		// Input values
		private double m_requestedRBW;

		private double m_actualRBW;

		private double m_maxSpanForRequestedRBW;
		private double m_maxSampleFreqForRequestedRBW;

		private double m_outputFrequency;
		private bool m_setupFailure;

		// local copy of IFrequency
		private double m_cf;

		private double m_refLevel;
		private double m_maxSpan;
		private double m_maxSampleFreq;
		private long m_decimationFactor;
		private double m_sampleFreq;
		private IRFInputSourceSettings m_rfSourceSettings;
		private TraceSelection m_mathLeftOperand;
		private TraceSelection m_mathRightOperand;
		private UnitsType m_amplUnits;
		private BandwidthMethodType m_bwMethod;

		// local variable to track the minimum RBW for the SPAN selected in the case where
		// the time domain BW method is chosen.
		private double m_rbwForLimitedSpan;

		/// <summary>
		/// Created on first use, only when the trigger falls between output samples, and reused for
		/// later records; Dispose releases them.
		/// </summary>
		CubicHermiteInterpolation m_interpolator = null;
		FloatArray m_interpolationXIn = null;
		FloatArray m_interpolationXOut = null;

		#region Constructors

		public MagnitudeVsTimeMeasurement(IRSASystem system)
			: base(system, new MagnitudeVsTimeInformation()) { }

		#endregion

		#region Public

		public override void Initialize(IAnalysis analysis)
		{
			// CreateParamAndResultCells wires these objects to the result cells, so they must
			// exist before that runs.
			MakeDisposable(m_processedWaveform2 = new WaveformProcessing());
			MakeDisposable(m_processedWaveform3 = new WaveformProcessing());
			MakeDisposable(m_mathTrace = new SpectrumMathTrace());
			MakeDisposable(m_dsplMeasAVT = new DSPLWrapper.AmpVsTime());
			base.Initialize(analysis);
		}

		public override void Dispose()
		{
			base.Dispose();
			if (m_interpolator != null)
			{
				m_interpolator.Dispose();
				m_interpolator = null;
			}
			if (m_interpolationXIn != null)
			{
				m_interpolationXIn.Clear();
				m_interpolationXIn = null;
			}
			if (m_interpolationXOut != null)
			{
				m_interpolationXOut.Clear();
				m_interpolationXOut = null;
			}
		}

		public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
		{
			base.AddSource(source, sourceSettings);
			// The cast result is kept for SetupSource; any other settings type leaves
			// m_rfSourceSettings unchanged.
			if (sourceSettings is IRFInputSourceSettings)
			{
				m_rfSourceSettings = sourceSettings as IRFInputSourceSettings;
				if (m_rfSourceSettings != null)
					Parameters.SourceSettings = m_rfSourceSettings;
			}
		}

		protected override void SetupSource()
		{
			if (m_rfSourceSettings != null)
			{
				// Reads all parameters inside one transaction so they form a consistent set.
				using (Sys.ISDB.BeginTransaction())
				{
					m_cf = SystemParameters.MeasurementFrequency.Value;

					// A bandwidth setting from the trigger module takes precedence over this
					// measurement's own TimeDomainBW parameter.
					if (m_rfSourceSettings.TriggerSettings.PowerRequestedTDBWSetting != null)
					{
						// trigger module has a power rbw setting - use this value
						m_requestedRBW = m_rfSourceSettings.TriggerSettings.PowerRequestedTDBWSetting.Value;
					}
					else
					{
						// Use the set query value
						m_requestedRBW = Parameters.TimeDomainBW.Value;
					}

					m_refLevel = SystemParameters.RFReferenceLevel.GetValue(UnitsType.W);
					m_bwMethod = Parameters.BandwidthMethod.Value;
					m_mathLeftOperand = Parameters.Traces.Trace4.LeftOperand.Value;
					m_mathRightOperand = Parameters.Traces.Trace4.RightOperand.Value;
					m_amplUnits = PowerUnitsFormatHelper.LookupDisplayUnits(SystemParameters.PowerUnits.Value);
				}
				// get mode for meas
				m_mode = GetSelectedSpanMode(m_bwMethod);

				// Cleared before GetRequestedSpan, which may post a new actual-RBW message.
				MeasurementStatusCondition(StatusMessage.UserSetSpan, false);

				// get span required to achieve rbw
				m_spanForRequestedRBW = GetRequestedSpan(m_bwMethod, out m_maxSpan, out m_maxSampleFreq, out m_decimationFactor, out m_sampleFreq);

				// set span on source
				m_rfSourceSettings.Span.Value = m_spanForRequestedRBW;
				//set CF
				m_rfSourceSettings.CenterFrequency.Value = m_cf;

				//Specify that no more than"1 acquisition" is required of the hardware
				m_rfSourceSettings.MultipleAcquisitions.Value = false;

				// A selection other than Trace1 to Trace3 gives a null operand.
				m_mathTrace.LeftOperand = GetWaveformSelection(m_mathLeftOperand);
				m_mathTrace.RightOperand = GetWaveformSelection(m_mathRightOperand);
			}

			// now do the actual base setup work
			BaseSetup();
		}


		public override void SetupComplete()
		{
			base.SetupComplete();

			// handle narrow span warning
			if (m_bwMethod == BandwidthMethodType.TimeDomainBW)
			{
				// The source may have accommodated the span to a narrower value. The minimum RBW
				// for that span can then exceed the request, so the actual RBW is raised to it.
				SpanAccomodation spanAccommodator = SpanAccomodation.GetAccomodator(Analysis.ID);
				if (spanAccommodator != null)
				{
					double currentSpan = spanAccommodator.AccomodatedSpan;
					double displayRBW = GetMinimumRBW(currentSpan);
					if (m_requestedRBW < displayRBW)
					{
						m_actualRBW = displayRBW;

						// Tell the user that requested RBW is too narrow
						AddActualRBWMessage(m_actualRBW);
					}
				}
			}

			// DSPL SetupSWZeroSpanProcessor
			m_setupFailure = !SetupDSPL(m_bwMethod, m_maxSpan, m_maxSampleFreq, m_decimationFactor, out m_outputFrequency, out int minOffsetSamples);

			MeasurementStatusCondition(StatusMessage.DSPLSetupError, m_setupFailure); // DSPL setup error

			// Uses the input sample frequency from GetRequestedSpan and the offset (in input samples)
			// returned by SetupDSPL. After a setup failure the offset is 0, but records are then
			// rejected by the m_setupFailure check.
			SetupAnalysisLength(m_bwMethod, m_sampleFreq, minOffsetSamples);
		}

		#endregion

		#region Private
		protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells resultCells)
		{
			m_cells = new MagnitudeVsTimeCells(Sys, Analysis, "magnitude", m_measurement);
			paramCells = m_cells.ParameterCells;
			resultCells = m_cells.ResultCells;

			// waveform processing for waveform results go here - min, max, avg etc.
			// can only do one at a time
			m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
			m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.Traces.Trace1;
			m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.Traces.Trace1.MultiTraceProcessing;
			m_processedWaveform.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
			m_processedWaveform.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
			m_processedWaveform.SetupAverage(m_cells.ResultCells.Average);

			m_processedWaveform2.Result = m_cells.ResultCells.ResultTrace2;
			m_processedWaveform2.ProcessedTraceParameters = m_cells.ParameterCells.Traces.Trace2;
			m_processedWaveform2.MultiTraceProcessingParameter = m_cells.ParameterCells.Traces.Trace2.MultiTraceProcessing;
			m_processedWaveform2.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
			m_processedWaveform2.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
			m_processedWaveform2.SetupAverage(m_cells.ResultCells.Average);

			m_processedWaveform3.Result = m_cells.ResultCells.ResultTrace3;
			m_processedWaveform3.ProcessedTraceParameters = m_cells.ParameterCells.Traces.Trace3;
			m_processedWaveform3.MultiTraceProcessingParameter = m_cells.ParameterCells.Traces.Trace3.MultiTraceProcessing;
			m_processedWaveform3.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
			m_processedWaveform3.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
			m_processedWaveform3.SetupAverage(m_cells.ResultCells.Average);

			m_mathTrace.Result = m_cells.ResultCells.ResultTrace4;
			m_mathTrace.Parameters = m_cells.ParameterCells.Traces.Trace4;
			m_mathTrace.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
			m_mathTrace.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
			m_mathTrace.SetupAverage(m_cells.ResultCells.Average);
		}

		protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex,
					IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet,
					out bool lastInRecordSet)
		{
			ProcessDataResult processDataResult = ProcessDataResult.Error;
			// Each call handles a whole record, so it is always reported as the last in its set.
			lastInRecordSet = true;

			// if the dspl setup failed - bail.
			if (m_setupFailure)
				return processDataResult;

			IIQData record = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, 0);
			if (record == null)
			{
				return ProcessDataResult.Error;
			}

			IRFInputDataSettings dataSettings = record.GetDataSettingsObject() as IRFInputDataSettings;
			if (dataSettings == null)
			{
				return processDataResult;
			}

			// The span is passed only for the Span method. Time-domain mode passes 0.
			AddBwRestrictedStatusMessage(dataSettings.AcquisitionBandwidth, m_bwMethod == BandwidthMethodType.Span ? m_spanForRequestedRBW : 0);

			int numSamples = (int)dataSettings.AcquisitionSamples;
			double sampleTime = 1 / dataSettings.SamplingFrequency;

			bool dsplError = false;
			int prechargeSamples = 0;
			int swDecimationFactor = 0;
			String errorMessage = null;
			try
			{
				// setup decimators for each acquisition
				double actualRBW;
				// AdjustRBW returns true only when it clamped the RBW. The message is re-posted
				// only when the clamped value differs from the last one, so repeated records do
				// not re-post it.
				if (AdjustRBW(dataSettings, out actualRBW, out prechargeSamples, out var _, out swDecimationFactor, out m_outputFrequency))
				{
					if (m_actualRBW != actualRBW)
					{
						m_actualRBW = actualRBW;

						// Tell the user that requested RBW is too wide
						AddActualRBWMessage(m_actualRBW);
					}
				}
			}
			catch (Exception ex)
			{
				// Out-of-memory is rethrown. Any other exception marks the record as a DSPL
				// failure, and only a DSPLWrapperException supplies a message.
				if (ex is OutOfMemoryException) throw ex; dsplError = true;

				DSPLWrapperException dw = ex as DSPLWrapperException;
				if (dw != null)
				{
					errorMessage = dw.Message;
				}
			}

			int analysisStart, analysisLength, acquisitionSamples, offsetSamples, resultLength, resultOffsetSamples;
			bool panic;
			double analysisStartTime;

			if (!dsplError
				&& GetAnalysisWindow(record, sampleTime, numSamples, prechargeSamples, 4, MaxAnalysisLength,
					out analysisStart, out analysisLength, out resultOffsetSamples, out resultLength, out acquisitionSamples, out offsetSamples, out panic, out analysisStartTime, 0, swDecimationFactor))
			{
				// get data from dataset
				record.GetData(analysisStart, analysisLength, m_iq);

				// A short read returns without touching the analysis-failure status.
				if (m_iq.Count != analysisLength)
				{
					return ProcessDataResult.Error;
				}

				ILancerAnalysisParameters maVsTimeAnalParams = Analysis.SystemParameters as ILancerAnalysisParameters;
				// Any other reference value leaves m_triggerPosition as it was from the previous
				// record.
				switch (maVsTimeAnalParams.AnalysisTiming.StartReference.Value)
				{
					case TimingReference.TriggerPoint:
						m_triggerPosition = record.TriggerPosition;
						break;
					case TimingReference.AcquisitionStart:
					case TimingReference.PeriodicTimer:
						m_triggerPosition = 0;
						break;
				}

				AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(record.Timestamp, analysisStartTime, resultLength * sampleTime, record.ID, record.RecordSetID);
				// Time of the last sample, not one past it. For example, 1000 samples at 10 ns
				// from t=0 stop at 9.99 µs, while timeSpan covers 10 µs.
				double stopTime = analysisStartTime + (resultLength - 1) * sampleTime;
				decimal triggerRemainder;
				// Must run after the switch, since it rewrites m_triggerPosition by ref into the
				// decimated output's time grid.
				GetTrigger(record, prechargeSamples, swDecimationFactor, dataSettings.SamplingFrequency, m_outputFrequency, ref m_triggerPosition, out triggerRemainder);

				// process
				processDataResult = ProcessWindow(dataSettings.SamplingFrequency, m_iq, timeSpan, stopTime, resultOffsetSamples, resultLength, triggerRemainder, out dsplError, out errorMessage);
			}

			MeasurementStatusCondition(StatusMessage.AnalysisFailure, dsplError, errorMessage);

			return processDataResult;
		}

		protected override void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan)
		{
			m_dsplMeasAVT.Apply(m_mode, resultArray, data, PowerUnit.PowerUnitIndBm);
		}

		protected override bool SendResultToISDB(FloatArray resultArray, AcquisitionTimeSpan timeSpan, double stopTime, decimal triggerPosition)
		{
			TraceDetection detection1, detection2, detection3;
			using (Sys.ISDB.BeginTransaction())
			{
				detection1 = Parameters.Traces.Trace1.Detection.Value;
				detection2 = Parameters.Traces.Trace2.Detection.Value;
				detection3 = Parameters.Traces.Trace3.Detection.Value;
			}

			// get data minus the windows
			int decimationFactor = DecimateResultArray(resultArray, out var decimatedArray, detection1, m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime, out var xSpacing, m_amplUnits, IsValueValid);
			// Each detection is decimated separately from the same raw result array.
			TruncateInvalidValues(decimatedArray);
			int count = decimatedArray.Count;

			// reset before adding in case count has changed
			if (ResetTracesPending || count != m_processedWaveform.Count || count != m_processedWaveform2.Count ||
				count != m_processedWaveform3.Count)
			{
				m_processedWaveform.Reset(count);
				m_processedWaveform2.Reset(count);
				m_processedWaveform3.Reset(count);
				m_mathTrace.Reset(count);
				ResetTracesPending = false;
			}

			// The result stays incomplete while any enabled trace is still accumulating its
			// multi-trace processing.
			bool resultFull = true;

			m_processedWaveform.SetXScaling(timeSpan.Start, xSpacing, UnitsType.s);
			m_processedWaveform.AddTrace(decimatedArray, 0, timeSpan);
			if (m_processedWaveform.Enabled && !m_processedWaveform.FullResultsComplete)
			{
				resultFull = false;
			}

			DecimateResultArray(resultArray, out decimatedArray, detection2, m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime, out xSpacing, m_amplUnits, IsValueValid);
			TruncateInvalidValues(decimatedArray);

			m_processedWaveform2.SetXScaling(timeSpan.Start, xSpacing, UnitsType.s);
			m_processedWaveform2.AddTrace(decimatedArray, 0, timeSpan);
			if (m_processedWaveform2.Enabled && !m_processedWaveform2.FullResultsComplete)
			{
				resultFull = false;
			}

			DecimateResultArray(resultArray, out decimatedArray, detection3, m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime, out xSpacing, m_amplUnits, IsValueValid);
			TruncateInvalidValues(decimatedArray);

			m_processedWaveform3.SetXScaling(timeSpan.Start, xSpacing, UnitsType.s);
			m_processedWaveform3.AddTrace(decimatedArray, 0, timeSpan);
			if (m_processedWaveform3.Enabled && !m_processedWaveform3.FullResultsComplete)
			{
				resultFull = false;
			}

			using (ITransaction transaction = Sys.ISDB.BeginTransaction())
			{
				Parameters.ActualTimeDomainBW.Value = m_actualRBW;
				Results.TriggerPosition.SetValue((double)triggerPosition, timeSpan);
				m_processedWaveform.SetValue(timeSpan);
				m_processedWaveform2.SetValue(timeSpan);
				m_processedWaveform3.SetValue(timeSpan);
				m_paramCells.DecimationFactorParameter.Value = decimationFactor;

				SpectrumMathTrace.ComputeStatus status = m_mathTrace.ComputeMathResult(timeSpan);
				// Math errors are reported only while the math trace is enabled.
				bool mathOperandNotSelectedError = m_mathTrace.Enabled ? (status == SpectrumMathTrace.ComputeStatus.MathOperandNotSelectedError) : false;
				bool mathOperandOutOfDomainError = m_mathTrace.Enabled ? (status == SpectrumMathTrace.ComputeStatus.MathOperandOutOfDomainError) : false;
				MeasurementStatusCondition(StatusMessage.MathOperandNotSelectedError, mathOperandNotSelectedError);
				MeasurementStatusCondition(StatusMessage.MathOperandOutOfDomainError, mathOperandOutOfDomainError);

				// If using span, ResultsWaiting will be handled here
				// If using rbw, ResultsWaiting will be handled by ProcessData based on whether results are full or not
				if (Parameters.BandwidthMethod.Value == BandwidthMethodType.TimeDomainBW)
				{
					Results.ActualTimeDomainBandwidth.SetValue(m_actualRBW, timeSpan);
				}
				else
				{
					Results.ActualTimeDomainBandwidth.Invalidate();
				}
			}

			// Once stopped, whatever has accumulated is reported as final.
			return Stopped ? true : resultFull;
		}

		public override void ResetTraces()
		{
			base.ResetTraces();
			m_processedWaveform2.ResetProcessing();
			m_processedWaveform3.ResetProcessing();
			// The math trace is sized from its left operand trace.
			m_mathTrace.Reset(GetWaveformSelection(m_mathLeftOperand)?.Count ?? 0);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// This is the parameters bag
		/// </summary>
		public IMagnitudeVsTimeParameters Parameters => m_cells.ParameterCells;

		/// <summary>
		/// This is the results bag
		/// </summary>
		public IMagnitudeVsTimeResults Results => m_cells.ResultCells;

		/// <summary>
		/// Span maps to EntireSpan. Every other method maps to Swept.
		/// </summary>
		private SpanSelectMode GetSelectedSpanMode(BandwidthMethodType bwMethod)
		{
			switch (bwMethod)
			{
				case BandwidthMethodType.Span:
					return SpanSelectMode.EntireSpan;
				case BandwidthMethodType.TimeDomainBW:
					return SpanSelectMode.Swept;
				default:
					return SpanSelectMode.Swept;
			}
		}

		private double GetRequestedSpan(BandwidthMethodType bwMethod, out double maxSpanOut, out double maxSampleFreqOut, out long decimationFactorOut, out double sampleFreqOut)
		{
			// Stays -1 for a method other than Span or TimeDomainBW.
			double retVal = -1;
			maxSpanOut = maxSampleFreqOut = sampleFreqOut = 0;
			decimationFactorOut = 1;
			if (bwMethod == BandwidthMethodType.Span)
			{
				// Use the defined span, and pass back that value.
				retVal = SystemParameters.MeasurementBandwidth.Value;
			}
			else if (bwMethod == BandwidthMethodType.TimeDomainBW)
			{
				double unused, spanMax, boardSpan, minSpanMax, sampleFreq;
				m_rfSourceSettings.Span.GetRange(out minSpanMax, out spanMax);
				m_rfSourceSettings.GetBoardSamplingInfo(spanMax, out var maxSampleFreq, out unused);
				// get decimation rate for span max
				AmpVsTime.GetDecimationRate(maxSampleFreq, spanMax, m_requestedRBW, out var decimationFactorForSpanMax, out var actualSampleRate, out var spanForSpanMaxSamplingRate);
				// get board span and sampling for actualSampleRate
				m_rfSourceSettings.GetSampleFreqAndSpanLimit(spanForSpanMaxSamplingRate, m_cf, out unused, out var spanLimit, out var boardSpanInfo);
				m_rfSourceSettings.GetBoardSamplingInfo(boardSpanInfo, out var boardSampleFreq, out boardSpan);

				// check sample rate for span matches span requested.
				var minRBW = GetMinimumRBW(spanLimit);

				// get new sampleRate for boardSpan
				m_rfSourceSettings.GetSampleFreqAndSpanLimit(boardSpanInfo, m_cf, out actualSampleRate, out unused, out _);

				// limit the requested rbw to the max for the board rate
				var maxRBW = AmpVsTime.GetMaxRBW(actualSampleRate, boardSampleFreq);
				// The upper limit is checked first, so it wins if both limits apply.
				if (m_requestedRBW > maxRBW)
				{
					m_actualRBW = maxRBW;

					// Tell the user that requested RBW is too wide
					AddActualRBWMessage(m_actualRBW);
				}
				else if (m_requestedRBW < minRBW)
				{
					m_actualRBW = minRBW;

					// Tell the user that requested RBW is too narrow
					AddActualRBWMessage(m_actualRBW);
				}
				else
				{
					m_actualRBW = m_requestedRBW;
				}

				// get min span that we can process
				var minSpanForSampleFreq = GetMinimumRBW(boardSpanInfo);

				// Keeps the decimation from targeting an RBW below what the board span allows.
				m_rbwForLimitedSpan = Math.Max(m_actualRBW, minSpanForSampleFreq);
				AmpVsTime.GetDecimationRate(boardSampleFreq, boardSpan, m_rbwForLimitedSpan, out decimationFactorForSpanMax, out actualSampleRate, out spanForSpanMaxSamplingRate);
				retVal = spanForSpanMaxSamplingRate;

				// This is the board span, not the source's maximum span.
				maxSpanOut = boardSpan; // no longer spanmax
				maxSampleFreqOut = boardSampleFreq;

				m_rfSourceSettings.GetSampleFreqAndSpanLimit(spanForSpanMaxSamplingRate, m_cf, out sampleFreqOut, out unused, out spanMax);
				decimationFactorOut = GetDecimationFactor(boardSampleFreq, sampleFreqOut);

			}
			return retVal;
		}


		private bool SetupDSPL(BandwidthMethodType bwMethod, double maxSpan, double maxSampleFreq, long decimationFactor, out double sampleFreq, out int minOffsetSamples)
		{
			bool success = true;
			sampleFreq = minOffsetSamples = 0;
			try
			{
				if (bwMethod == BandwidthMethodType.Span)
				{
					// Create a zero span processor for full span sweep.
					m_dsplMeasAVT.createSWZeroSpan();
					// Span mode has no precharge, so one offset sample is enough.
					minOffsetSamples = 1;
				}
				else if (bwMethod == BandwidthMethodType.TimeDomainBW)
				{
					double sr;
					int preChargeSamples;
					m_dsplMeasAVT.createSWZeroSpan(maxSpan, maxSampleFreq, m_actualRBW, decimationFactor, out sr, out preChargeSamples);
					sampleFreq = sr;
					m_maxSpanForRequestedRBW = maxSpan;
					m_maxSampleFreqForRequestedRBW = maxSampleFreq;

					long swDecimationFactor = GetDecimationFactor(maxSampleFreq,sampleFreq);
					// Example: a software decimation of 16 over a hardware decimation of 4 gives 4
					// offset samples, added to the filter precharge.
					int offsetSamples = RSAMath.RoundInt((double)swDecimationFactor / decimationFactor);
					minOffsetSamples = preChargeSamples + offsetSamples;
				}
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) throw ex; success = false;
			}
			return success;
		}

		private void SetupAnalysisLength(BandwidthMethodType bwMethod, double sampleFreq, int minOffsetSamples)
		{
			if (bwMethod == BandwidthMethodType.Span)
			{
				// The max number of acqs needed is dependent on the span/sample freq
				// Set it up now
				base.SetAnalysisLength(100, minOffsetSamples, m_spanForRequestedRBW, m_cf, m_rfSourceSettings);
			}
			else if (bwMethod == BandwidthMethodType.TimeDomainBW)
			{
				// max num into varied span aggregate
				// this max num M needed is a function of the span
				// i.e. M(span) is less than num in loop above 
				// M needed to get MaxAnalysisLength.aggregated.output at RBW selected in master loop 
				// Get ratio of master-sampling rate to rbw-sampling rate
				var analysisDecimationRatio = sampleFreq * m_actualRBW / m_rbwForLimitedSpan;
				// that means you can aquire this proportion less data
				// Set it up now
				base.SetAnalysisLength(100 / analysisDecimationRatio, minOffsetSamples / sampleFreq);
			}
		}

		private bool AdjustRBW(IRFInputDataSettings dataSettings, out double actualRBWOut, out int preChargeOut, out int interpolationPoints, out int swDecimationFactor, out double actualSampleFreq)
		{
			// Get the rbw factors for this acquisition/dataset
			bool dsplSamplingSuccess = false;
			actualRBWOut = m_requestedRBW;
			preChargeOut = 0;
			actualSampleFreq = 0;
			interpolationPoints = 1;
			swDecimationFactor = 1;

			// Give back a default invalid value
			if (m_mode == SpanSelectMode.EntireSpan)
			{
				return dsplSamplingSuccess;
			}

			if (dataSettings == null)
			{
				return dsplSamplingSuccess;
			}

			// check requested RBW against range.
			var maxRBW = AmpVsTime.GetMaxRBW(dataSettings.SamplingFrequency, dataSettings.MaxBoardSamplingFrequency);
			var minRBW = GetMinimumRBW(dataSettings.AcquisitionBandwidth);

			// use these for cum-trans-window correction in dsplmeas
			if (actualRBWOut > maxRBW)
			{
				actualRBWOut = maxRBW;
				dsplSamplingSuccess = true;
			}
			else if (actualRBWOut < minRBW)
			{
				actualRBWOut = minRBW;
				dsplSamplingSuccess = true;
			}

			var systemDecimationRate = GetDecimationFactor(dataSettings.MaxBoardSamplingFrequency, dataSettings.SamplingFrequency);

			m_dsplMeasAVT.createSWZeroSpan(dataSettings.MaxBoardSpan, dataSettings.MaxBoardSamplingFrequency, actualRBWOut, systemDecimationRate, out actualSampleFreq, out preChargeOut);

			// Example: 28 MHz sampling with a 7 MHz filter output gives a factor of 4.
			swDecimationFactor = RSAMath.RoundInt(dataSettings.SamplingFrequency / actualSampleFreq);

			// we are uncertain about the proper cut factor (interpolationPoints)
			interpolationPoints = swDecimationFactor;

			return dsplSamplingSuccess;
		}

		private ProcessDataResult ProcessWindow(double sampleRate, IQArray iqArray, AcquisitionTimeSpan timeSpan,
			double stopTime, int analysisStart, int analysisLength, decimal triggerPositionSubsampleRemainder,
			out bool analysisFailure, out string analysisFailureMessage)
		{
			ProcessDataResult retVal = ProcessDataResult.Error;
			analysisFailure = false;
			analysisFailureMessage = null;

			if (analysisLength > iqArray.Count)
			{
				return retVal;
			}

			try
			{
				ProcessResult(sampleRate, m_resultArray, iqArray, analysisStart, analysisLength, timeSpan);
			}
			catch (DSPLWrapperException ex)
			{
				// set to an error state if this is the case
				// the measurement cannot meet the desired performance and hence the results are invalid
				// recover and return an error
				analysisFailureMessage = ex.Message;
				analysisFailure = true;
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) throw ex; analysisFailure = true;
			}
			// Fewer than two points cannot define a spacing, and InterpolateResultArray divides by
			// count minus one.
			bool lessThanTwoDataPoints = m_resultArray.Count < 2;
			if (!analysisFailure && !lessThanTwoDataPoints)
			{
				// determine actual sample freq from DSPL
				// ProcessResult() might fail but return success;
				// only recalc if we have succeeded
				// count should here be half of the drate
				if (m_resultArray.Count != analysisLength)
				{
					// decimation rate from user
					double drate = 1 / m_outputFrequency;

					// set new timespan
					timeSpan.Length = m_resultArray.Count * drate;

					// get end time for results
					stopTime = timeSpan.Start + (m_resultArray.Count - 1) * drate;
				}

				// Moves the start and stop times inward by one spacing at each end.
				InterpolateResultArray(m_resultArray, ref timeSpan.Start, ref stopTime, triggerPositionSubsampleRemainder, out analysisFailure, out analysisFailureMessage);

				if (SendResultToISDB(m_resultArray, timeSpan, stopTime, m_triggerPosition))
				{
					// Done
					retVal = ProcessDataResult.CompleteResultsFinal;
				}
				else
				{
					retVal = ProcessDataResult.IncompleteResultsWaitingForMore;
				}
			}

			if (!analysisFailure)
			{
				// Set only when no DSPL failure occurred, so it does not replace that failure's
				// message.
				MeasurementStatusCondition(StatusMessage.AnalysisFailure, lessThanTwoDataPoints, "Analysis Length too short");
			}

			return retVal;
		}

		/// <summary>
		/// Returns null for any selection other than Trace1 to Trace3.
		/// </summary>
		private IWaveformResult GetWaveformSelection(TraceSelection selection)
		{
			IWaveformResult retVal = null;
			switch (selection)
			{
				case TraceSelection.Trace1:
					retVal = Results.Trace1;
					break;
				case TraceSelection.Trace2:
					retVal = Results.Trace2;
					break;
				case TraceSelection.Trace3:
					retVal = Results.Trace3;
					break;
			}
			return retVal;
		}

		private void AddActualRBWMessage(double actualRBW)
		{
			// The strings are value and unit prefix, joined and followed by Hz.
			string[] rbwStrings = Parameters.ActualTimeDomainBW.ToStrings(actualRBW);
			string message = rbwStrings[0] + rbwStrings[1] + UnitsType.Hz;
			// clear message just in case a different value changes the RBW (e.g. center freq change)
			MeasurementStatusCondition(StatusMessage.UserSetSpan, false);
			// add correct value - assumes the condition was cleared before adding the correct message
			MeasurementStatusCondition(StatusMessage.UserSetSpan, true, message);
		}

		/// <summary>
		/// Lowest RBW the filter supports for a given span. The span thresholds halve at each step.
		/// Boundaries are exclusive: 30 MHz gives 4 kHz, exactly 60 MHz gives 6 kHz, and anything
		/// at or below 9.765625 kHz gives 1 Hz.
		/// </summary>
		private double GetMinimumRBW(double span)
		{
			if (span > 60e6)
				return 11e3;
			if (span > 40e6)
				return 6e3;
			if (span > 20e6)
				return 4e3;
			if (span > 10e6)
				return 2e3;
			if (span > 5e6)
				return 1e3;
			if (span > 2.5e6)
				return 500;
			if (span > 1.25e6)
				return 250;
			if (span > 625e3)
				return 125;
			if (span > 312.5e3)
				return 62.5;
			if (span > 156.25e3)
				return 31.25;
			if (span > 78.125e3)
				return 15.625;
			if (span > 39.0625e3)
				return 7.8125;
			if (span > 19.53125e3)
				return 3.90625;
			if (span > 9.765625e3)
				return 1.953125;
			return 1;
		}

		/// <summary>
		/// Rounds the rate ratio to the nearest power of two. Ratio 8 gives 8, ratio 6 (log2 ≈
		/// 2.58) gives 8, and ratio 5 (log2 ≈ 2.32) gives 4. A ratio below about 0.71 rounds to a
		/// negative power and truncates to 0.
		/// </summary>
		private long GetDecimationFactor(double maxSampleFreq, double sampleFreq)
		{
			double requestedDecimation = maxSampleFreq / sampleFreq;
			long powerOf2 = RSAMath.RoundLong(Math.Log(requestedDecimation, 2));
			return (long)Math.Pow(2, powerOf2);
		}

		private void TruncateInvalidValues(FloatArray ar)
		{
			for (int index = 0; index < ar.Count; ++index)
			{
				if (ar[index] < MinValidValue)
				{
					ar[index] = WaveformPoint.InvalidValue;
				}
			}
		}

		/// <summary>
		/// Both branches drop one spacing at each end and move startX and endX inward to match.
		/// Example: 5 points from 0 to 4 µs in the no-offset branch keep 3 points from 1 to 3 µs.
		/// Needs at least two points.
		/// </summary>
		private void InterpolateResultArray(FloatArray resultArray, ref double startX, ref double endX, decimal offset, out bool analysisFailure, out string analysisFailureMessage)
		{
			analysisFailure = false;
			analysisFailureMessage = null;
			try
			{
				int numResultPoints = resultArray.Count;
				double spacing = (endX - startX) / (numResultPoints - 1);
				if (offset != 0)
				{
					// interpolate values to correctly line up with first acq buffer data
					if (m_interpolator == null)
					{
						m_interpolator = new CubicHermiteInterpolation();
					}

					if (m_interpolationXIn == null)
					{
						m_interpolationXIn = new FloatArray();
					}

					if (m_interpolationXOut == null)
					{
						m_interpolationXOut = new FloatArray();
					}

					double offsetD = (double)offset;

					m_interpolationXIn.Count = numResultPoints;
					m_interpolationXOut.Count = numResultPoints;

					for (int index = 0; index < numResultPoints; ++index)
					{
						double xIn = startX + index * spacing;

						m_interpolationXIn[index] = (float)xIn;
						// Resamples the curve at positions shifted by the trigger remainder, so
						// points line up with the trigger. The input and output arrays are the
						// same object.
						m_interpolationXOut[index] = (float)(xIn + offsetD);
					}

					m_interpolator.Interpolate(m_interpolationXIn, resultArray, m_interpolationXOut, resultArray, true);

					// numResultPoints down by 2, start up by 1 spacing, endX down by 1 spacing
					// start and end need adjustments also
					startX += spacing;
					endX -= spacing;
				}
				else // just remove the endpoints
				{
					// shift the array down
					for (int index = 1; index < numResultPoints - 1; ++index)
						resultArray[index - 1] = resultArray[index];

					// With exactly two points the array becomes empty.
					resultArray.Count = numResultPoints - 2;

					// numResultPoints down by 2, start up by 1 spacing, endX down by 1 spacing
					// start and end need adjustments also
					startX += spacing;
					endX -= spacing;
				}
			}
			catch (DSPLWrapperException ex)
			{
				// set to an error state if this is the case
				// the measurement cannot meet the desired performance and hence the results are invalid
				// recover and return an error
				analysisFailureMessage = ex.Message;
				analysisFailure = true;
			}
			catch (Exception ex)
			{
				if (ex is OutOfMemoryException) throw ex; analysisFailure = true;
			}
		}

		private void GetTrigger(IRecord record, int preChargeSamples, int swDecimationFactor, double samplingFreq, double decimatedSamplingFreq, ref decimal triggerPosition, out decimal triggerRemainder)
		{
			triggerRemainder = GetTriggerPositionSubsampleRemainder(record);
			// 1 is what we get when mode == EntireSpan
			if (swDecimationFactor != 1)
			{
				decimal offset = record.TriggerPosition + triggerRemainder - RSAMath.SafeConvert(preChargeSamples / samplingFreq);
				// sample position of trigger position in IQ data
				int prePosition = RSAMath.RoundInt(record.TriggerPosition * RSAMath.SafeConvert(samplingFreq));
				// remove dsp noisy IQ
				int postPosition = RSAMath.RoundInt((prePosition - preChargeSamples) / (double)swDecimationFactor);
				// convert to seconds
				decimal swDecimatedSamplingFreq = RSAMath.SafeConvert(decimatedSamplingFreq);
				// Re-expresses the trigger on the decimated grid, with precharge samples removed.
				// Example: trigger 1 µs at 100 MHz is sample 100; with 20 precharge samples and a
				// factor of 4 it becomes (100−20)/4 = 20. At 25 MHz that is 0.8 µs, which equals 1
				// µs − 0.2 µs, so the remainder is 0.
				triggerRemainder = offset - postPosition / swDecimatedSamplingFreq;
				triggerPosition = postPosition / swDecimatedSamplingFreq;
			}
		}

		/// <summary>
		/// Estimate which values in result are invalid based on knowledge of result.
		/// NOTE: Final probable invalidity is based on the waveform result itself.
		/// When the minimum value of an array is set to invalid, all values at or below the minimum are set to invalid as well.
		/// </summary>
		/// <param name="x">Array value</param>
		/// <returns>False for values expected to be invalid, true if not</returns>
		private bool IsValueValid(double x) => x > MinValidValue;

		#endregion
	}

	#endregion
}
