/*
 * Builds and owns the parameter cells shared by every analysis: frequency and span, run and its
 * resume/abort commands, free run, reanalysis requests, reference level and units, timing, time
 * scale, markers and search. The constructor looks up the analysis configuration, then creates the
 * children and their dependencies inside one implicit transaction. Cross-cell behavior lives in
 * update functions attached to individual cells; each checks the database's change reasons to see
 * which related cell changed. SetDataSource hands the source to the timing cells and, the first
 * time an RF source with settings appears, links reference level, center frequency and span to it.
 * Restore and MakeDefaultCurrent keep Run out of the operation while state is restored or the
 * system is starting.
 */
#pragma warning disable 0419

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// A collection of cells that are common to all Lancer analyses.
    /// </summary>
    public class AnalysisCells : CompositeCell, ILancerAnalysisParameters, IReAnalyze, IAnalysisParametersInternal
    {
        #region Constructors

        /// <summary>
        /// The configuration must be fetched before CreateChildren runs, because CreateChildren
        /// sizes the results array from m_analysisConfiguration.MaxDataSourceInstances.
        /// </summary>
        public AnalysisCells(InstrumentStateDatabase db, string name, IAnalysisInternal analysis) :
            base(db, name)
        {
            m_analysis = analysis;

            IAnalysisPluginsInternal analysisPlugins = base.ISDB.System.Analyses as IAnalysisPluginsInternal;

            m_analysisConfiguration = analysisPlugins.GetConfiguration(m_analysis.Info.AnalysisType);

            // CreateDependencies must follow CreateChildren, since it wires together cells that
            // CreateChildren assigns to the fields.
            using (base.ISDB.BeginImplicitTransaction())
            {
                this.CreateChildren();
                this.CreateDependencies();
            }
        }

        /// <summary>
        /// Create and initialize the child cells.
        /// </summary>
        public override void CreateChildren()
        {
            // The base children come first; everything below adds to them.
            base.CreateChildren();

            // The |= adds Setup to whatever membership flags the composite already has, rather
            // than replacing them.
            this.SaveSubsetMembership |= SaveSubset.Setup;

            // Frequency.
            m_freqCells = new FrequencyControlCells(base.ISDB, (decimal)1e9, false, "global", true);
            // Step size and span get their membership set through the DontInherit setter as Setup
            // only, while the frequency group as a whole has Default OR-ed into its existing
            // flags.
            m_freqCells.StepSize.SaveSubsetMembershipDontInherit = SaveSubset.Setup;
            m_freqCells.RangeCell.SaveSubsetMembershipDontInherit = SaveSubset.Setup;
            m_freqCells.SaveSubsetMembership |= SaveSubset.Default;
            m_freqCells.CenterCell.SetDisplayAttributes("Frequency");
            AddChild(m_freqCells);

            // Run
            m_run = new BooleanCell(base.ISDB, "run", false, true);
            // Run is saved in the Run subset, and its value is reported with change notifications;
            // UpdateRun turns it on or off in response to the Resume and Abort commands.
            m_run.SaveSubsetMembership = SaveSubset.Run;
            m_run.IncludeValueWhenChanged = true;
            m_run.UpdateFunction = this.UpdateRun;
            AddChild(m_run);

            // Suspend
            m_suspend = new BooleanCell(base.ISDB, "suspend", false, false);
            // Suspend is neither saved nor touchable and has no update function here; it is only
            // exposed through the Suspend property.
            m_suspend.Savable = false;
            m_suspend.Touchable = false;
            AddChild(m_suspend);

            // Resume
            m_resume = new BooleanCell(base.ISDB, "resume", false, false);
            m_resume.Savable = false;
            m_resume.Defaultable = false;
            m_resume.Touchable = false;
            // Resume and Abort act as momentary commands: not saved or defaulted, always reported
            // as changed, and each is cleared by its own update function when Run changes in a
            // transaction that the command did not start.
            m_resume.AlwaysChanged = true;
            m_resume.IncludeValueWhenChanged = true;
            m_resume.UpdateFunction = this.UpdateResume;
            AddChild(m_resume);

            // Abort
            m_abort = new BooleanCell(base.ISDB, "abort", false, false);
            m_abort.Savable = false;
            m_abort.Defaultable = false;
            m_abort.Touchable = false;
            m_abort.AlwaysChanged = true;
            m_abort.IncludeValueWhenChanged = true;
            m_abort.UpdateFunction = this.UpdateAbort;
            AddChild(m_abort);

            // Trigger cell exposed as RefreshHardwareSettings; it is not defaultable or touchable.
            m_updateSettings = new TriggerCell(base.ISDB, "updateSettings");
            m_updateSettings.Defaultable = false;
            m_updateSettings.Touchable = false;
            AddChild(m_updateSettings);

            // Read-only status flag: UpdateReanalysing sets it true when Reanalyze goes true and
            // false when Run goes true.
            m_isReanalysing = new BooleanCell(base.ISDB, "isRean", false, false);
            m_isReanalysing.Savable = m_isReanalysing.Touchable = m_isReanalysing.Defaultable = false;
            m_isReanalysing.UpdateFunction = UpdateReanalysing;
            AddChild(m_isReanalysing);

            // Free run starts as true. UpdateFreeRun tests this cell's own change reason, which is
            // why the cell is registered as a dependency of itself.
            m_freeRun = new BooleanCell(base.ISDB, "freerun", true, true);
            m_freeRun.Touchable = false;
            m_freeRun.MakeDependentOn(m_freeRun);
            m_freeRun.UpdateFunction = UpdateFreeRun;
            m_freeRun.SaveSubsetMembership |= SaveSubset.Run;
            AddChild(m_freeRun);

            // Results consumed
            int nCount = m_analysisConfiguration.MaxDataSourceInstances;
            // One results cell per data source instance the configuration allows; for example, a
            // limit of 2 yields two cells, both named "results". They are kept only in this array
            // for ResultsConsumedParameters and are not added as children.
            m_results = new ResultsCell[nCount];
            for (int i = 0; i < nCount; i++)
            {
                m_results[i] = new ResultsCell(base.ISDB, "results");
                m_results[i].Savable = false;
            }
            // The status conditions manager is held directly and is not added as a child cell.
            m_statusConditionMgr = new StatusConditionsManager(base.ISDB, m_analysis);

            // Set Maximum Realtime Span.
            m_maxRealtimeSpan = new BooleanCell(base.ISDB, "SetMaxRealtimeBandwidth", false, false);
            // A not-saved, always-changed command that depends on itself; when it is set,
            // UpdateMaxRealtimeSpan copies the source's maximum realtime span into the span cell.
            m_maxRealtimeSpan.Savable = false;
            m_maxRealtimeSpan.Touchable = false;
            m_maxRealtimeSpan.Defaultable = false;
            m_maxRealtimeSpan.AlwaysChanged = true;
            m_maxRealtimeSpan.UpdateFunction = UpdateMaxRealtimeSpan;
            m_maxRealtimeSpan.MakeDependentOn(m_maxRealtimeSpan);
            AddChild(m_maxRealtimeSpan);

            // RF Reference Level
            m_refLevel = new ReflevelCell(base.ISDB, "refLvl", 0m, 0m);
            m_refLevel.SaveSubsetMembership |= SaveSubset.Default;
            // The reference level uses dynamic units with dBm as the base; the starting increments
            // (Auto 1, Fixed 10) match the ones SetLogIncrementPolicies applies for log power
            // units.
            m_refLevel.InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
            m_refLevel.InitIncrementSize(IncrementPolicySet.Auto, 1);
            m_refLevel.InitIncrementSize(IncrementPolicySet.Fixed, 10);
            m_refLevel.SetDisplayAttributes("Reference Level");
            // CreateDependencies makes this cell depend on m_powerUnits, so this function can
            // re-format the level when the units change.
            m_refLevel.UpdateFunction = UpdateReferenceLevel;
            AddChild(m_refLevel);

            // Power Units format
            m_powerUnits = new EnumCell<AnalysisPowerUnits>(base.ISDB, "powerUnits",
                AnalysisPowerUnits.dBm, AnalysisPowerUnits.dBm);
            // Power units start as dBm, and their setting is saved with the underlying data.
            m_powerUnits.SaveSubsetMembership |= SaveSubset.UnderlyingData;
            AddChild(m_powerUnits);

            // Phase Units format
            m_phaseUnits = new EnumCell<AnalysisPhaseUnits>(base.ISDB, "phaseUnits",
                AnalysisPhaseUnits.Radians, AnalysisPhaseUnits.Radians);
			// The Range limits the phase units to exactly these two values.
			m_phaseUnits.Range = new AnalysisPhaseUnits[] { AnalysisPhaseUnits.Radians, AnalysisPhaseUnits.Degrees };
            AddChild(m_phaseUnits);

            // Timing parameters: requested and actual analysis length, offset, overlap.
            IAnalysisPluginsInternal analysisPlugins = base.ISDB.System.Analyses as IAnalysisPluginsInternal;

            // A second configuration lookup, this time guarded: if the cast fails, the timing
            // cells receive a null configuration.
            IAnalysisConfiguration analysisConfiguration = null;
            if (analysisPlugins != null)
            {
                analysisConfiguration = analysisPlugins.GetConfiguration(m_analysis.Info.AnalysisType);
            }

            // 1ms is an initial analysis length that should work for most analyses.
            m_timingCells = new AnalysisTimingCells(base.ISDB, m_analysis, 0.001m, null, null, m_run, analysisConfiguration);
            // The timing cells are given m_run, so Run must already exist at this point.
            m_timingCells.SaveSubsetMembership |= SaveSubset.UnderlyingData;
            AddChild(m_timingCells);

			// Container for the HI analysis parameters, saved with the underlying data.
			m_hiParams = new HIAnalysisCells(base.ISDB, "hiAnalysisParams");
			m_hiParams.SaveSubsetMembership |= SaveSubset.UnderlyingData;
			AddChild(m_hiParams);

            // I/Q Auto Save
            m_iqAutoSave = new BooleanCell(base.ISDB, "iqAutoSave", false, false);
            // The I/Q auto-save flag is not saved with setups.
            m_iqAutoSave.Savable = false;
            AddChild(m_iqAutoSave);
			
			// Dump params and data.
            m_dumpParamsData = new BooleanCell(base.ISDB, "DumpParametersAndData", false, false);
            // A not-saved command that is always reported as changed, so setting it again to true
            // still counts as a change.
            m_dumpParamsData.Savable = false;
            m_dumpParamsData.AlwaysChanged = true;
            AddChild(m_dumpParamsData);

            // Global time scale cells
            m_timeScaleCells = new TimeScaleCells(base.ISDB, "glblTimeScale",
                m_timingCells.LengthRequested, m_timingCells.Offset, 9);
            // The time scale is built over the requested length and the offset; in Update, while
            // the scale is auto, it is later re-placed using the actual length.
            AddChild(m_timeScaleCells);

            // Markers
            IXDomainDescription[] xDescriptions = new IXDomainDescription[] {
                        new MarkerFrequencyDomain(MarkerX.Frequency, this.MeasurementFrequency),
                        new MarkerTimeDomain(MarkerX.Time, this.AnalysisTiming),
                        new MarkerAmplitudeDomain(MarkerX.Amplitude, this.RFReferenceLevel)
            };

            // The three domain wrappers read MeasurementFrequency, AnalysisTiming and
            // RFReferenceLevel, which return the fields assigned above. For that reason, the
            // markers must be created after the frequency, timing and reference-level cells.
            m_markers = new MarkersCell(base.ISDB, xDescriptions);
            m_markers.SaveSubsetMembership |= SaveSubset.UnderlyingData;
            AddChild(m_markers);

            // Re-analysis.
            m_reanalyze = new BooleanCell(base.ISDB, "Reanalyze", false, false);
            // Reanalyze is the flag that starts a reanalysis; ReAnalyze sets it together with what
            // to reanalyse and the measurement ID.
            m_reanalyze.Savable = false;
            m_reanalyze.Touchable = false;
            m_reanalyze.Defaultable = false;
            m_reanalyze.AlwaysChanged = true;
            AddChild(m_reanalyze);

            // An empty ID is what ReAnalyze(which) passes; UpdateOnlyThisMeasurement clears the ID
            // again whenever Reanalyze changes to false.
            m_reanalyzeMeasId = new StringCell(base.ISDB, "OnlyThisMeasurement", string.Empty, string.Empty);
            m_reanalyzeMeasId.Savable = false;
            m_reanalyzeMeasId.Touchable = false;
            m_reanalyzeMeasId.UpdateFunction = this.UpdateOnlyThisMeasurement;
            m_reanalyzeMeasId.MakeDependentOn(m_reanalyze);
            AddChild(m_reanalyzeMeasId);

            // Which part gets reanalysed; it defaults to AnalysisParameters and is neither saved
            // nor defaulted.
            m_reanalyseWhat = new EnumCell<ReanalysisSelection>(base.ISDB, "reAnWhat", ReanalysisSelection.AnalysisParameters,
                ReanalysisSelection.AnalysisParameters);
            m_reanalyseWhat.Savable = false;
            m_reanalyseWhat.Touchable = false;
            m_reanalyseWhat.Defaultable = false;
            AddChild(m_reanalyseWhat);

            // Search Cells

            m_searchSystem = new SearchSystemCell(base.ISDB, "srchSys", m_analysis.ID);
            // The search system is keyed by the analysis ID.
            m_searchSystem.SaveSubsetMembership |= SaveSubset.UnderlyingData;
            AddChild(m_searchSystem);

            // Search dependencies receive both the analysis and this parameter set.
            m_searchDependencies = new SearchDependenciesCell(base.ISDB, "srchDependencies", m_analysis, this);
            AddChild(m_searchDependencies);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // This link is what lets UpdateReferenceLevel see power-unit changes.
            m_refLevel.MakeDependentOn(m_powerUnits);

            // Run and the Resume/Abort commands depend on each other in both directions. Run
            // reacts to a command, and each command is reset when Run changes.
            m_run.MakeDependentOn(m_resume);
            m_run.MakeDependentOn(m_abort);
            m_resume.MakeDependentOn(m_run);
            m_abort.MakeDependentOn(m_run);
            // Abort is also reset when a reanalysis is requested.
            m_abort.MakeDependentOn(m_reanalyze);
            // isReanalysing reacts to both the reanalysis request and Run; see UpdateReanalysing
            // for how they interact.
            m_isReanalysing.MakeDependentOn(m_reanalyze);
            m_isReanalysing.MakeDependentOn(m_run);

            // The composite itself depends on actual length and offset, so its Update override can
            // re-place the time scale when either changes.
            this.MakeDependentOn(m_timingCells.LengthActual);
            this.MakeDependentOn(m_timingCells.Offset);            
        }

        /// <summary>
        /// When a local or global state restore is in progress, or the system is starting up, Run
        /// is set to false and made non-defaultable. Base defaulting therefore keeps that false
        /// value, and defaultability is switched back on afterwards.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            bool fDontChangeRunState = DontChangeRunState(base.ISDB.RestoreInProgress);

            if (fDontChangeRunState)
            {
                m_run.Value = false;
                m_run.Defaultable = false;
            }

            base.MakeDefaultCurrent();
            
            if (fDontChangeRunState)
            {
                m_run.Defaultable = true;
            }
        }

        /// <summary>
        /// Same shield as MakeDefaultCurrent, but through Savable: Run is set to false and left out
        /// of the restore. The finally block makes it savable again even if base.Restore throws.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            bool fDontChangeRunState = DontChangeRunState(restoreWhat);

            if (fDontChangeRunState)
            {
                m_run.Value = false;
                m_run.Savable = false;
            }

            try
            {
                base.Restore(archive, restoreWhat);
            }
            finally
            {
                if (fDontChangeRunState)
                {
                    m_run.Savable = true;
                }
            }
        }

        /// <summary>
        /// The time scale moves only while its scale is auto and the actual length or offset
        /// changed value. For example, offset 0 and actual length 0.001 lead to SetAnalysisTime(0,
        /// 0.001).
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (m_timeScaleCells.ScaleCell.Auto)
            {
               if (base.ISDB.ParameterChangeReasonIncludes(
                                m_timingCells.LengthActual, ChangeReason.Value) ||
                   base.ISDB.ParameterChangeReasonIncludes(
                                m_timingCells.Offset, ChangeReason.Value))
               {
                  m_timeScaleCells.SetAnalysisTime(m_timingCells.Offset.Value, m_timingCells.LengthActual.Value);
               }
            }
        }

        /// <summary>
        /// This acts only on a value change of the power units. The initial values of the locals
        /// are overwritten through the out parameters. The units then pick log or linear increment
        /// policies for the reference level.
        /// </summary>
        private void UpdateReferenceLevel(Cell _cell)
        {
            if (base.ISDB.CellChangeReasonIncludes(m_powerUnits, ChangeReason.Value))
            {
                AnalysisPowerUnits powerUnits = m_powerUnits.Value;

                UnitsType units = UnitsType.W;
                MetricPrefix prefix = MetricPrefix.None;
                RoundMode round = RoundMode.Significant;
                int digits = 0;

                PowerUnitsFormatHelper.GetFormatParameters(powerUnits,
                    out units, out prefix, out round, out digits);
                m_refLevel.SetNumericDisplayAttributes(units, prefix, round, digits);

                if (PowerUnitsFormatHelper.LogScale(powerUnits))
                {
                    SetLogIncrementPolicies();
                }
                else
                {
                    SetNonLogIncrementPolicies();
                }
            }
        }

        private class ReflevelCell : NumericCell
        {
            public ReflevelCell(InstrumentStateDatabase db, string name, decimal initVal, decimal defVal) :
            base(db, name, initVal, defVal)
            {
                // We must round at 6 digits here so that the link cells do not set float values
                // that are really close to the integer/decimal boundary.
                m_doubleFormatter.RoundingMode = RoundMode.Decimal;
                m_doubleFormatter.NumberDigits = 6;
                m_decimalFormatter.RoundingMode = RoundMode.Decimal;
                m_decimalFormatter.NumberDigits = 6;
            }

            /// <summary>
            /// Output rounding for both numeric kinds is routed through the formatters set up in
            /// the constructor.
            /// </summary>
            protected override decimal RoundOutDecimal(decimal val)
            {
                return m_decimalFormatter.RoundNumber(val);
            }

            protected override double RoundOutDouble(double val)
            {
                return m_doubleFormatter.RoundNumber(val);
            }

            /// <summary>
            /// These field initializers run before any constructor code, so the constructor can
            /// configure the formatters.
            /// </summary>
            FormattedDoubleNumber m_doubleFormatter = new FormattedDoubleNumber();
            FormattedDecimalNumber m_decimalFormatter = new FormattedDecimalNumber();
        }

        /// <summary>
        /// When Reanalyze turns false, the measurement ID is cleared. That way an ID from one
        /// reanalysis is not still set when Start is later turned on directly without setting an
        /// ID.
        /// </summary>
        private void UpdateOnlyThisMeasurement(Cell _cell)
        {
            if (base.ISDB.CellChangeReasonIncludes(m_reanalyze, ChangeReason.Value))
            {
                if (!m_reanalyze.Value)
                {
                    m_reanalyzeMeasId.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// This does nothing until SetupSourceDependencies has found RF source settings; before
        /// that, requests to set the maximum span are ignored.
        /// </summary>
        private void UpdateMaxRealtimeSpan(Cell _cell)
        {
            if (base.ISDB.CellChangeReasonIncludes(m_maxRealtimeSpan, ChangeReason.Value))
            {
                // Setting m_freqCells.RangeCell.Value will clip to the valid range, whereas
                // the NumericCell.Max property does not look to see what the Instrument instance
                // wants for its Max value.
                if (m_rfSrcSettings != null)
                {
                    m_freqCells.RangeCell.Value = m_rfSrcSettings.MaximumRealtimeSpan;
                }
            }
        }

        /// <summary>
        /// Only turning free run on has an effect here, by forcing Run to true; turning free run
        /// off leaves Run as it is.
        /// </summary>
        private void UpdateFreeRun(Cell _cell)
        {
            if (base.ISDB.CellChangeReasonIncludes(m_freeRun, ChangeReason.Value))
            {
                if (m_freeRun.Value)
                {
                    m_run.Value = true;
                }
            }
        }

        /// <summary>
        /// A command changes Run only if that command itself started the transaction, so a command
        /// value changed as a side effect does not start or stop the run. Resume sets Run to true;
        /// Abort sets it to false.
        /// </summary>
        private void UpdateRun(Cell _cell)
        {
            if (base.ISDB.CellChangeReasonIncludes(m_resume, ChangeReason.Value))
            {
                if (m_resume.Value && base.ISDB.TransactionInitiator == m_resume)
                {
                    m_run.Value = true;
                }
            }

            if (base.ISDB.CellChangeReasonIncludes(m_abort, ChangeReason.Value))
            {
                if (m_abort.Value && base.ISDB.TransactionInitiator == m_abort)
                {
                    m_run.Value = false;
                }
            }
        }

        /// <summary>
        /// Any change to Run resets Resume to false, unless Resume started the transaction; in that
        /// case it keeps its value until a later Run change.
        /// </summary>
        private void UpdateResume(Cell _cell)
        {
            if (base.ISDB.CellChangeReasonIncludes(m_run, ChangeReason.Value))
            {
                if (base.ISDB.TransactionInitiator != m_resume)
                {
                    m_resume.Value = false;
                }
            }
        }

        /// <summary>
        /// Like UpdateResume, but Abort is also reset by a change to the reanalysis flag, unless
        /// Abort itself started the transaction.
        /// </summary>
        private void UpdateAbort(Cell _cell)
        {
            if (base.ISDB.CellChangeReasonIncludes(m_run, ChangeReason.Value) ||
                base.ISDB.CellChangeReasonIncludes(m_reanalyze, ChangeReason.Value))
            {
                if (base.ISDB.TransactionInitiator != m_abort)
                {
                    m_abort.Value = false;
                }
            }
        }

        /// <summary>
        /// The Reanalyze check runs second. If one transaction both sets Run to true and sets
        /// Reanalyze to true, the flag therefore ends up true.
        /// </summary>
        private void UpdateReanalysing(Cell _cell)
        {

            if (base.ISDB.CellChangeReasonIncludes(m_run, ChangeReason.Value))
            {
                if (m_run.Value)
                {
                    m_isReanalysing.Value = false;
                }
            }

            if (base.ISDB.CellChangeReasonIncludes(m_reanalyze, ChangeReason.Value))
            {
                if (m_reanalyze.Value)
                {
                    m_isReanalysing.Value = true;
                }
            }            
        }

        #endregion

        #region ILancerAnalysisParameters implementation

        public IBooleanParameter Run
        {
            get { return m_run; }
        }

        public IBooleanParameter Suspend
        {
            get { return m_suspend; }
        }

        public IBooleanParameter Resume
        {
            get { return m_resume; }
        }

        public IReadOnlyBooleanSetting Reanalysing
        {
            get { return m_isReanalysing; }
        }
        public IBooleanParameter FreeRun
        {
            get { return m_freeRun; }
        }

        /// <summary>
        /// Returns the array itself, so callers see and index the same results cells this class
        /// holds.
        /// </summary>
        public IResultsCollectionParameter[] ResultsConsumedParameters
        {
            get { return m_results; }
        }

        public IMarkers Markers
        {
            get { return m_markers; }
        }

        public IStatusConditionsManager StatusManager
        {
            get { return m_statusConditionMgr; }
        }

        public IBooleanParameter Abort
        {
            get { return m_abort; }
        }

        public IBooleanParameter RefreshHardwareSettings
        {
            get { return m_updateSettings; }
        }

        #endregion

        #region IReAnalyze implementation

        /// <summary>
        /// Passing an empty measurement ID.
        /// </summary>
        public void ReAnalyze(ReanalysisSelection which)
        {
            ReAnalyze(which, string.Empty);
        }

        /// <summary>
        /// Selection, ID and flag are set in one implicit transaction, so dependents see all three
        /// together rather than the flag before its arguments.
        /// </summary>
        public void ReAnalyze(ReanalysisSelection which, string measurementId)
        {
            using (base.ISDB.BeginImplicitTransaction())
            {
                m_reanalyseWhat.Value = which;
                m_reanalyzeMeasId.Value = measurementId;
                m_reanalyze.Value = true;
            }
        }

        /// <summary>
        /// Setting Start directly does not touch ReanalyseWhat or OnlyThisMeasurement, so their
        /// current values apply.
        /// </summary>
        public IBooleanParameter Start
        {
            get { return m_reanalyze; }
        }

        public IStringParameter OnlyThisMeasurement
        {
            get { return m_reanalyzeMeasId; }
        }

        public IEnumParameter<ReanalysisSelection> ReanalyseWhat
        {
            get { return m_reanalyseWhat; }
        }

        #endregion

        #region IAnalysisParameters implementation

        /// <summary>
        /// The measurement frequency parameters are sub-cells of the single frequency control
        /// group, so center, span, start and stop share one set of cells.
        /// </summary>
        public INumericParameter MeasurementFrequency
        {
            get
            {
                return m_freqCells.CenterCell;
            }
        }

        public INumericParameterEx MeasurementBandwidth
        {
            get
            {
                return m_freqCells.RangeCell;
            }
        }

        public IBooleanParameter SetMaximumRealtimeBandwidth
        {
            get { return m_maxRealtimeSpan; }
        }

        public INumericParameter MeasurementStartFrequency
        {
            get
            {
                return m_freqCells.StartCell;
            }
        }

        public INumericParameter MeasurementStopFrequency
        {
            get
            {
                return m_freqCells.StopCell;
            }
        }

        public INumericParameter MeasurementFrequencyStepSize
        {
            get
            {
                return m_freqCells.StepSize;
            }
        }

        /// <summary>
        /// Reads and writes m_freqCells.AutoStepsize directly.
        /// </summary>
        public bool EnableMeasurementFrequenciesStepsize {
            get { return m_freqCells.AutoStepsize; }
            set { m_freqCells.AutoStepsize = value; }
        }
        public INumericParameter RFReferenceLevel
        {
            get
            {
                return m_refLevel;
            }
        }

        /// <summary>
        /// The time-axis parameters come from the time scale cells, not from the analysis timing
        /// offset and length that feed them.
        /// </summary>
        public INumericParameter TimeAxisOffset
        {
            get
            {
                return m_timeScaleCells.StartCell;
            }
        }

        public INumericParameter TimeAxisScale
        {
            get
            {
                return m_timeScaleCells.ScaleCell;
            }
        }

        public IBooleanParameter ResetTimeScale
        {
            get
            {
                return m_timeScaleCells.ResetScaleCell;
            }
        }

        public IAxisWindow TimeAxisWindow
        {
            get
            {
                return m_timeScaleCells.TimeAxisWindow;
            }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get
            {
                return m_powerUnits;
            }
        }

        public IEnumParameter<AnalysisPhaseUnits> PhaseUnits
        {
            get
            {
                return m_phaseUnits;
            }
        }

        public IAnalysisTimingParameters AnalysisTiming
        {
            get
            {
                return m_timingCells;
            }
        }

        public IAnalysisHIParameters AnalysisHIParameters
        {
            get
            {
                return m_hiParams;
            }
        }

        public IBooleanParameter IQAutoSave
        {
            get
            {
                return m_iqAutoSave;
            }
        }

        public IBooleanParameter DumpParametersAndData
        {
            get
            {
                return m_dumpParamsData;
            }
        }

        public ISearchSystem SearchSystem
        {
            get
            {
                return m_searchSystem;
            }
        }

        /// <summary>
        /// Measurement registration is delegated entirely to the timing cells.
        /// </summary>
        public void AddMeasurement(IMeasurementInternal measurement)
        {
            m_timingCells.AddMeasurement(measurement);
        }

        public void RemoveMeasurement(IMeasurementInternal measurement)
        {
            m_timingCells.RemoveMeasurement(measurement);
        }

        /// <summary>
        /// Timing receives the data source itself, while the links are built from its parent. If
        /// the parent is not an acquisition source, the cast yields null and no links are made.
        /// </summary>
        public void SetDataSource(IDataSource source)
        {
            m_timingCells.SetDataSource(source);
            SetupSourceDependencies(source.ParentSource as IAcquisitionSourceInternal);
        }

        public void PrimaryMeasurementChanged(IMeasurementInternal primaryMeasurement)
        {
            m_timingCells.PrimaryMeasurementChanged(primaryMeasurement);
        }

        /// <summary>
        /// The CF and span links take the source's values only while track is set; set again, they
        /// give the local cells the source's current values.
        /// </summary>
        internal void TrackSourceValues(bool track)
        {
            // Links that are still null because no RF source settings were found are skipped. Only
            // links whose Value tracking bit differs from the request are changed. For example,
            // with track true and tracking already ValueAndRange, nothing happens.
            foreach (LinkCell link in new LinkCell[] { m_cfLink, m_spanLink })
            {
                if (link != null && track != ((link.Tracking & LinkCell.TrackWhat.Value) != 0))
                {
                    if (track)
                        link.AddTracking(LinkCell.TrackWhat.Value);
                    else
                        link.RemoveTracking(LinkCell.TrackWhat.Value);
                }
            }
        }

        /// <summary>
        /// Only the first non-null source is accepted, because later calls find m_acqSource already
        /// set. The three links track both value and range of the source settings. The
        /// reference-level link is not part of TrackSourceValues.
        /// </summary>
        private void SetupSourceDependencies(IAcquisitionSourceInternal source)
        {
            if (m_acqSource == null && source != null)
            {
                m_acqSource = source;
                m_rfSrcSettings = source.GetSourceSettingsObject(m_analysis.ID) as IRFInputSourceSettings;

                if (m_rfSrcSettings != null)
                {
                    RemoveChild(m_refLevelLink);
                    m_refLevelLink = null;
                    m_refLevelLink = new LinkCell(base.ISDB, "TrackRefLevelRange",
                        m_refLevel, m_rfSrcSettings.ReferenceLevel, LinkCell.TrackWhat.ValueAndRange);
                    AddChild(m_refLevelLink);

                    RemoveChild(m_cfLink);
                    m_cfLink = null;
                    m_cfLink = new LinkCell(base.ISDB, "TrackCFRange",
                        m_freqCells.CenterCell, m_rfSrcSettings.CenterFrequency, LinkCell.TrackWhat.ValueAndRange);
                    AddChild(m_cfLink);

                    RemoveChild(m_spanLink);
                    m_spanLink = null;
                    m_spanLink = new LinkCell(base.ISDB, "TrackSpanRange",
                        m_freqCells.RangeCell, m_rfSrcSettings.Span, LinkCell.TrackWhat.ValueAndRange);
                    AddChild(m_spanLink);
                }
            }
        }

        /// <summary>
        /// Wraps a marker domain and forwards its units, description, ID and string formatting.
        /// Each subclass supplies a default marker position from live parameters. Equality compares
        /// only DomainID against any IXDomainDescription.
        /// </summary>
        private abstract class MarkerDomainBase : IXDomainDescription
        {
            private IXDomainDescription innerDomain;

            public MarkerDomainBase(IXDomainDescription innerDomain)
            {
                this.innerDomain = innerDomain;
            }

            #region IXDomainDescription Members

            public UnitsType Units
            {
                get { return innerDomain.Units; }
            }

            public string Description
            {
                get { return innerDomain.Description; }
            }

            public int DomainID
            {
                get { return innerDomain.DomainID; }
            }

            public string[] ToStrings(double val)
            {
                return innerDomain.ToStrings(val);
            }

            public abstract double DefaultValue { get; }

            #endregion

            public override bool Equals(object obj)
            {
                IXDomainDescription xObj = obj as IXDomainDescription;

                return (xObj != null) && (xObj.DomainID == DomainID);
            }

            public override int GetHashCode()
            {
                return innerDomain.GetHashCode();
            }
        }

        /// <summary>
        /// The default marker position is the current measurement center frequency.
        /// </summary>
        private class MarkerFrequencyDomain : MarkerDomainBase
        {
            private INumericParameter measurementFrequency;

            public MarkerFrequencyDomain(IXDomainDescription innerDomain, INumericParameter measurementFrequency)
                : base(innerDomain)
            {
                this.measurementFrequency = measurementFrequency;
            }

            public override double DefaultValue
            {
                get { return measurementFrequency.Value; }
            }
        }

        /// <summary>
        /// The default marker position is the middle of the analysed time. For example, offset
        /// 0.002 and actual length 0.001 give 0.0025.
        /// </summary>
        private class MarkerTimeDomain : MarkerDomainBase
        {
            private IAnalysisTimingParameters timingParameters;

            public MarkerTimeDomain(IXDomainDescription innerDomain, IAnalysisTimingParameters timingParameters)
                : base(innerDomain)
            {
                this.timingParameters = timingParameters;
            }

            public override double DefaultValue
            {
                get
                {
                    double offset = timingParameters.Offset.Value;
                    double length = timingParameters.LengthActual.Value;
                    return offset + length / 2;
                }
            }
        }

        /// <summary>
        /// The default marker position is the current reference level.
        /// </summary>
        private class MarkerAmplitudeDomain : MarkerDomainBase
        {
            private INumericParameter refLevel;

            public MarkerAmplitudeDomain(IXDomainDescription innerDomain, INumericParameter refLevel)
                : base(innerDomain)
            {
                this.refLevel = refLevel;
            }

            public override double DefaultValue
            {
                get { return refLevel.Value; }
            }
        }

        /// <summary>
        /// Linear power units use the 1-2-5 step policy with increments of 1 (Fixed) and 0.1
        /// (Auto).
        /// </summary>
        private void SetNonLogIncrementPolicies()
        {
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Step125);
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Auto, IncrPolicy.Step125);
            m_refLevel.SetIncrementSize(IncrementPolicySet.Fixed, 1, UnitsType.dBm);
            m_refLevel.SetIncrementSize(IncrementPolicySet.Auto, 0.1, UnitsType.dBm);
        }

        /// <summary>
        /// Log power units use the standard policy with increments of 10 (Fixed) and 1 (Auto).
        /// </summary>
        private void SetLogIncrementPolicies()
        {
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Standard1X);
            m_refLevel.SetIncrementPolicy(IncrementPolicySet.Auto, IncrPolicy.Standard1X);
            m_refLevel.SetIncrementSize(IncrementPolicySet.Fixed, 10, UnitsType.dBm);
            m_refLevel.SetIncrementSize(IncrementPolicySet.Auto, 1, UnitsType.dBm);
        }

		/// <summary>
		/// Figure out whether not to allow the analysis running state to be overwritten.
		/// </summary>
		/// <param name="restoreWhat"><see cref="SaveSubset"/> enumeration containing the restore parameters.</param>
		/// <returns>Yes if the Run Param running state shouldn't be overwritten.</returns>
		private bool DontChangeRunState(SaveSubset restoreWhat)
        {
            // Either state bit is enough to return true; otherwise the startup flag decides. For
            // example, restoring Setup alone outside startup returns false.
            bool fDontChangeRunState = (restoreWhat & SaveSubset.LocalState) != 0 ||
                                       (restoreWhat & SaveSubset.GlobalState) != 0;

            bool systemStartu = ((RSASystem.System as IRSASystemInternal).SystemStartupInProgress);
            if (fDontChangeRunState)
            {
                return true;
            }
            else
            {
                return systemStartu;
            }
        }

        #endregion

        #region Private Data Members

        private IAnalysisInternal m_analysis;
        private IAnalysisConfiguration m_analysisConfiguration;
        /// <summary>
        /// Set once by SetupSourceDependencies and never replaced afterwards.
        /// </summary>
        private IAcquisitionSourceInternal m_acqSource;
        /// <summary>
        /// Stays null until a source provides RF input settings; UpdateMaxRealtimeSpan and the link
        /// setup both check it.
        /// </summary>
        private IRFInputSourceSettings m_rfSrcSettings;
        private BooleanCell m_run;
        private BooleanCell m_suspend;
        private BooleanCell m_resume;
        private BooleanCell m_abort;
        private TriggerCell m_updateSettings;
        private BooleanCell m_isReanalysing;
        private BooleanCell m_freeRun;
        private ResultsCell[] m_results;
        private FrequencyControlCells m_freqCells;
        private BooleanCell m_maxRealtimeSpan;
        private ReflevelCell m_refLevel;
        private TimeScaleCells m_timeScaleCells;
        private EnumCell<AnalysisPowerUnits> m_powerUnits;
        private EnumCell<AnalysisPhaseUnits> m_phaseUnits;
        private AnalysisTimingCells m_timingCells;
        private HIAnalysisCells m_hiParams;
        private MarkersCell m_markers;
        private StatusConditionsManager m_statusConditionMgr;
        private BooleanCell m_iqAutoSave;
        private BooleanCell m_dumpParamsData;
        private SearchSystemCell m_searchSystem;
        private SearchDependenciesCell m_searchDependencies;

        /// <summary>
        /// These cells carry a reanalysis request: the flag, the optional measurement ID, and what
        /// to reanalyse.
        /// </summary>
        private BooleanCell m_reanalyze;
        private StringCell m_reanalyzeMeasId;
        /// <summary>
        /// The link cells stay null until RF source settings are found, which is why
        /// TrackSourceValues checks each one.
        /// </summary>
        private LinkCell m_refLevelLink;
        private LinkCell m_cfLink;
        private LinkCell m_spanLink;
        private EnumCell<ReanalysisSelection> m_reanalyseWhat;

        # endregion
    }
}
