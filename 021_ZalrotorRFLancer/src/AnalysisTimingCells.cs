/*
 * Keeps the time window of one analysis consistent with its measurements and its data source. The
 * window covers the analysis offset, the requested and actual lengths, the stop, the spectrum
 * counterparts, the precharge and the acquisition length to request. Measurements registered
 * through AddMeasurement report analysis lengths and minimum offsets, and the nested
 * LengthRequests list reduces these to one auto length and one precharge. The source settings
 * report a maximum acquisition length and a trigger position, which bound the requested ranges.
 * DataReady events report the real record length and trigger position; these are marshalled
 * through the STA delegator and then set the offset and actual-length ranges. Cell evaluators run
 * inside ISDB transactions and react to the change reasons recorded there. They share
 * m_currentRecordLength, which stays -1 until the first record and gates most of them, plus the
 * m_maxAcqLengthValid and m_refreshRequestedRanges flags.
 */
#region Using Directives

using System;
using System.Collections;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
#endregion

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Registers itself in the instrument state database under "analysisTiming" and builds every
    /// timing child cell there. It implements IAnalysisTimingParameters by returning those same
    /// child cells.
    /// </summary>
    public class AnalysisTimingCells : CompositeCell, IAnalysisTimingParameters
    {

        #region Constants
        /// <summary>
        /// Lower floor in seconds for ranges. It is used as the smallest analysis offset bound, the
        /// smallest spectrum length, and in place of a zero symbol period.
        /// </summary>
        private const double m_minTime = 1.0e-9;
        /// <summary>
        /// Upper bound in seconds for the requested analysis length. Restore reopens that cell's
        /// range to [m_minTime, m_maxTime].
        /// </summary>
        private const double m_maxTime = 5.0e6;
        #endregion

        #region Private class LengthRequests
        /// <summary>
        /// Holds the measurements registered through AddMeasurement, in insertion order. Each query
        /// walks the whole list and returns the largest qualifying value of one property.
        /// </summary>
        private class LengthRequests : ArrayList
        {
            /// <summary>
            /// Selects which measurement property GetMeasurementProperty reads: AnalysisLength or
            /// MinimumAnalysisOffset.
            /// </summary>
            private enum WhatProperty
            {
                AutoLength,
                MinOffset
            }

            /// <summary>
            /// Feeds SetRequestedAnalysisLength, which passes the current spectrum display mode.
            /// </summary>
            public double GetAutoLength(IMeasurementInternal spectrumMeasurement, IMeasurementInternal primaryMeasurement,
                SpectrumAnalysisTimeMode specanTimeMode)
            {
                return GetMeasurementProperty(spectrumMeasurement, primaryMeasurement, specanTimeMode, WhatProperty.AutoLength);
            }

            /// <summary>
            /// Feeds SetMinimumAnalysisOffset, which always passes Common mode so the spectrum
            /// measurement is never excluded.
            /// </summary>
            public double GetPrecharge(IMeasurementInternal spectrumMeasurement, IMeasurementInternal primaryMeasurement,
                SpectrumAnalysisTimeMode specanTimeMode)
            {
                return GetMeasurementProperty(spectrumMeasurement, primaryMeasurement, specanTimeMode, WhatProperty.MinOffset);
            }

            /// <summary>
            /// Returns the largest value among measurements that are not overviews and either are
            /// the primary or need a single acquisition. The spectrum measurement only counts in
            /// Common mode or when no other non-overview measurement is present. Returns 0 for
            /// an empty list.
            /// </summary>
            private double GetMeasurementProperty(IMeasurementInternal spectrumMeasurement, IMeasurementInternal primaryMeasurement,
                SpectrumAnalysisTimeMode specanTimeMode, WhatProperty which)
            {
                // Starting at 0 means only positive values can win. SetRequestedAnalysisLength
                // ignores a 0 result, while SetMinimumAnalysisOffset stores it as the precharge.
                double d = 0.0;

                // When the primary measurement needs multiple acquisitions, its analysis length is used directly.
                if (which == WhatProperty.AutoLength && primaryMeasurement != null &&
                    primaryMeasurement.NumberAcquisitionsNeeded > 1)
                {
                    // Applies only to the auto length. For example, a primary needing 3
                    // acquisitions with a 2 ms length yields 2 ms even if another measurement asks
                    // for 5 ms.
                    d = primaryMeasurement.AnalysisLength;
                }
                else
                {
                    // This flag indicates if we need the Spectrum Measurement
                    bool needOverviewMeas = (specanTimeMode == SpectrumAnalysisTimeMode.Common);
                    // Outside Common mode, the spectrum measurement still counts when it is
                    // the only measurement being shown.
                    if (!needOverviewMeas)
                    {
                        // Only if there is no other measurement displayed
                        bool displayedMeasurementFound = false;
                        // First pass: stops at the first measurement that is neither the spectrum
                        // measurement nor an overview.
                        foreach (IMeasurementInternal measurement in this)
                        {
                            if (measurement != spectrumMeasurement &&
                                !measurement.IsOverview)
                            {
                                displayedMeasurementFound = true;
                                break;
                            }
                        }

                        if (!displayedMeasurementFound)
                        {
                            needOverviewMeas = true;
                        }
                    }

                    // Second pass, traced: spectrum measurement 1 ms, single-acquisition primary 4
                    // ms, overview 10 ms, Independent mode. The primary is found, so the overview
                    // and the spectrum measurement are skipped and d = 4 ms. Without the primary,
                    // the spectrum measurement counts and d = 1 ms.
                    foreach (IMeasurementInternal measurement in this)
                    {
                        double val = 0.0;
                        if (which == WhatProperty.AutoLength)
                        {
                            val = measurement.AnalysisLength;
                        }
                        else if (which == WhatProperty.MinOffset)
                        {
                            val = measurement.MinimumAnalysisOffset;
                        }

                        // Strict comparison: a later equal value never replaces an earlier one,
                        // and zero or negative values never replace the initial 0.
                        if (val > d)
                        {
                            if (!measurement.IsOverview)
                            {
                                // A non-primary measurement that needs several acquisitions is
                                // ignored, so it cannot stretch the shared single acquisition.
                                if (measurement == primaryMeasurement || measurement.NumberAcquisitionsNeeded <= 1)
                                {
                                    // The spectrum measurement only counts when it is needed.
                                    if (measurement != spectrumMeasurement || (measurement == spectrumMeasurement && needOverviewMeas != false))
                                    {
                                        d = val;
                                    }
                                }
                            }
                        }
                    }
                }

                return d;
            }
        }
        #endregion

        #region Private Data
        /// <summary>
        /// Membership here decides which measurement events are acted on, because the handlers
        /// check Contains(sender).
        /// </summary>
        private LengthRequests m_measurements = new LengthRequests();    // the known measurements
        /// <summary>
        /// Index 0 is always the one passed to SetSpectrumMeasurement, so the earliest spectral
        /// measurement still present is the active one.
        /// </summary>
        private ArrayList m_spectrumMeasurements = new ArrayList();      // all known spectral measurements
        /// <summary>
        /// Starts in auto. While auto, SetAutoAnalysisOffset derives it from precharge, start
        /// reference and trigger position.
        /// </summary>
        private NumericCell m_analysisOffset;               // the distance from the start, in time, to the actual start
                                                            // acquisition
        private AnalysisTimingCell m_analysisLengthRequested; // the requested analysis length

        /// <summary>
        /// Read-only and not saved; copied from the requested length once a record exists.
        /// </summary>
        private AnalysisTimingCell m_analysisLengthActual;  // the analysis length actually used

        /// <summary>
        /// Recomputed by UpdateAnalysisStop in seconds.
        /// </summary>
        private NumericCell m_analysisStop;                 // (the sum of the analysisOffset and the analysisLength)

        /// <summary>
        /// Unlike the analysis offset, it is not initialised in auto, so no automatic value is ever
        /// computed for it.
        /// </summary>
        private NumericCell m_spectrumOffset;               // the distance from the start, in time, to the actual start of spectral 
                                                            // acquisition

        private AnalysisTimingCell m_spectrumLengthRequested; // the requested spectrum analysis length

        /// <summary>
        /// Read-only and not saved; copied from the spectrum requested length once a record exists.
        /// </summary>
        private AnalysisTimingCell m_spectrumLengthActual;  // the spectrum analysis length actually used

        /// <summary>
        /// Recomputed by UpdateSpectrumStop in seconds.
        /// </summary>
        private NumericCell m_spectrumStop;                 // (the sum of the spectralOffset and the spectralLength)

        /// <summary>
        /// Switches how ranges and the acquisition length are computed. AcquisitionStart measures
        /// from the record start; TriggerPoint and Auto measure from the trigger.
        /// </summary>
        private EnumCell<TimingReference> m_startReference;     // the origin to which the offset is referenced

        /// <summary>
        /// Passed to both requested and actual length cells of type AnalysisTimingCell.
        /// </summary>
        private EnumCell<AnalysisTimeUnits> m_unitsCell;

        /// <summary>
        /// Its value sets m_oneSymbol, and a Set change re-runs ComputeOneSymbol in two evaluators.
        /// </summary>
        private NumericCell m_symbolRateCell;

        /// <summary>
        /// When true, Update and several event handlers recompute lengths from the measurements.
        /// </summary>
        private BooleanCell m_runCell;

        /// <summary>
        /// -1 means no record yet. Every check for a value above 0.0 makes the offset,
        /// actual-length and reference evaluators do nothing until a DataReady has arrived.
        /// </summary>
        private double m_currentRecordLength = -1.0;        // the length of the current acquisition (from the data source)

        /// <summary>
        /// Already reduced by the pre-acquisition length in OnDataReady.
        /// </summary>
        private decimal m_currentRecordTriggerPosition;     // the trigger position of the current acquisition (from the data source)

        /// <summary>
        /// Seconds per symbol, 1/symbol rate, or 0 when the rate is not positive. It serves as a
        /// margin and a floor in range and acquisition length computations.
        /// </summary>
        private double m_oneSymbol;

        /// <summary>
        /// Independent lets the spectrum request its own length. Common folds the spectrum
        /// measurement into the analysis length and stops SetSpectrumRequestedAnalysisLength.
        /// </summary>
        private EnumCell<SpectrumAnalysisTimeMode> m_spectrumMode;

        /// <summary>
        /// Registered with late notify priority. Its value is also written to
        /// m_sourceSettings.AcquisitionLength whenever positive.
        /// </summary>
        private NumericCell m_acqLength;                    // the length of the acquisition to be requested from the data source

        /// <summary>
        /// Set only by SetMinimumAnalysisOffset, from the largest minimum analysis offset of the
        /// measurements.
        /// </summary>
        private NumericCell m_preCharge;                    // the precharge period (in time) required for this measurement, in 
                                                            // addition to the time defined by offset and length

        private TimeWindowCell m_resultsTimeWindow;         // a cell to hold the primary measurement's results time window

        /// <summary>
        /// Cleared by Restore and set by OnMaxAcquistionLengthChanged. SetLengthRequestConstraints
        /// returns without effect while it is false.
        /// </summary>
        private bool m_maxAcqLengthValid;                   // true after the maximum acquisition length on the source has 
                                                            // been found
        private bool m_refreshRequestedRanges;              // true when the offset and length ranges need to be recomputed

        /// <summary>
        /// These three are null while disconnected. Settings are also null when the source's parent
        /// is not an IAcquisitionSourceInternal, which disables SetAcqLength and the constraints.
        /// </summary>
        private IDataSource m_source;
        private IDataSourceEvents m_sourceEvents;
        private ISourceSettings m_sourceSettings;

        /// <summary>
        /// May be null; set by PrimaryMeasurementChanged.
        /// </summary>
        private IMeasurementInternal m_primaryMeasurement;
        /// <summary>
        /// The spectral measurement whose AnalysisLengthChanged event is currently subscribed;
        /// chosen by SetSpectrumMeasurement.
        /// </summary>
        private IMeasurementInternal m_spectrumMeasurement;

        private IAnalysis m_analysis;                       // the analysis object, set at construction
        private IAnalysisConfiguration m_analysisConfig;    // configuration for which sources to use for analysis timing

        /// <summary>
        /// Delegates are created once and kept in fields, so the same instances can be removed on
        /// RemoveMeasurement, SetSpectrumMeasurement and DisconnectSource.
        /// </summary>
        private EventHandler m_dataReadyHandler;
        private DataReadyHandlerDelegate m_dataReadyHandlerDelegate;
        private EventHandler m_maxAcqLengthHandler;
        private EventHandler m_triggerPositionHandler;
        private EventHandler m_analysisLengthHandler;
        private EventHandler m_analysisMinOffsetHandler;
        private EventHandler m_numberAcqsNeededHandler;
        private EventHandler m_spectrumAnalysisLengthHandler;

        /// <summary>
        /// Taken from ClientContext.ClientID at construction. DataReady work is handed to it
        /// through BlindInvoke rather than run on the raising thread.
        /// </summary>
        private STADelegator m_staDelegator;
        /// <summary>
        /// One two-slot array reused for every BlindInvoke; the slots match the delegate's
        /// recordLength and triggerPosition parameters.
        /// </summary>
        private object[] m_dataReadyHandlerArguments = new object[2];

        /// <summary>
        /// Initial value for both the analysis and the spectrum requested-length cells.
        /// </summary>
        private decimal m_defaultLen;
        #endregion Private Data

        /// <summary>
        /// Target signature for m_staDelegator.BlindInvoke, bound to OnDataReadyHandler.
        /// </summary>
        private delegate void DataReadyHandlerDelegate(double recordLength, decimal triggerPosition);
        

        #region Constructors and Destructors

        /// <summary>
        /// Fields are assigned before ComputeOneSymbol, which reads m_symbolRateCell.
        /// CreateChildren comes last because it uses m_defaultLen, m_unitsCell and
        /// m_symbolRateCell.
        /// </summary>
        public AnalysisTimingCells(InstrumentStateDatabase db, IAnalysis analysis, decimal defaultAnalysisLength,
            EnumCell<AnalysisTimeUnits> unitsCell, NumericCell symbolRateCell, BooleanCell runCell,
            IAnalysisConfiguration analysisConfig)
            : base(db, "analysisTiming")
        {
            m_analysis = analysis;
            m_analysisConfig = analysisConfig;

            m_dataReadyHandler = new EventHandler(OnDataReady);
            m_dataReadyHandlerDelegate = new DataReadyHandlerDelegate(OnDataReadyHandler);
            m_maxAcqLengthHandler = new EventHandler(OnMaxAcquistionLengthChanged);
            m_triggerPositionHandler = new EventHandler(OnTriggerPositionChanged);
            m_analysisLengthHandler = new EventHandler(OnAnalysisLengthChanged);
            m_analysisMinOffsetHandler = new EventHandler(OnMinimumAnalysisOffsetChanged);
            m_numberAcqsNeededHandler = new EventHandler(OnNumberAcquisitionsNeededChanged);
            m_spectrumAnalysisLengthHandler = new EventHandler(OnSpectrumAnalysisLengthChanged);

            m_staDelegator = ClientContext.ClientID.Delegator;

            m_defaultLen = defaultAnalysisLength;

            m_unitsCell = unitsCell;
            m_symbolRateCell = symbolRateCell;
            m_runCell = runCell;

            // Leaves m_oneSymbol at 0 when symbolRateCell is null.
            ComputeOneSymbol();

            this.ChildrenInheritSaveSubsetMembership = true;

            CreateChildren();
        }
        #endregion

        #region Public methods
        #region Overrides of CompositeCell
        /// <summary>
        /// Every time cell shows seconds with a nano prefix to three significant figures.
        /// Dependencies declared at the end decide which evaluators run when a cell changes.
        /// </summary>
        public override void CreateChildren()
        {
            UnitsType units = UnitsType.s;
            MetricPrefix prefix = MetricPrefix.n;
            RoundMode roundmode = RoundMode.Significant;
            int sigFigs = 3;

            // Its update function, UpdateAnalysisOffset, is shared with the spectrum offset.
            m_analysisOffset = new NumericCell(ISDB, "anOffset", 0, 0);
            m_analysisOffset.InitIncrementPolicy(IncrementPolicySet.User, IncrPolicy.Auto);
            m_analysisOffset.InitIncrementPolicy(IncrementPolicySet.Min, IncrPolicy.Auto);
            m_analysisOffset.InitializeAuto(true, true);
            m_analysisOffset.SetDisplayAttributes("Analysis Offset");
            m_analysisOffset.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_analysisOffset.UpdateFunction = UpdateAnalysisOffset;
            AddChild(m_analysisOffset);


            // Read-only, unsaved output, kept as offset plus actual length.
            m_analysisStop = new NumericCell(ISDB, "anStop", 0, 0);
            m_analysisStop.SetDisplayAttributes("Analysis Stop");
            m_analysisStop.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_analysisStop.ReadOnly = true;
            m_analysisStop.Savable = false;
            m_analysisStop.UpdateFunction = UpdateAnalysisStop;
            AddChild(m_analysisStop);

            // Starts at the default length in auto, so SetRequestedAnalysisLength may replace it
            // with the measurements' largest length.
            m_analysisLengthRequested = new AnalysisTimingCell(ISDB, "anLenReq", m_defaultLen, m_defaultLen,
                m_unitsCell, m_symbolRateCell);
            m_analysisLengthRequested.InitIncrementPolicy(IncrementPolicySet.User, IncrPolicy.Normal);
            m_analysisLengthRequested.InitIncrementPolicy(IncrementPolicySet.Min, IncrPolicy.Auto);
            m_analysisLengthRequested.InitIncrementProportion(IncrementPolicySet.Min, 0.1m);
            m_analysisLengthRequested.InitializeAuto(true, true);
            m_analysisLengthRequested.SetDisplayAttributes("Analysis Length Requested");
            m_analysisLengthRequested.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_analysisLengthRequested.UpdateFunction = UpdateAnalysisLengthRequested;
            AddChild(m_analysisLengthRequested);

            // Starts at -1, a value that shows no record has set it yet.
            m_analysisLengthActual = new AnalysisTimingCell(ISDB, "anLenActual", -1, -1, m_unitsCell, m_symbolRateCell);
            m_analysisLengthActual.SetDisplayAttributes("Analysis Length Actual");
            m_analysisLengthActual.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_analysisLengthActual.ReadOnly = true;
            m_analysisLengthActual.Savable = false;
            m_analysisLengthActual.UpdateFunction = UpdateAnalysisLengthActual;
            AddChild(m_analysisLengthActual);

            // spectral offset and length cells
            m_spectrumOffset = new NumericCell(ISDB, "specanOffset", 0, 0);
            // Same update function as the analysis offset, so setting either offset recomputes the
            // shared ranges.
            m_spectrumOffset.InitIncrementPolicy(IncrementPolicySet.User, IncrPolicy.Auto);
            m_spectrumOffset.InitIncrementPolicy(IncrementPolicySet.Min, IncrPolicy.Auto);
            m_spectrumOffset.SetDisplayAttributes("Spectrum Offset");
            m_spectrumOffset.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_spectrumOffset.UpdateFunction = UpdateAnalysisOffset;
            AddChild(m_spectrumOffset);

            m_spectrumStop = new NumericCell(ISDB, "specanStop", 0, 0);
            m_spectrumStop.SetDisplayAttributes("Spectrum Stop");
            m_spectrumStop.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_spectrumStop.ReadOnly = true;
            m_spectrumStop.Savable = false;
            m_spectrumStop.UpdateFunction = UpdateSpectrumStop;
            AddChild(m_spectrumStop);

            m_spectrumLengthRequested = new AnalysisTimingCell(ISDB, "specanLenReq", m_defaultLen, m_defaultLen,
                m_unitsCell, m_symbolRateCell);
            m_spectrumLengthRequested.InitIncrementPolicy(IncrementPolicySet.User, IncrPolicy.Normal);
            m_spectrumLengthRequested.InitIncrementPolicy(IncrementPolicySet.Min, IncrPolicy.Auto);
            m_spectrumLengthRequested.InitIncrementProportion(IncrementPolicySet.Min, 0.1m);
            m_spectrumLengthRequested.InitializeAuto(true, true);
            m_spectrumLengthRequested.SetDisplayAttributes("Spectrum Length Requested");
            m_spectrumLengthRequested.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_spectrumLengthRequested.UpdateFunction = UpdateSpectrumLengthRequested;
            AddChild(m_spectrumLengthRequested);

            m_spectrumLengthActual = new AnalysisTimingCell(ISDB, "specanLenActual", -1, -1, m_unitsCell, m_symbolRateCell);
            m_spectrumLengthActual.SetDisplayAttributes("Spectrum Length Actual");
            m_spectrumLengthActual.SetNumericDisplayAttributes(units, prefix, roundmode, sigFigs);
            m_spectrumLengthActual.ReadOnly = true;
            m_spectrumLengthActual.Savable = false;
            m_spectrumLengthActual.UpdateFunction = UpdateSpectrumLengthActual;
            AddChild(m_spectrumLengthActual);

            // Starts in Independent mode; the two requested-length cells depend on it.
            m_spectrumMode = new EnumCell<SpectrumAnalysisTimeMode>(ISDB, "specanMode", 
                SpectrumAnalysisTimeMode.Independent, SpectrumAnalysisTimeMode.Independent);
            AddChild(m_spectrumMode);

            // Range limits the selectable references to AcquisitionStart and TriggerPoint.
            m_startReference = new EnumCell<TimingReference>(ISDB, "anStartRef", TimingReference.AcquisitionStart, TimingReference.AcquisitionStart);
            m_startReference.Range = new TimingReference[] { TimingReference.AcquisitionStart, TimingReference.TriggerPoint };
            m_startReference.SetDisplayAttributes(string.Empty, "Analysis Start Reference");
            m_startReference.UpdateFunction = UpdateAnalysisStartReference;
            // Self-dependency lets UpdateAnalysisStartReference see its own Set change.
            m_startReference.MakeDependentOn(m_startReference);
            AddChild(m_startReference);

            m_resultsTimeWindow = new TimeWindowCell(ISDB, "timeWin");
            m_resultsTimeWindow.Savable = false;
            AddChild(m_resultsTimeWindow);

            // Not saved or defaulted; it is always recomputed from offsets, lengths, reference,
            // precharge and mode through UpdateAcqLength.
            m_acqLength = new NumericCell(ISDB, "acqLength", 0, 0, NotifyPriority.Late);
            m_acqLength.Savable = false;
            m_acqLength.Defaultable = false;
            m_acqLength.UpdateFunction = UpdateAcqLength;
            AddChild(m_acqLength);

            // Has no update function; only SetMinimumAnalysisOffset writes it.
            m_preCharge = new NumericCell(ISDB, "preCharge", 0, 0);
            m_preCharge.Savable = false;
            m_preCharge.Defaultable = false;
            AddChild(m_preCharge);

            // initialize dependencies
            m_analysisOffset.ProportionIncrementCell = m_analysisLengthRequested;
            // Proportional increments of the offset follow the requested length.
            m_analysisOffset.MakeDependentOn(m_analysisOffset);
            // A precharge change re-evaluates the offset.
            m_analysisOffset.MakeDependentOn(m_preCharge);

            m_spectrumOffset.ProportionIncrementCell = m_spectrumLengthRequested;
            m_spectrumOffset.MakeDependentOn(m_spectrumOffset);

            // Stop follows its two addends. The spectrum stop below is wired the same way.
            m_analysisStop.MakeDependentOn(m_analysisOffset);
            m_analysisStop.MakeDependentOn(m_analysisLengthActual);

            m_spectrumStop.MakeDependentOn(m_spectrumOffset);
            m_spectrumStop.MakeDependentOn(m_spectrumLengthActual);

            // Mode and symbol rate changes reach UpdateAnalysisLengthRequested through these
            // links.
            m_analysisLengthRequested.MakeDependentOn(m_spectrumMode);
            m_analysisLengthRequested.MakeDependentOn(m_analysisLengthRequested);
            m_analysisLengthRequested.MakeDependentOn(m_preCharge);
            m_analysisLengthRequested.MakeDependentOn(m_symbolRateCell);

            m_spectrumLengthRequested.MakeDependentOn(m_spectrumMode);
            m_spectrumLengthRequested.MakeDependentOn(m_spectrumLengthRequested);

            // The actual length re-evaluates when the requested length, precharge or symbol rate
            // change.
            m_analysisLengthActual.MakeDependentOn(m_analysisLengthRequested);
            m_analysisLengthActual.MakeDependentOn(m_analysisLengthActual);
            m_analysisLengthActual.MakeDependentOn(m_preCharge);
            m_analysisLengthActual.MakeDependentOn(m_symbolRateCell);

            m_spectrumLengthActual.MakeDependentOn(m_spectrumLengthRequested);
            m_spectrumLengthActual.MakeDependentOn(m_spectrumLengthActual);

            // Each input to ComputeAcqLength is listed, so a change to any of them re-runs
            // SetAcqLength.
            m_acqLength.MakeDependentOn(m_analysisOffset);
            m_acqLength.MakeDependentOn(m_spectrumOffset);
            m_acqLength.MakeDependentOn(m_analysisLengthRequested);
            m_acqLength.MakeDependentOn(m_spectrumLengthRequested);
            m_acqLength.MakeDependentOn(m_startReference);
            m_acqLength.MakeDependentOn(m_preCharge);
            m_acqLength.MakeDependentOn(m_spectrumMode);

            // The composite depends on the run cell, so Update runs when Run changes.
            MakeDependentOn(m_runCell);
        }

        /// <summary>
        /// Override of base class method.
        /// </summary>
        /// <param name="archive">An archive of values.</param>
        /// <param name="restoreWhat">The save/restore subset to restore from.</param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // Groups the range resets and the base restore into one subtransaction; the finally
            // block ends it even if the restore throws.
            ISDB.BeginSubtransaction(true);
            try
            {
                // Until the source reports its maximum acquisition length again,
                // SetLengthRequestConstraints does nothing.
                m_maxAcqLengthValid = false;
                // Reopens the analysis request to [1 ns, 5e6 s] and the spectrum request to the
                // full decimal range before base.Restore writes values.
                m_analysisLengthRequested.InitRange((RSAMath.SafeConvert(m_minTime)),
                    (RSAMath.SafeConvert(m_maxTime)));

                m_spectrumLengthRequested.InitRange(decimal.MinValue, decimal.MaxValue);

                // Puts the evaluators back into the "no record yet" state until the next
                // DataReady.
                m_currentRecordLength = -1.0;

                base.Restore(archive, restoreWhat);
            }
            finally
            {
                ISDB.EndSubtransaction();
            }
        }

        /// <summary>
        /// Unsubscribes from the source and unregisters the analysis before the cells are disposed.
        /// </summary>
        public override void Dispose()
        {
            DisconnectSource();
            base.Dispose();
        }

        /// <summary>
        /// Acts only when Run was Set and is now true. Lengths and precharge are recomputed first;
        /// then the max-length and trigger paths reapply constraints, and each ends by setting the
        /// requested length again inside the new range.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (ISDB.ParameterChangeReasonIncludes(m_analysis.SystemParameters.Run, ChangeReason.Set))
            {
                if (m_runCell.Value)
                {
                    SetRequestedAnalysisLength();
                    SetMinimumAnalysisOffset();
                    SetSpectrumRequestedAnalysisLength();
                    MaxAcqLengthChanged();
                    TriggerPositionChanged();
                }
            }
        }

        #region Cell Evaluators
        /// <summary>
        /// Only after a record exists, because the ranges need m_currentRecordLength. Both change
        /// flags are forced true so ranges and constraints are redone for the new origin.
        /// </summary>
        private void UpdateAnalysisStartReference(Cell _this)
        {
            if ((m_currentRecordLength > 0.0) &&
                ISDB.CellChangeReasonIncludes(m_startReference, ChangeReason.Set))
            {
                SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
                SetLengthRequestConstraints();
            }
        }

        /// <summary>
        /// Runs only for Set changes of offset or actual length. For example, 1 ms offset plus 4 ms
        /// actual gives a 5 ms stop.
        /// </summary>
        private void UpdateAnalysisStop(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_analysisOffset, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_analysisLengthActual, ChangeReason.Set))
            {
                m_analysisStop.InternalSetValue(m_analysisOffset.GetValueDecimal(UnitsType.s) +
                    m_analysisLengthActual.GetValueDecimal(UnitsType.s), false, IncrementPolicySet.User);
            }
        }

        private void UpdateSpectrumStop(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_spectrumOffset, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_spectrumLengthActual, ChangeReason.Set))
            {
                m_spectrumStop.InternalSetValue(m_spectrumOffset.GetValueDecimal(UnitsType.s) +
                    m_spectrumLengthActual.GetValueDecimal(UnitsType.s), false, IncrementPolicySet.User);
            }
        }

        /// <summary>
        /// An Auto change or a mode change re-derives the length from the measurements. A symbol
        /// rate change alters m_oneSymbol, which both bounds of the requested range use.
        /// </summary>
        private void UpdateAnalysisLengthRequested(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_spectrumMode, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_analysisLengthRequested, ChangeReason.Auto))
            {
                SetRequestedAnalysisLength();
            }

            if (ISDB.CellChangeReasonIncludes(m_symbolRateCell, ChangeReason.Set))
            {
                ComputeOneSymbol();
                SetLengthRequestConstraints();
            }
        }


        /// <summary>
        /// Mode changes matter because the spectrum auto length is applied only outside Common
        /// mode.
        /// </summary>
        private void UpdateSpectrumLengthRequested(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_spectrumMode, ChangeReason.Set) ||
                ISDB.CellChangeReasonIncludes(m_spectrumLengthRequested, ChangeReason.Auto))
            {
                SetSpectrumRequestedAnalysisLength();
            }

        }

        /// <summary>
        /// Nothing happens before the first record. Afterwards a Set of the request, or OnSet of
        /// the actual length, copies the request into the actual length.
        /// </summary>
        private void UpdateAnalysisLengthActual(Cell _this)
        {
            if (m_currentRecordLength > 0.0)
            {
                if (ISDB.CellChangeReasonIncludes(m_analysisLengthRequested, ChangeReason.Set) ||
                    ISDB.CellChangeReasonIncludes(m_analysisLengthActual, ChangeReason.OnSet))
                {

                    SetAnalysisLengthActualFromRequested();
                }

                // Ranges use m_oneSymbol as a margin, so a new symbol rate forces a full range
                // recompute.
                if (ISDB.CellChangeReasonIncludes(m_symbolRateCell, ChangeReason.Set))
                {
                    ComputeOneSymbol();
                    SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
                }
            }
        }

        /// <summary>
        /// Same gating as the analysis actual length, without the symbol-rate branch.
        /// </summary>
        private void UpdateSpectrumLengthActual(Cell _this)
        {
            if (m_currentRecordLength > 0.0)
            {
                if (ISDB.CellChangeReasonIncludes(m_spectrumLengthRequested, ChangeReason.Set) ||
                    ISDB.CellChangeReasonIncludes(m_spectrumLengthActual, ChangeReason.OnSet))
                {
                    SetSpectrumLengthActualFromRequested();
                }
            }
        }

        /// <summary>
        /// A user Set of either offset redoes ranges and constraints. A switch of the analysis
        /// offset to Auto first computes its auto value, then redoes the ranges around it.
        /// </summary>
        private void UpdateAnalysisOffset(Cell _this)
        {
            if (m_currentRecordLength > 0.0)
            {
                if (ISDB.CellChangeReasonIncludes(m_analysisOffset, ChangeReason.Set) ||
                    ISDB.CellChangeReasonIncludes(m_spectrumOffset, ChangeReason.Set))
                {
                    SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
                    SetLengthRequestConstraints();
                }

                if (ISDB.CellChangeReasonIncludes(m_analysisOffset, ChangeReason.Auto))
                {
                    SetAutoAnalysisOffset();
                    SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
                }
            }
        }

        /// <summary>
        /// Runs whenever any of the cells listed as acqLength dependencies changes.
        /// </summary>
        private void UpdateAcqLength(Cell _this)
        {
            SetAcqLength();
        }

        private void UpdateAdditionalAcquisitionLength(Cell _this)
        {
            SetAcqLength();
        }
        #endregion
        #endregion
        #endregion

        #region Implementation of IAnalysisTimingParameters
        #region Properties
        /// <summary>
        /// Each property returns the child cell itself, so callers read and write the same cells
        /// the evaluators maintain.
        /// </summary>
        public INumericParameter Offset
        {
            get { return m_analysisOffset; }
        }

        public INumericParameter Stop
        {
            get { return m_analysisStop; }
        }

        public INumericParameter LengthRequested
        {
            get { return m_analysisLengthRequested; }
        }

        public INumericParameter LengthActual
        {
            get { return m_analysisLengthActual; }
        }

        public INumericParameter SpectrumOffset
        {
            get { return m_spectrumOffset; }
        }

        public INumericParameter SpectrumStop
        {
            get { return m_spectrumStop; }
        }

        public INumericParameter SpectrumLengthRequested
        {
            get { return m_spectrumLengthRequested; }
        }

        public INumericParameter SpectrumLengthActual
        {
            get { return m_spectrumLengthActual; }
        }

        public IEnumParameter<SpectrumAnalysisTimeMode> SpectrumMode
        {
            get { return m_spectrumMode; }
        }

        public IEnumParameter<TimingReference> StartReference
        {
            get { return m_startReference; }
        }

        public INumericParameter AcquisitionLengthRequested
        {
            get { return m_acqLength; }
        }

        public ITimeWindowResult PrimaryMeasurementResultsTimeWindow
        {
            get { return m_resultsTimeWindow; }
        }

        #endregion

        #region Methods
        #region SetDataSource
        /// <summary>
        /// A source whose type differs from the configured timing data stream is ignored and leaves
        /// any current connection in place. Otherwise the old source is dropped before the new one
        /// is connected, all in one transaction.
        /// </summary>
        public void SetDataSource(IDataSource source)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (UseThisSource(source))
                {
                    DisconnectSource();
                    ConnectSource(source);
                }
            }
        }    
        #endregion
    
        #region AddMeasurement
        /// <summary>
        /// Null and already registered measurements are ignored. A new one is added to the list
        /// before OnMinimumAnalysisOffsetChanged runs, because that handler only acts for listed
        /// senders, so its minimum offset enters the precharge at once.
        /// </summary>
        public void AddMeasurement(IMeasurementInternal measurement)
        {
            // Manual dispose in finally, equivalent to a using block.
            IDisposable t = ISDB.BeginImplicitTransaction();
            try
            {
                if (measurement != null && !m_measurements.Contains(measurement))
                {
                    m_measurements.Add(measurement);
                    measurement.AnalysisLengthChanged += m_analysisLengthHandler;
                    measurement.NumberAcquisitionsNeededChanged += m_numberAcqsNeededHandler;
                    measurement.MinimumAnalysisOffsetChanged += m_analysisMinOffsetHandler;
                    OnMinimumAnalysisOffsetChanged(measurement, EventArgs.Empty);
                    // Spectral measurements are recognised by their runtime type implementing
                    // ISpectrumMeasurement.
                    bool spectralMeas = typeof(ISpectrumMeasurement).IsAssignableFrom(measurement.GetType());
                    if (spectralMeas)
                    {
                        if (!m_spectrumMeasurements.Contains(measurement))
                        {
                            m_spectrumMeasurements.Add(measurement);
                        }

                        // Always re-selects index 0, so adding a second spectral measurement keeps
                        // the first. Re-selecting the same object unsubscribes and resubscribes,
                        // leaving one subscription.
                        SetSpectrumMeasurement(m_spectrumMeasurements[0] as IMeasurementInternal);
                    }

                    // Both lengths are recomputed because the new measurement may now be the
                    // largest.
                    SetRequestedAnalysisLength();
                    SetSpectrumRequestedAnalysisLength();
                }
            }
            finally
            {
                if (t != null)
                {
                    t.Dispose();
                }
            }
        }
        #endregion

        #region RemoveMeasurement
        /// <summary>
        /// Unregistered or null measurements are ignored. Events are detached first, so the removed
        /// measurement cannot trigger recomputes during the rest of this call.
        /// </summary>
        public void RemoveMeasurement(IMeasurementInternal measurement)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (measurement != null && m_measurements.Contains(measurement))
                {
                    measurement.AnalysisLengthChanged -= m_analysisLengthHandler;
                    measurement.NumberAcquisitionsNeededChanged -= m_numberAcqsNeededHandler;
                    measurement.MinimumAnalysisOffsetChanged -= m_analysisMinOffsetHandler;

                    if (m_spectrumMeasurements.Contains(measurement))
                    {
                        if (m_spectrumMeasurements.Contains(measurement))
                        {
                            m_spectrumMeasurements.Remove(measurement);
                        }

                        // If the active spectrum measurement leaves, the next remaining spectral
                        // one takes over, or none when the list is empty.
                        if (measurement == m_spectrumMeasurement)
                        {
                            if (m_spectrumMeasurements.Count > 0)
                            {
                                SetSpectrumMeasurement(m_spectrumMeasurements[0] as IMeasurementInternal);
                            }
                            else
                            {
                                SetSpectrumMeasurement(null);
                            }
                        }
                    }

                    // Removed from the list before recomputing, so its lengths and offsets no
                    // longer count.
                    m_measurements.Remove(measurement);
                    SetRequestedAnalysisLength();
                    SetSpectrumRequestedAnalysisLength();
                    SetMinimumAnalysisOffset();
                }
            }
        }
        #endregion

        #region PrimaryMeasurementChanged
        /// <summary>
        /// Auto length and precharge depend on which measurement is primary, so both are
        /// recomputed.
        /// </summary>
        public void PrimaryMeasurementChanged(IMeasurementInternal primaryMeasurement)
        {
            IDisposable t = ISDB.BeginImplicitTransaction();
            try
            {
                IMeasurementInternal oldPrimaryMeas = m_primaryMeasurement;
                m_primaryMeasurement = primaryMeasurement;
                SetRequestedAnalysisLength();
                SetMinimumAnalysisOffset();

                // SetAcqLength is called directly here only when a primary is set for the first
                // time after none.
                if (oldPrimaryMeas == null && primaryMeasurement != null)
                {
                    SetAcqLength();
                }
            }
            finally
            {
                if(t != null)
                {
                    t.Dispose();
                }
            }
        }
        #endregion
        #endregion 
        #endregion
    
        #region Private methods
        /// <summary>
        /// Returns false when there is no analysis configuration. Otherwise it matches the source's
        /// SourceType string against the configured timing data stream.
        /// </summary>
        private bool UseThisSource(IDataSource source)
        {
            bool b = false;
            if (m_analysisConfig != null)
            {

                string dataStream;
                m_analysisConfig.GetDataStreamForAnalysisTiming(out dataStream);
                b = source.Info.SourceType == dataStream;
            }

            return b;
        }

        /// <summary>
        /// Registers this analysis with the source and subscribes to DataReady. Settings come from
        /// the parent acquisition source by analysis ID; when found, both settings handlers run
        /// once and acqLength is touched so its evaluator recomputes against the new source.
        /// </summary>
        private void ConnectSource(IDataSource source)
        {
            if (source != null)
            {
                m_source = source;
                m_sourceEvents = source.Register(m_analysis as IAnalysisInternal);
                if (m_sourceEvents != null)
                {
                    m_sourceEvents.DataReady += m_dataReadyHandler;
                }

                // Reset first, so a source without usable parent settings leaves settings null.
                m_sourceSettings = null;
                if (m_source.ParentSource != null)
                {
                    IAcquisitionSourceInternal acqSourceInt = m_source.ParentSource as IAcquisitionSourceInternal;
                    if (acqSourceInt != null)
                    {
                        m_sourceSettings = acqSourceInt.GetSourceSettingsObject(m_analysis.ID);
                    }
                }

                if (m_sourceSettings != null)
                {
                    m_sourceSettings.MaxAcquisitionLengthChanged += m_maxAcqLengthHandler;
                    m_sourceSettings.TriggerPositionChanged += m_triggerPositionHandler;
                    OnMaxAcquistionLengthChanged(m_sourceSettings, EventArgs.Empty);
                    OnTriggerPositionChanged(m_sourceSettings, EventArgs.Empty);
                    m_acqLength.Touch();
                }
            }
        }

        /// <summary>
        /// Undoes ConnectSource in reverse. Nulling every reference makes a second call, as from
        /// Dispose, do nothing.
        /// </summary>
        private void DisconnectSource()
        {
            if (m_source != null)
            {
                if (m_sourceEvents != null)
                {
                    m_sourceEvents.DataReady -= m_dataReadyHandler;
                    m_sourceEvents = null;
                }

                if (m_sourceSettings != null)
                {
                    m_sourceSettings.MaxAcquisitionLengthChanged -= m_maxAcqLengthHandler;
                    m_sourceSettings.TriggerPositionChanged -= m_triggerPositionHandler;
                    m_sourceSettings = null;
                }

                m_source.UnRegister(m_analysis.ID);
                m_source = null;
            }
        }

        private void SetActualDataParameters(double recordLength, decimal triggerPosition)
        {
            // store the new record size and determine if it changed
            bool recordLengthChanged = m_currentRecordLength != recordLength;
            // Both flags compare against the stored values before they are overwritten. Dependees
            // then know which input moved.
            bool triggerPositionChanged = m_currentRecordTriggerPosition != triggerPosition;

            m_currentRecordLength = recordLength;
            m_currentRecordTriggerPosition = triggerPosition;

            // A non-positive record length is stored but triggers nothing, which returns the
            // evaluators to waiting.
            if (m_currentRecordLength > 0.0)
            {
                SetDataInfoDependees(recordLength, recordLengthChanged, triggerPosition, triggerPositionChanged);
            }
        }

        /// <summary>
        /// Ranges come first so the acquisition length is computed from updated cells. The
        /// acquisition length itself is recomputed only when the trigger changed.
        /// </summary>
        private void SetDataInfoDependees(double recordLength, bool lengthChanged, decimal triggerPosition, bool triggerChanged)
        {
            SetOffsetLengthRequestedRanges(recordLength, lengthChanged, triggerPosition, triggerChanged);
            SetAcqLength(triggerPosition, triggerChanged);
        }

        /// <summary>
        /// For AcquisitionStart with a 10 ms record, minAO is 0 and minAnlReq is 10 ms. For the
        /// trigger references with a 2 ms trigger position, minAO is -2 ms and minAnlReq is 8 ms,
        /// and both offsets are read relative to the trigger.
        /// </summary>
        private void SetOffsetLengthRequestedRanges(double aqlAct, bool lengthChanged, decimal trigPosn, bool triggerChanged)
        {
            bool changed = false;
            double minAO = 0.0;
            double minAnlReq = minAO;
            double ano = 0.0;
            double spano = 0.0;
            double trigPositionPct = (double)trigPosn;
            switch (m_startReference.Value)
            {
                case TimingReference.AcquisitionStart:
                    changed = lengthChanged;
                    minAO = minAnlReq = 0.0;
                    minAnlReq = aqlAct;
                    ano = m_analysisOffset.GetValue(UnitsType.s);
                    spano = m_spectrumOffset.GetValue(UnitsType.s);
                    break;

                case TimingReference.TriggerPoint:
                case TimingReference.Auto:
                    // A trigger change counts here only when the source trigger position lies
                    // strictly between 0 and 100.
                    changed = lengthChanged || (triggerChanged && (m_sourceSettings.TriggerPosition > 0 && m_sourceSettings.TriggerPosition < 100));
                    minAO = -trigPositionPct;
                    minAnlReq = aqlAct - trigPositionPct;
                    ano = trigPositionPct + m_analysisOffset.GetValue(UnitsType.s);
                    spano = trigPositionPct + m_spectrumOffset.GetValue(UnitsType.s);
                    break;

                default:
                    break;
            }

            double preCharge = m_preCharge.GetValue(UnitsType.s);
            // determine if any ranges need to be set
            if (changed || m_refreshRequestedRanges)
            {
                // Runs when the record changed or an auto value widened a range. For a 10 ms
                // record at AcquisitionStart with 1 µs symbols, the second bound is max(10 ms - 1
                // µs, 1 ns) = 9.999 ms.
                double analysisOffsetMax = minAO;
                double analysisOffsetMin = Math.Max(minAnlReq - m_oneSymbol, m_minTime);
                m_analysisOffset.SetRange(analysisOffsetMax, analysisOffsetMin, UnitsType.s);
                // Auto offset is recomputed right after its range is replaced.
                SetAutoAnalysisOffset();

                // The spectrum offset gets the same first bound and the record-based bound,
                // without the symbol margin.
                double spectrumOffsetMin = Math.Max(minAnlReq, m_minTime);
                m_spectrumOffset.SetRange(minAO, spectrumOffsetMin, UnitsType.s);
                // Cleared once the ranges are rebuilt, so OnDataReady stops forcing updates for
                // it.
                m_refreshRequestedRanges = false;
            }

            // for those cells that have changed because the recordLength changed:
            if (changed)
            {
                // get the proper minimum for ano
                ano = Math.Max(ano, preCharge);

                // Example: 10 ms record, offset 1 ms, precharge 2 ms, 1 µs symbol. ano becomes 2
                // ms and the maximum is 7.999 ms. A negative result collapses the range to one
                // symbol.
                double analysisLengthActualMax = aqlAct - ano - m_oneSymbol;
                m_analysisLengthActual.SetRange(m_oneSymbol, Math.Max(analysisLengthActualMax, m_oneSymbol), UnitsType.s);

                // Copies the request into the actual length after its new range is set.
                SetAnalysisLengthActualFromRequested();

                // Spectrum actual maximum is record minus spectrum start, floored at 1 ns.
                double spectrumLengthActualMax = aqlAct - spano;

                m_spectrumLengthActual.SetRange(m_minTime, Math.Max(spectrumLengthActualMax, m_minTime), UnitsType.s);

                SetSpectrumLengthActualFromRequested();
            }
        }

        /// <summary>
        /// Does nothing unless the request is in auto, and ignores a 0 result, such as from an
        /// empty list.
        /// </summary>
        private void SetRequestedAnalysisLength()
        {
            if (m_analysisLengthRequested.Auto)
            {
                double cv = m_measurements.GetAutoLength(m_spectrumMeasurement, m_primaryMeasurement, m_spectrumMode.Value);

                if (cv > 0.0)
                {
                    // widen range if necessary
                    if (cv > m_analysisLengthRequested.Maximum)
                    {
                        // Widening lets the auto value fit; the refresh flag makes the next record
                        // rebuild the dependent ranges. Example: Maximum 1 ms and cv 2 ms gives
                        // Maximum 2 ms.
                        m_refreshRequestedRanges = true;
                        m_analysisLengthRequested.Maximum = cv;
                    }
                    else if (cv < m_analysisLengthRequested.Minimum)
                    {
                        m_refreshRequestedRanges = true;
                        m_analysisLengthRequested.Minimum = cv;
                    }

                    using (ISDB.BeginImplicitTransaction())
                    {
                        m_analysisLengthRequested.InternalSetValue(cv, false, IncrementPolicySet.User);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the precharge as the largest minimum analysis offset of the measurements.
        /// Common mode is passed so the spectrum measurement always counts here, whatever the
        /// display mode.
        /// </summary>
        private void SetMinimumAnalysisOffset()
        {
            // The precharge follows the largest minimum offset whatever the primary is.
            double newPreCharge = m_measurements.GetPrecharge(m_spectrumMeasurement, m_primaryMeasurement, SpectrumAnalysisTimeMode.Common);
            using (ISDB.BeginImplicitTransaction())
            {
                // cv records whether the precharge really moved. Only then, and only once a record
                // exists, are ranges and constraints forced, since both subtract the precharge.
                bool cv = (m_preCharge.Value != newPreCharge);
                m_preCharge.Value = newPreCharge;

                // Runs every time because at AcquisitionStart the auto offset equals the
                // precharge.
                SetAutoAnalysisOffset();

                if ((cv) && (m_currentRecordLength > 0.0))
                {
                    SetDataInfoDependees(m_currentRecordLength, true, m_currentRecordTriggerPosition, true);
                    SetLengthRequestConstraints();
                }
            }
        }

        /// <summary>
        /// Only in auto. AcquisitionStart gives the precharge. Under a trigger reference, 100%
        /// gives -(requested + precharge), putting the whole window before the trigger, and 0%
        /// gives the precharge; other positions, or missing settings, give 0. Example: 100%, 1 ms
        /// requested, 0.2 ms precharge gives -1.2 ms.
        /// </summary>
        private void SetAutoAnalysisOffset()
        {
            if (m_analysisOffset.Auto)
            {
                double newOffsetValue = 0.0;
                if (m_startReference.Value == TimingReference.AcquisitionStart)
                {
                    newOffsetValue = m_preCharge.Value;
                }
                else if (m_sourceSettings != null)
                {
                    // Reads the trigger position from the source settings of the connected source.
                    double trigPosnPct = m_sourceSettings.TriggerPosition;

                    if (trigPosnPct == 100)
                    {
                        newOffsetValue = -(m_analysisLengthRequested.Value + m_preCharge.Value);
                    }
                    else if (trigPosnPct == 0)
                    {
                        newOffsetValue = m_preCharge.Value;
                    }
                }

                // widen range as required
                if (newOffsetValue > m_analysisOffset.Maximum)
                {
                    // Range widening sets the refresh flag so the next record rebuilds the offset
                    // ranges.
                    m_refreshRequestedRanges = true;
                    m_analysisOffset.Maximum = newOffsetValue;
                }
                else if (newOffsetValue < m_analysisOffset.Minimum)
                {
                    m_refreshRequestedRanges = true;
                    m_analysisOffset.Minimum = newOffsetValue;
                }

                m_analysisOffset.InternalSetValue(newOffsetValue, false, IncrementPolicySet.User);
            }
        }

        /// <summary>
        /// Copies the spectrum measurement's length into the spectrum request only in auto, outside
        /// Common mode and when a spectrum measurement is chosen.
        /// </summary>
        private void SetSpectrumRequestedAnalysisLength()
        {
            // Uses the current spectrum measurement's AnalysisLength as is, with no range
            // widening.
            if (m_spectrumLengthRequested.Auto && m_spectrumMode.Value != SpectrumAnalysisTimeMode.Common
                && m_spectrumMeasurement != null)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_spectrumLengthRequested.InternalSetValue(m_spectrumMeasurement.AnalysisLength, false,
                        IncrementPolicySet.User);
                }
            }
        }

        /// <summary>
        /// Constraints come first, so the requested length is set within the new bounds.
        /// </summary>
        private void MaxAcqLengthChanged()
        {
            SetLengthRequestConstraints();
            SetRequestedAnalysisLength();
        }

        /// <summary>
        /// The trigger position moves both requested ranges, so both requested lengths are
        /// reapplied.
        /// </summary>
        private void TriggerPositionChanged()
        {
            SetLengthRequestConstraints();
            SetRequestedAnalysisLength();
            SetSpectrumRequestedAnalysisLength();
        }

        /// <summary>
        /// Does nothing without settings or before the max acquisition length is known. It bounds
        /// the acquisition length and both requests by the source's maximum acquisition length. For
        /// trigger references, a trigger position of 0 or below, or 100 or above, leaves every
        /// range unchanged.
        /// </summary>
        private void SetLengthRequestConstraints()
        {
            if (!((m_sourceSettings == null) || (!m_maxAcqLengthValid)))
            {
                // Start values; each reference case below overwrites all three when settings
                // exist.
                double maxASLength = m_minTime;
                double maxTPPct = 0.0;
                double maxSPLength = 0.0;
                bool cv = true;

                switch (m_startReference.Value)
                {
                    case TimingReference.AcquisitionStart:
                        if (m_sourceSettings != null)
                        {
                            maxASLength = m_sourceSettings.MaxAcquisitionLength;
                            maxTPPct = m_analysisOffset.GetValue(UnitsType.s);
                            maxSPLength = m_spectrumOffset.GetValue(UnitsType.s);
                        }
                        break;

                    case TimingReference.TriggerPoint:
                    case TimingReference.Auto:
                        {
                            if (m_sourceSettings != null)
                            {
                                maxASLength = m_sourceSettings.MaxAcquisitionLength;
                                if (m_sourceSettings.TriggerPosition <= 0 || m_sourceSettings.TriggerPosition >= 100)
                                {
                                    cv = false;
                                }

                                double trigPosn = m_sourceSettings.TriggerPosition * 0.01;
                                // The analysis start sits at the trigger plus the offset. Example:
                                // 10 ms max, 25% trigger, -1 ms offset gives 1.5 ms.
                                maxTPPct = (maxASLength * trigPosn) + m_analysisOffset.GetValue(UnitsType.s);
                                maxSPLength = (maxASLength * trigPosn) + m_spectrumOffset.GetValue(UnitsType.s);
                            }
                        }
                        break;
                }

                // A non-positive maximum leaves all ranges as they were.
                if (maxASLength > 0.0)
                {
                    if (cv)
                    {
                        double precharge = m_preCharge.GetValue(UnitsType.s);

                        double oneSymbol = m_oneSymbol;
                        // A zero symbol period, from a missing or non-positive rate, is replaced
                        // by 1 ns, so the lower bound is never zero.
                        if (oneSymbol == 0.0)
                            oneSymbol = m_minTime;

                        m_acqLength.SetRange(oneSymbol, maxASLength, UnitsType.s);

                        oneSymbol = m_oneSymbol;
                        if (oneSymbol == 0.0)
                            oneSymbol = m_minTime;
                        maxTPPct = Math.Max(maxTPPct, precharge);

                        // Example at AcquisitionStart: 10 ms max, 1 ms offset, 2 ms precharge, 1
                        // µs symbol. maxTPPct becomes 2 ms and the bound is 10 - 2 - 2 - 0.001 =
                        // 5.999 ms.
                        double maxAnlReqValue = Math.Max(maxASLength - maxTPPct - precharge - m_oneSymbol, m_oneSymbol);

                        m_analysisLengthRequested.SetRange(oneSymbol, maxAnlReqValue, UnitsType.s);

                        // Spectrum request may use everything after its start, floored at 1 ns.
                        double maxSpecanReqValue = Math.Max(maxASLength - maxSPLength, m_minTime);
                        m_spectrumLengthRequested.SetRange(m_minTime, maxSpecanReqValue, UnitsType.s);
                    }
                }
            }
        }

        /// <summary>
        /// triggerPosition is not used; only the flag decides whether to recompute.
        /// </summary>
        private void SetAcqLength(decimal triggerPosition, bool triggerChanged)
        {
            if (triggerChanged)
            {
                SetAcqLength();
            }
        }

        /// <summary>
        /// Without source settings there is nothing to size, so it returns. Otherwise the analysis
        /// and, in some cases, the spectrum acquisition needs are computed, and the larger one is
        /// written to the cell and to the source.
        /// </summary>
        private void SetAcqLength()
        {
            if (m_sourceSettings == null)
            {
                return;
            }

            double analysisAcqLength = ComputeAnalysisAcqLength();
            double specanAcqLen = 0.0;

            // The spectrum length only widens the acquisition in Independent mode, and then only if a
            // spectrum measurement shares the acquisition with a single-acquisition primary or is
            // itself the primary.
            if (m_spectrumMode.Value == SpectrumAnalysisTimeMode.Independent)
            {
                // Example: a single-acquisition demodulation primary with a separate spectrum
                // measurement sets adjSpectrumLength.
                bool adjSpectrumLength = m_primaryMeasurement != null
                    && m_spectrumMeasurement != null
                    && m_primaryMeasurement != m_spectrumMeasurement
                    && !(m_primaryMeasurement.NumberAcquisitionsNeeded > 1);

                // True when the spectrum measurement is the primary, and also when both are null,
                // since two nulls compare equal.
                bool onlyForSpectrum = m_primaryMeasurement == m_spectrumMeasurement;

                if (adjSpectrumLength || onlyForSpectrum)
                {
                    specanAcqLen = ComputeSpectrumAcqLength();
                }
            }

            // One acquisition must satisfy both windows, so the larger wins. A 0 result leaves the
            // previous acquisition length in place.
            double analAcqLen = Math.Max(analysisAcqLength, specanAcqLen);

            if (analAcqLen > 0.0)
            {
                m_acqLength.SetValue(analAcqLen, UnitsType.s);
                SetSourceAcqLength();
            }
        }

        /// <summary>
        /// The analysis side includes precharge and a margin of two symbol periods.
        /// </summary>
        private double ComputeAnalysisAcqLength()
        {
            return ComputeAcqLength(
                m_analysisOffset.GetValue(UnitsType.s),
                m_analysisLengthRequested.GetValue(UnitsType.s),
                m_preCharge.GetValue(UnitsType.s), m_oneSymbol * 2.0);
        }

        /// <summary>
        /// The spectrum side has no precharge or margin.
        /// </summary>
        private double ComputeSpectrumAcqLength()
        {
            return ComputeAcqLength(
                m_spectrumOffset.GetValue(UnitsType.s),
                m_spectrumLengthRequested.GetValue(UnitsType.s),
                0.0, 0.0);
        }

        /// <summary>
        /// The trigger position is converted from percent to a fraction. With a trigger reference,
        /// the pre-trigger part, trigPosn times the record, must hold preCharge - ano. The
        /// post-trigger part, (1 - trigPosn) times the record, must hold ano + anlReq + preCharge +
        /// oneSymbol.
        /// </summary>
        private double ComputeAcqLength(double ano, double anlReq, double preCharge, double oneSymbol)
        {
            double result = 0.0;

            if (m_sourceSettings != null)
            {
                double trigPosn = m_sourceSettings.TriggerPosition * 0.01;

                // A negative offset yields a length only under a trigger reference with the
                // trigger strictly inside the record; otherwise the result stays 0.
                if (ano < 0)
                {
                    if (m_startReference.Value != TimingReference.AcquisitionStart && trigPosn != 0 && trigPosn != 1)
                    {
                        // the 1.1 factor here gives the UUT a little more time to produce all
                        // of the data needed (particularly for upsampling applications).
                        double innerRecLength = 1.1 * ((preCharge - ano) / trigPosn);

                        // Example: trigger 25%, ano -1 ms, anlReq 2 ms, no precharge or margin.
                        // Inner is 1.1 × 1 / 0.25 = 4.4 ms, outer is 1 / 0.75 ≈ 1.33 ms, so 4.4 ms
                        // is used.
                        double outerRecLength = (ano + anlReq + preCharge + oneSymbol) / (1.0 - trigPosn);

                        result = Math.Max(innerRecLength, outerRecLength);
                    }
                }
                else
                {
                    // A trigger at 0% under a trigger reference falls to the else branch, like
                    // AcquisitionStart.
                    if (m_startReference.Value != TimingReference.AcquisitionStart && trigPosn != 0)
                    {
                        // At 100% the post-trigger part is empty, so the result stays 0.
                        if (trigPosn != 1)
                        {
                            result = Math.Max((preCharge - ano) / trigPosn,
                                (ano + anlReq + preCharge + oneSymbol) / (1.0 - trigPosn));
                        }
                    }
                    else
                    {
                        // Example: offset 1 ms, precharge 0.5 ms, request 2 ms, margin 2 µs gives
                        // 1 + 2 + 0.5 + 0.002 = 3.502 ms.
                        result = Math.Max(ano, preCharge) + anlReq + preCharge + oneSymbol;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A 1 MHz rate gives 1 µs. A rate of 0 or below gives 0, and a null cell leaves the
        /// previous value untouched.
        /// </summary>
        private void ComputeOneSymbol()
        {
            if (m_symbolRateCell != null)
            {
                double symRate = m_symbolRateCell.Value;
                if (symRate <= 0.0)
                {
                    m_oneSymbol = 0.0;
                }
                else
                {
                    m_oneSymbol = 1.0 / symRate;
                }
            }
        }

        /// <summary>
        /// Copies in seconds as decimal.
        /// </summary>
        private void SetAnalysisLengthActualFromRequested()
        {
            decimal value = m_analysisLengthRequested.GetValueDecimal(UnitsType.s);

            m_analysisLengthActual.InternalSetValue((value), false, IncrementPolicySet.User);
        }

        private void SetSpectrumLengthActualFromRequested()
        {
            decimal value = m_spectrumLengthRequested.GetValueDecimal(UnitsType.s);

            m_spectrumLengthActual.InternalSetValue((value), false, IncrementPolicySet.User);
        }

        /// <summary>
        /// Moves the AnalysisLengthChanged subscription from the old spectrum measurement to the
        /// new one. Passing null leaves nothing subscribed and the spectrum request unchanged.
        /// </summary>
        private void SetSpectrumMeasurement(IMeasurementInternal spectrumMeasurement)
        {
            if (m_spectrumMeasurement != null)
            {
                m_spectrumMeasurement.AnalysisLengthChanged -= m_spectrumAnalysisLengthHandler;
            }

            m_spectrumMeasurement = spectrumMeasurement;

            if (spectrumMeasurement != null)
            {
                spectrumMeasurement.AnalysisLengthChanged += m_spectrumAnalysisLengthHandler;
                SetSpectrumRequestedAnalysisLength();
            }
        }

        /// <summary>
        /// Only a positive length is written to the source settings.
        /// </summary>
        private void SetSourceAcqLength()
        {
            double val = m_acqLength.GetValue(UnitsType.s);
            if (val > 0.0)
            {
                m_sourceSettings.AcquisitionLength = val;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs where the STA delegator dispatches it, inside its own implicit transaction.
        /// </summary>
        private void OnDataReadyHandler(double recordLength, decimal triggerPosition)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                SetActualDataParameters(recordLength, triggerPosition);
            }
        }

        /// <summary>
        /// Only events that carry a new record count. The pre- and post-acquisition parts are taken
        /// off so the lengths describe the usable record.
        /// </summary>
        private void OnDataReady(object sender, EventArgs e)
        {
            // Events without a new record, or with other argument types, are ignored.
            SrcDataReadyEventArgs drea = e as SrcDataReadyEventArgs;
            if (drea != null && (drea.ReasonForEvent & DataReadyReason.NewRecord) == DataReadyReason.NewRecord)
            {
                // Example: 12 ms record with 1 ms pre and 1 ms post gives 10 ms. A trigger at 3 ms
                // becomes 2 ms.
                double recordLength = drea.RecordLength - drea.PreAcquisitionLength - drea.PostAcquisitionLength;

                decimal triggerPosition = drea.TriggerPosition - (decimal)drea.PreAcquisitionLength;
                // Skips dispatch when nothing changed, unless an auto value widened a range and
                // the ranges still need rebuilding.
                if (m_currentRecordLength != recordLength ||
                    m_currentRecordTriggerPosition != triggerPosition ||
                    m_refreshRequestedRanges)
                {
                    m_dataReadyHandlerArguments[0] = recordLength;
                    m_dataReadyHandlerArguments[1] = triggerPosition;
                    // The shared argument array is refilled before each dispatch.
                    m_staDelegator.BlindInvoke(m_dataReadyHandlerDelegate, m_dataReadyHandlerArguments);
                }
            }
        }

        /// <summary>
        /// The first report marks the maximum as known, which enables SetLengthRequestConstraints.
        /// </summary>
        private void OnMaxAcquistionLengthChanged(object sender, EventArgs e)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_maxAcqLengthValid = true;
                MaxAcqLengthChanged();
            }
        }

        private void OnTriggerPositionChanged(object sender, EventArgs e)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                TriggerPositionChanged();
            }
        }

        /// <summary>
        /// Acts while running or while the request is in auto, and only for measurements still
        /// registered. SetRequestedAnalysisLength itself changes nothing outside auto.
        /// </summary>
        private void OnAnalysisLengthChanged(object sender, EventArgs e)
        {
            IDisposable t = ISDB.BeginImplicitTransaction();
            try
            {
                if (m_runCell.Value || m_analysisLengthRequested.Auto)
                {
                    if (m_measurements.Contains(sender))
                    {
                        IMeasurementInternal measurement = sender as IMeasurementInternal;
                        if (measurement != null)
                        {
                            SetRequestedAnalysisLength();
                        }
                    }
                }
            }
            finally
            {
                if (t != null)
                {
                    t.Dispose();
                }
            }
        }

        /// <summary>
        /// Also called directly by AddMeasurement right after the measurement is listed.
        /// </summary>
        private void OnMinimumAnalysisOffsetChanged(object sender, EventArgs e)
        {
            IDisposable t = ISDB.BeginImplicitTransaction();
            try
            {
                if (m_measurements.Contains(sender))
                {
                    IMeasurementInternal measurement = sender as IMeasurementInternal;
                    if (measurement != null)
                    {
                        SetMinimumAnalysisOffset();
                    }
                }
            }
            finally
            {
                if (t != null)
                {
                    t.Dispose();
                }
            }
        }

        /// <summary>
        /// Tied only to the active spectrum measurement through SetSpectrumMeasurement.
        /// </summary>
        private void OnSpectrumAnalysisLengthChanged(object sender, EventArgs e)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_runCell.Value || m_spectrumLengthRequested.Auto)
                {
                    if (m_spectrumMeasurement != null)
                    {
                        SetSpectrumRequestedAnalysisLength();
                    }
                }
            }
        }

        /// <summary>
        /// The acquisition count decides whether GetAutoLength uses the primary's length directly
        /// or skips a measurement, so the auto length is redone while running.
        /// </summary>
        private void OnNumberAcquisitionsNeededChanged(object sender, EventArgs e)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_runCell.Value)
                {
                    SetRequestedAnalysisLength();
                }
            }
        }

        #endregion
    }
}
