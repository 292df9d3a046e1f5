/*
 * Builds the result cells for the DPSA measurement: one bitmap matrix cell and four frequency-axis
 * waveform cells (max, min, average and math), all added as children of the base result-cells
 * object. A static constructor fills one shared four-entry ResultLimitInformation table, and the
 * static index fields choose which slot each trace cell receives. The constructor stores the
 * parameter cells before calling Initialize, which skips base initialization while they are null.
 * The bitmap and the max, min and average traces depend on the power-units parameter. When that
 * parameter's value changes, their update functions recompute the vertical display attributes, and
 * log mode always forces dBm.
 */
using System.IO;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using MarkerX = Zalrotor.RF.RSA.Shared.MarkerX;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Class that defines the result cells for the measurement.
    /// </summary>
    public class DPSAResultCells : Zalrotor.RF.Lancer.PluginsShared.ResultCellsBase, IDPSAResults
    {
        /// <summary>
        /// Source of the trace parameters, the power-units cell and the log-mode flag. The creation
        /// and unit helpers below read it without null checks.
        /// </summary>
        DPSAParameterCells m_paramCells;

        // Trace Results
        DPSABitmapResultCell m_matrix;
        /// <summary>
        /// Max, min and average traces are built by CreateTraceCell and follow the power units;
        /// each one takes its s_resultInfos slot through the matching index field.
        /// </summary>
        Zalrotor.RF.RSA.Server.WaveformCell m_traceMax;

        // This indexes into s_resultInfos.
        static int MaxTraceIndex = 0;

        Zalrotor.RF.RSA.Server.WaveformCell m_traceMin;

        // This indexes into s_resultInfos.
        static int MinTraceIndex = 1;
        Zalrotor.RF.RSA.Server.WaveformCell m_traceAvg;

        // Actual average index into s_resultInfos.
        static int AvgTraceIndex = 2;
        /// <summary>
        /// Unlike the other traces, the math trace is built inline with a spectrum waveform and no
        /// update function, and it is not made dependent on power units, so its vertical formatting
        /// stays as set at creation.
        /// </summary>
        Zalrotor.RF.RSA.Server.WaveformCell m_traceMath;

        // This indexes into s_resultInfos.
        static int MathTraceIndex = 3;

        // This is static, because the information in the array is used in DPSAMeasurement.
        static ResultLimitInformation[] s_resultInfos;

        // File extension for any trace
        static string s_traceFileExtension = "dpt";        // Defines file extension for trace nonMath
        static string s_mathTraceFileExtension = "dpm";    // Defines file extension for trace math
        static string s_bitmapTraceFileExtension = "dpx";  // Defines file extension for bitmap trace

        /// <summary>
        /// Runs once per type, before first use. Every entry shares one DisplayAttributes instance
        /// (Power, W) and differs only in the index it records, which equals its own array
        /// position.
        /// </summary>
        static DPSAResultCells()
        {
            string MeasId = DPSAMeasurement.MeasId;
            // The size 4 must exceed the largest index field (MathTraceIndex = 3); adding a trace
            // means growing this array and adding an index.
            s_resultInfos = new ResultLimitInformation[4];

            DisplayAttributes allAmpDisplayAttributes = new DisplayAttributes(
            "Power", UnitsType.W, 0, RoundMode.None, 0);
            s_resultInfos[MaxTraceIndex] = new ResultLimitInformation(
                MeasId, DPSAMeasurement.Information.DisplayName, MaxTraceIndex, allAmpDisplayAttributes);
            s_resultInfos[MinTraceIndex] = new ResultLimitInformation(
                MeasId, DPSAMeasurement.Information.DisplayName, MinTraceIndex, allAmpDisplayAttributes);
            s_resultInfos[AvgTraceIndex] = new ResultLimitInformation(
                MeasId, DPSAMeasurement.Information.DisplayName, AvgTraceIndex, allAmpDisplayAttributes);
            s_resultInfos[MathTraceIndex] = new ResultLimitInformation(
                MeasId, DPSAMeasurement.Information.DisplayName, MathTraceIndex, allAmpDisplayAttributes);

        }

        internal DPSAResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
                                 DPSAParameterCells paramCells)
            : base(db, name, analysis)
        {
            // Must be assigned before Initialize runs, because the Initialize override tests this
            // field.
            this.m_paramCells = paramCells;

            // If paramCells is null, the override returns early and base.Initialize never runs for
            // this object.
            this.Initialize();
        }

        /// <summary>
        /// Provides access to the result information array, useful for determining
        /// the limit and trace indices that DPSA uses in case the ordering ever
        /// changes (so we don't have to change the math everywhere).
        /// </summary>
        internal static ResultLimitInformation[] ResultsInfo
        {
            // Returns the static array itself, so every instance and every caller sees the same
            // entries.
            get { return s_resultInfos; }
        }

        /// <summary>
        /// Gets the trace file extension
        /// </summary>
        internal static string TraceFileExtension
        {
            get { return s_traceFileExtension; }
        }

        /// <summary>
        /// Gets the trace math file extension
        /// </summary>
        internal static string MathTraceFileExtension
        {
            get { return s_mathTraceFileExtension; }
        }

        /// <summary>
        /// Gets the bitmap file extension
        /// </summary>
        internal static string BitmapFileExtension
        {
            get { return s_bitmapTraceFileExtension; }
        }
        #region Overrides for ResultCellsBase

        // Access to the interface results.
        public IDPSABitmapResult DPSAMatrix
        {
            get { return this.m_matrix; }
        }

        public IWaveformResult MaxTrace
        {
            get { return this.m_traceMax; }
        }

        public IWaveformResult MinTrace
        {
            get { return this.m_traceMin; }
        }

        public IWaveformResult AvgTrace
        {
            get { return this.m_traceAvg; }
        }

        public IWaveformResult MathTrace
        {
            get { return this.m_traceMath; }
        }

        /// <summary>
        /// This is the currently selected trace cell.
        /// </summary>
        protected override Cell SelectedTrace
        {
            get
            {
                // Falls back to the bitmap matrix only when the base finds no selected trace and
                // the bitmap trace is active; otherwise null can still be returned.
                Cell match = base.SelectedTrace;
                if (match == null)
                {
                    if (m_paramCells.Traces.BitmapTrace.Active.Value)
                        match = m_matrix;
                }
                return match;
            }
        }

        protected override void Initialize()
        {
            // CreateChildren, CreateDependencies and the unit helpers all dereference
            // m_paramCells, so base setup is skipped without it.
            if (this.m_paramCells == null) return;

            base.Initialize();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The matrix receives the bitmap trace parameters and the analysis markers. The two
            // numeric arguments are passed through as given.
            this.m_matrix = new DPSABitmapResultCell(this.ISDB, "dpsaMatrix", 201, 501,
                this.m_paramCells.Traces.BitmapTrace, this.AnalysisParameters.Markers);

            // UpdateBitmap reapplies the amplitude units, but only when the power-units value has
            // changed.
            this.m_matrix.UpdateFunction = UpdateBitmap;

            this.m_matrix.SetYDisplayAttributes(new DisplayAttributes(string.Empty,
                                                                        UnitsType.None,
                                                                        MetricPrefix.None,
                                                                        RoundMode.None, 0));
            this.m_matrix.SetFrequencyDisplayAttributes(new DisplayAttributes(string.Empty,
                                                                         UnitsType.Hz,
                                                                         MetricPrefix.Auto,
                                                                         RoundMode.None,
                                                                         0));

            this.m_matrix.SetDisplayAttributes("DPX");
            // Sets the amplitude units once at creation, so the matrix starts in the current power
            // units before any change notification arrives.
            UpdateBitmapVerticalUnits(m_matrix);
            this.AddChild(this.m_matrix);

            this.m_traceMax = CreateTraceCell("traceMax", m_paramCells.Traces.MaxTrace,
                s_resultInfos[MaxTraceIndex]);
            this.m_traceMin = CreateTraceCell("traceMin", m_paramCells.Traces.MinTrace,
                s_resultInfos[MinTraceIndex]);
            this.m_traceAvg = CreateTraceCell("traceAvg", m_paramCells.Traces.AvgTrace,
                s_resultInfos[AvgTraceIndex]);

            // Some fine tuning for the math trace.
            ImplicitXSpectrumWaveform mathWaveform = new ImplicitXSpectrumWaveform(0, false);
            mathWaveform.XUnitsInternal = UnitsType.Hz;
            // Uses the same MarkerX.Frequency axis as the other traces, but its Y values are
            // unitless, with fixed rounding.
            m_traceMath = new WaveformCell(ISDB, "traceMath", mathWaveform, MarkerX.Frequency,
                m_paramCells.Traces.MathTrace, s_resultInfos[MathTraceIndex]);
            m_traceMath.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.Hz,
                MetricPrefix.Auto, RoundMode.None, 0));
            m_traceMath.SetYNumericDisplayAttributes(UnitsType.None, MetricPrefix.None,
                RoundMode.Fixed, -2);
            // Each trace gets its own feature-search helper, all bound to the same analysis
            // markers.
            this.m_traceMath.SearchHelper = new BasicFeatureSearch(this.AnalysisParameters.Markers);

            this.AddChild(this.m_traceMax);
            this.AddChild(this.m_traceMin);
            this.AddChild(this.m_traceAvg);
            this.AddChild(this.m_traceMath);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // These dependencies are what trigger UpdateBitmap and UpdateTraceWaveform on a
            // power-units change. The math trace is left out on purpose in this design, so it
            // never reformats.
            this.m_matrix.MakeDependentOn(m_paramCells.PowerUnits);
            this.m_traceMax.MakeDependentOn(m_paramCells.PowerUnits);
            this.m_traceMin.MakeDependentOn(m_paramCells.PowerUnits);
            this.m_traceAvg.MakeDependentOn(m_paramCells.PowerUnits);
        }

        #endregion Overrides for ResultCellsBase

        #region Helpers

        private WaveformCell CreateTraceCell(string name, ITraceParameters trace,
                                             ResultLimitInformation info)
        {
            ImplicitXWaveform waveform = new ImplicitXWaveform(0, false);
            // Y data is held internally in dBm, and the AmplitudeConverter supplies the dynamic
            // conversion to the displayed units.
            waveform.InitializeDynamicYUnits(new AmplitudeConverter(),
                                             UnitsType.dBm);
            waveform.XUnitsInternal = UnitsType.Hz;
            WaveformCell cell = new WaveformCell(ISDB, name, waveform,
                MarkerX.Frequency, trace, info);
            cell.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.Hz,
                MetricPrefix.Auto, RoundMode.None, 0));
            cell.UpdateFunction = UpdateTraceWaveform;

            // Applies the current vertical units immediately, matching what UpdateTraceWaveform
            // later does on a change.
            UpdateTraceVerticalUnits(cell);
            cell.SearchHelper = new BasicFeatureSearch(this.AnalysisParameters.Markers);
            return cell;
        }

        private void UpdateTraceWaveform(Cell _this)
        {
            // Reformats only when this update was caused by a value change of the power-units
            // cell. Updates with any other reason leave the formatting untouched.
            if (this.ISDB.CellChangeReasonIncludes(this.m_paramCells.PowerUnits as EnumCell<AnalysisPowerUnits>, ChangeReason.ValueChange))
            {
                // The cast guards against the function being attached to a cell that is not a
                // WaveformCell; in that case nothing happens.
                WaveformCell waveformCell = _this as WaveformCell;
                if (waveformCell != null)
                {
                    UpdateTraceVerticalUnits(waveformCell);
                }
            }
        }

        private void UpdateTraceVerticalUnits(WaveformCell wc)
        {
            UnitsType units = UnitsType.None;
            MetricPrefix scale = 0;
            RoundMode rounding = RoundMode.Significant;
            int decimals = 0;

            // Log mode overrides the selected units. For example, with LogMode true and PowerUnits
            // set to W, the formatting is done as dBm.
            AnalysisPowerUnits powerUnits = (m_paramCells.LogMode ? AnalysisPowerUnits.dBm : m_paramCells.PowerUnits.Value);
            // The initial values above are placeholders; the helper overwrites all four through
            // its out parameters.
            PowerUnitsFormatHelper.GetFormatParameters(powerUnits, out units,
                                                       out scale, out rounding,
                                                       out decimals);

            // Only the numeric Y formatting changes; the X attributes set in CreateTraceCell stay
            // as they are.
            wc.SetYNumericDisplayAttributes(units, scale, rounding, decimals);
        }

        private void UpdateBitmap(Cell _this)
        {
            if (this.ISDB.CellChangeReasonIncludes(this.m_paramCells.PowerUnits as EnumCell<AnalysisPowerUnits>, ChangeReason.ValueChange))
            {
                DPSABitmapResultCell bitmapResultCell = _this as DPSABitmapResultCell;
                if (bitmapResultCell != null)
                {
                    UpdateBitmapVerticalUnits(bitmapResultCell);
                }
            }
        }

        private void UpdateBitmapVerticalUnits(DPSABitmapResultCell bitmap)
        {
            UnitsType units = UnitsType.None;
            MetricPrefix scale = 0;
            RoundMode rounding = RoundMode.Significant;
            int decimals = 0;

            // Same log-mode rule as UpdateTraceVerticalUnits, so the bitmap and the traces always
            // show matching units.
            AnalysisPowerUnits powerUnits = (m_paramCells.LogMode ? AnalysisPowerUnits.dBm : m_paramCells.PowerUnits.Value);

            PowerUnitsFormatHelper.GetFormatParameters(powerUnits, out units,
                                                       out scale, out rounding,
                                                       out decimals);

            // The label is the bitmap's short name, so the amplitude axis keeps its identity while
            // only units and precision change.
            bitmap.SetAmplitudeDisplayAttributes(new DisplayAttributes(bitmap.ShortName, units, scale, rounding, decimals));

        }
        #endregion
    }
}
