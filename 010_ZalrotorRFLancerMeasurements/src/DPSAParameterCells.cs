/*
 * Defines the parameter cells for the DPSA measurement and exposes them through IDPSAParameters,
 * so the user interface and the running analysis work on one shared set of cells. CreateChildren
 * builds every child cell group, and CreateDependencies then wires dependencies and registers
 * which cells count as settings changes. Update re-evaluates math trace validity on power-unit
 * changes before deferring to the base. Centre frequency, span and step size come from the shared
 * analysis parameters, while vertical scaling, frequency scaling, traces, RBW, signal path and
 * audio demod use local cells. The owner assigns ResultCells after construction, and Restore and
 * ResetToDefaults force frequency auto scaling on in specific cases.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    #region DPSAParameterCells class

    /// <summary>
    /// This class is a binding point between the shared user-interface and the running measurement/analysis.  All aspects
    /// of configuring and displaying the measurement are done with this class.  
    /// The DPSAParameterCells object provides access to all the parameter cells that are required for D-P-X (Real-Time Spectrum Analysis) mode.
    /// </summary>
    [Serializable]
    public class DPSAParameterCells : ParameterCellsBase, IDPSAParameters, IDefaultable
    {
        #region Private Members
        private DPxPowerVerticalCells m_vertCells;
        private DPSATracesCells m_traceCells;
        private DpxFreqScaleCells m_freqScaleCells;
        private GraphCells m_graphCells;
        private NumericCell m_rbw;
        private EnumCell<SignalPathSelection> m_signalPath;
        /// <summary>
        /// Generic view over m_traceCells.Traces. Its Traces are also handed to the vertical cells
        /// as ResultParameters in CreateDependencies.
        /// </summary>
        private TraceParametersCollection m_traceParameters;
        /// <summary>
        /// Mirrors the Auto flag of m_rbw for display. UpdateRBWAuto refreshes it, and it is never
        /// saved, defaulted or touched.
        /// </summary>
        private BooleanCell m_rbwAuto;
        private AudioDemodParameterCells m_audioDemodCells;
        /// <summary>
        /// Frequency axis window over CenterFrequency and Span in relative offset mode. It is not
        /// added as a child, so Dispose releases it explicitly.
        /// </summary>
        private AxisWindow xAxisWindow;
        #endregion

        #region Constructor

        internal DPSAParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Write-only. It ties the range of the local dB/div cell to the given source cell, so it
        /// can only be used after CreateChildren has created m_vertCells.
        /// </summary>
        internal NumericCell SourceVerticalScaleCell
        {
            set { base.SetupRangeDependency(m_vertCells.dBperDivCell, value); }
        }

        #endregion

        #region IDPSAParameters Members

        /// <summary>
        /// The vertical-scale properties below read m_vertCells, so they throw if used before
        /// CreateChildren has run.
        /// </summary>
        public INumericParameter ReferenceLevel
        {
            get { return m_vertCells.ReferenceLevelCell; }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get { return m_vertCells.AnalysisPowerUnitsCell; }
        }

        public IBooleanParameter VerticalAutoScale
        {
            get { return m_vertCells.AutoScaleCell; }
        }

        public IBooleanParameter VerticalResetScale
        {
            get { return m_vertCells.ResetScaleCell; }
        }

        public INumericParameter TopOfGraph
        {
            get { return m_vertCells.TopOfGraphCell; }
        }

        public INumericParameter BottomOfGraph
        {
            get { return m_vertCells.BottomOfGraphCell; }
        }

        public INumericParameter dBPerDiv
        {
            get { return m_vertCells.dBperDivCell; }
        }

        public INumericParameter VertScale
        {
            get { return m_vertCells.ScaleCell; }
        }

        public IAxisWindow VerticalAxisWindow
        {
            get { return m_vertCells.VerticalAxisWindow; }
        }

        /// <summary>
        /// Frequency properties return cells from AnalysisParameters rather than local cells. Span
        /// is the same MeasurementBandwidth cell that the local dpxSpan copy is linked to in
        /// CreateChildren.
        /// </summary>
        public INumericParameter StartFrequency
        {
            get { return this.AnalysisParameters.MeasurementStartFrequency; }
        }

        public INumericParameter StopFrequency
        {
            get { return this.AnalysisParameters.MeasurementStopFrequency; }
        }

        public INumericParameter CenterFrequency
        {
            get { return this.AnalysisParameters.MeasurementFrequency; }
        }

        public INumericParameterEx Span
        {
            get { return this.AnalysisParameters.MeasurementBandwidth; }
        }

        public INumericParameter FrequencyOffset
        {
            get { return m_freqScaleCells.OffsetCell; }
        }

        public INumericParameterEx FrequencyScale
        {
            get { return m_freqScaleCells.ScaleCell; }
        }

        public IBooleanParameter FrequencyAutoScale
        {
            get { return m_freqScaleCells.AutoScaleCell; }
        }

        public IBooleanParameter FrequencyResetScale
        {
            get { return m_freqScaleCells.ResetScaleCell; }
        }

        public IBooleanParameter FrequencyZoomed
        {
            get { return m_freqScaleCells.Zoomed; }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get { return m_freqScaleCells.HorizontalAxisWindow; }
        }

        /// <summary>
        /// Unlike HorizontalAxisWindow, which comes from the frequency scale cells, this returns
        /// the window built locally from CenterFrequency and Span.
        /// </summary>
        public IAxisWindow FrequencyAxisWindow
        {
            get { return this.xAxisWindow; }
        }

        public IBooleanParameter MaxRealtimeSpan
        {
            get { return this.AnalysisParameters.SetMaximumRealtimeBandwidth; }
        }

        public INumericParameter StepSize
        {
            get { return this.AnalysisParameters.MeasurementFrequencyStepSize; }
        }

        public INumericParameterEx ResolutionBandwidth
        {
            get { return m_rbw;  }
        }

        public IEnumParameter<SignalPathSelection> SignalPath
        {
            get { return m_signalPath; }
        }

        public IDPSATraces Traces
        {
            get { return m_traceCells; }
        }

        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        public ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        public IAudioDemodParameters AudioDemod
        {
            get { return m_audioDemodCells; }
        }
        #endregion

        #region DPSAParameterCells Overridden Members

        /// <summary>
        /// The base runs first. Each local group is then configured and registered with AddChild,
        /// and later steps depend on earlier ones (trace parameters need m_traceCells, and LogMode
        /// needs m_vertCells).
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_vertCells = new DPxPowerVerticalCells(ISDB, Analysis.ID, false);
            // dB per division is limited to 2 through 20. false is passed for
            // supportLinSqrLawScaling.
            m_vertCells.dBperDivCell.InitRange(2.0m, 20.0m);
            base.AddChild(m_vertCells);

            // Frequency scaling follows the shared centre-frequency and bandwidth cells. The as
            // casts yield null if those are not NumericCell instances.
            m_freqScaleCells = new DpxFreqScaleCells(ISDB, "dpxFreqScaling",
                                                     AnalysisParameters.MeasurementFrequency as NumericCell, 
                                                     AnalysisParameters.MeasurementBandwidth as NumericCell);
            base.AddChild(m_freqScaleCells);

            m_graphCells = new GraphCells(ISDB);
            base.AddChild(m_graphCells);

            // dpxSpan is the shared bandwidth cell. dpxSpanCell is a local copy that starts at 0,
            // belongs only to the analysis-state save subset, and borrows the shared cell's
            // display attributes before its label is overwritten.
            NumericCell dpxSpan = this.AnalysisParameters.MeasurementBandwidth as NumericCell;

            NumericCell dpxSpanCell = new NumericCell(ISDB, "dpxSpan", 0.0m, 0.0m);
            dpxSpanCell.Defaultable = false;
            dpxSpanCell.Touchable = false;
            dpxSpanCell.SaveSubsetMembership = SaveSubset.AnalysisState;
            dpxSpanCell.SetDisplayAttributes(dpxSpan.GetDisplayAttributes());
            // Needed to "unfriendlify" the locale dependent name
            dpxSpanCell.SetDisplayAttributes("Span");

            LinkCell spanCellLink = new LinkCell(ISDB, "LinkDPxMeasToGlobalMeas", dpxSpanCell, dpxSpan,
                LinkCell.TrackWhat.Value);
            // The DPx analysis inherits and uses the Span value provided by the General Settings dialog.
            // However, we do not want to persist this inheritance to file, but rather restore the local settings.
            // Thus, create a local Span copy, and inherit from DPx Span from General Settings dialog using the spanCellLink.
            base.AddChild(spanCellLink);
            base.AddChild(dpxSpanCell);

            // RBW defaults to 10000 Hz within a range of 1 to 5000000 Hz and is initialised for
            // auto. Both the Auto and Manual increment policy sets map to IncrPolicy.Manual.
            m_rbw = new NumericCell(ISDB, "rbw", 10000.0m, 10000.0m);
            m_rbw.InitRange(1, 5000000);
            m_rbw.InitializeAuto(true, true);

            m_rbw.InitIncrementPolicy(IncrementPolicySet.Auto, IncrPolicy.Manual);
            m_rbw.InitIncrementPolicy(IncrementPolicySet.Manual, IncrPolicy.Manual);

            m_rbw.SetDisplayAttributes(new DisplayAttributes("Res BW", "Resolution Bandwidth",
                        UnitsType.Hz, MetricPrefix.None));

            // The |= adds AnalysisState without dropping any membership the cell already has.
            // dpxSpanCell, by contrast, is assigned that subset directly.
            m_rbw.SaveSubsetMembership |= SaveSubset.AnalysisState;

            base.AddChild(m_rbw);

            // Auto RBW for display in UI labels.
            m_rbwAuto = new BooleanCell(ISDB, "rbwAuto", false, false);
            m_rbwAuto.Savable = false;
            m_rbwAuto.Defaultable = false;
            m_rbwAuto.Touchable = false;
            // The update function is called for changes to m_rbw through the dependency set on the
            // next line.
            m_rbwAuto.UpdateFunction = UpdateRBWAuto;
            m_rbwAuto.MakeDependentOn(m_rbw);
            base.AddChild(m_rbwAuto);

            m_signalPath = new EnumCell<SignalPathSelection>(ISDB, "signalPath",
                                                SignalPathSelection.Auto, SignalPathSelection.Auto);
            m_signalPath.SetDisplayAttributes("RF/IF Optimization");

            // The selectable values are limited to Auto and MinimizeNoise.
            m_signalPath.Range = new SignalPathSelection[] { SignalPathSelection.Auto,
                                                         SignalPathSelection.MinimizeNoise };

            m_signalPath.SaveSubsetMembership |= SaveSubset.AnalysisState;
            base.AddChild(m_signalPath);

            m_traceCells = new DPSATracesCells(ISDB, "dpsaTraceParams");
            m_traceCells.SaveSubsetMembership |= SaveSubset.AnalysisState;
            base.AddChild(m_traceCells);

            // The math trace is marked valid only when LogMode holds. Update re-evaluates this
            // after a power-unit setting change.
            Traces.MathTrace.Valid.Value = this.LogMode;

            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            base.AddChild(m_traceParameters);

            m_audioDemodCells = new AudioDemodParameterCells(ISDB, "audioDemod", Analysis, DPSAMeasurement.MeasId);
            base.AddChild(m_audioDemodCells);
            // Built last from CenterFrequency and Span, which read AnalysisParameters.
            this.xAxisWindow = new AxisWindow(this.CenterFrequency, this.Span, 
                OffsetMode.Relative, null);
        }

        /// <summary>
        /// Must run after CreateChildren, because every field used here is created there.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // RBW is recomputed when the shared bandwidth changes.
            m_rbw.MakeDependentOn(AnalysisParameters.MeasurementBandwidth);
            m_rbw.MakeDependentOn(m_rbw);           // Create an implicit dependency.
            // Gives the vertical cells the generic trace parameters built in CreateChildren.
            m_vertCells.ResultParameters = m_traceParameters.Traces;

            // Registered cells count as settings changes. RBW alone uses the NoAbort variant.
            base.AddParameterForSettingsChange(AnalysisParameters.MeasurementBandwidth);
            base.AddParameterForSettingsChangeNoAbort(m_rbw);
            base.AddParameterForSettingsChange(m_rbwAuto);
            base.AddParameterForSettingsChange(m_signalPath);
            base.AddParameterForSettingsChange(m_vertCells.dBperDivCell);
            base.AddParameterForSettingsChange(m_vertCells.TopOfGraphCell);

            // Favor persistence related settings.
            base.AddParameterForSettingsChange(Traces.BitmapTrace.DotPersistence);
            base.AddParameterForSettingsChange(Traces.BitmapTrace.DotPersistenceEnable);
            base.AddParameterForSettingsChange(Traces.BitmapTrace.VariableDotPersistence);
            base.AddParameterForSettingsChange(Traces.BitmapTrace.Intensity);
            base.AddParameterForSettingsChange(Traces.BitmapTrace.ResetProcessing);
            base.AddParameterForSettingsChange(Traces.MaxTrace.MultiTraceProcessing);
            base.AddParameterForSettingsChange(Traces.MaxTrace.NumberOfProcessedTraces);
            base.AddParameterForSettingsChange(Traces.MaxTrace.ResetProcessing);
            base.AddParameterForSettingsChange(Traces.MinTrace.MultiTraceProcessing);
            base.AddParameterForSettingsChange(Traces.MinTrace.NumberOfProcessedTraces);
            base.AddParameterForSettingsChange(Traces.MinTrace.ResetProcessing);
            base.AddParameterForSettingsChange(Traces.AvgTrace.MultiTraceProcessing);
            base.AddParameterForSettingsChange(Traces.AvgTrace.NumberOfProcessedTraces);
            base.AddParameterForSettingsChange(Traces.AvgTrace.ResetProcessing);
            base.AddParameterForSettingsChange(Traces.MathTrace.LeftOperand);
            base.AddParameterForSettingsChange(Traces.MathTrace.RightOperand);

            // The group as a whole depends on power units and bandwidth, which pairs with Update's
            // check of power-unit changes.
            base.MakeDependentOn(this.AnalysisParameters.PowerUnits);
            base.MakeDependentOn(this.AnalysisParameters.MeasurementBandwidth);
        }

        public override void Update()
        {
            // Only a SettingUpdated change of power units refreshes validity. For example, if the
            // new unit is one LogScale rejects and is not dBuVPerMeter, LogMode is false and the
            // math trace becomes invalid.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.SettingUpdated))
            {
                Traces.MathTrace.Valid.Value = this.LogMode;
            }

            base.Update();
        }

        #region Save/Recall Trace Members

        /// <summary>
        /// Save and recall use the same extension, chosen by which trace is active.
        /// </summary>
        public override string SaveTraceFileExtension
        {
            get { return this.SaveRecallFileExtension; }
        }

        public override string RecallTraceFileExtension
        {
            get { return this.SaveRecallFileExtension; }
        }

        #endregion
        #region Defaultability Members

        /// <summary>
        /// Base defaults are applied first. Then, in one implicit transaction with constraint
        /// resolution suspended, frequency auto scale is switched on, and the intensity gradient,
        /// shared bandwidth and step size are reset to their defaults.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            using (ISDB.BeginImplicitTransaction())
            {
                ISDB.SuspendConstraintResolution = true;
                this.m_freqScaleCells.AutoScaleCell.Value = true;
                // The cast result is used without a null check, so RSASystem.System must be an
                // ILancerSystem when defaults are reset.
                ILancerSystem sys = RSASystem.System as ILancerSystem;
                {
                    (sys.GlobalHIParameters.IntensityColorGradient as Cell).MakeDefaultCurrent();

                    // Because DPx can have its own Span value, and because we want to link the global 
                    // Span value to the DPx value, we need to make the initial DPx values match those
                    // in General Settings.
                    (this.AnalysisParameters.MeasurementBandwidth as Cell).MakeDefaultCurrent();
                    (this.AnalysisParameters.MeasurementFrequencyStepSize as Cell).MakeDefaultCurrent();
                }
            }
        }

        #endregion

        #region Restorability Members

        /// <summary>
        /// Restored is cleared before the base restore, so only a DpxFreqScaleCells.Restore that
        /// runs during this call can set it.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            this.m_freqScaleCells.Restored = false;
            base.Restore(archive, restoreWhat);

            // When recalling a settings file saved in release 1.09 and earlier, the version of the
            // horizontal scaling cells in that recall state did not not have a record type tag indicating the
            // saved file contain archived values for the horizontal scaling cells, so the current
            // values of those cells would not be overwritten when the file was recalled.  
            //
            // To remedy this, we keep track of whether any cells of type HorizontalScaleCells were restored
            // from the saved file.  If not, we assume the file must be pre-1.10 and set the auto scale
            // flag manually to reproduce the behavior seen in pre-1.10 versions.
            if (base.RestoringSetup && !m_freqScaleCells.Restored)
            {
                this.m_freqScaleCells.AutoScaleCell.Value = true;
            }
        }

        #endregion

        #region Disposable Members

        /// <summary>
        /// The base is disposed first, then the locally owned axis window.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (null != this.xAxisWindow)
            {
                this.xAxisWindow.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Write-only. It fills the vertical cells' result slots by index: slot 0 null, then max,
        /// min, average and math traces. value must be non-null, and CreateChildren must already
        /// have run.
        /// </summary>
        public DPSAResultCells ResultCells
        {
            set
            {
                m_vertCells.Results = new IWaveformResult[]
                {
                    null,
                    value.MaxTrace,
                    value.MinTrace,
                    value.AvgTrace,
                    value.MathTrace
                };
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// 1e6 Hz (1 MHz) lies inside the 1 to 5000000 Hz range set on m_rbw.
        /// </summary>
        public double MaxAutoRBW  // The max value for RBW in Auto mode.
        {
            get  // Currently this value is fixed.
            {
                return 1e6;
            }
        }

        /// <summary>
        /// True when PowerUnitsFormatHelper.LogScale accepts the unit, with dBuVPerMeter also
        /// counted as logarithmic.
        /// </summary>
        public bool LogMode
        {
            get
            {
                AnalysisPowerUnits units = PowerUnits.Value;
                return PowerUnitsFormatHelper.LogScale(units) || units == AnalysisPowerUnits.dBuVPerMeter;
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Overrides CurrentPowerUnits so that any base unit other than dBm1DIV50 or dBm10DIV50 is
        /// reported as dBmPerMHz. For example, a base value of dBuVPerMeter comes back as
        /// dBmPerMHz.
        /// </summary>
        private class DPxPowerVerticalCells : PowerVerticalCells
        {
                public DPxPowerVerticalCells(InstrumentStateDatabase db, Identifier analysisId) : base(db, analysisId)
                {
                }

                public DPxPowerVerticalCells(InstrumentStateDatabase db, Identifier analysisId, bool supportLinSqrLawScaling) : base(db, analysisId, supportLinSqrLawScaling)
                {
                }

                public DPxPowerVerticalCells(InstrumentStateDatabase db, string name, Identifier analysisId) : base(db, name, analysisId)
                {
                }

                public DPxPowerVerticalCells(InstrumentStateDatabase db, string name, Identifier analysisId, bool supportLinSqrLawScaling) : base(db, name, analysisId, supportLinSqrLawScaling)
                {
                }

                protected override AnalysisPowerUnits CurrentPowerUnits
                {
                    get
                    {
                        // Make sure we are not in linear power.
                        AnalysisPowerUnits units = base.CurrentPowerUnits;
                        if (units == AnalysisPowerUnits.dBm1DIV50 || 
                                units == AnalysisPowerUnits.dBm10DIV50)
                        {
                            return units;
                        }
                        return AnalysisPowerUnits.dBmPerMHz;
                    }
                }
            }

        /// <summary>
        /// Sets Restored after its base restore completes, so the owning Restore can tell whether
        /// the archive contained frequency scale data.
        /// </summary>
        private class DpxFreqScaleCells : FrequencyScaleCells
        {
            public bool Restored;

            public DpxFreqScaleCells(InstrumentStateDatabase db, string name, NumericCell centerCell,
                                        NumericCell spanCell)
                : base(db, name, centerCell, spanCell)
            {
            }

            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);
                Restored = true;
            }
        }

        /// <summary>
        /// The bitmap trace takes precedence over the math trace. If neither is active, the plain
        /// trace extension is used.
        /// </summary>
        private string SaveRecallFileExtension
        {
            get {
                if (Traces.BitmapTrace.Active.Value)
                    return DPSAResultCells.BitmapFileExtension;
                else if (Traces.MathTrace.Active.Value)
                    return DPSAResultCells.MathTraceFileExtension;
                return DPSAResultCells.TraceFileExtension;
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Applies a computed RBW only while m_rbw is in auto mode. For example, a call with 2000
        /// sets 2000 Hz under auto, and leaves the value unchanged under manual.
        /// </summary>
        public void SetAutoResolutionBandwidth(double rbw)
        { 
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_rbw.Auto)
                {
                    m_rbw.InternalSetValue(rbw);
                }
            }
        }

        #endregion

        /// <summary>
        /// Only changes to m_rbw caused by an auto update copy its Auto flag. Any other change
        /// leaves m_rbwAuto as it was.
        /// </summary>
        private void UpdateRBWAuto(Cell thisCell)
        {
            // Update the RBW Auto flag.
            if (ISDB.ParameterChangeReasonIncludes(m_rbw, ChangeReason.AutoUpdate))
            {
                m_rbwAuto.Value = m_rbw.Auto;
            }
        }

        #region Source-Dependent Extension Members

        /// <summary>
        /// Set source settings.
        /// This will be used for Audio Demod and Demod Control.
        /// </summary>
        public IRFInputSourceSettings SourceSettings
        {
            // Write-only. It forwards the source to the audio demod cells, so CreateChildren must
            // have run first.
            set
            {
                m_audioDemodCells.SetSource(value);
            }
        }

        #endregion
    }

    #endregion
}
