/*
 * Builds the ACPR measurement's parameter cells in the instrument state database and exposes them
 * through IACPRParameters, mostly as thin getters over owned cells or shared analysis parameters.
 * CreateChildren creates and registers every cell and must run before CreateDependencies,
 * Initialize and the update handlers, since those read the fields it assigns. CreateDependencies
 * and Initialize then tie the cells to the analysis-wide frequency parameters and register the
 * ones whose changes count as settings changes. After that, Update and per-cell update functions
 * keep derived values consistent: auto span from the channel layout, RBW limits from span, VBW
 * range from RBW, and the available bandwidth from optimization and the RTBW limits.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    using System;
    using Zalrotor.RF.Lancer.PluginsShared;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// ACPR Measurement parameter cells.
    /// </summary>
    public abstract class ACPRParameterCells : ParameterCellsBase, IACPRParameters
    {
        /// <summary>
        /// Collection of per-channel offset/bandwidth settings; its changes feed back into the auto
        /// span through UpdateChannels.
        /// </summary>
        protected ACPRChannelParametersCollectionCell channelParameters;
        /// <summary>
        /// Derived cell whose Maximum is recomputed by UpdateAvailableBW; its own value stays at
        /// the initial zero here.
        /// </summary>
        protected NumericCell availableBW;
        private FrequencyControlCells freqCells;
        private PowerVerticalCells vertCells;
        private ACPRGraphCells graphCells;
        private FrequencyScaleCells freqScaleCells;
        private NumericCell rbw;
        private BooleanCell vbwEnable;
        private NumericCell vbw;
        private EnumCell<ACPROptimization> optimization;
        private BooleanCell correctNoise;
        /// <summary>
        /// Selects which numbered main channel is the power reference; 0 makes every active channel
        /// a reference in IsReferenceChannel.
        /// </summary>
        protected NumericCell referenceChannel;
        private NumericCell chipRate;
        private NumericCell rrcRollOffCell;
        private EnumCell<ACPRAverageMode>  averageMode;
        private EnumCell<ACPRFilterType> channelFilter;
        private NumericCell averages;
        private ACPRTraceParametersCells spectrumTrace;
        private TraceParametersCollection traceParameters;
        private BooleanCell alwaysZoomed;
        /// <summary>
        /// These three cells are neither saved nor defaulted, so their values must be pushed in at
        /// run time (maxRTBW through the MaxRTBW setter); they only feed UpdateAvailableBW.
        /// </summary>
        private NumericCell hdrRTBW;
        private NumericCell maxRTBW;
        private NumericCell rbwGuard;

        internal ACPRParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        #region IACPRParameters Implementation

        /// <summary>
        /// Center frequency is the analysis-wide measurement frequency, not freqCells.CenterCell;
        /// Initialize links the two so they track.
        /// </summary>
        public INumericParameter CenterFrequency
        {
            get { return this.AnalysisParameters.MeasurementFrequency; }
        }

        public INumericParameterEx Span
        {
            get { return this.freqCells.RangeCell; }
        }

        public INumericParameter StartFrequency
        {
            get { return this.freqCells.StartCell; }
        }

        public INumericParameter StopFrequency
        {
            get { return this.freqCells.StopCell; }
        }

        public INumericParameter StepSize
        {
            get { return this.AnalysisParameters.MeasurementFrequencyStepSize; }
        }

        public INumericParameter FrequencyOffset
        {
            get { return this.freqScaleCells.OffsetCell; }
        }


        public INumericParameterEx FrequencyScale
        {
            get { return this.freqScaleCells.ScaleCell; }
        }

        public IBooleanParameter FrequencyAutoScale
        {
            get { return this.freqScaleCells.AutoScaleCell; }
        }

        public IBooleanParameter FrequencyResetScale
        {
            get { return this.freqScaleCells.ResetScaleCell; }
        }

        /// <summary>
        /// Backed by alwaysZoomed, which starts true and is excluded from defaulting, so a preset
        /// does not reset it.
        /// </summary>
        public IBooleanParameter FrequencyZoomed
        {
            get { return this.alwaysZoomed; }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get { return this.freqScaleCells.HorizontalAxisWindow; }
        }

        public INumericParameter ReferenceLevel
        {
            get { return this.vertCells.ReferenceLevelCell; }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get { return this.vertCells.AnalysisPowerUnitsCell; }
        }

        public IBooleanParameter VerticalAutoScale
        {
            get { return this.vertCells.AutoScaleCell; }
        }

        public IBooleanParameter VerticalResetScale
        {
            get { return this.vertCells.ResetScaleCell; }
        }

        public INumericParameter TopOfGraph
        {
            get { return this.vertCells.TopOfGraphCell; }
        }

        public INumericParameter BottomOfGraph
        {
            get { return this.vertCells.BottomOfGraphCell; }
        }

        public INumericParameter dBPerDiv
        {
            get { return this.vertCells.dBperDivCell; }
        }

        public INumericParameter VerticalScale
        {
            get { return this.vertCells.ScaleCell; }
        }

        public IAxisWindow VerticalAxisWindow
        {
            get { return this.vertCells.VerticalAxisWindow; }
        }
        public IACPRChannelParametersCollection ChannelParametersCollection
        {
          get { return this.channelParameters; }
        }
        public INumericParameter ReferenceChannel
        {
            get { return this.referenceChannel; }
        }

        /// <summary>
        /// Decides from the channel name: "M" alone is always a reference, even when inactive; a
        /// name like "M2" is parsed to 2 and matches when equal to the rounded ReferenceChannel
        /// value. Names not starting with 'M' keep channelNum at -1 and can then match only when
        /// ReferenceChannel is 0.
        /// </summary>
        public bool IsReferenceChannel(IACPRChannelParameters channel)
        {
            if (channel.Name == "M")
                return true;

            // Rounding turns a stored 1.6 into 2, so a fractional cell value still selects a whole
            // channel number.
            int refChannel = (int)Math.Round(ReferenceChannel.Value);
            int channelNum = -1;
            if(channel.Name[0] == 'M')
                channelNum = int.Parse(channel.Name.Substring(1));

            // Example: ReferenceChannel 0 makes every active channel a reference; ReferenceChannel
            // 2 makes only an active "M2" one (besides "M").
            return (channel != null && !channel.Inactive.Value) &&
                ( (channelNum == refChannel) || (refChannel == 0) );
        }

        public IEnumParameter<ACPROptimization> Optimization
        {
            get { return this.optimization; }
        }

        public IBooleanParameter CorrectForNoiseFloor
        {
            get { return this.correctNoise; }
        }

        public INumericParameter RBW
        {
            get { return this.rbw; }
        }

        public IBooleanParameter VideoBandwidthEnable
        {
            get { return this.vbwEnable; }
        }

        public INumericParameter VideoBandwidth
        {
            get { return this.vbw; }
        }

        public IEnumParameter<ACPRAverageMode>  AverageMode
        {
            get { return this.averageMode; }
        }

        public INumericParameter Averages
        {
            get { return this.averages; }
        }

        public IEnumParameter<ACPRFilterType> ChannelFilter
        {
            get { return this.channelFilter; }
        }

        public INumericParameter RRCRolloff
        {
            get { return this.rrcRollOffCell; }
        }

        public INumericParameter ChipRate
        {
            get { return this.chipRate; }
        }

        public IACPRTraceParameters SpectrumTrace
        {
            get { return this.spectrumTrace; }
        }

        public IACPRGraphParameters Graph
        {
            get { return this.graphCells; }
        }

        public ITraceParametersCollection GenericTraces
        {
            get { return this.traceParameters; }
        }

        /// <summary>
        /// Write-only: gives the vertical cells a one-element array holding the result cells'
        /// spectrum trace.
        /// </summary>
        public ACPRResultCells ResultCells
        {
            set { this.vertCells.Results = new IWaveformResult[] { value.SpectrumTrace }; }
        }

        public INumericParameter HighDynamicRangeRTBW
        {
            get { return this.hdrRTBW; }
        }

        public INumericParameter MaximumRTBW
        {
            get { return this.maxRTBW; }
        }

        public INumericParameter RBWGuard
        {
            get { return this.rbwGuard; }
        }

        /// <summary>
        /// Fixed ratio used by Update to cap RBW; e.g. a 40 MHz maximum measurement bandwidth gives
        /// an RBW maximum of 10 MHz.
        /// </summary>
        public double MaxRBWToSpanRatio
        {
            get { return 0.25; }
        }

        /// <summary>
        /// Write-only: limits chip rate to the range from the measurement bandwidth minimum up to
        /// the given value, and stores the value in maxRTBW, which triggers UpdateAvailableBW.
        /// </summary>
        public double MaxRTBW
        {
            set
            {
                this.chipRate.SetRange(AnalysisParameters.MeasurementBandwidth.Minimum, value);
                this.maxRTBW.Value = value;
            }
        }

        #endregion

        /// <summary>
        /// Cells are created in dependency order: freqCells first because freqScaleCells and rbw
        /// reference its range cell, rbw before vbw and availableBW, and the RTBW cells before
        /// availableBW, which depends on them.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();
            this.freqCells = new FrequencyControlCells(this.ISDB, new decimal(1000000000), true, "acpr");
            this.freqCells.RangeCell.InitializeAuto(true, true);
            // Makes this object dependent on the span cell so Update sees its change to auto.
            this.MakeDependentOn(this.freqCells.RangeCell);
            this.freqCells.StepSize.SaveSubsetMembershipDontInherit = SaveSubset.Tab;
            // Step size is put in the tab save subset without passing that to children, while the
            // whole freqCells group joins it too.
            this.freqCells.SaveSubsetMembership |= SaveSubset.Tab;
            this.freqCells.RangeCell.SetDisplayAttributes("Span");
            this.AddChild(this.freqCells);

            this.vertCells = new PowerVerticalCells(this.ISDB, this.Analysis.ID);
            this.AddChild(this.vertCells);

            this.graphCells = new ACPRGraphCells(this.ISDB);
            this.AddChild(this.graphCells);

            // Scaling works against the analysis center frequency and the span cell, so both must
            // exist before this point.
            this.freqScaleCells = new FrequencyScaleCells(this.ISDB, 
                "acprFreqScaling",
                this.CenterFrequency as NumericCell,
                this.freqCells.RangeCell);
            this.freqScaleCells.ScaleCell.SetIncrementPolicy(
                0,
                IncrPolicy.Proportional);
            this.freqScaleCells.ScaleCell.SetIncrementPolicy(
                IncrementPolicySet.Fine,
                IncrPolicy.Proportional);
            this.freqScaleCells.ScaleCell.SetIncrementProportion(0, 0.1);
            this.freqScaleCells.ScaleCell.SetIncrementProportion(IncrementPolicySet.Fine, 0.01);
            this.AddChild(this.freqScaleCells);

			// RBW starts at 30 kHz in auto, the same value UpdateResolutionBandwidth restores
			// whenever auto is (re)selected or the span range changes.
			this.rbw = new NumericCell(this.ISDB, "rbw", (Decimal)30000, (Decimal)30000);
			this.rbw.InitializeAuto(true, true);
			this.rbw.InitRange((Decimal)1, (Decimal)5e6);
			this.rbw.InitIncrementPolicy(0, IncrPolicy.Spin);
			this.rbw.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Proportional);
			this.rbw.SetIncrementProportion(IncrementPolicySet.Fine, 0.01);
			this.rbw.SetDisplayAttributes(new DisplayAttributes(
				"Res BW",
				UnitsType.Hz,
				MetricPrefix.Auto,
				RoundMode.Significant,
				3));
			this.rbw.SaveSubsetMembership |= SaveSubset.Tab;
			this.rbw.UpdateFunction = this.UpdateResolutionBandwidth;
			// Depending on the span lets UpdateResolutionBandwidth adjust the RBW minimum;
			// depending on itself lets it react to its own change to auto.
			this.rbw.MakeDependentOn(this.freqCells.RangeCell);
			this.rbw.MakeDependentOn(this.rbw);
			this.AddChild(this.rbw);

            this.vbwEnable = new BooleanCell(this.ISDB, "vbwEnable", false, false);
            this.vbwEnable.SetDisplayAttributes("Video Bandwidth Enable");
            this.vbwEnable.SaveSubsetMembership |= SaveSubset.Tab;
            this.AddChild(this.vbwEnable);

            // VBW starts at 0 with no range; UpdateVideoBandwidth sets its range only once RBW
            // reports a range change.
            this.vbw = new NumericCell(this.ISDB, "vidBW", 0, 0);
            vbw.SetDisplayAttributes(new DisplayAttributes(
            "Video Bandwidth",
            UnitsType.Hz,
            MetricPrefix.Auto,
            RoundMode.None,
            0));

            this.vbw.InitIncrementPolicy(0, IncrPolicy.Sequence);
            this.vbw.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, new decimal(0.01));
            this.vbw.UpdateFunction = this.UpdateVideoBandwidth;
            this.AddChild(this.vbw);
            // This dependency is what lets UpdateVideoBandwidth run when rbw changes.
            this.vbw.MakeDependentOn(this.rbw);

            this.referenceChannel = new NumericCell(this.ISDB, "referencechannel", 0, 0);
            this.referenceChannel.SetDisplayAttributes("Power Reference");
            this.AddChild(this.referenceChannel);

            this.optimization = new EnumCell<ACPROptimization>(
                this.ISDB,
                "optimizeDynamicRange",
                ACPROptimization.OptimizeForDynamicRange,
                ACPROptimization.OptimizeForDynamicRange);
            this.optimization.SetDisplayAttributes("Optimization");
            this.optimization.SaveSubsetMembership |= SaveSubset.Tab;
            this.AddChild(this.optimization);

            this.correctNoise = new BooleanCell(this.ISDB, "correctNoise", false, false);
            this.correctNoise.SetDisplayAttributes("Correct Noise");
            this.correctNoise.SaveSubsetMembership |= SaveSubset.Tab;
            this.AddChild(this.correctNoise);
			
            this.channelFilter = new EnumCell<ACPRFilterType>(
				   this.ISDB,
				   "channelfilter",
				   ACPRFilterType.None,
				   ACPRFilterType.None);
			this.channelFilter.SetDisplayAttributes("Chan Filter");
			this.channelFilter.SaveSubsetMembership |= SaveSubset.Tab;
			this.AddChild(this.channelFilter);

			// Roll-off defaults to 0.22, limited to 0.001..1, and steps by 0.01 in both increment
			// sets.
			this.rrcRollOffCell = new NumericCell(this.ISDB, "rrc", .22M, .22M, 4);
			this.rrcRollOffCell.InitRange(.001M, 1);
			this.rrcRollOffCell.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Proportional);
			this.rrcRollOffCell.InitIncrementPolicy(0, IncrPolicy.Proportional);
			this.rrcRollOffCell.InitIncrementSize(IncrementPolicySet.Fine, .01M);
			this.rrcRollOffCell.InitIncrementSize(0, .01M);
			this.rrcRollOffCell.SetDisplayAttributes("Filter Parameter");
			this.rrcRollOffCell.SaveSubsetMembership |= SaveSubset.Tab;
			this.AddChild(this.rrcRollOffCell);

			// Chip rate has no range set here; the MaxRTBW setter supplies it later.
			this.chipRate = new NumericCell(this.ISDB, "chiprate", 3840000, 3840000);
            this.chipRate.SetIncrementPolicy(0, IncrPolicy.Proportional);
            this.chipRate.SetIncrementProportion(0, 0.1);
            this.chipRate.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Proportional);
            this.chipRate.SetIncrementProportion(IncrementPolicySet.Fine, 0.01);
            this.chipRate.SetDisplayAttributes(new DisplayAttributes(
                "Chip Rate",
                UnitsType.Hz,
                MetricPrefix.Auto,
                RoundMode.None,
                0));
			this.chipRate.SaveSubsetMembership |= SaveSubset.Tab;
			this.AddChild(this.chipRate);

			// Averages range from 1 to 10000, stepping by 10 normally and by 1 in fine mode.
			this.averages = new NumericCell(this.ISDB, "averages", 10, 10);
			this.averages.InitRange(1, 10000);
			this.averages.SetIncrementPolicy(0, IncrPolicy.Linear);
			this.averages.SetIncrementSize(0, 10);
			this.averages.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Linear);
			this.averages.SetIncrementSize(IncrementPolicySet.Fine, 1);
			this.AddChild(this.averages);
			
			this.averageMode = new EnumCell<ACPRAverageMode>(
				this.ISDB,
				"measMode",
				ACPRAverageMode.Off,
				ACPRAverageMode.Off);
			this.averageMode.SetDisplayAttributes("Avg Mode");
			this.averageMode.SaveSubsetMembership |= SaveSubset.Tab;
			// Self-dependency so UpdateAverageMode runs when the average mode cell changes.
			this.averageMode.MakeDependentOn(this.averageMode);
			this.averageMode.UpdateFunction = this.UpdateAverageMode;
			this.AddChild(this.averageMode);

            this.spectrumTrace = new ACPRTraceParametersCells(
                this.ISDB,
                "spectrumTrace",
                "Spectrum Trace",
                TraceSelection.Trace1,
                true,
                true);
            // The spectrum trace is active from the start and is removed from the tab save subset,
            // unlike most cells here.
            this.spectrumTrace.Active.Value = true;
            this.spectrumTrace.SaveSubsetMembership &= ~SaveSubset.Tab;
            this.AddChild(this.spectrumTrace);

            // The generic trace collection holds just the spectrum trace, and CreateDependencies
            // hands its traces to the vertical cells.
            this.traceParameters = new TraceParametersCollection(
                ISDB,
                new TraceCells[] { spectrumTrace });
            this.AddChild(this.traceParameters);

			this.channelParameters = new ACPRChannelParametersCollectionCell(this.ISDB,
																	   "channelParameters",
																	   null,
																	   null);
			// Self-dependency makes UpdateChannels run on channel edits; the collection is saved
			// only with the tab and is not defaultable.
			this.channelParameters.MakeDependentOn(this.channelParameters);
			this.channelParameters.UpdateFunction = this.UpdateChannels;
			this.channelParameters.SaveSubsetMembership = SaveSubset.Tab;
			this.channelParameters.Defaultable = false;
            this.AddChild(channelParameters);

            this.hdrRTBW = new NumericCell(this.ISDB, "hdrRTBW", 0, 0);
            this.hdrRTBW.Defaultable = false;
            this.hdrRTBW.Savable = false;
            this.AddChild(this.hdrRTBW);

            this.maxRTBW = new NumericCell(this.ISDB, "maxRTBW", 0, 0);
            this.maxRTBW.Defaultable = false;
            this.maxRTBW.Savable = false;
            this.AddChild(this.maxRTBW);

            this.rbwGuard = new NumericCell(this.ISDB, "rbwGuard", 0, 0);
            this.rbwGuard.Defaultable = false;
            this.rbwGuard.Savable = false;
            this.AddChild(this.rbwGuard);
            
            // availableBW depends on all five inputs read by UpdateAvailableBW, so a change to any
            // of them recomputes its maximum.
            this.availableBW = new NumericCell(this.ISDB, "availableBW", 0, 0);
            this.availableBW.MakeDependentOn(this.optimization);
            this.availableBW.MakeDependentOn(this.hdrRTBW);
            this.availableBW.MakeDependentOn(this.maxRTBW);
            this.availableBW.MakeDependentOn(this.rbw);
            this.availableBW.MakeDependentOn(this.rbwGuard);
            this.availableBW.UpdateFunction = this.UpdateAvailableBW;
            this.AddChild(this.availableBW);
            
            this.alwaysZoomed = new BooleanCell(this.ISDB, "alwaysZoomed", true, true);
            this.alwaysZoomed.Defaultable = false;
            this.AddChild(this.alwaysZoomed);
        }

        /// <summary>
        /// Runs after CreateChildren; each parameter registered here is reported as a settings
        /// change when it changes, and the spectrum trace's ResetProcessing is included alongside
        /// the measurement settings.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            this.rbw.MakeDependentOn(Span);
            vertCells.ResultParameters = traceParameters.Traces;

            AddParameterForSettingsChange(ChannelParametersCollection);
            AddParameterForSettingsChange(CenterFrequency);
            AddParameterForSettingsChange(Span);
            AddParameterForSettingsChange(RBW);
            AddParameterForSettingsChange(Optimization);
            AddParameterForSettingsChange(CorrectForNoiseFloor);
            AddParameterForSettingsChange(AverageMode);
            AddParameterForSettingsChange(Averages);
            AddParameterForSettingsChange(ChannelFilter);
            AddParameterForSettingsChange(RRCRolloff);
            AddParameterForSettingsChange(ChipRate);
            AddParameterForSettingsChange(ReferenceChannel);
            AddParameterForSettingsChange(VideoBandwidth);
            AddParameterForSettingsChange(VideoBandwidthEnable);
            AddParameterForSettingsChange(this.SpectrumTrace.ResetProcessing);
        }

        /// <summary>
        /// Handles two cases after the base update: recomputing span from the channels when the
        /// span is switched to auto, and re-capping RBW when the measurement bandwidth range
        /// changes.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (ISDB.CellChangeReasonIncludes(
                this.freqCells.RangeCell,
                ChangeReason.ChangeToAuto) && this.Span.Auto)
            {
                // CalculateSpan only writes the span when at least one channel exists, so an empty
                // channel list leaves the span unchanged.
                this.CalculateSpan();
            }

            if (ISDB.CellChangeReasonIncludes((Cell)AnalysisParameters.MeasurementBandwidth, ChangeReason.Range))
            {
                double measurementBW = AnalysisParameters.MeasurementBandwidth.Maximum;
                rbw.Maximum = measurementBW * MaxRBWToSpanRatio;
            }
        }

        /// <summary>
        /// Links the ACPR center frequency to the analysis measurement frequency by value, and the
        /// ACPR step size to the global step size by link, value, range and gettable state.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            LinkCell link = new LinkCell(
                ISDB,
                "LinkACPRCFtoMeasurementFrequency",
                this.freqCells.CenterCell,
                AnalysisParameters.MeasurementFrequency as NumericCell,
                LinkCell.TrackWhat.Value);
            AddChild(link);
            
            LinkCell stepLink = new LinkCell(ISDB, "LinkACPRStepToGlobalStep",
                                             this.freqCells.StepSize,
                                             AnalysisParameters.MeasurementFrequencyStepSize as NumericCell,
                                             LinkCell.TrackWhat.Link | LinkCell.TrackWhat.ValueSet | LinkCell.TrackWhat.RangeSet | LinkCell.TrackWhat.StateGettable);
            AddChild(stepLink);
        }

        /// <summary>
        /// Touches the span cell after the base defaults are restored so that its dependents,
        /// including rbw and this object, get a chance to react.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            base.MakeDefaultCurrent();

            freqCells.RangeCell.Touch();
        }

        /// <summary>
        /// Write-only: makes the center frequency and span ranges follow the RF input source's
        /// settings.
        /// </summary>
        internal Sources.IRFInputSourceSettings SourceSettings
        {
          set
          {
            SetupRangeDependency(this.CenterFrequency as NumericCell, value.CenterFrequency);
            SetupRangeDependency(this.freqCells.RangeCell, value.Span,
                                 true, false);
          }
        }

		/// <summary>
		/// Update function for the channel collection; recalculates the span only while it is in
		/// auto, leaving a manual span alone.
		/// </summary>
		private void UpdateChannels(Cell _this)
		{
			if (this.Span.Auto)
				this.CalculateSpan();
		}

        /// <summary>
        /// Sets the span to twice the farthest channel edge from center, keeping the span symmetric
        /// about the center frequency. Example: channels at 0, +5 MHz and -5 MHz, each 3.84 MHz
        /// wide, give edges -6.92 MHz and +6.92 MHz, so the span becomes 13.84 MHz.
        /// </summary>
        private void CalculateSpan()
        {
            // Extremes start at the opposite limits so the first channel always replaces them.
            double minFreq = double.MaxValue;
            double maxFreq = double.MinValue;
            IACPRChannelParameters[] channels = channelParameters.ChannelParameters;

            if (channels.Length > 0)
            {
                foreach (IACPRChannelParameters parameters in channels)
                {
                    double offset = parameters.FrequencyOffset.Value;
                    double bw = parameters.Bandwidth.Value;
                    if (minFreq > offset - bw / 2)
                        minFreq = offset - bw / 2;
                    if (maxFreq < offset + bw / 2)
                        maxFreq = offset + bw / 2;
                }

                double maxOffset = Math.Max(Math.Abs(minFreq), Math.Abs(maxFreq)) * 2;

                NumericCell span = this.Span as NumericCell;
                // InternalSetValue writes the span without going through the user-facing setter.
                span.InternalSetValue(maxOffset);
            }
        }

        // calculate rbw and set restrictions
        private void UpdateResolutionBandwidth(Cell cell)
        {
            // Whenever the span range changes or RBW is switched to auto, an auto RBW is reset to
            // 30 kHz.
            if (this.ISDB.CellChangeReasonIncludes(
                    this.freqCells.RangeCell,
                    ChangeReason.Range) ||
                this.ISDB.CellChangeReasonIncludes(
                    this.rbw,
                    ChangeReason.ChangeToAuto)
            )
            {
                if (this.rbw.Auto)
                {
                    this.rbw.InternalSetValue(30000M);
                }
            }

            // The RBW minimum steps with span: up to 1 MHz allows 1 Hz, up to 10 MHz allows 10 Hz,
            // wider allows 100 Hz. Example: a 5 MHz span sets the minimum to 10 Hz.
            if (this.ISDB.CellChangeReasonIncludes(
                this.freqCells.RangeCell,
                ChangeReason.Range))
            {
                double span = this.freqCells.RangeCell.Value;
                if (span <= 1000000)
                {
                    this.rbw.SetMinimum(1);
                }
                else if (span <= 10000000)
                {
                    this.rbw.SetMinimum(10);
                }
                else
                {
                    this.rbw.SetMinimum(100);
                }
            }

            // When the span maximum changes and reaches at least 0.5 GHz, the RBW maximum is set
            // to 1 GHz.
            if (this.ISDB.CellChangeReasonIncludes(
                this.freqCells.RangeCell,
                ChangeReason.Maximum) && freqCells.RangeCell.Maximum >= 0.5e9)
            {
                this.rbw.SetMaximum(1000000000);
            }
        }

        /// <summary>
        /// Sets availableBW.Maximum to the selected RTBW limit minus a guard of RBW times rbwGuard.
        /// Dynamic-range optimization uses hdrRTBW, otherwise maxRTBW. Example: RBW 30 kHz, guard
        /// 10 and hdrRTBW 40 MHz give 40 MHz - 300 kHz = 39.7 MHz.
        /// </summary>
        private void UpdateAvailableBW(Cell cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.optimization, ChangeReason.Value | ChangeReason.Range) ||
                this.ISDB.CellChangeReasonIncludes(this.hdrRTBW, ChangeReason.Value | ChangeReason.Range) ||
                this.ISDB.CellChangeReasonIncludes(this.maxRTBW, ChangeReason.Value | ChangeReason.Range) ||
                this.ISDB.CellChangeReasonIncludes(this.rbw, ChangeReason.Value | ChangeReason.Range) ||
                this.ISDB.CellChangeReasonIncludes(this.rbwGuard, ChangeReason.Value | ChangeReason.Range)
            )
            {
                // The null checks let this run safely if an update arrives before all five cells
                // exist.
                if (this.optimization != null &&
                    this.hdrRTBW != null &&
                    this.maxRTBW != null &&
                    this.rbw != null &&
                    this.rbwGuard != null)
                {
                    bool dynamicRange = (optimization.Value == ACPROptimization.OptimizeForDynamicRange);
                    double minTrace = rbw.Value * rbwGuard.Value;
                    double maxRTBW = dynamicRange ? this.hdrRTBW.Value : this.maxRTBW.Value;

                    this.availableBW.Maximum = maxRTBW - minTrace;
                }
            }
        }

		/// <summary>
		/// In time-domain averaging, noise correction is forced off and locked read-only; any other
		/// mode unlocks it but leaves its value as is.
		/// </summary>
		private void UpdateAverageMode(Cell cell)
		{
			if (this.ISDB.CellChangeReasonIncludes(
			  this.averageMode,
			  ChangeReason.Range))
			{
				if (this.averageMode.Value == ACPRAverageMode.TimeDomain)
				{
					this.correctNoise.Value = false;
					this.correctNoise.ReadOnly = true;
					return;
				}

				this.correctNoise.ReadOnly = false;
			}
		}

        /// <summary>
        /// Keeps VBW within [max(1, RBW/10000), RBW]. Example: RBW 30 kHz gives 3 Hz..30 kHz, while
        /// RBW 5 kHz gives 1 Hz..5 kHz because 0.5 Hz is raised to 1.
        /// </summary>
        private void UpdateVideoBandwidth(Cell _cell)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.rbw, ChangeReason.Range))
            {
                Decimal rbw = this.rbw.ValueDecimal;
                this.vbw.SetRangeDecimal(Math.Max(1, rbw / 10000), rbw);

                // Only while defaulting is VBW moved to equal RBW; at other times its value is
                // left within the new range.
                if (this.ISDB.Defaulting)
                    this.vbw.ValueDecimal = rbw;
            }
        }
    }
}
