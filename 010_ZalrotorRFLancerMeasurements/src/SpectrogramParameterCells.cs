using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Spectrogram measurement specific cells.
    /// </summary>
    public class SpectrogramParameterCells : ParameterCellsBase, ISpectrogramParameters, IAxisWindow
    {
        SpectrogramTracesCells m_traceCells;
        GraphCells m_graphCells;
        TraceParametersCollection m_traceParameters;
        MeasurementsSharedCells m_sharedCells;
        SpectrogramResultCells m_resultCells;

        FrequencyScaleCells m_freqScaleCells;
        NumericCell m_colorMapMin;
        NumericCell m_colorMapMax;
        NumericCell m_vertScale;
        NumericCell m_zoomIn;
        NumericCell m_zoomOut;
        NumericCell m_vertOffset;
        NumericCell m_vertRange;
        BooleanCell m_overlapEnable;
        NumericCell m_overlapAmount;
        BooleanCell m_zoomModeOut;
        BooleanCell m_vertAutoScale;
        double m_vertPivotPosition;
        long m_vertPivotLine;
        bool m_vertPivotLineValid;

        // Determines the window's control area along the dependent variable's axis.
        NumericCell m_axisWindowScale;
        NumericCell m_axisWindowOffset;

        internal SpectrogramParameterCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis, MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            m_sharedCells = sharedCells;

            Initialize();
        }

        #region property implementation
        #region  frequency parameters
        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the start frequency.
        /// </summary>
        public INumericParameter StartFrequency
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.StartFrequency;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the stop frequency.
        /// </summary>
        public INumericParameter StopFrequency
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.StopFrequency;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the center frequency.
        /// </summary>
        public INumericParameter CenterFrequency
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.CenterFrequency;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the span.
        /// </summary>
        public INumericParameterEx Span
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.Span;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the frequency offset
        /// </summary>
        public INumericParameter FrequencyOffset
        {
            get { return m_freqScaleCells.OffsetCell; }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the frequency scale
        /// </summary>
        public INumericParameterEx FrequencyScale
        {
            get { return m_freqScaleCells.ScaleCell; }
        }

        /// <summary>
        /// Gets the <see cref="T:BooleanParameter"/> of the Frequency Autoscale.
        /// </summary>
        public IBooleanParameter FrequencyAutoScale
        {
            get { return m_freqScaleCells.AutoScaleCell; }
        }

        /// <summary>
        /// Gets the <see cref="T:BooleanParameter"/> of the Frequency Reset Scale.
        /// </summary>
        public IBooleanParameter FrequencyResetScale
        {
            get { return m_freqScaleCells.ResetScaleCell; }
        }

        /// <summary>
        /// Gets the <see cref="T:BooleanParameter"/> of whether zoom mode has been used.
        /// </summary>
        public IBooleanParameter FrequencyZoomed
        {
            get { return m_freqScaleCells.Zoomed; }
        }

        /// <summary>
        /// Gets the <see cref="T:IAxisWindow"/> of the Frequency.
        /// </summary>
        public IAxisWindow FrequencyAxisWindow
        {
            get { return m_sharedCells.SpecanParameterCells.FrequencyControlAxisWindow; }
        }

        /// <summary>
        /// Gets the Horizontal <see cref="T:IAxisWindow"/>.
        /// </summary>
        public IAxisWindow HorizontalAxisWindow
        {
            get { return m_freqScaleCells.HorizontalAxisWindow; }
        }

        /// <summary>
        /// Gets the <see cref="BooleanParameter"/> which determines if the max span setting is in use.
        /// </summary>
        public IBooleanParameter SetMaxSpan
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.SetMaxSpan;
            }
        }
        #endregion

        #region RBW parameters
        /// <summary>
        /// Gets the step size <see cref="T:NumericParameter"/> of the internally coupled frequency.
        /// </summary>
        public INumericParameter StepSize
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.StepSize;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the resolution bandwidth.
        /// </summary>
        public INumericParameterEx ResolutionBandwidth
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.ResolutionBandwidth;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the span to RBW ratio.
        /// </summary>
        public INumericParameter SpanToRBWRatio
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.SpanToRBWRatio;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:EnumParameter`1[RBW_WindowType]">Enum parameter</see> of the resolution bandwidth window type.
        /// </summary>
        public IEnumParameter<RBW_WindowType> ResolutionBandwidthWindowType
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.ResolutionBandwidthWindowType;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:BooleanParameter"/> of the resolution bandwidth mode.
        /// </summary>
        public IBooleanParameter ResolutionBandwidthMode
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.ResolutionBandwidthMode;
            }
        }
        #endregion

        /// <summary>
        /// Gets the <see cref="EnumParameter`1"/> of the signal path selection.
        /// </summary>
        public IEnumParameter<SignalPathSelection> SignalPath { get { return m_sharedCells.SpecanParameterCells.SignalPath; } }

        /// <summary>
        /// Gets the <see cref="BooleanParameter"/> which determines if the CISPR is enabled.
        /// </summary>
        public IBooleanParameter CISPRMode
        {
            get { return m_sharedCells.SpecanParameterCells.CISPRMode; }
        }

        /// <summary>
        /// Gets the <see cref="BooleanParameter"/> which determines if the CISPR Peak only is enabled.
        /// </summary>
        public IBooleanParameter CISPRPeakOnly
        {
            get { return m_sharedCells.SpecanParameterCells.CISPRPeakDetectorOnly; }
        }

        /// <summary>
        /// Gets the <see cref="ISpectrogramTraces"/> of the measurement.
        /// </summary>
        public ISpectrogramTraces Traces { get { return m_traceCells; } }

        /// <summary>
        /// Gets the <see cref="IGraphParameters"/> of the measurement.
        /// </summary>
        public IGraphParameters Graph { get { return m_graphCells; } }

        /// <summary>
        /// Gets the <see cref="ITraceParametersCollection"/> of the traces.
        /// </summary>
        public ITraceParametersCollection GenericTraces { get { return m_traceParameters; } }

        /// <summary>
        /// Gets the minimum color mapping Y <see cref="INumericParameter"/>.
        /// </summary>
        INumericParameter ISpectrogramParameters.ColorMappingMinY { get { return m_colorMapMin; } }

        /// <summary>
        /// Gets the maximum color mapping Y <see cref="INumericParameter"/>.
        /// </summary>
        INumericParameter ISpectrogramParameters.ColorMappingMaxY { get { return m_colorMapMax; } }

        /// <summary>
        /// Gets the <see cref="INumericParameter"/> of the vertical scale.
        /// </summary>
        public INumericParameter VerticalScale { get { return m_vertScale; } }

        /// <summary>
        /// Gets or sets the vertical pivot for the "current line".
        /// </summary>
        /// <remarks>
        /// Only used when <see cref="VerticalPivotLineValid"/> is true (which it is not by default).
        /// At one point, vertical zoom was implemented with the entire screen pivoting
        /// around the selected "current line".  This is no longer true.  The code is
        /// left here in case it is ever desired.
        /// </remarks>
        public long VerticalPivotLine
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_vertPivotLine;
                }
            }

            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_vertPivotLine = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether <see cref="VerticalPivotLine"/> is valid.
        /// </summary>
        public bool VerticalPivotLineValid
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_vertPivotLineValid;
                }
            }

            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_vertPivotLineValid = value;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="INumericParameter"/> of the vertical offset.
        /// </summary>
        public INumericParameter VerticalOffset { get { return m_vertOffset; } }

        /// <summary>
        /// Gets the <see cref="IAxisWindow"/> of the vertical zoom.
        /// </summary>
        public IAxisWindow VerticalZoomWindow { get { return this; } }

        /// <summary>
        /// Gets the <see cref="BooleanParameter"/> of the vertical autoscale.
        /// </summary>
        public IBooleanParameter VerticalAutoScale { get { return m_vertAutoScale; } }

        /// <summary>
        /// Gets the <see cref="INumericParameter"/> of the vertical range.
        /// </summary>
        public INumericParameter VerticalRange { get { return m_vertRange; } }

        /// <summary>
        /// Gets the <see cref="IBooleanParameter"/> of the overlap enable/disable.
        /// </summary>
        public IBooleanParameter OverlapEnable { get { return m_overlapEnable; } }

        /// <summary>
        /// Gets the <see cref="INumericParameter"/> of the overlap amount
        /// </summary>
        public INumericParameter OverlapAmount { get { return m_overlapAmount; } }

        /// <summary>
        /// Gets the <see cref="INumericParameter"/> of the selected line number.
        /// </summary>
        public INumericParameter SelectedLineNumber
        {
            get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramLine; }
        }

        /// <summary>
        /// Gets the <see cref="IBooleanParameter"/> of disable spectrogram trace
        /// </summary>
        public IBooleanParameter DisableSpectrogramTrace
        {
            get { return m_sharedCells.SpecanParameterCells.DisableSpectrogramTrace; }
        }

        /// <summary>
        /// Gets the <see cref="IStringParameter"/> of the selected spectrogram line information.
        /// </summary>
        public IStringParameter SelectedSpectrogramTraceInformation
        {
            get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceInformation; }
        }

        /// <summary>
        /// Gets the <see cref="IStringParameter"/> of the selected line time.
        /// </summary>
        public IStringParameter SelectedLineTime
        {
            get { return m_sharedCells.SpecanParameterCells.SelectedLineTime; }
        }

        /// <summary>
        /// Gets the <see cref="ISavableTraceParameters"/> of the selected spectrogram trace
        /// </summary>
        public ISavableTraceParameters SelectedSpectrogramTraceParameters
        {
            get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceParameters; }
        }

        /// <summary>
        /// Gets the <see cref="EnumParameter{Zalrotor.RF.Lancer.Measurements.SpectrumTracePoints}"/> of the number of 
        /// spectrum measurement trace points.
        /// </summary>
        public IEnumParameter<SpectrumTracePoints> NumberSpectrumTracePoints
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.SpectrumMeasurementTracePoints;
            }
        }

        /// <summary>
        /// Gets the video bandwidth enable <see cref="IBooleanParameter"/>.
        /// </summary>
        public IBooleanParameter VideoBandwidthEnable
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.VideoBandwidthEnable;
            }
        }

        /// <summary>
        /// Gets the <see cref="T:NumericParameter"/> of the video bandwidth.
        /// </summary>
        public INumericParameter VideoBandwidth
        {
            get
            {
                return m_sharedCells.SpecanParameterCells.VideoBandwidth;
            }
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="T:INumericParameter"/> of the zoom in setting.
        /// </summary>
        public INumericParameter ZoomIn { get { return m_zoomIn; } }

        /// <summary>
        /// Gets the <see cref="T:INumericParameter"/> of the zoom out setting.
        /// </summary>
        public INumericParameter ZoomOut { get { return m_zoomOut; } }

        /// <summary>
        /// Sets the result <see cref="Cell"/> instances accessor.
        /// </summary>
        public SpectrogramResultCells ResultCells
        {
            set { m_resultCells = value; }
        }

        /// <summary>
        /// Sets the <see cref="IRFInputSourceSettings"/>.  This is so we can determine if fast frame is
        /// supported, because it might be deactivated for a while when switching to a measurement in
        /// measureonce (in which case IFastFrame would not be implemented).
        /// </summary>
        public IRFInputSourceSettings SourceSettings
        {
            // Only the runtime type of the source is kept; fast frame support follows from whether
            // it implements IFastFrame.
            set { m_traceCells.FastFrameSupported = value is IFastFrame; }
        }

        /// <summary>
        /// Gets the information regarding zooming.
        /// </summary>
        /// <param name="zoomFactor">The zoom factor of the measurement in the range of 1 - 40.  
        /// NOTE: THIS IS DIFFERENT (ONE GREATER THAN)
        /// the result of <see cref="VerticalScale"/>; 0, the default scale, yields a 1x zoom factor and zoom out mode;
        /// internally, a mirrored UI number is used; that is, 0 means no zoom, which is stored exactly that way </param>
        /// <param name="zoomOut">True if zoom factor is in zoom out mode.</param>
        public void GetZoomInformation(out int zoomFactor, out bool zoomOut)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                zoomOut = m_zoomModeOut.Value;
                // The stored scale is a signed step count where 0 means no zoom, so the factor is
                // its magnitude plus one: -3 gives 4 with zoom out mode, 5 gives 6 with zoom in
                // mode.
                zoomFactor = Math.Abs((int)m_vertScale.Value) + 1;
            }
        }

        /// <summary>
        /// Sets the maximum vertical offset for traceAmp.
        /// </summary>
        /// <param name="max">The new maximum.</param>
        public void SetMaxVerticalOffset(long max)
        {
            // Zero is flagged as an invalid value and ignored.
            if (max != 0)
            {
                // Only the maximum moves; a caller cannot use this to lower the offset below its
                // current minimum.
                m_vertOffset.Maximum = max;
            }
        }

        protected override void Initialize()
        {
            // The base constructor may call Initialize before m_sharedCells is assigned; skipping
            // then and calling again from this constructor avoids building children that read
            // shared cells while they are still null.
            if (m_sharedCells != null)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // Frequency scaling is tied to the shared spectrum analyzer centre frequency and span,
            // so both measurements stay on the same frequency window.
            m_freqScaleCells = new FrequencyScaleCells(ISDB, "spectrogramFreqScaling",
                m_sharedCells.SpecanParameterCells.CenterFrequency,
                m_sharedCells.SpecanParameterCells.Span);
            AddChild(m_freqScaleCells);

            m_zoomIn = new NumericCell(ISDB, "zoomIn", 0, 0);
            m_zoomIn.Savable = false;
            AddChild(m_zoomIn);

            m_zoomOut = new NumericCell(ISDB, "zoomOut", 0, 0);
            m_zoomOut.Savable = false;
            AddChild(m_zoomOut);

            m_colorMapMax = new NumericCell(ISDB, "colorMapMax", 0, 0);
            m_colorMapMax.SaveSubsetMembership |= SaveSubset.MenuCfg; // this seems like overkill to have in menu and inst states, but okay...
            // The maximum range sits one unit above the minimum's range, so each limit always has
            // room on its side of the other.
            m_colorMapMax.InitRange(-169, 50);
            m_colorMapMax.InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
            m_colorMapMax.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_colorMapMax.InitIncrementSize(IncrementPolicySet.Fine, 10);
            m_colorMapMax.SetDisplayAttributes(
                new DisplayAttributes("ColorMax", "Color Maximum", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal,
                    DisplayMethod.Default));
            // Depending on itself makes the update function run whenever this cell changes, so the
            // min/max ordering check in UpdateColorRange sees every new value.
            m_colorMapMax.MakeDependentOn(m_colorMapMax);
            m_colorMapMax.MakeDependentOn(AnalysisParameters.PowerUnits);
            m_colorMapMax.UpdateFunction = UpdateColorRange;
            AddChild(m_colorMapMax);

            m_colorMapMin = new NumericCell(ISDB, "colorMapMin", -100, -100);
            m_colorMapMin.SaveSubsetMembership |= SaveSubset.MenuCfg; // this seems like overkill to have in menu and inst states, but okay...
            m_colorMapMin.InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
            m_colorMapMin.InitRange(-170, 49);
            m_colorMapMin.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_colorMapMin.InitIncrementSize(IncrementPolicySet.Fine, 10);
            m_colorMapMin.SetDisplayAttributes(
                new DisplayAttributes("ColorMin", "Color Minimum", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal,
                    DisplayMethod.Default));
            m_colorMapMin.MakeDependentOn(m_colorMapMin);
            m_colorMapMin.MakeDependentOn(AnalysisParameters.PowerUnits);
            m_colorMapMin.UpdateFunction = UpdateColorRange;
            AddChild(m_colorMapMin);

            VertScaleUnitsConverter vertUnitsCvtr = new VertScaleUnitsConverter();

            m_vertScale = new NumericCell(ISDB, "vscale", 0, 0);
            m_vertScale.SetDisplayAttributes("Vertical Scale");
            m_vertScale.SaveSubsetMembership |= SaveSubset.MenuCfg; // this seems like overkill to have in menu and inst states, but okay...
            m_vertScale.IntegerMode = true;
            m_vertScale.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Linear);
            m_vertScale.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Linear);
            m_vertScale.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_vertScale.InitIncrementSize(IncrementPolicySet.Fine, 1);
            m_vertScale.MakeDependentOn(m_zoomIn);
            m_vertScale.MakeDependentOn(m_zoomOut);
            m_vertScale.UpdateFunction = UpdateVertScale;
            AddChild(m_vertScale);

            m_vertOffset = new NumericCell(ISDB, "voffset", 0, 0);
            m_vertOffset.SaveSubsetMembership |= SaveSubset.MenuCfg; // this seems like overkill to have in menu and inst states, but okay...
            m_vertOffset.IntegerMode = true;
            m_vertOffset.SetDisplayAttributes(
                new DisplayAttributes("Vertical Offset", UnitsType.None, MetricPrefix.None, RoundMode.Significant,
                    DisplayMethod.Default));
            m_vertOffset.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Linear);
            m_vertOffset.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Linear);
            m_vertOffset.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_vertOffset.InitIncrementSize(IncrementPolicySet.Fine, 10);
            m_vertOffset.UpdateFunction = UpdateTraceRecalled;
            AddChild(m_vertOffset);

            m_vertAutoScale = new BooleanCell(ISDB, "vertAutoScale", false, false)
                                  {
                                      AlwaysChanged = true,
                                      Savable = false,
                                      Defaultable = false,
                                      Touchable = false
                                  };
            m_vertAutoScale.UpdateFunction = UpdateVerticalAutoScale;
            // Self dependency so UpdateVerticalAutoScale runs on every set; AlwaysChanged makes
            // setting true again count as a new request.
            m_vertAutoScale.MakeDependentOn(m_vertAutoScale);
            AddChild(m_vertAutoScale);

            // AR 00302539 There is no line select function in this measurement,
            // so the range has to be limited to one line.
            m_vertRange = new NumericCell(ISDB, "vrange", 1, 1)
            {
                IntegerMode = true,
                Savable = false,
                Defaultable = false,
                AlwaysChanged = true, // to prevent non-Defaultable from complaining about the absence of SCPI command
                Minimum = 1
            };
            AddChild(m_vertRange);

            m_overlapEnable = new BooleanCell(ISDB, "overlapEnable", true, true);
            AddChild(m_overlapEnable);

            m_overlapAmount = new NumericCell(ISDB, "overlap", 0, 0);
            m_overlapAmount.SaveSubsetMembership = SaveSubset.MenuCfg;
            m_overlapAmount.SetUnits(UnitsType.Percent);
            m_overlapAmount.SetDisplayAttributes(
                new DisplayAttributes("Overlap", UnitsType.Percent, MetricPrefix.None, RoundMode.Significant, DisplayMethod.Default));
            m_overlapAmount.SaveSubsetMembership |= SaveSubset.MenuCfg; // this seems like overkill to have in menu and inst states, but okay...

            AddChild(m_overlapAmount);

            //Individual Window Axes objects.
            m_axisWindowOffset = new NumericCell(ISDB, "aOffset", 0, 0);
            m_axisWindowOffset.Savable = false;
            m_axisWindowOffset.UpdateFunction = UpdateAxisWindowOffset;
            m_axisWindowOffset.MakeDependentOn(m_vertOffset);
            AddChild(m_axisWindowOffset);

            m_axisWindowScale = new NumericCell(ISDB, "aScale", 0, 0);
            m_axisWindowScale.Savable = false;
            m_axisWindowScale.UpdateFunction = UpdateAxisWindowScale;
            m_axisWindowScale.MakeDependentOn(m_vertScale);
            AddChild(m_axisWindowScale);

            m_zoomModeOut = new BooleanCell(ISDB, "zoomOutMode", true, true);
            m_zoomModeOut.UpdateFunction = UpdateZoomModeOut;
            m_zoomModeOut.MakeDependentOn(m_vertScale);
            AddChild(m_zoomModeOut);

            // This is used for all cells that are shared among all states (parameter cells for example),
            // queried cells should destined for this one instead of being a child of ParameterCells.
            // This avoids wiring these cells from and to all states.
            CompositeCell sharedCells = new CompositeCell(ISDB, "SharedCells");
            sharedCells.SaveSubsetMembership = SaveSubset.MenuCfg;
            sharedCells.Defaultable = false;
            AddChild(sharedCells);

            // The shared spectrum analyzer cells are added without becoming children of this
            // object, so they stay owned by the shared cells and are not wired into each state.
            sharedCells.AddChildNotParent(m_sharedCells.SpecanParameterCells);

            m_traceCells = new SpectrogramTracesCells(ISDB, "spectrogramTraceParams", this);
            AddChild(m_traceCells);

            // temporarily arbitrary limit equal to number of real instance traces; not otherwise limited...
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Applies the current power units at start-up; later unit changes go through
            // UpdateColorRange.
            UpdateColorRangeForNewUnits(m_colorMapMax); // In addition to token-time reason, set start-up default. (as display attrib min/max changed)
            UpdateColorRangeForNewUnits(m_colorMapMin);

            MakeDependentOn(FrequencyAutoScale); // AR 8011332.
            MakeDependentOn(m_traceCells); // AR S0007565.
            // These dependencies make the scale, autoscale and offset update functions run when
            // trace content changes, which is what drives their read-only state.
            m_vertScale.MakeDependentOn(m_traceCells.Trace.TraceContent);
            m_vertAutoScale.MakeDependentOn(m_traceCells.Trace.TraceContent);
            m_vertOffset.MakeDependentOn(m_traceCells.Trace.TraceContent);

            AddParameterForSettingsChange(m_traceCells.Trace.Processing);
            AddParameterForSettingsChange(m_traceCells.Trace.Detection);
            // Passing false registers these display settings without the default handling used for
            // the trace processing entries above.
            AddParameterForSettingsChange(m_zoomModeOut, false);
            AddParameterForSettingsChange(m_vertOffset, false);
            AddParameterForSettingsChange(m_overlapEnable, false);
            AddParameterForSettingsChange(m_vertScale, false);
            AddParameterForSettingsChange(m_traceCells.Trace.ResetProcessing);
            AddParameterForSettingsChange(m_vertAutoScale, false);
            AddParameterForSettingsChange(FrequencyAutoScale, false);
        }

        public override void SetPrimaryMeasurement(bool primary)
        {
            m_sharedCells.SpecanParameterCells.SetPrimaryMeasurement(primary);
        }

        public override string SaveTraceFileExtension { get { return SpectrogramTracesCells.TraceFileExtension; } }

        public override string RecallTraceFileExtension { get { return SpectrogramTracesCells.TraceFileExtension; } }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            using (ISDB.BeginImplicitTransaction())
            {
                // Constraint resolution is held off while many cells are defaulted at once, so
                // intermediate combinations are not clamped against each other.
                ISDB.SuspendConstraintResolution = true;
                ISDB.Defaulting = true;

                FrequencyAutoScale.Value = true;

                // Resetting the shared cells can change their Defaultable flag, so it is put back
                // afterwards.
                bool oldDefaultable = m_sharedCells.Defaultable;
                m_sharedCells.ResetToDefaults();
                m_sharedCells.Defaultable = oldDefaultable;

                ((RSASystem.System as ILancerSystem).GlobalHIParameters.IntensityColorGradient as Cell).MakeDefaultCurrent();
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);
            // Restoring or defaulting also puts the vertical scale and offset back to defaults,
            // unless a full setup is being restored.
            RestoreResetScale();
        }

        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();
            RestoreResetScale();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Releases this measurement's claim on CISPR detectors after the base class has torn
            // down.
            m_sharedCells.SpecanParameterCells.CISPRDetectorUsage(SpectrogramMeasurement.MeasId, false, null);
        }

        /// <summary>
        /// Performs the work for zooming and autoscaling
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.NewValue))
            {
                // A new vertical scale value forces the measurement to be redone; the flag is
                // cleared again during Update.
                ParameterChanged.Value = true; // this will be cleared in Update
            }

            if (ISDB.ParameterChangeReasonIncludes(FrequencyAutoScale, ChangeReason.NewValue))
            {
                // Changing frequency autoscale makes the shared acquisition settings get rebuilt.
                m_sharedCells.SpecanParameterCells.ResetAcqSettings = true;
            }

            if (ISDB.CellChangeReasonIncludes(m_traceCells, ChangeReason.CISPRCheckUpdated))
            {
                // Reports which CISPR detectors the traces use whenever the trace cells signal
                // that this changed.
                m_sharedCells.SpecanParameterCells.CISPRDetectorUsage(
                    SpectrogramMeasurement.MeasId, true, m_traceCells.CISPRDetectorsInUse);
            }
        }

        void UpdateVertScale(Cell _cell)
        {
            UpdateTraceRecalled(_cell);
            if (ISDB.CellChangeReasonIncludes(m_zoomIn, ChangeReason.DisplayAttributes))
            {
                // Scale 0 stands for a 1x factor, so the largest zoom in step is one below the
                // zoom in maximum: a maximum of 40 allows scale values up to 39.
                m_vertScale.InternalSetMaximum(m_zoomIn.MaximumDecimal - 1);
            }

            if (ISDB.CellChangeReasonIncludes(m_zoomOut, ChangeReason.DisplayAttributes))
            {
                // Zoom out steps are stored as negative scale values, so the minimum mirrors the
                // zoom out maximum less one: a maximum of 40 gives a minimum of -39.
                m_vertScale.InternalSetMinimum(-(m_zoomOut.MaximumDecimal - 1));
            }
        }

        void UpdateColorRange(Cell _cell)
        {
            // The minimum must never exceed the maximum. The cell that just received a new value
            // is pulled back to the other one, so the user's latest edit yields instead of
            // silently moving the limit that was not touched.
            if (m_colorMapMin.ValueDecimal > m_colorMapMax.ValueDecimal)
            {
                // When both cells changed in the same pass, the minimum is the one adjusted,
                // because this branch is checked first.
                if (ISDB.CellChangeReasonIncludes(m_colorMapMin, ChangeReason.NewValue))
                {
                    m_colorMapMin.ValueDecimal = m_colorMapMax.ValueDecimal;
                }
                else if (ISDB.CellChangeReasonIncludes(m_colorMapMax, ChangeReason.NewValue))
                {
                    m_colorMapMax.ValueDecimal = m_colorMapMin.ValueDecimal;
                }
            }

            // Either cell may be the one being updated here; only that cell gets new display
            // units, the other is handled by its own update function.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.NewValue))
            {
                UpdateColorRangeForNewUnits(_cell as NumericCell);
            }
        }

        void UpdateColorRangeForNewUnits(NumericCell colorMapCell)
        {
            UnitsType currentUnits;
            MetricPrefix currentMetricPrefix;
            RoundMode currentRoundMode;
            int currentDecimalDigits;
            PowerUnitsFormatHelper.GetFormatParameters(AnalysisParameters.PowerUnits.Value,
                out currentUnits, out currentMetricPrefix, out currentRoundMode, out currentDecimalDigits);

            colorMapCell.SetNumericDisplayAttributes(currentUnits, currentMetricPrefix, currentRoundMode, currentDecimalDigits);
        }

        void UpdateZoomModeOut(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.NewValue))
            {
                // Scale 0 counts as zoom out mode, matching GetZoomInformation, which reports a 1x
                // factor with zoomOut set for the default scale.
                m_zoomModeOut.Value = m_vertScale.Value <= 0;
            }
        }

        void UpdateVerticalAutoScale(Cell _cell)
        {
            UpdateTraceRecalled(_cell);
            if (ISDB.CellChangeReasonIncludes(m_vertAutoScale, ChangeReason.NewValue) && m_vertAutoScale.Value)
            {
                // flag the autoscale request
                m_resultCells.Trace.OutstandingRequestAutoScale = true;
            }
        }

        void UpdateTraceRecalled(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(
                m_traceCells.Trace.TraceContent, ChangeReason.NewValue))
            {
                // The cell that owns this update function is locked while the trace shows data
                // recalled from a file and unlocked otherwise.
                _cell.ReadOnly = m_traceCells.Trace.TraceContent.Value == TraceDataSource.File;
            }
        }

        void UpdateAxisWindowOffset(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_vertOffset, ChangeReason.NewValue))
            {
                // Keeps the axis window offset equal to the vertical offset, including its range
                // below, so the control can never move outside what the offset cell accepts.
                m_axisWindowOffset.ValueDecimal = m_vertOffset.ValueDecimal;
            }

            // Range changes arrive as display attribute changes, for example after
            // SetMaxVerticalOffset.
            if (ISDB.CellChangeReasonIncludes(m_vertOffset, ChangeReason.DisplayAttributes))
            {
                m_axisWindowOffset.SetRangeDecimal(m_vertOffset.MinimumDecimal, m_vertOffset.MaximumDecimal);
            }
        }

        void UpdateAxisWindowScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.DisplayAttributes))
            {
                m_axisWindowScale.SetRangeDecimal(m_vertScale.MinimumDecimal, m_vertScale.MaximumDecimal);
            }

            if (ISDB.CellChangeReasonIncludes(m_vertScale, ChangeReason.NewValue))
            {
                //since we might loose the Record/Store/Recall Set it it can not be restored,
                //then just use it right Now
                if (RestoringSetup)
                {
                    // While a setup is being restored the window range may still be stale, so it
                    // is reset before the value is copied; otherwise the restored scale could be
                    // clamped to the old range.
                    m_axisWindowScale.InternalResetRange();
                }
                // The axis window mirrors the vertical scale so the display control and the
                // parameter stay in step.
                m_axisWindowScale.ValueDecimal = m_vertScale.ValueDecimal;
            }
        }

        /// <summary>
        /// Resets the vertical scale and offset to their defaults unless a setup is being restored.
        /// </summary>
        void RestoreResetScale()
        {
            if (!RestoringSetup)
            {
                m_vertScale.MakeDefaultCurrent();
                m_vertOffset.MakeDefaultCurrent();
            }
        }

        #region IAxisWindow Members

        double IAxisWindow.PivotPosition
        {
            get { return m_vertPivotPosition; }
            set { m_vertPivotPosition = value; }
        }

        INumericParameter IAxisWindow.Scale
        {
            get { return m_axisWindowScale; }
        }

        INumericParameter IAxisWindow.Offset
        {
            get { return m_axisWindowOffset; }
        }

        OffsetMode IAxisWindow.OffsetMode
        {
            // The window offset is always aligned; no other mode is offered.
            get { return OffsetMode.Aligned; }
        }

        void IAxisWindow.ResetWindow()
        {
            using (ISDB.BeginTransaction())
            {
                // Both are set in one transaction so dependents see the reset as a single change.
                VerticalOffset.Value = 0.0;
                VerticalScale.Value = 0.0;
            }
        }

        #endregion
    }
}
