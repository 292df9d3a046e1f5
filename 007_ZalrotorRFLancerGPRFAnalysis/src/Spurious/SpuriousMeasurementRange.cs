/*
 * Holds the settings for one frequency range of a spurious-emission measurement: start and stop
 * frequency, filter shape and bandwidth, video bandwidth, detector, spur threshold and excursion,
 * and absolute and relative amplitude limits. The filter shape, filter bandwidth, detector and VBW
 * enable each come as one externally exposed cell plus hidden internal cells, one set for CISPR
 * mode and one for non-CISPR mode. ChangeCISPRMode links the external cell two-way to the internal
 * cell of the active mode, and the Update* callbacks copy values across those links in either
 * direction. Choosing a CISPR filter shape or detector flips m_cisprMode, and that rewires the
 * links in Update. The internal bandwidth cells recompute their ranges and auto values from the
 * start and stop frequencies.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Besides the inherited range cells, it builds all its child cells in CreateChildren and their
    /// links in CreateDependencies, so CreateChildren must run before CreateDependencies.
    /// </summary>
    public class SpuriousMeasurementRange : MeasurementRange, ISpuriousMeasurementRange
    {
        /// <summary>
        /// Numeric cell used for the video bandwidth, whose range UpdateVideoBandwidth keeps
        /// narrowing to follow the filter bandwidth.
        /// </summary>
        public class MyNumericCell : NumericCell
        {
            public MyNumericCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue) : base(db, name, initialValue, defaultValue) { }

            /// <summary>
            /// InternalResetRange runs before the base call, so the default value is made current
            /// only after the range has been reset, not against the range last set from the filter
            /// bandwidth.
            /// </summary>
            public override void MakeDefaultCurrent()
            {
                InternalResetRange();
                base.MakeDefaultCurrent();
            }
        }

        #region Member Variables
        NumericCell m_vbw;
        /// <summary>
        /// 1 MHz, the default for the external and both internal filter bandwidth cells and for the
        /// video bandwidth.
        /// </summary>
        private const decimal defaultFilterBW = 1000000;
        /// <summary>
        /// Upper limit for both internal bandwidth cells and the cap in ComputeAutoFilterBandwidth.
        /// It starts at 5 MHz, and CreateChildren raises it to 1 GHz when the measurement bandwidth
        /// can reach 500 MHz.
        /// </summary>
        private decimal maxFilterBW = 5000000;
        /// <summary>
        /// Each external cell is the one exposed through the interface properties; the _NonCISPR
        /// and _CISPR cells keep a separate value per mode, so switching modes brings back that
        /// mode's last setting.
        /// </summary>
        BooleanCell m_vbwEnableExternal, m_vbwEnable_NonCISPR;
        EnumCell<Filter> m_filterShapeExternal, m_filterShape_NonCISPR, m_filterShape_CISPR;
        NumericCell m_filterBandwidthExternal, m_filterBandwidth_NonCISPR, m_filterBandwidth_CISPR;
        NumericCell m_spurThreshold;
        NumericCell m_spurExcursion;
        EnumCell<DetectorType> m_detectorExternal, m_detector_NonCISPR, m_detector_CISPR;
        NumericCell m_absStart, m_absStop;
        BooleanCell m_absEqual;
        NumericCell m_relStart, m_relStop;
        BooleanCell m_relEqual;
        EnumCell<LimitType> m_limitSelection;
        /// <summary>
        /// Frequency range limits and the initial start and stop frequencies, filled once by
        /// CalculateInitialValues.
        /// </summary>
        decimal m_minF, m_maxF, m_initStartF, m_initStopF;
        /// <summary>
        /// Reference level range from the analysis parameters, filled by CalculateInitialValues and
        /// used as the range of the threshold and the absolute limit cells.
        /// </summary>
        decimal m_maxRefLevel, m_minReflevel;
        /// <summary>
        /// Guards CalculateInitialValues, so the analysis parameters are read only the first time a
        /// start or stop cell is created.
        /// </summary>
        bool m_initValuesValid;
        /// <summary>
        /// True while the CISPR set of internal cells is linked to the external cells. It is driven
        /// by the chosen filter shape and detector, and Update reacts to it through
        /// ChangeCISPRMode.
        /// </summary>
        BooleanCell m_cisprMode;
        /// <summary>
        /// Helper cell that is not saved, touched or defaulted. It only carries the dependencies
        /// that LimitDependencies adds, so that UpdateLimitsSame runs when a linked limit changes.
        /// </summary>
        BooleanCell m_limitsSameCell;
        #endregion

        /// <summary>
        /// Fraction of the default measurement bandwidth that the first range spans at start. With
        /// 0.6, the range covers 60 % of that bandwidth around the default frequency.
        /// </summary>
        public static decimal DefaultSpanRatio { get { return 0.6M; } }

        public SpuriousMeasurementRange(InstrumentStateDatabase db, string cellName, int index, int total, ILancerAnalysisParameters analysisParameters,
            string rangeName, bool enabledDefault)
            : base(db, cellName, index, total, analysisParameters, false, rangeName, enabledDefault)
        {
        }

        #region ISpuriousMeasurementRange Members

        /// <summary>
        /// Callers see only the external cells; the per-mode internal cells stay private and are
        /// kept in step through the dependency links.
        /// </summary>
        public IEnumParameter<Filter> FilterShape { get { return m_filterShapeExternal; } }
        public INumericParameter FilterBandwidth { get { return m_filterBandwidthExternal; } }
        public IBooleanParameter VideoBandwidthEnable { get { return m_vbwEnableExternal; } }
        public INumericParameter VideoBandwidth { get { return m_vbw; } }
        public INumericParameter SpurAbsoluteThreshold { get { return m_spurThreshold; } }
        public INumericParameter SpurExcursion { get { return m_spurExcursion; } }
        public IEnumParameter<DetectorType> Detector { get { return m_detectorExternal; } }
        public INumericParameter AbsoluteLimitStart { get { return m_absStart; } }
        public INumericParameter AbsoluteLimitStop { get { return m_absStop; } }
        public IBooleanParameter AbsoluteLimitsEqual { get { return m_absEqual; } }
        public INumericParameter RelativeLimitStart { get { return m_relStart; } }
        public INumericParameter RelativeLimitStop { get { return m_relStop; } }
        public IBooleanParameter RelativeLimitsEqual { get { return m_relEqual; } }
        public IEnumParameter<LimitType> LimitTypeSelection { get { return m_limitSelection; } }
        public IBooleanParameter CISPRMode
        {
            get { return m_cisprMode; }
        }
        #endregion

        /// <summary>
        /// Builds every child cell after the base cells. The order matters because the threshold
        /// and absolute limit cells take their range from m_minReflevel and m_maxRefLevel, which
        /// CalculateInitialValues fills.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            // Default in dB units for both the spur threshold and the absolute limits; the
            // relative limits default to -30.
            decimal absLimitDefault = -50;
            decimal relLimitDefault = -30;

            // Checked once at creation. For example, a measurement bandwidth maximum of 800 MHz
            // raises the bandwidth cap from 5 MHz to 1 GHz before the internal bandwidth cells
            // take their range from it.
            if (AnalysisParameters.MeasurementBandwidth.Maximum >= 500000000)
            {
                maxFilterBW = 1e9M;
            }

            // External filter shape. It gets no range of its own and its value is copied from the
            // active internal shape cell by UpdateFilterShapeExternal.
            m_filterShapeExternal = new EnumCell<Filter>(ISDB, "filtShape", Filter.RBW, Filter.RBW);
            m_filterShapeExternal.InheritSaveSubsetMembership = false;
            m_filterShapeExternal.Touchable = false;
            m_filterShapeExternal.SaveSubsetMembership = SaveSubset.ExportImport;
            m_filterShapeExternal.SetDisplayAttributes("Filter Shape");
            m_filterShapeExternal.UpdateFunction = UpdateFilterShapeExternal;
            AddChild(m_filterShapeExternal);

            m_filterShape_NonCISPR = new EnumCell<Filter>(ISDB, "filtShape_nc", Filter.RBW, Filter.RBW);
            m_filterShape_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.ExportImport;
            m_filterShape_NonCISPR.UpdateFunction = UpdateFilterShapeInternal;
            // The non-CISPR shape can be RBW or MIL6dB, while the CISPR cell below allows only the
            // CISPR shape. That keeps each internal cell's value consistent with its mode.
            m_filterShape_NonCISPR.Range = new Filter[] { Filter.RBW, Filter.MIL6dB };
            AddChild(m_filterShape_NonCISPR);

            m_filterShape_CISPR = new EnumCell<Filter>(ISDB, "filtShape_c", Filter.CISPR, Filter.CISPR);
            m_filterShape_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.ExportImport;
            m_filterShape_CISPR.UpdateFunction = UpdateFilterShapeInternal;
            m_filterShape_CISPR.Range = new Filter[] { Filter.CISPR };
            AddChild(m_filterShape_CISPR);

            // External bandwidth. It has no fixed range; SetFilterBandwidthExternalRange copies
            // the range from the active internal cell.
            m_filterBandwidthExternal = new NumericCell(ISDB, "filtBW", defaultFilterBW, defaultFilterBW);
            m_filterBandwidthExternal.InheritSaveSubsetMembership = false;
            m_filterBandwidthExternal.Touchable = false;
            m_filterBandwidthExternal.SaveSubsetMembership = SaveSubset.ExportImport;
            m_filterBandwidthExternal.InitializeAuto(false, true);
            m_filterBandwidthExternal.InitIncrementPolicy(IncrementPolicySet.Linear, IncrPolicy.NumberOfDigitsMode);
            m_filterBandwidthExternal.InitProportionalIncrementPolicy(IncrementPolicySet.Logarithmic, 0.1M);
            m_filterBandwidthExternal.SetDisplayAttributes(DisplayAttributes.GetDefault("Filter Bandwidth", UnitsType.Hz));
            m_filterBandwidthExternal.UpdateFunction = UpdateFilterBandwidthExternal;
            AddChild(m_filterBandwidthExternal);

            // Non-CISPR bandwidth. Its minimum and auto value follow the span in
            // UpdateFilterBandwidth_NonCISPR.
            m_filterBandwidth_NonCISPR = new NumericCell(ISDB, "filtBW_nc", defaultFilterBW, defaultFilterBW);
            m_filterBandwidth_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.ExportImport;
            m_filterBandwidth_NonCISPR.InitIncrementPolicy(IncrementPolicySet.Linear, IncrPolicy.NumberOfDigitsMode);
            m_filterBandwidth_NonCISPR.InitializeAuto(false, true);
            // Initial range only: UpdateFilterBandwidth_NonCISPR later raises the minimum to 10 or
            // 100 Hz for wider spans.
            m_filterBandwidth_NonCISPR.InitRange(1, maxFilterBW);
            m_filterBandwidth_NonCISPR.UpdateFunction = UpdateFilterBandwidth_NonCISPR;
            AddChild(m_filterBandwidth_NonCISPR);

            // CISPR bandwidth. Its range and auto value come from CISPRWrapper.Get6dBBW in
            // UpdateFilterBandwidth_CISPR, so this initial range is soon replaced.
            m_filterBandwidth_CISPR = new NumericCell(ISDB, "filtBW_c", defaultFilterBW, defaultFilterBW);
            m_filterBandwidth_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.ExportImport;
            m_filterBandwidth_CISPR.InitializeAuto(false, true);
            m_filterBandwidth_CISPR.InitRange(1, maxFilterBW);
            m_filterBandwidth_CISPR.UpdateFunction = UpdateFilterBandwidth_CISPR;
            AddChild(m_filterBandwidth_CISPR);

            // External VBW enable. It is not defaultable and is held false in CISPR mode by
            // SetVideoBandwidthEnableExternal.
            m_vbwEnableExternal = new BooleanCell(ISDB, "vidBwExternal", false, false);
            m_vbwEnableExternal.SaveSubsetMembership = SaveSubset.ExportImport;
            m_vbwEnableExternal.Defaultable = false;
            m_vbwEnableExternal.Touchable = false;
            m_vbwEnableExternal.SetDisplayAttributes("VBW Enable");
            m_vbwEnableExternal.UpdateFunction = UpdateVideoBandwidthEnableExternal;
            AddChild(m_vbwEnableExternal);

            // Only the non-CISPR mode has an internal VBW enable; there is no CISPR counterpart.
            m_vbwEnable_NonCISPR = new BooleanCell(ISDB, "vidBw_nonCispr", false, false);
            m_vbwEnable_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.ExportImport;
            m_vbwEnable_NonCISPR.UpdateFunction = UpdateVideoBandwidthEnableInternal;
            AddChild(m_vbwEnable_NonCISPR);

            // Uses MyNumericCell so that defaulting resets the range before applying the 1 MHz
            // default.
            m_vbw = new MyNumericCell(ISDB, "vbw", defaultFilterBW, defaultFilterBW);
            m_vbw.SetDisplayAttributes(new DisplayAttributes("Video Bandwidth", UnitsType.Hz, MetricPrefix.None, RoundMode.None, 0));
            m_vbw.InitIncrementPolicy(IncrementPolicySet.Linear, IncrPolicy.NumberOfDigitsMode);
            m_vbw.InitProportionalIncrementPolicy(IncrementPolicySet.Logarithmic, 0.01M);
            m_vbw.UpdateFunction = UpdateVideoBandwidth;
            AddChild(m_vbw);

            // Threshold in the analysis power units, limited to the reference level range read by
            // CalculateInitialValues.
            m_spurThreshold = new PowerNumericCell(ISDB, "thresh", absLimitDefault, absLimitDefault, AnalysisParameters.PowerUnits);
            m_spurThreshold.SetDisplayAttributes("Threshold");
            m_spurThreshold.InitRange(m_minReflevel, m_maxRefLevel);
            m_spurThreshold.InitFixedIncrementPolicy(IncrementPolicySet.Logarithmic, 0.1M);
            m_spurThreshold.InitFixedIncrementPolicy(IncrementPolicySet.Linear, 1);
            AddChild(m_spurThreshold);

            // Excursion defaults to 6 and may be set from 1 to 50, shown with one significant
            // digit.
            m_spurExcursion = new NumericCell(ISDB, "excursion", 6, 6);
            m_spurExcursion.SetDisplayAttributes("Excursion");
            m_spurExcursion.SetNumericDisplayAttributes(UnitsType.None, MetricPrefix.None, RoundMode.Significant, 1);
            m_spurExcursion.InitRange(1, 50);
            m_spurExcursion.InitFixedIncrementPolicy(IncrementPolicySet.Logarithmic, 0.1M);
            m_spurExcursion.InitFixedIncrementPolicy(IncrementPolicySet.Linear, 1);
            AddChild(m_spurExcursion);

            // External detector. Its range is the union of both internal ranges, and
            // FastFrameSupported can widen it further.
            m_detectorExternal = new EnumCell<DetectorType>(ISDB, "detector", DetectorType.CISPRPeak, DetectorType.CISPRPeak);
            m_detectorExternal.InheritSaveSubsetMembership = false;
            m_detectorExternal.Touchable = false;
            m_detectorExternal.SaveSubsetMembership = SaveSubset.ExportImport;
            m_detectorExternal.UpdateFunction = UpdateDetectorExternal;
            m_detectorExternal.SetDisplayAttributes("Detection");
            m_detectorExternal.Range = new DetectorType[]{DetectorType.PlusPeak, DetectorType.CISPRPeak,
                DetectorType.QuasiPeak};
            AddChild(m_detectorExternal);

            // Non-CISPR detector, limited to PlusPeak and CISPRPeak.
            m_detector_NonCISPR = new EnumCell<DetectorType>(ISDB, "detector_nc", DetectorType.CISPRPeak, DetectorType.CISPRPeak);
            m_detector_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.ExportImport;
            m_detector_NonCISPR.UpdateFunction = UpdateDetectorInternal;
            m_detector_NonCISPR.Range = new DetectorType[] { DetectorType.PlusPeak, DetectorType.CISPRPeak};
            AddChild(m_detector_NonCISPR);

            // CISPR detector, QuasiPeak only unless FastFrameSupported is set. Its value also
            // drives the CISPR bandwidth through Get6dBBW.
            m_detector_CISPR = new EnumCell<DetectorType>(ISDB, "detector_c", DetectorType.QuasiPeak, DetectorType.QuasiPeak);
            m_detector_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.ExportImport;
            m_detector_CISPR.UpdateFunction = UpdateDetectorInternal;
            m_detector_CISPR.Range = new DetectorType[] { DetectorType.QuasiPeak };
            AddChild(m_detector_CISPR);

            // Absolute start and stop limits share the -50 default and the reference level range.
            // Whether they are kept equal depends on m_absEqual.
            m_absStart = CreateAbsStartStop(ISDB, "absStart", true, absLimitDefault);
            m_absStart.NotifyParent = false;
            AddChild(m_absStart);
            m_absStop = CreateAbsStartStop(ISDB, "absStop", false, absLimitDefault);
            m_absStop.NotifyParent = false;
            AddChild(m_absStop);
            m_absEqual = new BooleanCell(ISDB, "absEqual", false, false);
            m_absEqual.SetDisplayAttributes("Absolute Same");
            m_absEqual.NotifyParent = false;
            AddChild(m_absEqual);

            // Relative limits span -125 to 0 with a default of -30, and are kept equal when
            // m_relEqual is set.
            m_relStart = CreateRelStartStop(ISDB, "relStart", true, relLimitDefault);
            m_relStart.NotifyParent = false;
            AddChild(m_relStart);
            m_relStop = CreateRelStartStop(ISDB, "relStop", false, relLimitDefault);
            m_relStop.NotifyParent = false;
            AddChild(m_relStop);
            m_relEqual = new BooleanCell(ISDB, "relEqual", false, false);
            m_relEqual.SetDisplayAttributes("Relative Same");
            m_relEqual.NotifyParent = false;
            AddChild(m_relEqual);

            // Chooses which mask applies, absolute by default.
            m_limitSelection = new EnumCell<LimitType>(ISDB, "mask", LimitType.Absolute, LimitType.Absolute);
            m_limitSelection.SetDisplayAttributes("Mask");
            m_limitSelection.NotifyParent = false;
            AddChild(m_limitSelection);

            // Starts false, so at creation the non-CISPR cells are the ones whose values match the
            // external defaults.
            m_cisprMode = new BooleanCell(ISDB, "cisprMode", false, false);
            AddChild(m_cisprMode);

            // Created without any dependencies; LimitDependencies attaches or detaches the limit
            // cells when an "equal" flag changes.
            m_limitsSameCell = new BooleanCell(ISDB, "constraint", false, false);
            m_limitsSameCell.Savable = false;
            m_limitsSameCell.Touchable = false;
            m_limitsSameCell.Defaultable = false;
            m_limitsSameCell.UpdateFunction = UpdateLimitsSame;
            AddChild(m_limitsSameCell);
        }

        /// <summary>
        /// Makes the range itself depend on the two "equal" flags and the CISPR mode, so that
        /// Update runs when any of them changes.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            MakeDependentOn(m_absEqual);
            MakeDependentOn(m_relEqual);
            MakeDependentOn(m_cisprMode);

            // Both internal bandwidth cells recompute when the frequencies or the measurement
            // bandwidth change; their update functions then look at the change reasons.
            m_filterBandwidth_NonCISPR.MakeDependentOn(StartFrequency); // IParameter
            m_filterBandwidth_NonCISPR.MakeDependentOn(StopFrequency);  // IParameter
            m_filterBandwidth_NonCISPR.MakeDependentOn(m_filterBandwidth_NonCISPR);
            m_filterBandwidth_NonCISPR.MakeDependentOn(AnalysisParameters.MeasurementBandwidth);
            m_filterBandwidth_CISPR.MakeDependentOn(StartFrequency);
            m_filterBandwidth_CISPR.MakeDependentOn(StopFrequency);
            // Only the CISPR bandwidth follows its detector, because Get6dBBW takes the detector
            // type.
            m_filterBandwidth_CISPR.MakeDependentOn(m_detector_CISPR);
            m_filterBandwidth_CISPR.MakeDependentOn(m_filterBandwidth_CISPR);
            m_filterBandwidth_CISPR.MakeDependentOn(AnalysisParameters.MeasurementBandwidth);

            // The VBW follows only the non-CISPR bandwidth, matching VBW being available only
            // outside CISPR mode.
            m_vbw.MakeDependentOn(m_filterBandwidth_NonCISPR);
        }

        /// <summary>
        /// Runs after the base update and acts only on the flags this range depends on. A mode
        /// change triggers a full rewiring and a copy of values into the external cells.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Only a real value change re-links the limits; other change reasons leave the links
            // as they are.
            if (ISDB.CellChangeReasonIncludes(m_absEqual, ChangeReason.ValueChanged))
            {
                LimitDependencies(m_absEqual, m_absStart, m_absStop);
            }
            if (ISDB.CellChangeReasonIncludes(m_relEqual, ChangeReason.ValueChanged))
            {
                LimitDependencies(m_relEqual, m_relStart, m_relStop);
            }
            if (ISDB.ParameterChangeReasonIncludes(m_cisprMode, ChangeReason.ValueChanged))
            {
                ChangeCISPRMode(m_cisprMode.Value);
            }
        }

        /// <summary>
        /// Runs through m_limitsSameCell. It copies whichever limit changed onto the other one, so
        /// editing either start or stop keeps the pair equal. For example, setting absStop to -40
        /// sets absStart to -40.
        /// </summary>
        private void UpdateLimitsSame(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_absStop, ChangeReason.ValueChanged))
            {
                m_absStart.ValueDecimal = m_absStop.ValueDecimal;
            }
            if (ISDB.CellChangeReasonIncludes(m_absStart, ChangeReason.ValueChanged))
            {
                m_absStop.ValueDecimal = m_absStart.ValueDecimal;
            }
            if (ISDB.CellChangeReasonIncludes(m_relStop, ChangeReason.ValueChanged))
            {
                m_relStart.ValueDecimal = m_relStop.ValueDecimal;
            }
            if (ISDB.CellChangeReasonIncludes(m_relStart, ChangeReason.ValueChanged))
            {
                m_relStop.ValueDecimal = m_relStart.ValueDecimal;
            }
        }

        /// <summary>
        /// Copies the active mode's internal shape to the external cell, but only when the internal
        /// cell of the current mode changed value.
        /// </summary>
        private void UpdateFilterShapeExternal(Cell _cell)
        {
            bool cisprMode = m_cisprMode.Value;
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_filterShape_CISPR, ChangeReason.ValueChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_filterShape_NonCISPR, ChangeReason.ValueChanged)))
            {
                SetFilterShapeExternal(cisprMode);
            }
        }

        /// <summary>
        /// Follows the active internal bandwidth cell in three steps: its range, then its value,
        /// then its auto state. Range changes are applied before the value, so the copied value
        /// falls inside the new limits.
        /// </summary>
        private void UpdateFilterBandwidthExternal(Cell _cell)
        {
            bool cisprMode = m_cisprMode.Value;
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_filterBandwidth_CISPR, ChangeReason.ValidRangesChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_filterBandwidth_NonCISPR, ChangeReason.ValidRangesChanged)))
            {
                SetFilterBandwidthExternalRange(cisprMode);
            }
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_filterBandwidth_CISPR, ChangeReason.ValueChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_filterBandwidth_NonCISPR, ChangeReason.ValueChanged)))
            {
                SetFilterBandwidthExternal(cisprMode);
            }
            // Auto is only mirrored from the non-CISPR cell here. In CISPR mode the external auto
            // state is set by ChangeCISPRMode and by the forced-auto handling in
            // UpdateFilterBandwidth_CISPR.
            if (!cisprMode && ISDB.CellChangeReasonIncludes(m_filterBandwidth_NonCISPR, ChangeReason.AutoChanged))
            {
                // While defaulting, auto is turned on, whatever the internal cell's state.
                if (ISDB.Defaulting)
                {
                    m_filterBandwidthExternal.Auto = true;
                }
                else
                {
                    m_filterBandwidthExternal.Auto = m_filterBandwidth_NonCISPR.Auto;
                }
            }
        }

        /// <summary>
        /// Copies the active mode's internal detector to the external cell when that internal cell
        /// changes value.
        /// </summary>
        private void UpdateDetectorExternal(Cell _cell)
        {
            bool cisprMode = m_cisprMode.Value;
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_detector_CISPR, ChangeReason.ValueChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_detector_NonCISPR, ChangeReason.ValueChanged)))
            {
                SetDetectorExternal(cisprMode);
            }
        }

        /// <summary>
        /// Shared by both internal shape cells. A new external shape sets the CISPR mode first
        /// (true only for the CISPR shape) and then stores the shape through
        /// SetFilterShapeInternal, which branches on m_cisprMode.Value.
        /// </summary>
        private void UpdateFilterShapeInternal(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_filterShapeExternal, ChangeReason.ValueChanged))
            {
                EnumCell<Filter> cell = _cell as EnumCell<Filter>;
                if (cell != null)
                {
                    Filter newValue = m_filterShapeExternal.Value;
                    m_cisprMode.Value = newValue == Filter.CISPR;
                    SetFilterShapeInternal(newValue);
                }
            }
        }

        /// <summary>
        /// Keeps the CISPR bandwidth in step with the external cell and recomputes its limits
        /// whenever the frequencies, the CISPR detector or its auto state change.
        /// </summary>
        private void UpdateFilterBandwidth_CISPR(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_filterBandwidthExternal, ChangeReason.ValueChanged))
            {
                m_filterBandwidth_CISPR.InternalSetValue(m_filterBandwidthExternal.ValueDecimal);
            }
            if (ISDB.CellChangeReasonIncludes(m_filterBandwidthExternal, ChangeReason.AutoChanged))
            {
                m_filterBandwidth_CISPR.Auto = m_filterBandwidthExternal.Auto;
            }
            // These four triggers all affect either the inputs to Get6dBBW or whether the auto
            // value should be applied.
            if (ISDB.ParameterChangeReasonIncludes(StartFrequency, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(StopFrequency, ChangeReason.ValueChanged)  ||
                ISDB.CellChangeReasonIncludes(m_detector_CISPR, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_filterBandwidth_CISPR, ChangeReason.AutoChanged))
            {
                double dMin, dMax, dAuto;

                // Get6dBBW is evaluated at the midpoint of the range. For example, 150 kHz to 30
                // MHz gives a center of 15.075 MHz.
                double centerFreq = (StartFrequency.Value + StopFrequency.Value) / 2.0;
                CISPRWrapper.Get6dBBW(centerFreq, m_detector_CISPR.Value, out dAuto, out dMin, out dMax);

                // When Get6dBBW returns equal auto, minimum and maximum values, the bandwidth is
                // pinned. Otherwise any forced auto is released so the user can set it again.
                if (dAuto == dMin && dAuto == dMax)
                {
                    // If 6 dB BW is not applicable, then the filter is assumed to be 
                    // wide-open. Lock down the BW and the BW entry should be in Auto.
                    m_filterBandwidth_CISPR.ForcedAutoValue = true;

                    // The external cell is only forced while it is linked to the CISPR cell, so a
                    // non-CISPR external setting is not locked.
                    if (m_cisprMode.Value)
                    {
                        m_filterBandwidthExternal.ForcedAutoValue = true;
                    }
                }
                else
                {
                    m_filterBandwidth_CISPR.ForcedAutoValue = null;

                    if (m_cisprMode.Value)
                    {
                        m_filterBandwidthExternal.ForcedAutoValue = null;
                    }
                }

                // The range comes straight from Get6dBBW, replacing the initial 1 to maxFilterBW
                // range.
                m_filterBandwidth_CISPR.SetRange(dMin, dMax);

                // In auto mode the value jumps to the 6 dB bandwidth for the new center frequency
                // and detector; a manual value is left to the range check.
                if (m_filterBandwidth_CISPR.Auto)
                {
                    m_filterBandwidth_CISPR.InternalSetValue(dAuto);
                }
            }
            // The maximum is only raised to 1 GHz here, never lowered, when the measurement
            // bandwidth range reaches 500 MHz.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.MeasurementBandwidth, ChangeReason.RangeChanged))
            {
                if (AnalysisParameters.MeasurementBandwidth.Maximum >= 500000000)
                {
                    m_filterBandwidth_CISPR.SetMaximum(1000000000);
                }
            }
        }

        /// <summary>
        /// Keeps the non-CISPR bandwidth in step with the external cell, adjusts its minimum to the
        /// span, and recomputes the auto value from the span.
        /// </summary>
        private void UpdateFilterBandwidth_NonCISPR(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_filterBandwidthExternal, ChangeReason.ValueChanged))
            {
                m_filterBandwidth_NonCISPR.InternalSetValue(m_filterBandwidthExternal.ValueDecimal);
            }
            if (ISDB.CellChangeReasonIncludes(m_filterBandwidthExternal,ChangeReason.AutoChanged))
            {
                // Same defaulting rule as in UpdateFilterBandwidthExternal: auto is forced on
                // while defaulting.
                if (ISDB.Defaulting)
                {
                    m_filterBandwidth_NonCISPR.Auto = true;
                }
                else
                {
                    m_filterBandwidth_NonCISPR.Auto = m_filterBandwidthExternal.Auto;
                }
            }

            // Only frequency changes or an auto toggle lead to a new minimum and auto value.
            if (ISDB.ParameterChangeReasonIncludes(StartFrequency, ChangeReason.ValueChanged) ||
                ISDB.ParameterChangeReasonIncludes(StopFrequency, ChangeReason.ValueChanged) || 
                ISDB.CellChangeReasonIncludes(m_filterBandwidth_NonCISPR, ChangeReason.AutoChanged))
            {
                decimal hyp;
                decimal initValue;

                // The span sets the minimum bandwidth. For example, 500 kHz gives 1 Hz, 5 MHz
                // gives 10 Hz and 50 MHz gives 100 Hz; the boundaries 1 MHz and 10 MHz fall into
                // the lower tier.
                hyp = StopFrequency.ValueDecimal - StartFrequency.ValueDecimal;
                if (hyp <= 1000000M)
                    m_filterBandwidth_NonCISPR.SetMinimum(1.0);
                else if (hyp <= 10000000M)
                    m_filterBandwidth_NonCISPR.SetMinimum(10.0);
                else
                    m_filterBandwidth_NonCISPR.SetMinimum(100.0);

                if (m_filterBandwidth_NonCISPR.Auto)
                {
                    initValue = ComputeAutoFilterBandwidth(StartFrequency.ValueDecimal, StopFrequency.ValueDecimal);
                    // A zero or negative auto value comes from a stop frequency at or below the
                    // start, as in ranges whose initial frequencies are both 0. In that case the
                    // default 1 MHz is used instead.
                    if (initValue <= 0)
                    {
                        m_filterBandwidth_NonCISPR.ValueDecimal = m_filterBandwidth_NonCISPR.DefaultValueDecimal;
                    }
                    else
                    {
                        // Passes the Linear increment policy along with the computed value.
                        m_filterBandwidth_NonCISPR.InternalSetValue(initValue, true, IncrementPolicySet.Linear);
                    }
                }
            }
            // Same maximum raise as the CISPR cell, when the measurement bandwidth range reaches
            // 500 MHz.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.MeasurementBandwidth, ChangeReason.RangeChanged))
            {
                if (AnalysisParameters.MeasurementBandwidth.Maximum >= 500000000)
                {
                    m_filterBandwidth_NonCISPR.SetMaximum(1000000000);
                }
            }
        }

        /// <summary>
        /// Shared by both internal detector cells. A new external detector sets the CISPR mode from
        /// CISPRWrapper.IsCISPRDetector and then stores the detector through SetDetectorInternal,
        /// which branches on the mode just set.
        /// </summary>
        private void UpdateDetectorInternal(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_detectorExternal, ChangeReason.ValueChanged))
            {
                EnumCell<DetectorType> cell = _cell as EnumCell<DetectorType>;
                if (cell != null)
                {
                    DetectorType newValue = m_detectorExternal.Value;
                    m_cisprMode.Value = CISPRWrapper.IsCISPRDetector(newValue);
                    SetDetectorInternal(newValue);
                }
            }
        }

        /// <summary>
        /// Copies the internal VBW enable outward only in non-CISPR mode; in CISPR mode the
        /// external value is left as ChangeCISPRMode set it.
        /// </summary>
        private void UpdateVideoBandwidthEnableExternal(Cell _cell)
        {
            bool cisprMode = m_cisprMode.Value;

            if (!cisprMode && ISDB.CellChangeReasonIncludes(m_vbwEnable_NonCISPR, ChangeReason.ValueChanged))
            {
                SetVideoBandwidthEnableExternal(cisprMode);
            }
        }

        /// <summary>
        /// SetVideoBandwidthEnableInternal ignores the value in CISPR mode, so a user change there
        /// does not reach the non-CISPR cell.
        /// </summary>
        private void UpdateVideoBandwidthEnableInternal(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_vbwEnableExternal, ChangeReason.ValueChanged))
            {
                SetVideoBandwidthEnableInternal(m_vbwEnableExternal.Value);
            }
        }

        /// <summary>
        /// Keeps the VBW range tied to the non-CISPR filter bandwidth whenever that bandwidth
        /// changes.
        /// </summary>
        private void UpdateVideoBandwidth(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_filterBandwidth_NonCISPR, ChangeReason.ValueChanged))
            {
                decimal filterBW = m_filterBandwidth_NonCISPR.ValueDecimal;
                // The range runs from one ten-thousandth of the filter bandwidth, but at least 1
                // Hz, up to the filter bandwidth. For example, 1 MHz gives 100 Hz to 1 MHz, and 5
                // kHz gives 1 Hz to 5 kHz because 0.5 is raised to 1.
                m_vbw.SetRangeDecimal(Math.Max(1, filterBW / 10000), filterBW);
            }
        }

        /// <summary>
        /// Write-only switch. Setting true adds CISPRAvg and Average to the detector choices;
        /// setting false leaves the ranges unchanged.
        /// </summary>
        public bool FastFrameSupported
        {
            set
            {
                if (value == true)
                {
                    m_detector_CISPR.Range = new DetectorType[] { DetectorType.CISPRAvg,
                        DetectorType.QuasiPeak, DetectorType.Average };
                    m_detectorExternal.Range = new DetectorType[] { DetectorType.PlusPeak, DetectorType.CISPRPeak,
                        DetectorType.CISPRAvg, DetectorType.QuasiPeak, DetectorType.Average};
                }
            }
        }

        #region Overrides

        /// <summary>
        /// Start and stop frequency cells come from the same factory, so they share range, display
        /// and increment settings.
        /// </summary>
        protected override NumericCell CreateStartFrequencyCell(InstrumentStateDatabase db, string name)
        {
            return CreateFreqStartStop(db, name, true);
        }

        protected override NumericCell CreateStopFrequencyCell(InstrumentStateDatabase db, string name)
        {
            return CreateFreqStartStop(db, name, false);
        }

        /// <summary>
        /// Enable cell with default and initial value both set to def.
        /// </summary>
        protected override BooleanCell CreateEnableCell(InstrumentStateDatabase db, string name, bool def)
        {
            BooleanCell cell = new BooleanCell(db, name, def, def);
            cell.SetDisplayAttributes("Enabled");
            return cell;
        }
        #endregion

        /// <summary>
        /// Reads the frequency and reference level ranges from the analysis parameters once and
        /// derives the initial start and stop. The first range (index 0) is centered on the default
        /// frequency with a span of DefaultSpanRatio times the default measurement bandwidth. For
        /// example, 1 GHz and 40 MHz give 20 MHz × 0.6 = 12 MHz each side, that is 988 MHz to 1.012
        /// GHz.
        /// </summary>
        private void CalculateInitialValues()
        {
            if (false == m_initValuesValid)
            {
                AnalysisParameters.RFReferenceLevel.GetRangeDecimal(out m_minReflevel, out m_maxRefLevel);
                AnalysisParameters.MeasurementFrequency.GetRangeDecimal(out m_minF, out m_maxF);
                decimal defaultF = AnalysisParameters.MeasurementFrequency.DefaultValueDecimal;
                if (Index == 0)
                {
                    m_initStartF = defaultF - (AnalysisParameters.MeasurementBandwidth.DefaultValueDecimal / 2) * DefaultSpanRatio;
                    m_initStopF = defaultF + (AnalysisParameters.MeasurementBandwidth.DefaultValueDecimal / 2) * DefaultSpanRatio;
                }
                else
                {
                    // Every other range starts at 0 to 0, a zero span.
                    m_initStartF = m_initStopF = 0;
                }
                m_initValuesValid = true;
            }
        }


        /// <summary>
        /// Calls CalculateInitialValues first, so the initial value and the m_minF..m_maxF range
        /// are ready no matter which of start or stop is created first.
        /// </summary>
        NumericCell CreateFreqStartStop(InstrumentStateDatabase db, string name, bool start)
        {
            CalculateInitialValues();
            decimal init = start ? m_initStartF : m_initStopF;
            NumericCell cell = new NumericCell(db, name, init, init);
            cell.InitRange(m_minF, m_maxF);
            string displayName = start ? "Start Frequency" : "Stop Frequency";
            cell.SetDisplayAttributes(new DisplayAttributes(displayName, UnitsType.Hz, MetricPrefix.None, 
                RoundMode.Significant, 6));
            cell.InitIncrementPolicy(IncrementPolicySet.Linear, IncrPolicy.NumberOfDivisionsMode);
            cell.InitProportionalIncrementPolicy(IncrementPolicySet.Logarithmic, 0.1M);
            // Frequencies take whole-hertz values only. Proportional steps apply from 10 Hz
            // upward, with steps of at least 1 Hz.
            cell.IntegerMode = true;
            cell.MinimumLogarithmicIncrementValue = 1;
            cell.MinimumValueForProportionalIncrement = 10;

            return cell;
        }

        /// <summary>
        /// Absolute limits are power cells in the analysis power units, with steps of 10 linear and
        /// 0.1 logarithmic.
        /// </summary>
        NumericCell CreateAbsStartStop(InstrumentStateDatabase db, string name, bool start, decimal init)
        {
            NumericCell cell = new PowerNumericCell(ISDB, name, init, init, AnalysisParameters.PowerUnits);
            cell.SetDisplayAttributes(start ? "Abs Ampl Start" : "Abs Ampl Stop");
            // Relies on CalculateInitialValues having already filled the reference level range.
            cell.InitRange(m_minReflevel, m_maxRefLevel);
            cell.InitFixedIncrementPolicy(IncrementPolicySet.Linear, 10);
            cell.InitFixedIncrementPolicy(IncrementPolicySet.Logarithmic, 0.1M);
            return cell;
        }

        /// <summary>
        /// Relative limits are unitless numbers, unlike the absolute ones.
        /// </summary>
        NumericCell CreateRelStartStop(InstrumentStateDatabase db, string name, bool start, decimal init)
        {
            NumericCell cell = new NumericCell(ISDB, name, init, init);
            cell.SetDisplayAttributes(DisplayAttributes.GetDefault(start ? "Rel Ampl Start" : 
                "Rel Ampl Stop", UnitsType.None));
            // Fixed range of -125 to 0 no matter what the analysis parameters say.
            cell.InitRange(-125, 0);
            cell.InitFixedIncrementPolicy(IncrementPolicySet.Linear, 10);
            cell.InitFixedIncrementPolicy(IncrementPolicySet.Logarithmic, 0.1M);
            return cell;
        }

        /// <summary>
        /// Turning the flag on makes m_limitsSameCell depend on both limits and copies limit1
        /// (start) into limit2 (stop). From then on UpdateLimitsSame keeps them equal. Turning it
        /// off removes both links, so the limits can differ again.
        /// </summary>
        private void LimitDependencies(BooleanCell equal, NumericCell limit1, NumericCell limit2)
        {
            if (equal.Value == true)
            {
                m_limitsSameCell.MakeDependentOn(limit2);
                m_limitsSameCell.MakeDependentOn(limit1);
                limit2.ValueDecimal = limit1.ValueDecimal;
            }
            else
            {
                // Both links are removed here even when only one had been added.
                m_limitsSameCell.RemoveDependencyOn(limit2);
                m_limitsSameCell.RemoveDependencyOn(limit1);
            }
        }

        /// <summary>
        /// Rewires the external cells to the internal cells of the selected mode and then refreshes
        /// the external values. All links of both modes are dropped first, so only one mode's pairs
        /// are ever linked at once.
        /// </summary>
        private void ChangeCISPRMode(bool cisprMode)
        {
            // Remove Dependencies
            m_filterShapeExternal.RemoveDependencyOn(m_filterShape_CISPR);
            m_filterShapeExternal.RemoveDependencyOn(m_filterShape_NonCISPR);
            m_filterShape_CISPR.RemoveDependencyOn(m_filterShapeExternal);
            m_filterShape_NonCISPR.RemoveDependencyOn(m_filterShapeExternal);
            m_filterBandwidthExternal.RemoveDependencyOn(m_filterBandwidth_NonCISPR);
            m_filterBandwidthExternal.RemoveDependencyOn(m_filterBandwidth_CISPR);
            m_filterBandwidth_CISPR.RemoveDependencyOn(m_filterBandwidthExternal);
            m_filterBandwidth_NonCISPR.RemoveDependencyOn(m_filterBandwidthExternal);
            m_detectorExternal.RemoveDependencyOn(m_detector_NonCISPR);
            m_detectorExternal.RemoveDependencyOn(m_detector_CISPR);
            m_detector_CISPR.RemoveDependencyOn(m_detectorExternal);
            m_detector_NonCISPR.RemoveDependencyOn(m_detectorExternal);
            m_vbwEnableExternal.RemoveDependencyOn(m_vbwEnable_NonCISPR);
            m_vbwEnable_NonCISPR.RemoveDependencyOn(m_vbwEnableExternal);

            // Make new dependencies
            if (cisprMode)
            {
                // Each pair is linked both ways, so a change on either side runs the other's
                // update function.
                m_filterShapeExternal.MakeDependentOn(m_filterShape_CISPR);
                m_filterShape_CISPR.MakeDependentOn(m_filterShapeExternal);
                m_filterBandwidthExternal.MakeDependentOn(m_filterBandwidth_CISPR);
                m_filterBandwidth_CISPR.MakeDependentOn(m_filterBandwidthExternal);
                m_detectorExternal.MakeDependentOn(m_detector_CISPR);
                m_detector_CISPR.MakeDependentOn(m_detectorExternal);

                // The external cell takes over the CISPR cell's forced-auto state, so a pinned 6
                // dB bandwidth stays locked on the exposed cell.
                m_filterBandwidthExternal.ForcedAutoValue = m_filterBandwidth_CISPR.ForcedAutoValue;
                m_filterBandwidthExternal.Auto = m_filterBandwidth_CISPR.Auto;
            }
            else
            {
                m_filterShapeExternal.MakeDependentOn(m_filterShape_NonCISPR);
                m_filterShape_NonCISPR.MakeDependentOn(m_filterShapeExternal);
                m_filterBandwidthExternal.MakeDependentOn(m_filterBandwidth_NonCISPR);
                m_filterBandwidth_NonCISPR.MakeDependentOn(m_filterBandwidthExternal);
                m_detectorExternal.MakeDependentOn(m_detector_NonCISPR);
                m_detector_NonCISPR.MakeDependentOn(m_detectorExternal);
                // VBW enable is linked only outside CISPR mode; in CISPR mode the external enable
                // has no internal partner.
                m_vbwEnableExternal.MakeDependentOn(m_vbwEnable_NonCISPR);
                m_vbwEnable_NonCISPR.MakeDependentOn(m_vbwEnableExternal);

                // Leaving CISPR mode releases any forced auto on the external bandwidth.
                m_filterBandwidthExternal.ForcedAutoValue = null;
                m_filterBandwidthExternal.Auto = m_filterBandwidth_NonCISPR.Auto;
            }

            // Update Values
            SetFilterShapeExternal(cisprMode);
            // The range is copied before the value, so the bandwidth value is set against the
            // active cell's limits.
            SetFilterBandwidthExternalRange(cisprMode);
            SetFilterBandwidthExternal(cisprMode);
            SetDetectorExternal(cisprMode);
            SetVideoBandwidthEnableExternal(cisprMode);
        }

        /// <summary>
        /// Copies the active mode's shape to the external cell.
        /// </summary>
        private void SetFilterShapeExternal(bool cisprMode)
        {
            m_filterShapeExternal.Value = cisprMode ? m_filterShape_CISPR.Value : m_filterShape_NonCISPR.Value;
        }

        /// <summary>
        /// Writes the shape into the cell of the current mode. The range of each internal cell
        /// limits which shapes it holds.
        /// </summary>
        private void SetFilterShapeInternal(Filter filterShape)
        {
            if (m_cisprMode.Value)
            {
                m_filterShape_CISPR.Value = filterShape;
            }
            else
            {
                m_filterShape_NonCISPR.Value = filterShape;
            }
        }

        /// <summary>
        /// Copies the active mode's bandwidth value to the external cell.
        /// </summary>
        private void SetFilterBandwidthExternal(bool cisprMode)
        {
            m_filterBandwidthExternal.InternalSetValue(cisprMode ? m_filterBandwidth_CISPR.ValueDecimal :
                m_filterBandwidth_NonCISPR.ValueDecimal);
        }

        /// <summary>
        /// Copies the active internal cell's current range onto the external cell.
        /// </summary>
        private void SetFilterBandwidthExternalRange(bool cisprMode)
        {
            double min, max;
            if (cisprMode)
            {
                m_filterBandwidth_CISPR.GetRange(out min, out max);
            }
            else
            {
                m_filterBandwidth_NonCISPR.GetRange(out min, out max);
            }
            m_filterBandwidthExternal.SetRange(min, max);
        }

        /// <summary>
        /// Copies the active mode's detector to the external cell.
        /// </summary>
        private void SetDetectorExternal(bool cisprMode)
        {
            m_detectorExternal.Value = cisprMode ? m_detector_CISPR.Value : m_detector_NonCISPR.Value;
        }

        /// <summary>
        /// Writes the detector into the cell of the current mode, whose range limits the allowed
        /// types.
        /// </summary>
        private void SetDetectorInternal(DetectorType detector)
        {
            if (m_cisprMode.Value)
            {
                m_detector_CISPR.Value = detector;
            }
            else
            {
                m_detector_NonCISPR.Value = detector;
            }
        }

        /// <summary>
        /// In CISPR mode the exposed enable is always false; otherwise it mirrors the non-CISPR
        /// cell.
        /// </summary>
        private void SetVideoBandwidthEnableExternal(bool cisprMode)
        {
            m_vbwEnableExternal.Value = !cisprMode && m_vbwEnable_NonCISPR.Value;
        }

        /// <summary>
        /// Only the non-CISPR cell stores a VBW enable, so in CISPR mode the request is dropped.
        /// </summary>
        private void SetVideoBandwidthEnableInternal(bool enable)
        {
            if (!m_cisprMode.Value)
            {
                m_vbwEnable_NonCISPR.Value = enable;
            }
        }

       
        /// <summary>
        /// The auto bandwidth is one hundredth of the span, capped at maxFilterBW. For example, 10
        /// MHz gives 100 kHz, and 1 GHz gives 10 MHz capped to 5 MHz by the default cap. A stop at
        /// or below the start gives zero or less, which the caller replaces with the default.
        /// </summary>
        private decimal ComputeAutoFilterBandwidth(decimal startF, decimal stopF)
        {
            decimal span = (stopF - startF);
            decimal auto = span / 100;
            auto = Math.Min(auto, maxFilterBW);
            return auto;
        }
    }
}
