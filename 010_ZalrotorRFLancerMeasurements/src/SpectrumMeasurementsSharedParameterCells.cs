using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumMeasurementsSharedParameterCells : ParameterCellsBase
    {
        // Frequency Axis group
        private FrequencyControlCells m_freqCells;
        private BooleanCell m_setMaxSpan;

        private BooleanCell m_cisprMode;
        private Dictionary<string, TraceDetection[]> m_cisprDetectorsInUse = new Dictionary<string, TraceDetection[]>();

        // RBW/VBW Cells
        private NumericCell m_rbwExternal;
        private NumericCell m_rbw_CISPR;
        private NumericCell m_rbw_NonCISPR;
        private EnumCell<RBW_WindowType> m_windowTypeExternal;
        private EnumCell<RBW_WindowType> m_windowType_CISPR;
        private EnumCell<RBW_WindowType> m_windowType_NonCISPR;
        private BooleanCell m_rbwModeExternal;
        private BooleanCell m_rbwMode_CISPR;
        private BooleanCell m_rbwMode_NonCISPR;
        private BooleanCell m_vbwEnableExternal;
        private BooleanCell m_vbwEnable_NonCISPR;
        private NumericCell m_vbw;

        private NumericCell m_spanToRBWRatio;

        private EnumCell<SignalPathSelection> m_signalPath = null;

        private NumericCell m_selectedSpectrogramLine;
        private StringCell m_selectedSpectrogramTraceInfo;
        private StringCell m_selectedLineTime;
        private BooleanCell m_disableOgramTrace;
        private EnumCell<SpectrumTracePoints> m_tracePoints = null;
        private SavableTraceCells m_selectedSpectrogramResultParameters;
        private BooleanCell m_quasiPeakInUse;
        private BooleanCell m_onlyPeakInUse;
        private AxisWindow m_xAxisWindow;
        double m_maxRealtimeBw;

        internal SpectrumMeasurementsSharedParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis) : base(db, name, analysis)
        {
        }

        /// <summary>
        /// Start frequency, also called the left edge frequency.
        /// </summary>
        public NumericCell StartFrequency { get { return ((AxisControlCells)m_freqCells).StartCell; } }

        /// <summary>
        /// Stop frequency, also called the right edge frequency.
        /// </summary>
        public NumericCell StopFrequency { get { return ((AxisControlCells)m_freqCells).StopCell; } }

        /// <summary>
        /// The center frequency of the frequency axis.
        /// </summary>
        public NumericCell CenterFrequency { get { return AnalysisParameters.MeasurementFrequency as NumericCell; } }

        /// <summary>
        /// The frequency span of the frequency axis.
        /// </summary>
        public NumericCell Span { get { return ((AxisControlCells)m_freqCells).RangeCell; } }

        /// <summary>
        /// The frequency axis window parameter object.
        /// </summary>
        public IAxisWindow FrequencyControlAxisWindow { get { return m_xAxisWindow; } }

        /// <summary>
        /// This enable determines whether or not the max span behavior is used as part of the span update.
        /// </summary>
        public BooleanCell SetMaxSpan { get { return m_setMaxSpan; } }

        /// <summary>
        /// Step size of the center frequency
        /// </summary>
        public NumericCell StepSize { get { return AnalysisParameters.MeasurementFrequencyStepSize as NumericCell; } }

        /// <summary>
        /// ResolutionBandwidth setting.
        /// </summary>
        public NumericCell ResolutionBandwidth { get { return m_rbwExternal; } }

        /// <summary>
        /// RBW Window Type setting.
        /// </summary>
        public EnumCell<RBW_WindowType> ResolutionBandwidthWindowType { get { return m_windowTypeExternal; } }

        /// <summary>
        /// The ratio of span to RBW. This is only used when RBW is in auto mode.
        /// </summary>
        public NumericCell SpanToRBWRatio { get { return m_spanToRBWRatio; } }

        /// <summary>
        /// Indicates whether RBW is in auto or manual mode.
        /// </summary>
        public BooleanCell ResolutionBandwidthMode { get { return m_rbwModeExternal; } }

        /// <summary>
        /// Select signal path
        /// </summary>
        public EnumCell<SignalPathSelection> SignalPath { get { return m_signalPath; } }

        public BooleanCell CISPRMode { get { return m_cisprMode; } }

        public SavableTraceCells SelectedSpectrogramTraceParameters { get { return m_selectedSpectrogramResultParameters; } }

        public NumericCell SelectedSpectrogramLine { get { return m_selectedSpectrogramLine; } }

        public StringCell SelectedSpectrogramTraceInformation { get { return m_selectedSpectrogramTraceInfo; } }

        public StringCell SelectedLineTime { get { return m_selectedLineTime; } }

        public BooleanCell DisableSpectrogramTrace { get { return m_disableOgramTrace; } }

        /// <summary>
        /// TracePoints enum for setting how many points we want
        /// the Measurement results to use in thier traces.
        /// This field is public so that we can disable the GUI
        /// based on the number of Measurements and the time it takes.
        /// </summary>
        public EnumCell<SpectrumTracePoints> SpectrumMeasurementTracePoints { get { return m_tracePoints; } }

        public BooleanCell CISPRPeakDetectorOnly { get { return m_onlyPeakInUse; } }

        /// <summary>
        /// When applying settings (apply all at once or apply one by one) it is neccessary to configure acquisition settings first,
        /// but during analysis stage and during new measurement run it is usually interesting to delay acquisition settings
        /// as much as possible after analysis and push data to the traces.
        /// This field is public so that we can force all settings to be applied to the digitizer even if the nominal part of 
        /// settings do not need to be changed.
        /// </summary>
        private int m_resetAcqSettingsForReanalysis = 0;
        public bool ResetAcqSettings
        {
            // Interlocked.CompareExchange with equal operands is used as an atomic read that writes
            // nothing back; the flag is stored as 0 or 1 because Interlocked does not work on bool fields.
            get { return 0 != System.Threading.Interlocked.CompareExchange(ref m_resetAcqSettingsForReanalysis, 0, 0); }
            // Any true value is stored as 1 and false as 0, so the getter only has to compare
            // against zero.
            set { System.Threading.Interlocked.Exchange(ref m_resetAcqSettingsForReanalysis, value ? 1 : 0); }
        }

        public double MaxRBWToSpanRatio { get { return 0.25; } }
        public double MaxAutoRBW { get { return 1000000; } }
        public BooleanCell VideoBandwidthEnable { get { return m_vbwEnableExternal; } }
        public NumericCell VideoBandwidth { get { return m_vbw; } }

        public static DetectorType ConvertTraceDetection(TraceDetection detector)
        {
            // Any detector not listed falls back to CISPR average.
            DetectorType type = DetectorType.CISPR_Average;

            switch (detector)
            {
                case TraceDetection.Average:
                    type = DetectorType.CISPR_Average;
                    break;
                case TraceDetection.PositivePeak:
                    type = DetectorType.CISPR_Peak;
                    break;
                case TraceDetection.NegativePeak:
                    type = DetectorType.CISPR_NegativePeak;
                    break;
                case TraceDetection.CISPRPk:
                    type = DetectorType.CISPR_Max_Peak;
                    break;
                case TraceDetection.CISPRAvg:
                    type = DetectorType.CISPR_VAverage;
                    break;
                // CISPR_RMS maps to the quasi-peak detector, which matches CISPRDetectorUsage
                // turning on quasi-peak for RMS.
                case TraceDetection.CISPRQuasiPeak:
                    type = DetectorType.CISPR_QP;
                    break;
            }

            return type;
        }

        // Setter only! Please do not move to a DoubleCell as it can swamp out network traffic
        public double MaxRealtimeBW
        {
            set { m_maxRealtimeBw = value; }
        }

        public void CISPRDetectorUsage(string measId, bool inUse, TraceDetection[] detectors)
        {
            Zalrotor.RF.RSA.Shared.ITransaction trans = ISDB.BeginImplicitTransaction();
            try
            {
                // Any earlier entry for the measurement is dropped first, so a repeated call
                // replaces it and a call with inUse false only removes it.
                if (m_cisprDetectorsInUse.ContainsKey(measId))
                {
                    m_cisprDetectorsInUse.Remove(measId);
                }

                if (inUse)
                {
                    m_cisprDetectorsInUse.Add(measId, detectors);
                }

                // Both flags are rebuilt from scratch across all registered measurements.
                // Peak-only starts true only in CISPR mode, and any CISPR_Average or CISPR_RMS
                // detector clears it.
                bool useQP = false;
                bool usePkOnly = m_cisprMode.Value;
                // With no measurements registered, quasi-peak is off and peak-only equals CISPR
                // mode.
                foreach (KeyValuePair<string, TraceDetection[]> usage in m_cisprDetectorsInUse)
                {
                    foreach (TraceDetection d in usage.Value)
                    {
                        // CISPR_Peak and non-CISPR detectors leave both flags unchanged; only
                        // CISPR_RMS reaches the code after the switch.
                        switch (d)
                        {
                            case TraceDetection.CISPRPk:
                                continue;
                            case TraceDetection.CISPRAvg:
                                usePkOnly = false;
                                continue;
                            case TraceDetection.CISPRQuasiPeak:
                                break;
                            default:
                                continue;
                        }

                        // User must have selected CISPR RMS or CISPR_RMS is being used in
                        // some way, so we must use the QP detector for CISPR_RMS calculations
                        usePkOnly = false;
                        useQP = true;
                    }
                }

                // Both cells are written inside one implicit transaction, so dependents see the
                // two new values together.
                m_quasiPeakInUse.Value = useQP;
                m_onlyPeakInUse.Value = usePkOnly;
            }
            finally
            {
                if (null != trans)
                {
                    trans.Dispose();
                }
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Frequency Axis Group
            m_freqCells = new FrequencyControlCells(ISDB, 1e9m, true, "specan");
            m_freqCells.StepSize.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_freqCells.SaveSubsetMembership |= SaveSubset.SavedWithinMeasurements;

            //Label for displaying center and span in  results window
            m_freqCells.CenterCell.SetDisplayAttributes("Center Frequency");
            m_freqCells.RangeCell.SetDisplayAttributes("Span");
            AddChild(m_freqCells);

            m_setMaxSpan = new BooleanCell(ISDB, "setMaxSpan", false, false);
            m_setMaxSpan.Savable = false;
            m_setMaxSpan.Defaultable = false;
            m_setMaxSpan.Touchable = false;
            m_setMaxSpan.AlwaysChanged = true;
            m_setMaxSpan.UpdateFunction = UpdateSetMaxSpan;
            // The cell depends on itself and is always marked changed, so every write starts a new
            // update, even when the same value is written again.
            m_setMaxSpan.MakeDependentOn(m_setMaxSpan);
            AddChild(m_setMaxSpan);

            // Span to RBW Ratio - used when RBW is in auto mode.
            m_spanToRBWRatio = new NumericCell(ISDB, "spanToRBWRatio", 100, 100);
            m_spanToRBWRatio.InitRange(20, 1000);
            m_spanToRBWRatio.InitIncrementPolicy(IncrementPolicySet.AbsoluteUnitsUpdateFunction, IncrPolicy.Logarithmic);
            m_spanToRBWRatio.InitIncrementPolicy(IncrementPolicySet.DialControl, IncrPolicy.Linear);
            m_spanToRBWRatio.InitIncrementSize(IncrementPolicySet.DialControl, 1);
            m_spanToRBWRatio.IntegerMode = true;
            AddChild(m_spanToRBWRatio);

            m_rbwExternal = new NumericCell(ISDB, "rbwExternal", 10000, 10000);
            m_rbwExternal.InheritSaveSubsetMembership = false;
            m_rbwExternal.SaveSubsetMembership = SaveSubset.SavedWithinMeasurements;
            m_rbwExternal.Defaultable = false;
            m_rbwExternal.Touchable = false;
            m_rbwExternal.InitializeAuto(false, false);
            m_rbwExternal.InitIncrementPolicy(IncrementPolicySet.AbsoluteUnitsUpdateFunction, IncrPolicy.Multiplicative);
            m_rbwExternal.InitIncrementPolicy(IncrementPolicySet.DialControl, IncrPolicy.ThreeSteps236dB);
            m_rbwExternal.InitIncrementSize(IncrementPolicySet.DialControl, .01m);
            m_rbwExternal.SetDisplayAttributes(new DisplayAttributes("Res BW", "Resolution Bandwidth", UnitsType.Hz));
            m_rbwExternal.UpdateFunction = UpdateResolutionBandwidthExternal;
            AddChild(m_rbwExternal);

            m_rbw_NonCISPR = new NumericCell(ISDB, "rbw", 10000, 10000);
            m_rbw_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_rbw_NonCISPR.InitializeAuto(false, true);
            m_rbw_NonCISPR.InitIncrementPolicy(IncrementPolicySet.AbsoluteUnitsUpdateFunction, IncrPolicy.Multiplicative);
            m_rbw_NonCISPR.InitRange(1, 5000000);
            m_rbw_NonCISPR.UpdateFunction = UpdateResolutionBandwidth_NonCISPR;
            AddChild(m_rbw_NonCISPR);

            m_rbw_CISPR = new NumericCell(ISDB, "rbw_cispr", 10000, 10000);
            m_rbw_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_rbw_CISPR.InitializeAuto(false, true);
            m_rbw_CISPR.InitRange(1, 5000000);
            m_rbw_CISPR.UpdateFunction = UpdateResolutionBandwidth_CISPR;
            AddChild(m_rbw_CISPR);

            m_windowTypeExternal = new EnumCell<RBW_WindowType>(ISDB, "winExternal", RBW_WindowType.Kaiser, RBW_WindowType.Kaiser);
            m_windowTypeExternal.InheritSaveSubsetMembership = false;
            m_windowTypeExternal.SaveSubsetMembership = SaveSubset.SavedWithinMeasurements;
            m_windowTypeExternal.Defaultable = false;
            m_windowTypeExternal.Touchable = false;
            m_windowTypeExternal.SetDisplayAttributes("Window", "RBW Window Type");
            m_windowTypeExternal.UpdateFunction = UpdateWindowTypeExternal;
            AddChild(m_windowTypeExternal);

            m_windowType_NonCISPR = new EnumCell<RBW_WindowType>(ISDB, "win", RBW_WindowType.Kaiser, RBW_WindowType.Kaiser);
            m_windowType_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_windowType_NonCISPR.UpdateFunction = UpdateWindowTypeInternal;
            m_windowType_NonCISPR.Range = new RBW_WindowType[] { RBW_WindowType.BlackmanHarris_4B, RBW_WindowType.Flattop,
            RBW_WindowType.Hanning, RBW_WindowType.Kaiser, RBW_WindowType.Uniform, RBW_WindowType.MIL6dB };
            AddChild(m_windowType_NonCISPR);

            m_windowType_CISPR = new EnumCell<RBW_WindowType>(ISDB, "win_cispr", RBW_WindowType.CISPR, RBW_WindowType.CISPR);
            m_windowType_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_windowType_CISPR.UpdateFunction = UpdateWindowTypeInternal;
            // In CISPR mode the only allowed window is CISPR.
            m_windowType_CISPR.Range = new RBW_WindowType[] { RBW_WindowType.CISPR };
            AddChild(m_windowType_CISPR);

            m_rbwModeExternal = new BooleanCell(ISDB, "rbwModeExternal", true, true);
            m_rbwModeExternal.Savable = false;
            m_rbwModeExternal.Defaultable = false;
            m_rbwModeExternal.Touchable = false;
            m_rbwModeExternal.UpdateFunction = UpdateRBWModeExternal;
            AddChild(m_rbwModeExternal);

            m_rbwMode_NonCISPR = new BooleanCell(ISDB, "rbwMode", true, true);
            m_rbwMode_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_rbwMode_NonCISPR.UpdateFunction = UpdateRBWModeInternal;
            AddChild(m_rbwMode_NonCISPR);

            m_rbwMode_CISPR = new BooleanCell(ISDB, "rbwMode_cispr", false, false);
            // CISPR RBW mode is read only and defaults to manual, so in CISPR mode the external
            // mode cell shows manual.
            m_rbwMode_CISPR.ReadOnly = true;
            m_rbwMode_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_rbwMode_CISPR.UpdateFunction = UpdateRBWModeInternal;
            AddChild(m_rbwMode_CISPR);

            m_signalPath = new EnumCell<SignalPathSelection>(ISDB, "signalPath", SignalPathSelection.Auto, SignalPathSelection.Auto);
            m_signalPath.SetDisplayAttributes("RF/IF Optimization");   // Used in export
            m_signalPath.SaveSubsetMembership |= SaveSubset.SavedWithinMeasurements;
            AddChild(m_signalPath);

            m_cisprMode = new BooleanCell(ISDB, "cispr", false, false);
            AddChild(m_cisprMode);

            m_selectedSpectrogramLine = new NumericCell(ISDB, "selLine", 0, 0);
            m_selectedSpectrogramLine.Savable = false;
            m_selectedSpectrogramLine.Defaultable = false;
            m_selectedSpectrogramLine.Touchable = false;
            m_selectedSpectrogramLine.IntegerMode = true;
            m_selectedSpectrogramLine.Minimum = 0;
            m_selectedSpectrogramLine.SetDisplayAttributes(new DisplayAttributes("Selected Line", UnitsType.None, MetricPrefix.None, RoundMode.None, 0));
            m_selectedSpectrogramLine.InitIncrementPolicy(IncrementPolicySet.DialControl, IncrPolicy.Linear);
            m_selectedSpectrogramLine.InitIncrementPolicy(IncrementPolicySet.AbsoluteUnitsUpdateFunction, IncrPolicy.Linear);
            m_selectedSpectrogramLine.InitIncrementSize(IncrementPolicySet.DialControl, 1);
            m_selectedSpectrogramLine.InitIncrementSize(IncrementPolicySet.AbsoluteUnitsUpdateFunction, 10);
            AddChild(m_selectedSpectrogramLine);

            m_selectedSpectrogramTraceInfo = new StringCell(ISDB, "SelectedSpectrogramTraceInformation", string.Empty, string.Empty);
            m_selectedSpectrogramTraceInfo.Savable = false;
            m_selectedSpectrogramTraceInfo.Touchable = false;
            AddChild(m_selectedSpectrogramTraceInfo);

            m_selectedLineTime = new StringCell(ISDB, "SelectedLineTime", string.Empty, string.Empty);
            m_selectedLineTime.Savable = false;
            m_selectedLineTime.Touchable = false;
            AddChild(m_selectedLineTime);



            // This property causes the trace not to be displayed an the results window.
            m_disableOgramTrace = new BooleanCell(ISDB, "DisableSpectrogramTrace", true, true);
            m_disableOgramTrace.Savable = false;
            m_disableOgramTrace.Defaultable = false;
            AddChild(m_disableOgramTrace);

            m_tracePoints = new EnumCell<SpectrumTracePoints>(ISDB, "tracePoints", SpectrumTracePoints.Points801, SpectrumTracePoints.Points801);
            AddChild(m_tracePoints);

            m_selectedSpectrogramResultParameters = new SavableTraceCells(ISDB, "trace5", "Spectrogram Trace",
                 TraceSelection.Trace5, SpectrumAnalyzerTracesCells.TraceFileExtension, null, false, true);
            m_selectedSpectrogramResultParameters.UpdateFunction = UpdateSelectedSpectrogramResultParameters;
            AddChild(m_selectedSpectrogramResultParameters);

            m_quasiPeakInUse = new BooleanCell(ISDB, "qpInUse", false, false);
            m_quasiPeakInUse.Savable = false;
            m_quasiPeakInUse.Defaultable = false;
            m_quasiPeakInUse.Touchable = false;
            AddChild(m_quasiPeakInUse);

            m_onlyPeakInUse = new BooleanCell(ISDB, "cisprPkOnly", false, false);
            m_onlyPeakInUse.Savable = false;
            m_onlyPeakInUse.Defaultable = false;
            m_onlyPeakInUse.Touchable = false;
            AddChild(m_onlyPeakInUse);

            m_vbwEnableExternal = new BooleanCell(ISDB, "vidBwExternal", false, false);
            m_vbwEnableExternal.SaveSubsetMembership = SaveSubset.SavedWithinMeasurements;
            m_vbwEnableExternal.Defaultable = false;
            m_vbwEnableExternal.Touchable = false;
            m_vbwEnableExternal.SetDisplayAttributes("Video Bandwidth Enable");
            m_vbwEnableExternal.UpdateFunction = UpdateVideoBandwidthEnableExternal;
            AddChild(m_vbwEnableExternal);

            m_vbwEnable_NonCISPR = new BooleanCell(ISDB, "vidBw_nonCispr", false, false);
            m_vbwEnable_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.SavedWithinMeasurements;
            m_vbwEnable_NonCISPR.UpdateFunction = UpdateVideoBandwidthEnableInternal;
            AddChild(m_vbwEnable_NonCISPR);

            m_vbw = new NumericCell(ISDB, "vidBW", -1, -1);
            m_vbw.SaveSubsetMembership |= SaveSubset.SavedWithinMeasurements;
            m_vbw.SetDisplayAttributes(new DisplayAttributes("Video Bandwidth", UnitsType.Hz));
            m_vbw.InitIncrementPolicy(IncrementPolicySet.AbsoluteUnitsUpdateFunction, IncrPolicy.Multiplicative);
            m_vbw.InitProportionalIncrementPolicy(IncrementPolicySet.DialControl, 0.01m);
            m_vbw.UpdateFunction = UpdateVideoBandwidth;
            AddChild(m_vbw);

            // The axis window is built on the center and span properties, so it follows whichever
            // cells those return; it is released in Dispose.
            m_xAxisWindow = new AxisWindow(CenterFrequency, Span, OffsetMode.Mid, null);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            MakeDependentOn(m_cisprMode);
            ChangeCISPRMode(m_cisprMode.Value);

            // RBW
            m_rbw_NonCISPR.MakeDependentOn(m_rbw_NonCISPR);
            m_rbw_NonCISPR.MakeDependentOn(m_rbwMode_NonCISPR);
            m_rbw_NonCISPR.MakeDependentOn(AnalysisParameters.MeasurementBandwidth);
            m_rbw_NonCISPR.MakeDependentOn(Span);
            m_rbw_NonCISPR.MakeDependentOn(SpanToRBWRatio);

            m_rbw_CISPR.MakeDependentOn(m_rbw_CISPR);
            m_rbw_CISPR.MakeDependentOn(m_freqCells.CenterCell);
            m_rbw_CISPR.MakeDependentOn(m_quasiPeakInUse);
            m_rbw_CISPR.MakeDependentOn(Span);

            // Determine what the Max Realtime BW is from the Option
            this.MakeDependentOn(AnalysisParameters.SetMaximumRealtimeBandwidth);

            m_vbw.MakeDependentOn(m_rbw_NonCISPR);

            // Setup Dependencies within spectrum analyzer code
            this.SelectedSpectrogramTraceParameters.MakeDependentOn(this.DisableSpectrogramTrace);

            // Setting minimum and Maximum unit cell is same as setting observation span 
            // and Asking the systems view to scale the non onbservation span data like time 
            // when this unit cell is change. unitcell minimum and maximum changes
            SetupRangeValueDependency(m_freqCells.RangeCell, AnalysisParameters.MeasurementBandwidth, false, true, false);
            // The range dependency runs both ways: span limits follow measurement bandwidth, and
            // measurement bandwidth follows the span range.
            SetupRangeValueDependency(AnalysisParameters.MeasurementBandwidth, m_freqCells.RangeCell, true, false, false);

            // When Measurement.Bandwidth changes, all cells dependent on it should be Refreshed or Defaulted
            this.MakeDependentOn(AnalysisParameters.MeasurementBandwidth);
            // Add all the DOF's to the list that will force a span change,
            // since because of a sweep, some DOF's may consider themselves unchanged.
            // ( yes some RSACell DOF's only report unchanged regardless of a settings change )
            // This default behavior is needed for Measurement Reset, so in SpecAn we must add them all manually here.
            AddParameterForSettingsChange(m_freqCells.RangeCell);
            AddParameterForSettingsChange(m_rbwExternal);
            AddParameterForSettingsChange(m_windowTypeExternal);
            AddParameterForSettingsChange(m_rbwModeExternal);
            AddParameterForSettingsChange(m_signalPath);
            AddParameterForSettingsChange(m_onlyPeakInUse);
            AddParameterForSettingsChange(m_vbw);
            AddParameterForSettingsChange(m_vbwEnableExternal);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Two links, one in each direction, keep the spectrum center and the global
            // measurement frequency in step whichever one is edited.
            LinkCell freqServerToClient = new LinkCell(ISDB, "LinkSpectrumCFtoMeasurementFrequency",
                m_freqCells.CenterCell, AnalysisParameters.MeasurementFrequency as NumericCell,
                (LinkCell.TrackWhat)(LinkCell.TrackWhat.Value | LinkCell.TrackWhat.IncrementalInfo | LinkCell.TrackWhat.UnitsInfo));
            LinkCell freqClientToServer = new LinkCell(ISDB, "LinkMeasurementFrequencyToSpectrumCF",
                AnalysisParameters.MeasurementFrequency as NumericCell, m_freqCells.CenterCell,
                (LinkCell.TrackWhat)(LinkCell.TrackWhat.Value | LinkCell.TrackWhat.IncrementalInfo | LinkCell.TrackWhat.UnitsInfo));
            AddChild(freqServerToClient);
            AddChild(freqClientToServer);

            LinkCell freqStep = new LinkCell(ISDB, "LinkSpectrumStepToGlobalStep",
                m_freqCells.StepSize,
                AnalysisParameters.MeasurementFrequencyStepSize as NumericCell,
                (LinkCell.TrackWhat)(LinkCell.TrackWhat.Units | LinkCell.TrackWhat.IncrementalInfo | LinkCell.TrackWhat.LimitsInfo | LinkCell.TrackWhat.DefaultValue));
            AddChild(freqStep);
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // for consistency fix - force cisprMode cell to value that is compatible with current window setting
            m_cisprMode.Value = false;

            base.Restore(archive, restoreWhat);
        }

        public override void Dispose()
        {
            base.Dispose();

            if (m_xAxisWindow != null)
                m_xAxisWindow.Dispose();
        }

        public override void Update()
        {
            // When Measurement.Bandwidth changes, update the span cell. (only if RBW doESN'T depend on span)
            // CellTransactionInitiator checks were added to eliminate recursion
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.MeasurementBandwidth, ChangeReason.ChangeEvent))
            {
                // Span is only copied from measurement bandwidth when this transaction was not
                // started by one of the span cells or by the max-span cell. Otherwise span and
                // bandwidth would keep updating each other.
                if ((ISDB.TransactionInitiator != m_freqCells.RangeCell) && (ISDB.TransactionInitiator != m_freqCells.StartCell)
                     && (ISDB.TransactionInitiator != m_freqCells.StopCell) && (ISDB.TransactionInitiator != m_setMaxSpan))
                {
                    m_freqCells.RangeCell.ValueDecimal = AnalysisParameters.MeasurementBandwidth.ValueDecimal;
                }
            }

            if (ISDB.CellChangeReasonIncludes(m_cisprMode, ChangeReason.ChangeEvent))
            {
                ChangeCISPRMode(m_cisprMode.Value);
            }

            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.SetMaximumRealtimeBandwidth, ChangeReason.ChangeEvent))
            {
                // The value comes from the MaxRealtimeBW setter, which only stores a field; it
                // must be set before this parameter changes or the span gets a stale value.
                m_freqCells.RangeCell.Value = m_maxRealtimeBw;
            }

            base.Update();
        }

        // Moved from MeasurementBase
        private void UpdateResolutionBandwidthExternal(Cell _cell)
        {
            // Copy outgoing external values
            bool cisprMode = m_cisprMode.Value;
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_CISPR, ChangeReason.MinMaxIncrChanged)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.MinMaxIncrChanged)))
            {
                SetRBWExternalRange(cisprMode);
            }
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_CISPR, ChangeReason.ChangeEvent)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.ChangeEvent)))
            {
                SetRBWExternal(cisprMode);
            }
            if (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.AutoChanged))
            {
                m_rbwExternal.Auto = m_rbw_NonCISPR.Auto;
            }
        }

        private void UpdateWindowTypeExternal(Cell _cell)
        {
            // Copy outgoing external values
            bool cisprMode = m_cisprMode.Value;
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_windowType_CISPR, ChangeReason.ChangeEvent)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_windowType_NonCISPR, ChangeReason.ChangeEvent)))
            {
                SetWindowTypeExternal(cisprMode);
            }
        }

        private void UpdateRBWModeExternal(Cell _cell)
        {
            // Copy outgoing external values
            bool cisprMode = m_cisprMode.Value;
            if ((cisprMode && ISDB.CellChangeReasonIncludes(m_rbwMode_CISPR, ChangeReason.ChangeEvent)) ||
                (!cisprMode && ISDB.CellChangeReasonIncludes(m_rbwMode_NonCISPR, ChangeReason.ChangeEvent)))
            {
                SetRBWModeExternal(cisprMode);
            }
        }

        // RBW - NonCISPR related code
        private void UpdateResolutionBandwidth_NonCISPR(Cell thisCell)
        {
            // Copy incoming external values
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.ChangeEvent))
            {
                m_rbw_NonCISPR.InternalSetValue(m_rbwExternal.ValueDecimal);
            }
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.AutoChanged))
            {
                m_rbw_NonCISPR.Auto = m_rbwExternal.Auto;
            }

            // Restore to default when switched from CISPR to normal mode.
            if (ISDB.CellChangeReasonIncludes(m_rbwMode_NonCISPR, ChangeReason.ChangeEvent))
            {
                //// Extend this with any other internal cells
                if (m_rbwMode_NonCISPR.Value == true)
                {
                    m_windowType_NonCISPR.MakeDefaultCurrent();
                }
            }

            if (!ISDB.System.Options.Calibration.Enabled &&
                ISDB.CellChangeReasonIncludes(m_freqCells.RangeCell, ChangeReason.ChangeEvent))
            {
                double span = m_freqCells.RangeCell.Value;
                // Without calibration enabled, force the RBW to be >= 1 Hz when span is <= 1 MHz;
                // >= 10 Hz when span is <= 10 MHz and >= 100 Hz for all values > 10 MHz;
                // This does could mean that the RBW Auto + full span will not able to applied if RBW is too small
                if (span <= 1000000)
                {//span = 1MHz
                    m_rbw_NonCISPR.SetMinimum(1);
                }
                else if (span <= 10000000)
                {//span = 10 MHz
                    m_rbw_NonCISPR.SetMinimum(10);
                }
                else
                {//span > 10MHz
                    m_rbw_NonCISPR.SetMinimum(100);
                }
            }

            if (ISDB.CellChangeReasonIncludes(m_freqCells.RangeCell, ChangeReason.ChangeEvent) ||
                ISDB.CellChangeReasonIncludes(m_spanToRBWRatio, ChangeReason.ChangeEvent) ||
                ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.AutoChanged))
            {
                // Span To RBW Ratio
                if (m_rbw_NonCISPR.Auto == true)
                {
                    // Auto RBW is span divided by the ratio, then clamped twice. Example: a 40 MHz
                    // span with ratio 100 gives 400 kHz. If the maximum measurement bandwidth is 1
                    // MHz, the 0.25 cap lowers it to 250 kHz.
                    double RBWMax = (Span.Value / SpanToRBWRatio.Value);
                    double maxMeasBw = AnalysisParameters.MeasurementBandwidth.Maximum;
                    //limit ratio at the measurement Bandwidth maximum.
                    if (RBWMax > maxMeasBw * this.MaxRBWToSpanRatio)
                        RBWMax = maxMeasBw * this.MaxRBWToSpanRatio;

                    //limit RBW if exceeding MaxautoRBW (1MHz by default)
                    if (RBWMax > this.MaxAutoRBW)
                    {
                        RBWMax = this.MaxAutoRBW;
                    }

                    // The value is set with the AbsoluteUnitsUpdateFunction increment policy,
                    // which on this cell is multiplicative, so the computed value may be snapped
                    // to a step of that policy.
                    m_rbw_NonCISPR.InternalSetValue(RBWMax, true, IncrementPolicySet.AbsoluteUnitsUpdateFunction);
                }
            }

            // This only raises the maximum. A span range that later shrinks below 500 MHz does not
            // lower the RBW maximum again.
            if (ISDB.CellChangeReasonIncludes(m_freqCells.RangeCell, ChangeReason.RangeChanged) &&
                m_freqCells.RangeCell.Maximum >= 500000000)
            {
                // If the span range set from the options is more than 500 MHz, make maximum setting for RBW is 1 GHz
                m_rbw_NonCISPR.SetMaximum(1000000000);
            }
        }

        // RBW - CISPR related code
        private void UpdateResolutionBandwidth_CISPR(Cell _cell)
        {
            //CISPR

            // Copy incoming external values
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.ChangeEvent))
            {
                m_rbw_CISPR.InternalSetValue(m_rbwExternal.ValueDecimal);
            }
            if (ISDB.CellChangeReasonIncludes(m_rbwExternal, ChangeReason.AutoChanged))
            {
                m_rbw_CISPR.Auto = m_rbwExternal.Auto;
            }

            // Update Range and Auto Value.
            if (ISDB.CellChangeReasonIncludes(m_freqCells.CenterCell, ChangeReason.ChangeEvent) ||
                ISDB.CellChangeReasonIncludes(m_quasiPeakInUse, ChangeReason.ChangeEvent) ||
                ISDB.CellChangeReasonIncludes(m_rbw_CISPR, ChangeReason.AutoChanged))
            {
                double min, max, autoValue;
                // The quasi-peak flag comes from CISPRDetectorUsage; any CISPR_RMS detector in use
                // switches the bandwidth lookup to the QP table.
                DetectorType det = m_quasiPeakInUse.Value ? DetectorType.CISPR_QP : DetectorType.CISPR_VAverage;
                CISPRWrapper.Get6dBBW(m_freqCells.CenterCell.Value, det, out autoValue, out min, out max);
                // When the CISPR table gives a single allowed bandwidth for this center frequency
                // and detector, auto is forced because there is nothing else to choose.
                if (autoValue == min && autoValue == max)
                {
                    m_rbw_CISPR.ForcedAutoValue = true;
                }
                else
                {
                    m_rbw_CISPR.ForcedAutoValue = null;
                }

                // The range is set before the auto value so that the new value is checked against
                // the limits for the new frequency and detector.
                m_rbw_CISPR.SetRange(min, max);
                if (m_rbw_CISPR.Auto)
                {
                    m_rbw_CISPR.InternalSetValue(autoValue);
                }
            }

            if (ISDB.CellChangeReasonIncludes(m_freqCells.RangeCell, ChangeReason.RangeChanged) &&
                m_freqCells.RangeCell.Maximum >= 500000000)
            {
                // If the span range set from the options is more than 500 MHz, make maximum setting for RBW is 1 GHz
                m_rbw_CISPR.SetMaximum(1000000000);
            }
        }

        /// <summary>
        /// Moved from MeasurementBase
        /// </summary>
        private void UpdateWindowTypeInternal(Cell _cell)
        {
            // Copy incoming external values
            if (ISDB.CellChangeReasonIncludes(m_windowTypeExternal, ChangeReason.ChangeEvent))
            {
                EnumCell<RBW_WindowType> enumCell = _cell as EnumCell<RBW_WindowType>;
                if (enumCell != null)
                {
                    RBW_WindowType desiredWindow = m_windowTypeExternal.Value;
                    // This handles all updates to the CISPR cell - client and server activity
                    // It is also an easy way to catch the transition from external to CISPR mode.
                    m_cisprMode.Value = desiredWindow == RBW_WindowType.CISPR;

                    SetWindowTypeInternal(desiredWindow);
                }
            }
        }

        // Moved from MeasurementBase
        private void UpdateRBWModeInternal(Cell _cell)
        {
            // Copy incoming external values
            if (ISDB.CellChangeReasonIncludes(m_rbwModeExternal, ChangeReason.ChangeEvent))
            {
                BooleanCell boolCell = _cell as BooleanCell;
                if (boolCell != null)
                {
                    bool useRBW = m_rbwModeExternal.Value;
                    if (useRBW)
                    {
                        //this handles all updates to the CISPR cell
                        //it is also an easy way to catch the transition from external to CISPR mode.
                        m_cisprMode.Value = false;
                    }
                    SetRBWModeInternal(useRBW);
                }
            }
        }

        private void UpdateSetMaxSpan(Cell _cell)
        {
            // 'Set Max Span' has been set, update span cell
            if (ISDB.CellChangeReasonIncludes(m_setMaxSpan, ChangeReason.ChangeEvent))
            {
                // With a lower edge of 9 kHz, center = (9 kHz + fMax)/2 and span = fMax - 9 kHz.
                // Example: fMax 6 GHz gives a span of 5.999991 GHz centered at 3.0000045 GHz.
                double maxSpan = 9000.0;
                double fMax = this.AnalysisParameters.MeasurementFrequency.Maximum;
                this.CenterFrequency.Value = (maxSpan + fMax) / 2;
                this.Span.Value = (fMax - maxSpan);
            }
        }

        private void UpdateSelectedSpectrogramResultParameters(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(this.DisableSpectrogramTrace, ChangeReason.ChangeEvent))
            {
                this.SelectedSpectrogramTraceParameters.Valid.Value = !this.DisableSpectrogramTrace.Value;
            }
        }

        private void UpdateVideoBandwidthEnableExternal(Cell _cell)
        {
            // Copy outgoing external values
            bool cisprMode = m_cisprMode.Value;
            if (!cisprMode && ISDB.CellChangeReasonIncludes(m_vbwEnable_NonCISPR, ChangeReason.ChangeEvent))
            {
                SetVideoBandwidthEnableExternal(cisprMode);
            }
        }

        private void UpdateVideoBandwidthEnableInternal(Cell _cell)
        {
            // Copy incoming external values
            if (ISDB.CellChangeReasonIncludes(m_vbwEnableExternal, ChangeReason.ChangeEvent))
            {
                SetVideoBandwidthEnableInternal(m_vbwEnableExternal.Value);
            }
        }

        private void UpdateVideoBandwidth(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_rbw_NonCISPR, ChangeReason.ChangeEvent))
            {
                decimal rbw = m_rbw_NonCISPR.ValueDecimal;
                // VBW stays between RBW/10000 and RBW, and never below 1 Hz. Example: an RBW of 10
                // kHz gives a range of 1 Hz to 10 kHz.
                m_vbw.SetRangeDecimal(System.Math.Max(1, rbw / 10000), rbw);
                // VBW only follows RBW when defaulting; otherwise a user value is only clamped by
                // the new range.
                if (ISDB.Defaulting)
                {
                    // Spec.An. and Demod. has different default values.
                    //  Spec.An: match VBW with RBW, Demod: use 1 MHz.
                    m_vbw.ValueDecimal = m_rbw_NonCISPR.ValueDecimal;
                }
            }
        }

        #region Implementation Details

        /// <summary>
        /// Every link between external and internal cells is removed first and then rebuilt for the
        /// chosen mode, so the external cells are only ever tied to one set. Calling this twice
        /// with the same mode leaves the same links.
        /// </summary>
        private void ChangeCISPRMode(bool cisprMode)
        {
            m_windowTypeExternal.RemoveDependencyOn(m_windowType_CISPR);
            m_windowTypeExternal.RemoveDependencyOn(m_windowType_NonCISPR);
            m_windowType_CISPR.RemoveDependencyOn(m_windowTypeExternal);
            m_windowType_NonCISPR.RemoveDependencyOn(m_windowTypeExternal);

            m_rbwExternal.RemoveDependencyOn(m_rbw_CISPR);
            m_rbwExternal.RemoveDependencyOn(m_rbw_NonCISPR);
            m_rbw_CISPR.RemoveDependencyOn(m_rbwExternal);
            m_rbw_NonCISPR.RemoveDependencyOn(m_rbwExternal);

            m_rbwModeExternal.RemoveDependencyOn(m_rbwMode_CISPR);
            m_rbwModeExternal.RemoveDependencyOn(m_rbwMode_NonCISPR);
            m_rbwMode_CISPR.RemoveDependencyOn(m_rbwModeExternal);
            m_rbwMode_NonCISPR.RemoveDependencyOn(m_rbwModeExternal);

            m_vbwEnableExternal.RemoveDependencyOn(m_vbwEnable_NonCISPR);
            m_vbwEnable_NonCISPR.RemoveDependencyOn(m_vbwEnableExternal);

            // There is no VBW link in CISPR mode, so a VBW enable is never forwarded into CISPR
            // settings.
            if (cisprMode)
            {
                m_windowTypeExternal.MakeDependentOn(m_windowType_CISPR);
                m_windowType_CISPR.MakeDependentOn(m_windowTypeExternal);

                m_rbwExternal.MakeDependentOn(m_rbw_CISPR);
                m_rbw_CISPR.MakeDependentOn(m_rbwExternal);

                m_rbwModeExternal.MakeDependentOn(m_rbwMode_CISPR);
                m_rbwMode_CISPR.MakeDependentOn(m_rbwModeExternal);

                // The forced-auto state and the auto flag are copied before the values below, so
                // the external RBW cell takes on the auto constraints of the new mode.
                m_rbwExternal.ForcedAutoValue = m_rbw_CISPR.ForcedAutoValue;
                m_rbwExternal.Auto = m_rbw_CISPR.Auto;
            }
            else
            {
                m_windowTypeExternal.MakeDependentOn(m_windowType_NonCISPR);
                m_windowType_NonCISPR.MakeDependentOn(m_windowTypeExternal);

                m_rbwExternal.MakeDependentOn(m_rbw_NonCISPR);
                m_rbw_NonCISPR.MakeDependentOn(m_rbwExternal);

                m_rbwModeExternal.MakeDependentOn(m_rbwMode_NonCISPR);
                m_rbwMode_NonCISPR.MakeDependentOn(m_rbwModeExternal);

                m_vbwEnableExternal.MakeDependentOn(m_vbwEnable_NonCISPR);
                m_vbwEnable_NonCISPR.MakeDependentOn(m_vbwEnableExternal);

                m_rbwExternal.ForcedAutoValue = null;
                m_rbwExternal.Auto = m_rbw_NonCISPR.Auto;
            }

            // Update cells so our external units cells contain the correct values
            SetWindowTypeExternal(cisprMode);
            SetRBWExternalRange(cisprMode);
            SetRBWExternal(cisprMode);
            SetRBWModeExternal(cisprMode);
            SetVideoBandwidthEnableExternal(cisprMode);
        }

        private void SetWindowTypeExternal(bool cisprMode)
        {
            if (cisprMode)
            {
                m_windowTypeExternal.Value = m_windowType_CISPR.Value;
            }
            else
            {
                m_windowTypeExternal.Value = m_windowType_NonCISPR.Value;
            }
        }

        private void SetWindowTypeInternal(RBW_WindowType window)
        {
            if (m_cisprMode.Value)
            {
                m_windowType_CISPR.Value = window;
            }
            else
            {
                m_windowType_NonCISPR.Value = window;
            }
        }

        private void SetRBWExternal(bool cisprMode)
        {
            if (cisprMode)
            {
                m_rbwExternal.InternalSetValue(m_rbw_CISPR.ValueDecimal);
            }
            else
            {
                m_rbwExternal.InternalSetValue(m_rbw_NonCISPR.ValueDecimal);
            }
        }

        private void SetRBWExternalRange(bool cisprMode)
        {
            double min, max;
            if (cisprMode)
            {
                m_rbw_CISPR.GetRange(out min, out max);
            }
            else
            {
                m_rbw_NonCISPR.GetRange(out min, out max);
            }

            m_rbwExternal.SetRange(min, max);
        }

        private void SetRBWModeExternal(bool cisprMode)
        {
            if (cisprMode)
            {
                m_rbwModeExternal.Value = m_rbwMode_CISPR.Value;
            }
            else
            {
                m_rbwModeExternal.Value = m_rbwMode_NonCISPR.Value;
            }
        }

        private void SetRBWModeInternal(bool rbwMode)
        {
            if (m_cisprMode.Value)
            {
                m_rbwMode_CISPR.Value = rbwMode;
            }
            else
            {
                m_rbwMode_NonCISPR.Value = rbwMode;
            }
        }

        private void SetVideoBandwidthEnableExternal(bool cisprMode)
        {
            // In CISPR mode the external VBW enable always reads false, whatever the stored
            // non-CISPR state is.
            m_vbwEnableExternal.Value = (!cisprMode) && m_vbwEnable_NonCISPR.Value;
        }

        private void SetVideoBandwidthEnableInternal(bool enable)
        {
            // In CISPR mode an incoming enable is dropped, so the non-CISPR setting survives the
            // trip through CISPR.
            if (!m_cisprMode.Value)
            {
                m_vbwEnable_NonCISPR.Value = enable;
            }
        }

        public delegate double GetCISPR_RBW(double centerFrequency, out double min, out double max);
        #endregion
    }
}
