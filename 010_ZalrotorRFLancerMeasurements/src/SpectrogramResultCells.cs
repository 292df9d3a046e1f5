namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.Lancer.PluginsShared;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Represents the <see cref="ISpectrogramResults"/> for the <see cref="SpectrogramMeasurement"/>.
    /// </summary>
    public class SpectrogramResultCells : ResultCellsBase, ISpectrogramResults
    {
        #region Private Members

        /// <summary>
        /// The cells that configure the parameters for this class.
        /// </summary>
        private SpectrogramParameterCells m_paramCells;

        /// <summary>
        /// The cell contains the trace data for the Spectrogram measurement.
        /// </summary>
        private SpectrogramWaveformCell m_trace;

        /// <summary>
        /// The cells that house the shared results.
        /// </summary>
        private MeasurementsSharedCells m_sharedCells;

        /// <summary>
        /// The cell for the actual RBW.
        /// </summary>
        private ScalarResultCell m_actualRbw;

        #endregion // Private Members

        #region Constructors

        internal SpectrogramResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, SpectrogramParameterCells paramCells, MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            this.m_paramCells = paramCells;
            this.m_sharedCells = sharedCells;

            // Initialize runs only after both fields are set, because the Initialize override
            // skips base initialization while m_paramCells is null.
            Initialize();
        }

        #endregion // Constructors

        #region Instance Properties

        /// <summary>
        /// Gets the waveform results for the Spectrogram
        /// </summary>
        public ISpectrogramResult Trace
        {
            get
            {
                return this.m_trace;
            }
        }

        /// <summary>
        /// Gets the selected line from the respective spectrum trace.
        /// </summary>
        public IWaveformResult SelectedLineResult
        {
            get
            {
                return this.m_sharedCells.SpecanResultCells.SelectedSpectrogramTrace;
            }
        }

        /// <summary>
        /// Gets the scalar result cell for the actual resolution bandwidth.
        /// </summary>
        public IScalarResult ActualResolutionBandwidth
        {
            get { return this.m_actualRbw; }
        }

        #endregion // Instance Properties

        #region Base Class Overrides

        #region From CellGroup

        /// <summary>
        /// Initialize the parameter cells.
        /// </summary>
        protected override void Initialize()
        {
            // Null when the base constructor calls Initialize before this constructor has stored
            // the parameter cells; in that case initialization is left to the call made from this
            // class's constructor.
            if (this.m_paramCells != null)
            {
                base.Initialize();
            }
        }
        #endregion // From CellGroup

        #region From ResultCellsBase

        /// <summary>
        /// Create any child cells that are owned by this CellGroup.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            this.m_actualRbw = new ScalarResultCell(ISDB, "actualRBW");
            this.m_actualRbw.SetDisplayAttributes("Actual RBW");
            this.AddChild(this.m_actualRbw);
            // 1500 is a fixed column count rather than the viewable columns, so it may be larger
            // than the display needs.
            this.m_trace = new SpectrogramWaveformCell(ISDB, "ogram", SpectrogramMeasurement.MeasId, this.m_paramCells.Traces.Trace, 1500); // number of columns - assigned a constant and not used because we cannot get the viewable columns here.  It could be larger than needed for now.
            this.m_trace.FrequencySearchHelper = new BasicFeatureSearch(this.AnalysisParameters.Markers);
            this.m_trace.SetTimeDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.None, MetricPrefix.None, RoundMode.Fixed, 3));
            this.m_trace.SetFrequencyDisplayAttributes(new DisplayAttributes("Spectrogram", UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 0));
            this.m_trace.SetDisplayAttributes("Power", "Trace");
            this.m_trace.SaveSubsetMembership = SaveSubset.All;
            this.m_trace.InitializeYUnits(UnitsType.dBm);
            this.m_trace.SelectedLineParameter = this.m_paramCells.SelectedLineNumber;
            this.m_trace.SelectedLineTime = this.m_paramCells.SelectedLineTime;
            this.m_trace.LineOffsetParameter = this.m_paramCells.VerticalOffset;
            this.m_trace.TimingParameters = this.AnalysisParameters.AnalysisTiming;
            // UpdateTrace reacts only to the cells the trace is made dependent on in
            // CreateDependencies, so each new reason checked there needs a matching dependency
            // link.
            this.m_trace.UpdateFunction = UpdateTrace;
            this.AddChild(this.m_trace);
        }

        /// <summary>
        /// Create any dependency relationships between Cells owned by this CellGroup.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // The trace depends on itself so that its own post-measure, post-fetch and
            // selected-line reasons reach UpdateTrace.
            this.m_trace.MakeDependentOn(this.m_trace);
            this.m_trace.MakeDependentOn(this.AnalysisParameters.PowerUnits);
            this.m_trace.MakeDependentOn(this.m_paramCells.VerticalScale);
            this.m_trace.MakeDependentOn(this.m_paramCells.VerticalOffset);
            this.m_trace.MakeDependentOn(this.m_paramCells.VerticalRange);
            this.m_trace.MakeDependentOn(this.m_paramCells.OverlapEnable);
            this.m_trace.MakeDependentOn(this.m_paramCells.SelectedLineNumber);
            this.m_trace.MakeDependentOn(this.m_paramCells.Traces.Trace.TraceContent);
            this.m_trace.MakeDependentOn(this.m_paramCells.Traces.Trace.ResetProcessing);

            // Sets the initial Y display attributes from the current power units, since
            // UpdateTrace changes them only when the units get a new value.
            UpdateTraceForNewUnits();
        }

        /// <summary>
        /// Provides the trace result (or null).
        /// </summary>
        protected override Cell SelectedTrace
        {
            get { return this.m_trace; }
        }

        #endregion // From ResultCellsBase

        #endregion // Base Class Overrides

        #region Helpers

        /// <summary>
        /// Update the trace when we modify the display attributes (must pair update functions 
        /// with dependency links in <see cref="CreateDependencies"/>).
        /// </summary>
        private void UpdateTraceForNewUnits()
        {
            UnitsType yunits;
            MetricPrefix prefix;
            RoundMode roundMode;
            int places;
            PowerUnitsFormatHelper.GetFormatParameters(this.AnalysisParameters.PowerUnits.Value, out yunits, out prefix, out roundMode, out places);
            this.m_trace.SetYDisplayAttributes(new DisplayAttributes(this.m_trace.ShortName, yunits, prefix, roundMode, places));
        }

        private void UpdateTrace(Cell _this)
        {
            // Each check below runs on its own, so several changes arriving together are all
            // handled in a single call.
            if (ISDB.ParameterChangeReasonIncludes(this.AnalysisParameters.PowerUnits, ChangeReason.ValueNew))
            {
                UpdateTraceForNewUnits();
            }

            if (ISDB.ParameterChangeReasonIncludes(this.m_paramCells.VerticalScale, ChangeReason.ValueNew)
                || ISDB.ParameterChangeReasonIncludes(this.m_paramCells.OverlapEnable, ChangeReason.ValueNew))
            {
                // A new scale or overlap setting resets the line range, while a new range or
                // offset sets it from those two values.
                this.m_trace.ResetRangeOfLines(false);
            }

            if (ISDB.ParameterChangeReasonIncludes(this.m_paramCells.VerticalRange, ChangeReason.ValueNew) ||
                ISDB.ParameterChangeReasonIncludes(this.m_paramCells.VerticalOffset, ChangeReason.ValueNew))
            {
                this.SetRangeOfLinesFromRangeOffset(true);
            }

            if (ISDB.ParameterChangeReasonIncludes(this.m_paramCells.SelectedLineNumber, ChangeReason.ValueNew))
            {
                // The parameter value is cast to int, so any fractional part is dropped.
                this.m_trace.SelectedLineNumber = (int)this.m_paramCells.SelectedLineNumber.Value;
            }

            if (ISDB.ParameterChangeReasonIncludes(this.m_trace, ChangeReason.PostMeasureNew) ||
                ISDB.ParameterChangeReasonIncludes(this.m_trace, ChangeReason.PostFetchNew) ||
                ISDB.ParameterChangeReasonIncludes(this.m_trace, ChangeReason.PostSelectedLineNumberNew))
            {
                // New measured, fetched or selected-line data is announced to settings listeners.
                this.m_paramCells.FireSettingsChangedEvent(false);
            }

            // Only a switch to Current content clears the stored lines and rebuilds the range;
            // other content values leave the data in place.
            if (ISDB.ParameterChangeReasonIncludes(this.m_paramCells.Traces.Trace.TraceContent, ChangeReason.ValueNew) &&
                (this.m_paramCells.Traces.Trace.TraceContent.Value == TraceDataSource.CurrentAcquisition))
            {
                this.m_trace.Clear(false);
                this.SetRangeOfLinesFromRangeOffset(true);
                this.m_paramCells.FireSettingsChangedEvent(false);
            }

            if (ISDB.ParameterChangeReasonIncludes(this.m_paramCells.Traces.Trace.ResetProcessing, ChangeReason.ValueNew))
            {
                // ResetProcessing only flags a pending clear here and does not clear the trace
                // directly.
                this.m_trace.OutstandingRequestClear = true;
            }
        }

        /// <summary>
        /// Properly sets the range of lines based upon the offset and range.
        /// </summary>
        /// <param name="force">If true, always trigger the range of lines to be reset, even if 
        /// we calculate the exact same range.</param>
        private void SetRangeOfLinesFromRangeOffset(bool force)
        {
            int start = Math.Max(0, (int)this.m_paramCells.VerticalOffset.Value);
            // A negative offset is clamped to zero for both the start and the end; for example
            // offset -5 with range 10 gives lines 0 to 9, and offset 3 with
            // range 10 gives 3 to 12.
            int end = Math.Max(0, start) + (int)this.m_paramCells.VerticalRange.Value - 1;
            this.m_trace.SetRangeOfLines(new LineRange(start, end), force);
        }

        #endregion
    }
}
