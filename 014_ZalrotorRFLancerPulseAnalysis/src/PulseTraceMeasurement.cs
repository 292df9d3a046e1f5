/*
 * Produces the pulse trace: the intensity waveform of the selected pulse, placed on a horizontal
 * span that depends on the result type. New records (ProcessResults), stop handling and
 * reprocessing all run through InternalProcessResults. That method reads the selected pulse's
 * details from the shared PulseMeasurement, derives left and right bounds and a width, and applies
 * the full-scale mode. Inside one ISDB transaction it then writes the trace, result type and pulse
 * number, and turns on auto-scale after type changes. Parameter-change handlers only set
 * m_reprocessNeeded. Setup then records the result and full-scale types and reprocesses when the
 * flag is set.
 */
using System;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulseTraceMeasurement : PulseMeasurementBase, IPulseTraceMeasurement, IAcceptLowerSpan
    {
        /// <summary>
        /// This ID is used both for MeasId and for the view information built in the static
        /// constructor.
        /// </summary>
        private static string s_measurementId = "pulsetrace";
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

        IRSASystem m_system;

        private PulseTraceCells m_cells;
        private PulseMeasurement m_pulseMeasurement;
        private IPulseParameters m_pulseParameters;
        private IsdbNotifyHelper m_notifyHelper;
        
        /// <summary>
        /// A single waveform instance is reused for every record. GetIntensityWaveform is handed it
        /// each pass, and it is then written to the trace cell.
        /// </summary>
        private ExplicitXWaveform m_waveform;
        /// <summary>
        /// This flag and the next are set in Setup when the selected value differs from the last
        /// one seen. They are cleared only after a valid trace is written, so a change carries over
        /// invalid records until one succeeds.
        /// </summary>
        private bool m_resultTypeChanged;
        private bool m_fullScaleTypeChanged;
        private bool m_reprocessNeeded;
        private ProcessDataResult m_lastResult = ProcessDataResult.InvalidData;

        /// <summary>
        /// These are null until the first Setup, so that first Setup always counts as a change.
        /// </summary>
        private PulseResultType? m_resultType = null;
        private PulsePulseTraceFullScaleType? m_fullScaleType = null;
        /// <summary>
        /// Stays true until the first valid trace and forces both vertical and horizontal
        /// auto-scale on it.
        /// </summary>
        private bool m_firstRecord = true;

        public PulseTraceMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;

            m_waveform = new ExplicitXWaveform(0, false);
            m_waveform.YUnitsInternal = UnitsType.BitsPerSecond;
        }

        #region Identification Stuff
        /// <summary>
        /// Readonly property for this analysis plugin's unique ID
        /// </summary>
        internal static String MeasId
        {
            get { return s_measurementId; }
        }

        /// <summary>
        /// Runs once for the type, loading the embedded icon and building the view information
        /// shared by every instance.
        /// </summary>
        static PulseTraceMeasurement()
        {
            System.Drawing.Icon iconImage = MeasurementBase.GetIcon(typeof(PulseTraceView), "Zalrotor.RF.Lancer.PulseAnalysis.Measurements.PulseTrace.HI.pulsetrace.ico");
            s_info = new MeasurementViewInformation(s_measurementId, 0, "Pulse Trace", iconImage, false);
        }

        /// <summary>
        /// Readonly property for information about this analysis in measurements
        /// </summary>
        internal static MeasurementViewInformation Information
        {
            get { return PulseTraceMeasurement.s_info; }
        }

        #endregion

        #region IPulseTraceMeasurement Members

        public IPulseTraceParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IPulseTraceResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion

        #region IMeasurement Members

        public bool Enabled
        {
            get
            {
                // The trace is enabled only when the pulse measurement applies no measurement
                // filter.
                return m_pulseMeasurement.Parameters.MeasurementFilter.Value == PulseMeasurementFilter.NoFilter;
            }
        }

        public override void ClearResults()
        {
            base.ClearResults();
            // With InvalidData, no pulse data is read and both status conditions are reported
            // false. The trace cell is left untouched, because only a Success result invalidates
            // it.
            InternalProcessResults(ProcessDataResult.InvalidData, false);
        }

        public override void Initialize(IAnalysis analysis)
        {
            // This is null when Implementation is not a PulseMeasurement. InternalProcessResults
            // then returns immediately.
            m_pulseMeasurement = Implementation as PulseMeasurement;
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());
            m_pulseParameters = MeasurementsFactory.GetPulseParameters(analysis);

            // m_pulseMeasurement and m_notifyHelper are assigned above this call and are both used
            // by CreateCells.
            base.Initialize(analysis);

            // Changing the result type or the selected pulse only marks a reprocess, which runs at
            // the next Setup.
            m_notifyHelper.Add(m_pulseParameters.ResultType, new EventHandler(ParamsForResultChanged), false);
            m_notifyHelper.Add(m_pulseParameters.ZeroBasedPulseNumber, new EventHandler(ParamsForResultChanged), false);
            m_notifyHelper.Initialize();
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_cells = new PulseTraceCells(m_system, db, this.Analysis, this.Type.MeasurementIdentifier, m_pulseMeasurement);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            // The trace's own full-scale type and power units are watched the same way.
            m_notifyHelper.Add(m_cells.ParameterCells.FullScaleType, new EventHandler(ParamsForResultChanged), false);
            m_notifyHelper.Add(m_cells.ParameterCells.PowerUnits, new EventHandler(ParamsForResultChanged), false);

            m_notifyHelper.Initialize();
        }

        /// <summary>
        /// This is called by the framework whenever the measurement is updated with new data
        /// to allow the analysis plugin to data into the cells and return valid or invalid.
        /// </summary>
        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            // The result is returned unchanged whether or not a valid trace could be built.
            m_lastResult = result;
            InternalProcessResults(result, false);
            return result;
        }

        public override bool Primary
        {
            get
            {
                return base.Primary;
            }
            set
            {
                base.Primary = value;
                // Becoming primary turns off AllPulses and TrainResults on the shared pulse
                // parameters. Setting it to false changes neither.
                if (value)
                {
                    m_pulseMeasurement.Parameters.AllPulses.Value = false;
                    m_pulseMeasurement.Parameters.TrainResults.Value = false;
                }
            }
        }

        /// <summary>
        /// Readonly property for information about this analysis in measurements
        /// </summary>
        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        /// <summary>
        /// Identifies whether this measurement supports searching for specific
        /// marker types (like Max or Min) as opposed to only being able to show those
        /// types.
        /// </summary>
        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.MinimumMaximum; }
        }
        #endregion

        /// <summary>
        /// Common setup performed for all measurements.  The plugin should execute whatever it
        /// needs to because it is starting a new measurement.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            PulseResultType resultType;
            PulsePulseTraceFullScaleType fullScaleType;

            // Both values are read inside one ISDB transaction.
            using (Sys.ISDB.BeginTransaction())
            {
                fullScaleType = m_cells.ParameterCells.FullScaleType.Value;
                resultType = m_cells.ParameterCells.ResultType.Value;
            }

            // The stored types are updated before reprocessing, so the reprocess pass already sees
            // the changed-flags and turns on auto-scale.
            if (m_resultType == null || resultType != m_resultType.Value)
            {
                m_resultTypeChanged = true;
            }
            m_resultType = resultType;
            if (m_fullScaleType == null || fullScaleType != m_fullScaleType.Value)
            {
                m_fullScaleTypeChanged = true;
            }
            m_fullScaleType = fullScaleType;

            if (m_reprocessNeeded)
            {
                ReprocessResults();
                m_reprocessNeeded = false;
            }
        }

        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            // If the pulse measurement stopped before its analysis finished, the trace is rebuilt
            // with reprocess = true, which ignores SkipThisRecord.
            if(m_pulseMeasurement != null && m_pulseMeasurement.StopBeforeAnalysisComplete)
            {
                ReprocessResults();
            }
        }

		private void InternalProcessResults(ProcessDataResult result, bool reprocess)
		{
			// SkipThisRecord suppresses only normal processing, not a reprocess.
			if (m_pulseMeasurement == null || (m_pulseMeasurement.SkipThisRecord && !reprocess))
				return;

			AcquisitionTimeSpan timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;

			int numPulses = 0;
			double start = 0.0;
			double length = 0.0;
			double horizFullScaleOrigin = 0.0;
			// Starts as the invalid sentinel and may be replaced by the 50% rise point, the
			// freq/phase midpoint or the rise/fall crossing midpoint. Whatever it ends as is
			// passed to SetHorizontalFullScale.
			double valTransparent8 = ScalarResult.InvalidValue;
			PulseValueStatus readingsValid = PulseValueStatus.Invalid;
			bool lastPulsePhaseInvalid = false;
			bool avgTxInvalid = false;
			PulseDetails? singlePulseDetails;
			PulseDetails? singlePulseDetailsNext;
			double minimumValue, maximumValue, newWidth;

			if (result != ProcessDataResult.InvalidData)
			{
				if (result == ProcessDataResult.Success)
				{
					numPulses = (int)m_pulseMeasurement.Results.TotalNumOfPulses.ValueDecimal;
					timeSpan = m_pulseMeasurement.TimeSpan;

					IPulseTrainResults pulseTrainResults = m_pulseMeasurement.Results.TrainResults;
					ISinglePulseResultCollectionInternal pulseArray = m_pulseMeasurement.Results.SinglePulseResultsArray;

					lastPulsePhaseInvalid = pulseArray.PulsePulsePhaseInvalid(m_pulseMeasurement.ResultType, m_pulseMeasurement.ZeroBasedPulseNumber);

					// pulse phase is not calculated for the 1st pulse
					if (m_pulseMeasurement.ZeroBasedPulseNumber == 0)
					{
						// Pulse phase is not computed for pulse 0, so its invalid flag is ignored
						// there.
						lastPulsePhaseInvalid = false;
					}

					avgTxInvalid = pulseTrainResults.AverageTxInvalid(m_pulseMeasurement.ResultType);

					singlePulseDetails = pulseArray.GetDetails(m_pulseMeasurement.ZeroBasedPulseNumber);

					readingsValid = pulseArray.GetIntensityWaveform(m_pulseMeasurement.ResultType, m_pulseMeasurement.ZeroBasedPulseNumber, m_waveform);

					// Span work happens only when the waveform read was Valid and at least one
					// pulse exists. Otherwise length stays 0 and no trace is written.
					if (readingsValid == PulseValueStatus.Valid && numPulses > 0)
					{
						PulseDetails singlePulseDetailsValue = singlePulseDetails.Value;
						// Details of the following pulse. They are only needed by the
						// repetition-type results below.
						singlePulseDetailsNext = pulseArray.GetDetails(m_pulseMeasurement.ZeroBasedPulseNumber + 1);
						minimumValue = 0.0;
						maximumValue = 0.0;
						newWidth = 0.0;

						if (singlePulseDetailsValue.Rise50percentValid != PulseValueStatus.Invalid)
						{
							valTransparent8 = singlePulseDetailsValue.Rise50percent;
						}

						switch (m_pulseMeasurement.ResultType)
						{
							case PulseResultType.AvgTx:
							case PulseResultType.RepInt:
							case PulseResultType.RepRate:
							case PulseResultType.DutyPct:
							case PulseResultType.DutyRatio:
								// Repetition-type results run from this pulse's BeforeRise to the
								// next pulse's AfterRise, with MaxRepetitionInterval as the width.
								// Without a next pulse, this pulse's AfterFall is used. If the
								// next pulse exists but its margins are invalid, maximumValue
								// stays 0.0.
								if (singlePulseDetailsValue.RiseFallAndMarginValid != PulseValueStatus.Invalid)
								{
									minimumValue = singlePulseDetailsValue.BeforeRise;
									if (singlePulseDetailsNext.HasValue)
									{
										if (singlePulseDetailsNext.Value.RiseFallAndMarginValid != PulseValueStatus.Invalid)
										{
											maximumValue = singlePulseDetailsNext.Value.AfterRise;
										}
									}
									else
									{
										maximumValue = singlePulseDetailsValue.AfterFall;
									}
									newWidth = pulseArray.MaxRepetitionInterval;
								}
								break;

							case PulseResultType.Rise:
								if (singlePulseDetailsValue.RiseFallAndMarginValid != PulseValueStatus.Invalid)
								{
									// Rise passes its low then high crossing. Fall passes XFallH
									// first, because the high crossing comes earlier on a falling
									// edge.
									GetRiseFallValues(PulseResultType.Rise, singlePulseDetailsValue.XRiseL, singlePulseDetailsValue.XRiseH, pulseArray, pulseTrainResults,
										out minimumValue, out maximumValue, out newWidth);
								}
								break;

							case PulseResultType.Fall:
								if (singlePulseDetailsValue.RiseFallAndMarginValid != PulseValueStatus.Invalid)
								{
									GetRiseFallValues(PulseResultType.Fall, singlePulseDetailsValue.XFallH, singlePulseDetailsValue.XFallL, pulseArray, pulseTrainResults,
										out minimumValue, out maximumValue, out newWidth);
								}
								break;

							case PulseResultType.FreqDev:
								if (singlePulseDetailsValue.FreqDeviationValid != PulseValueStatus.Invalid)
								{
                                    // The freq/phase helper also overwrites valTransparent8 with
                                    // the centre of its window.
                                    GetFreqPhaseValues(singlePulseDetailsValue, out minimumValue, out maximumValue, out newWidth, out valTransparent8);
								}
								break;

							case PulseResultType.PhaseDev:
								if (singlePulseDetailsValue.PhaseDeviationValid != PulseValueStatus.Invalid)
								{
                                    GetFreqPhaseValues(singlePulseDetailsValue, out minimumValue, out maximumValue, out newWidth, out valTransparent8);
								}
								break;

							case PulseResultType.RMSFreqErr:
							case PulseResultType.PkFreqErr:
								if (singlePulseDetailsValue.FreqErrorValid != PulseValueStatus.Invalid)
								{
                                    GetFreqPhaseValues(singlePulseDetailsValue, out minimumValue, out maximumValue, out newWidth, out valTransparent8);
								}
								break;

							case PulseResultType.RMSPhaseErr:
							case PulseResultType.PkPhaseErr:
								if (singlePulseDetailsValue.PhaseErrorValid != PulseValueStatus.Invalid)
								{
                                    GetFreqPhaseValues(singlePulseDetailsValue, out minimumValue, out maximumValue, out newWidth, out valTransparent8);
								}
								break;

							default:
								// Other result types span the pulse body, from BeforeRise to
								// AfterFall, with MaxPulseWidth as the width.
								if (singlePulseDetailsValue.RiseFallAndMarginValid != PulseValueStatus.Invalid)
								{
									minimumValue = singlePulseDetailsValue.BeforeRise;
									maximumValue = singlePulseDetailsValue.AfterFall;
									newWidth = pulseArray.MaxPulseWidth;
								}
								break;
						}

						// The trace needs more than two points and a strictly positive span.
						// Otherwise the readings are downgraded to Invalid and, on Success, the
						// trace is invalidated.
						if (m_waveform.Count > 2 && minimumValue != maximumValue && maximumValue > minimumValue)
						{
							// SelectedPulse, or an unset mode, uses exactly min to max. The other
							// mode widens newWidth by the margin on both sides and centres it. For
							// example, min 10, max 20, width 30 and margin 0.1 give 36, so the
							// origin is 10 − (36 − 10) / 2 = −3 and the span covers −3 to 33.
							if (m_fullScaleType == null || m_fullScaleType.Value == PulsePulseTraceFullScaleType.SelectedPulse)
							{
								horizFullScaleOrigin = minimumValue;
								length = maximumValue - minimumValue;
							}
							else
							{
								newWidth = newWidth * (1.0 + 2.0 * pulseArray.PulseMargin);
								horizFullScaleOrigin = minimumValue - ((newWidth - (maximumValue - minimumValue)) / 2);
								length = newWidth;
							}
							// For Rise and Fall, the reference becomes the midpoint of the two
							// crossing times when they are valid.
							switch (m_pulseMeasurement.ResultType)
							{
								case PulseResultType.Rise:
									if (singlePulseDetailsValue.XRiseValid != PulseValueStatus.Invalid)
									{
										valTransparent8 = (singlePulseDetailsValue.XRiseL + singlePulseDetailsValue.XRiseH) / 2.0;
									}
									break;

								case PulseResultType.Fall:
									if (singlePulseDetailsValue.XFallValid != PulseValueStatus.Invalid)
									{
										valTransparent8 = (singlePulseDetailsValue.XFallH + singlePulseDetailsValue.XFallL) / 2.0;
									}
									break;

								default:
									break;
							}

							// The trace's time span takes the chosen origin and length in place of
							// the acquisition span.
							timeSpan.Start = horizFullScaleOrigin;
							timeSpan.Length = length;
						}
						else
						{
							readingsValid = PulseValueStatus.Invalid;
						}
					}
				}
			}

			// Both conditions are reported on every pass that gets past the early return. Passes
			// that read no pulse data report them as false.
			MeasurementStatusCondition(1006, lastPulsePhaseInvalid);
			MeasurementStatusCondition(1001, avgTxInvalid);

			using (ITransaction t = this.Sys.ISDB.BeginTransaction())
			{
				if (readingsValid == PulseValueStatus.Valid && numPulses > 0)
				{
					// The first record or a result type change re-enables both auto-scales. A
					// full-scale mode change re-enables only the horizontal one.
					bool fullScaleChanged = m_firstRecord || m_resultTypeChanged || m_fullScaleTypeChanged;
					bool typeChanged = m_firstRecord || m_resultTypeChanged;

					// When the full scale for the Result data is really small the Cell system
					// is having a hard time. It needs to simply be invalidated if so. 
					if (length > 0.0)
					{
						// Setting the full scale is skipped when length is not positive.
						m_cells.ParameterCells.SetHorizontalFullScale(horizFullScaleOrigin, length, valTransparent8, true);
					}

					Results.Trace.SetValue(m_waveform, timeSpan);
					Results.TraceResultType.SetValue(m_pulseMeasurement.ResultType);

					if (typeChanged)
					{
						m_cells.ParameterCells.VerticalAutoScale.Value = true;
					}
					if (fullScaleChanged)
					{
						m_cells.ParameterCells.HorizontalAutoScale.Value = true;
					}

					// The change flags are cleared only here, after a valid trace is written.
					m_firstRecord = false;
					m_resultTypeChanged = false;
					m_fullScaleTypeChanged = false;
				}
				else
				{
					// Only a Success result invalidates the trace. Other results leave the
					// previous trace on screen.
					if (result == ProcessDataResult.Success)
					{
						if (readingsValid == PulseValueStatus.Invalid || numPulses == 0)
						{
							Results.Trace.Invalidate();
						}
					}
				}

				// The pulse number cell is written on every pass, whether or not the trace was
				// valid.
				Results.ZeroBasedTracePulseNumber.SetValue(m_pulseMeasurement.ZeroBasedPulseNumber);
			}
		}
		
		private void SetScalar(IScalarResult result, double val, AcquisitionTimeSpan ts)
        {
            // The invalid sentinel invalidates the cell instead of storing a number.
            if (val != ScalarResult.InvalidValue)
            {
                result.SetValue(val, ts);
            }
            else
            {
                result.Invalidate();
            }
        }

        private void ReprocessResults()
        {
            // Reprocessing always runs as Success with reprocess = true, then signals the change
            // through ResultsReprocessed.
            InternalProcessResults(ProcessDataResult.Success, true);
            Results.ResultsReprocessed.Value = true;
        }

        private void GetFreqPhaseValues(PulseDetails details, out double left, out double right, out double width, out double horizOrigin)
        {
            left = details.FreqPhaseStartTime;
            right = details.FreqPhaseEndTime;
            //adding buffer to the sides
            double buffer = (right - left) * 1.0 / 8.0;
            left = left - buffer;
            right = right + buffer;
            width = right - left;
            horizOrigin = (right + left) / 2.0;
        }

        private void GetRiseFallValues(PulseResultType resultType, double xL, double xR, ISinglePulseResultCollection pulseArray,
            IPulseTrainResults trainResults, out double left, out double right, out double width)
        {
            // The window is five transition widths, centred on the transition. For xL = 10 and xR
            // = 12, the centre is 11 and the window runs from 6 to 16.
            left = (xL + xR) / 2.0 - (xR - xL) * 5.0 / 2.0;
            right = (xL + xR) / 2.0 + (xR - xL) * 5.0 / 2.0;
            IScalarResult cycleFrxRate = trainResults.GetResult(resultType, StatisticsType.Avg);
            if (cycleFrxRate != null)
            {
                // When the train has an average for this result type, the width is 2.5 times that
                // average. Otherwise it is the window width, here 10. Either way it is then scaled
                // by (1 + 2 × PulseMargin).
                width = cycleFrxRate.Value * 5.0 / 2.0;
            }
            else
            {
                width = right - left;
            }
            width = width * (1.0 + 2.0 * pulseArray.PulseMargin);	// Add a margin
        }

        private void ParamsForResultChanged(object sender, EventArgs e)
        {
            // Only marks the trace for rebuilding. The work runs at the next Setup.
            m_reprocessNeeded = true;
        }
    }
}
