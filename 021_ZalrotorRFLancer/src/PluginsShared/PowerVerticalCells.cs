using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class PowerVerticalCells : CompositeCell
    {
        /// <summary>Constructor for vertical cells stored in ISDB's analysis storage</summary>
        /// <param name="db">InstrumentStateDatabase</param>
        /// <param name="analysisId">Identifier of the ISDB analysis into which the cells are installed.</param>
        public PowerVerticalCells(InstrumentStateDatabase db, Identifier analysisId)
            : base(db, @"vertParams")
        {
            Initialize(db, analysisId, true);
        }

        public PowerVerticalCells(InstrumentStateDatabase db, Identifier analysisId, bool supportLinSqrLawScaling)
            : base(db, @"vertParams")
        {
            Initialize(db, analysisId, supportLinSqrLawScaling);
        }

        public PowerVerticalCells(InstrumentStateDatabase db, string name, Identifier analysisId)
            : base(db, name)
        {
            Initialize(db, analysisId, true);
        }

        public PowerVerticalCells(InstrumentStateDatabase db, string name, Identifier analysisId, bool supportLinSqrLawScaling)
            : base(db, name)
        {
            Initialize(db, analysisId, supportLinSqrLawScaling);
        }

        /// <summary>
        /// Sets result waveformInfo to implement auto-scale functionality.  Since this ISDB
        /// cell can not be persisted as ISDB data, it is clients responsibility to set these.
        /// </summary>
        public IWaveformResult[] Results
        {
            set { m_results = value; }
        }
        
        public ITraceParameters[] ResultParameters
        {
            set { m_resultParameters = value; }
        }

        /// <summary>cell containing reference level value</summary>
        public NumericCell ReferenceLevelCell
        {
            get { return m_refLevel; }
        }

        /// <summary>cell containing the selected yaxis units</summary>
        public EnumCell<AnalysisPowerUnits> AnalysisPowerUnitsCell
        {
            get { return m_units; }
        }

        /// <summary>cell describing power per division</summary>
        public NumericCell dBperDivCell
        {
            get { return m_dBperDiv; }
        }

        /// <summary>
        /// cell describing total scale of the graph
        /// </summary>
        public NumericCell ScaleCell
        {
            get { return m_cells.ScaleCell; }
        }

        /// <summary>
        /// top of graph
        /// </summary>
        public NumericCell TopOfGraphCell
        {
            get { return m_cells.EndOfGraphCell; }
        }

        /// <summary>
        /// Bottom of graph
        /// </summary>
        public NumericCell BottomOfGraphCell
        {
            get { return m_cells.BeginningOfGraphCell; }
        }

        /// <summary>
        /// cell containing relative offset of the graph.
        /// </summary>
        public NumericCell OffsetCell
        {
            get { return m_cells.OffsetCell; }
        }

        public BooleanCell AutoScaleCell
        {
            get { return m_autoScale; }
        }

        public IAxisWindow VerticalAxisWindow
        {
            get { return m_yAxisWindow; }
        }

        public BooleanCell ResetScaleCell
        {
            get { return m_resetScale; }
        }

        public OffsetMode OffsetMode
        {
            get { return m_cells.Mode; }
        }
        /// <summary>Create the child cells of the composite cell.</summary>
        public override void CreateChildren()
        {
            // add scale cells
            m_cells = new OffsetScaleCells(ISDB, @"pvScaleCells", 100, 0, OffsetMode.End);
            m_cells.EndOfGraphCell.UpdateFunction = UpdateTOG;
            m_cells.BeginningOfGraphCell.UpdateFunction = UpdateBOG;
            m_cells.ScaleCell.UpdateFunction = UpdateScale;
            // Top, bottom and scale are not defaulted on their own; they are derived from the
            // reference level, dB/div and the units.
            m_cells.ScaleCell.Defaultable = false;
            m_cells.EndOfGraphCell.Defaultable = false;
            m_cells.BeginningOfGraphCell.Defaultable = false;
            AddChild(m_cells);

            m_dBperDiv = new NumericCell(ISDB, @"dbPerDiv", defaultDbPerDiv, defaultDbPerDiv);
            m_dBperDiv.InitRange(minDbPerDiv, maxDbPerDiv);
            m_dBperDiv.SetIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.OneTwoFive);
            m_dBperDiv.SetIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Proportional);
            m_dBperDiv.SetIncrementProportion(IncrementPolicySet.Fine, 0.1);
            m_dBperDiv.SetDisplayAttributes(new DisplayAttributes("dB/div", "dB Per Div",
                UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 3));
            m_dBperDiv.UpdateFunction = UpdatedBPerDiv;
            m_dBperDiv.ConstraintPriority = NotifyPriority.Normal;
            AddChild(m_dBperDiv);

            // autoscale cell
            m_autoScale = new BooleanCell(ISDB, @"AutoScale", false, false);
            // AlwaysChanged makes each write fire the update, even when the value is the same. The
            // cell acts as an action trigger and is never saved, touched or defaulted.
            m_autoScale.AlwaysChanged = true;
            m_autoScale.Savable = false;
            m_autoScale.Touchable = false;
            m_autoScale.Defaultable = false;
            m_autoScale.UpdateFunction = UpdateAutoScale;
            // The self-dependency makes the cell's own UpdateFunction run when it is written.
            m_autoScale.MakeDependentOn(m_autoScale);
            AddChild(m_autoScale);

            m_resetScale = new BooleanCell(ISDB, @"ResetScale", false, false);
            m_resetScale.AlwaysChanged = true;
            m_resetScale.Savable = false;
            m_resetScale.Touchable = false;
            m_resetScale.UpdateFunction = UpdateResetScale;
            m_resetScale.MakeDependentOn(m_resetScale);
            AddChild(m_resetScale);

            m_yAxisWindow = new AxisWindow(TopOfGraphCell, ScaleCell, OffsetMode.End, ResetScaleCell);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            ConnectDependencies();
            UpdateUnits(false);
        }
        
        private void ConnectDependencies()
        {
            // connect scalecell wits its children
            m_cells.ConnectDependencies();

            // connect units cell to myself so I know when it changes
            MakeDependentOn(m_units);

            // units depend on each other        
            m_cells.ScaleCell.MakeDependentOn(m_dBperDiv);
            m_dBperDiv.MakeDependentOn(m_cells.ScaleCell);
            m_cells.EndOfGraphCell.MakeDependentOn(m_refLevel);
            m_cells.BeginningOfGraphCell.MakeDependentOn(m_refLevel);
            m_cells.BeginningOfGraphCell.MakeDependentOn(m_cells.EndOfGraphCell);
            m_cells.ScaleCell.MakeDependentOn(m_cells.BeginningOfGraphCell);
            m_cells.BeginningOfGraphCell.MakeDependentOn(m_cells.ScaleCell);
        }

        private void RemoveDependencies()
        {
            m_cells.RemoveDependencies();
            RemoveDependencyOn(m_units);
            m_cells.ScaleCell.RemoveDependencyOn(m_dBperDiv);
            m_dBperDiv.RemoveDependencyOn(m_cells.ScaleCell);
            m_cells.EndOfGraphCell.RemoveDependencyOn(m_refLevel);
            m_cells.BeginningOfGraphCell.RemoveDependencyOn(m_refLevel);
            m_cells.BeginningOfGraphCell.RemoveDependencyOn(m_cells.EndOfGraphCell);
            m_cells.ScaleCell.RemoveDependencyOn(m_cells.BeginningOfGraphCell);
            m_cells.BeginningOfGraphCell.RemoveDependencyOn(m_cells.ScaleCell);
        }

        private void UpdateAutoScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_autoScale, ChangeReason.Input))
            {
                DoAutoScale();
            }
        }

        private void UpdateResetScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.Input))
            {
                DoResetScale();
            }
        }

        private void UpdateTOG(Cell _cell)
        {
            // The top follows the reference level only when the reference level itself was input,
            // so a top set by the user is not overwritten by unrelated updates.
            if (ISDB.CellChangeReasonIncludes(m_refLevel, ChangeReason.Input))
            {
                SetOffsets();
            }
        }

        private void UpdateScale(Cell _cell)
        {
            bool logMode = LogMode;

            if (!logMode)
            {
                // In linear mode the scale range follows the reference level range. It is
                // refreshed when the bottom was input or the reference level was defaulted.
                if (ISDB.CellChangeReasonIncludes(m_cells.BeginningOfGraphCell, ChangeReason.Input)
                    || ISDB.CellChangeReasonIncludes(m_refLevel, ChangeReason.Default))
                {
                    SetScaleRange(logMode);
                }        
            }
            
            // Must come after setting bog, due to updating m_cells.ScaleCell then m_cells.BeginningOfGraphCell
            if (logMode && ISDB.CellChangeReasonIncludes(m_dBperDiv, ChangeReason.Input))
            {
                // Ten divisions span the graph, so 10 dB/div gives a scale of 100 dB.
                // UpdatedBPerDiv applies the inverse division, so only the cell the user typed
                // into drives the other.
                m_cells.ScaleCell.ValueDecimal = m_dBperDiv.ValueDecimal * 10;
            }
        }

        private void UpdatedBPerDiv(Cell _cell)
        {
            // recompute dB per div from the scale in log mode
            if (LogMode && ISDB.CellChangeReasonIncludes(m_cells.ScaleCell, ChangeReason.Input))
            {
                // Inverse of UpdateScale: a 50 dB scale gives 5 dB/div. This runs only when the
                // scale itself was input, which keeps the mutual dependency from looping.
                m_dBperDiv.ValueDecimal = m_cells.ScaleCell.ValueDecimal / 10;
            }
        }

        private void UpdateBOG(Cell _cell)
        {
            bool logMode = LogMode;

            // react when the top of graph changes
            if (ISDB.CellChangeReasonIncludes(m_cells.EndOfGraphCell, ChangeReason.Input))
            {
                // Conditions below over-ride all scale cells, reference level and top of graph
                // * sw is TOG and linear mode
                // * scale is sw and in log mode
                Cell saveCurrentCell = ISDB.TransactionInitiator;
                // The reference level offset is recaptured only when the user directly set the top
                // of graph, or in linear mode also the scale. Changes that cascade from other
                // cells keep the stored offset.
                if ((logMode && saveCurrentCell == m_cells.EndOfGraphCell) ||
                    (!logMode && (saveCurrentCell == m_cells.EndOfGraphCell || saveCurrentCell == m_cells.ScaleCell)))
                {
                    SetReflevelOffset();
                }
                // In log mode a new top of graph shifts the allowed bottom range with it.
                if (logMode)
                {
                    SetBOGRange(logMode);
                }
            }

            // In linear mode, changing the scale moves the bottom range so that bottom + scale
            // stays reachable.
            if (!logMode && ISDB.CellChangeReasonIncludes(m_cells.ScaleCell, ChangeReason.Input))
            {
                // maintain integrity of scale range
                SetBOGRange(logMode);
            }
        }
       
        
        public override void Update()
        {
            base.Update();
            if (ISDB.CellChangeReasonIncludes(m_units, ChangeReason.Input))
            {
                // The saved setup's top of graph is kept during a restore.
                UpdateUnits(RestoringSetup);
            }
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);
            UpdateUnits(RestoringSetup);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (m_yAxisWindow != null)
            {
                m_yAxisWindow.Dispose();
            }
        }
        
        /// <returns>Current Power Units selection.  Some plugins update the value type
        /// based on trace selected, so allow overrides.</returns>
        protected virtual AnalysisPowerUnits CurrentPowerUnits
        {
            get { return m_units.Value; }
        }
	    
		#region Private Members
        private OffsetScaleCells m_cells;
        private ILancerAnalysisParameters m_systemParameters;
        private NumericCell m_refLevel;
        private EnumCell<AnalysisPowerUnits> m_units;
        private NumericCell m_dBperDiv;
        private BooleanCell m_autoScale;
        private BooleanCell m_resetScale;
        private AxisWindow m_yAxisWindow;
        private IWaveformResult[] m_results;
        private ITraceParameters[] m_resultParameters;
        private bool m_linSqrLawScaling;

        //a constant offset for log modes, a ratio (of the scale) for linear modes
        private decimal m_offsetToReflevel;
        private decimal m_scaleRatioToReflevel;

        private const decimal maxDbPerDiv = 20;
        private const decimal defaultDbPerDiv = 10;
        private const decimal minDbPerDiv = 0.01m;
        
        private void Initialize(InstrumentStateDatabase db, Identifier analysisId, bool supportLinSqrLawScaling)
        {
            // The fallback priority makes this composite resolve after cells with normal priority,
            // such as dB/div.
            ConstraintPriority = NotifyPriority.Fallback + 50;
            m_linSqrLawScaling = supportLinSqrLawScaling;
            IAnalysis analysis = db.System.Analyses.GetAnalysisInstance(analysisId);
            // Without an analysis, the reference level and units cells stay null, and the
            // dependency setup below would then fail on them.
            if (analysis != null)
            {
                m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
                m_refLevel = m_systemParameters.RFReferenceLevel as NumericCell;
                m_units = m_systemParameters.PowerUnits as EnumCell<AnalysisPowerUnits>;
            }
            ChildrenInheritSaveSubsetMembership = true;
            // Children and dependencies are created inside one transaction, so their initial
            // updates resolve together.
            using (db.BeginTransaction())
            {
                CreateChildren();
                CreateDependencies();
            }
        }

        public bool LogMode
        {
            get { return PowerUnitsFormatHelper.LogScale(CurrentPowerUnits); }
        }

        private void SetPowerUnits(AnalysisPowerUnits units)
        {
            // The dependencies are removed while modes, display attributes and ranges are
            // rewritten, so no update functions fire on half-changed state. The finally block
            // always reconnects them, even if something throws.
            RemoveDependencies();
            try 
            {
                bool logMode = PowerUnitsFormatHelper.LogScale(units);
                
                m_cells.Mode = logMode ? OffsetMode.End : OffsetMode.Beginning;
                
                UnitsType scaleAndTOGUnits = UnitsType.None;
                MetricPrefix metricPrefix = MetricPrefix.None;
                RoundMode roundMode = RoundMode.Significant;
                int precision = 0;
                PowerUnitsFormatHelper.GetFormatParameters(units, out scaleAndTOGUnits, out metricPrefix, out roundMode, out precision);
                // In log mode the bottom of graph is shown in dB relative to the top, while the
                // top and scale use the selected units.
                UnitsType BOGUnits = logMode ? UnitsType.dB : scaleAndTOGUnits;
                m_cells.SetNumericDisplayAttributes(scaleAndTOGUnits, BOGUnits, metricPrefix, roundMode, precision);

                // update the Vertical axis window mode
                ResetAxisWindow();

                InitRanges();
            }
            finally
            {
                ConnectDependencies();
            }
        }

        private void InitRanges()
        {
            //tog
            SetTOGRange(LogMode);
            
            //bot of graph
            m_cells.ScaleCell.SetRangeDecimal(-long.MaxValue, long.MaxValue);
            m_cells.BeginningOfGraphCell.SetRangeDecimal(-long.MaxValue, long.MaxValue);
        }

        private void DoResetScale()
        {
            // only reset dB per div in log mode
            if (LogMode)
            {
                // dB/div is defaulted only in log mode. In linear mode it does not drive the
                // scale.
                m_dBperDiv.MakeDefaultCurrent();
            }

            TrackRefLevel();
            ResetAxisWindow();
        }

        private void ResetAxisWindow()
        {
            // Log windows are anchored at the top of graph and linear windows at the bottom; this
            // matches how TrackRefLevel positions each mode.
            if (LogMode) // log mode windows look ref at tog
            {
                m_yAxisWindow.SetParameters(TopOfGraphCell, ScaleCell, OffsetMode.End);
            }
            else // for now linear windows only look ref at bog
            {
                m_yAxisWindow.SetParameters(BottomOfGraphCell, ScaleCell, OffsetMode.Beginning);
            }
        }

        private void TrackRefLevel()
        {
            // The offset is set before SetOffsets, so the top lands on the reference level in one
            // assignment.
            if (LogMode)
            {
                // set the tog to the reflevel + 0 offset, setting these in this sequence will cause
                // the CCM not to disable changes to the TOV, since they can still stay the same.
                m_offsetToReflevel = 0;
                SetOffsets();
            }
            else
            {
                // in linear mode,  reset boq to 0 and scale to same as Ref Level, then recompute tov to keep from
                // letting Ref Level Change disable tov.
                m_scaleRatioToReflevel = 1;
                // The linear reset order matters: first bottom 0 and ratio 1, then scale equal to
                // the reference level, then the top. This leaves top = reference level + 0.
                m_cells.BeginningOfGraphCell.ValueDecimal = 0;
                // need to get ref level in same units as ccale cell
                m_cells.ScaleCell.ValueDecimal = m_refLevel.GetValueDecimal(m_cells.ScaleCell.BaseUnits);
                SetOffsets();
            }
        }

        private void SetOffsets()
        {
            decimal refLevel = m_refLevel.GetValueDecimal(m_cells.EndOfGraphCell.BaseUnits);
            if (LogMode)
            {
                // A log-mode offset of 0 puts the top of graph exactly at the reference level.
                m_cells.EndOfGraphCell.ValueDecimal = refLevel + m_offsetToReflevel;
            }
            else
            {
                // With reference level 2, ratio 1.5 and bottom 1 (all in the top-of-graph base
                // units), the top becomes 2 * 1.5 + 1 = 4.
                m_cells.EndOfGraphCell.ValueDecimal = (refLevel * m_scaleRatioToReflevel) + m_cells.BeginningOfGraphCell.GetValueDecimal(m_cells.EndOfGraphCell.BaseUnits);
            }
        }

        private void SetReflevelOffset()
        {
            decimal refLevel = m_refLevel.GetValueDecimal(m_cells.EndOfGraphCell.BaseUnits);
            if (LogMode)
            {
                // In log mode the top of graph keeps a fixed distance from the reference level.
                // With reference level -10 and top 0 the offset is 10, so a later reference level
                // of -30 puts the top at -20.
                m_offsetToReflevel = m_cells.EndOfGraphCell.ValueDecimal - refLevel;
            }
            else
            {
                // In linear mode the scale is stored as a ratio of the reference level; SetOffsets
                // later computes top = refLevel * ratio + bottom. A reference level of zero makes
                // this division throw.
                m_scaleRatioToReflevel = m_cells.ScaleCell.ValueDecimal / refLevel;
            }
        }

        private void DoAutoScale()
        {
            float min, max;
            bool validRange = GetResultsRange(out min, out max);
            SetAutoScaleAndOffset(validRange, min, max);
        }

        // find HGV's from results waveformInfo
        private bool GetResultsRange(out float min, out float max)
        {
            bool gotRange = false;
            min = 0.0f;
            max = 0.0f;
            // Without results there is no range, and the caller resets the scale.
            if (m_results != null)
            {
                gotRange = VerticalCells.GetYRange(m_results, m_resultParameters, out min, out max);
            }
            return gotRange;
        }

        private void SetAutoScaleAndOffset(bool validRange, float min, float max)
        {
            if (validRange)
            {
                if (LogMode)
                {
                    VerticalCells.SetAutoScaleAndOffset(min, max, m_dBperDiv,
                                                        m_cells, true, false);
                }
                else
                {
                    // The linear top is 5 percent above the largest result: a maximum of 2.0 gives
                    // 2.1.
                    decimal top = RSAMath.SafeConvert(max * 1.05f);
                    // Because this local is 0, the scale becomes top - 0 with the bottom at 0.
                    // UpdateBOG and UpdateScale then derive the rest.
                    decimal scale = 0;

                    // set bog to zero, scale to top - bog, tog to scale*total + bog
                    m_cells.ScaleCell.ValueDecimal = top - scale;
                    m_cells.BeginningOfGraphCell.ValueDecimal = 0;
                    // let SetScale, calculate offset.

                }
            }
            else // invalid autoscale - reset scale
            {
                // If the results give no usable range, or none have been set, auto-scale falls
                // back to a reset.
                DoResetScale();
            }
        }

        private void SetTOGRange(bool logMode)
        {
            
            decimal min, max;
            decimal offsetBuffer = 0;
            m_refLevel.GetRangeDecimal(out min, out max, m_cells.EndOfGraphCell.BaseUnits);
            
            if (LogMode)
            {
                // In log mode the top may move one full scale (10 divisions) beyond the reference
                // level range. At 10 dB/div that widens the range by 100 on each side.
                offsetBuffer = m_dBperDiv.ValueDecimal * 10;
            }

            m_cells.EndOfGraphCell.SetRangeDecimal(min-offsetBuffer, max+offsetBuffer);
        }

        // changing scale directly changes bog
        // for log mode, tog changes too.
        private void SetScaleRange(bool logMode)
        {
            if (logMode)
            {
                decimal min = minDbPerDiv, max = maxDbPerDiv;
                if (dBperDivCell != null)
                {
                    dBperDivCell.GetRangeDecimal(out min, out max);
                }
                // The scale range is ten times the dB/div range. The defaults 0.01 to 20 give 0.1
                // to 200 dB.
                m_cells.ScaleCell.SetRangeDecimal(min * (long) 10, max * (long) 10);
            }
            else // linear cases should be simple for existing analyses
            {
                decimal min,max;
                // The out parameters are named the other way round, but they are passed straight
                // back in the same order, so the scale range equals the reference level range.
                m_refLevel.GetRangeDecimal(out max,out min, m_cells.ScaleCell.BaseUnits);
                m_cells.ScaleCell.SetRangeDecimal(max,min);
            }
        }
        
        private void SetBOGRange(bool logMode)
        {
            if (logMode)
            {
                decimal tog = m_cells.EndOfGraphCell.ValueDecimal;
                decimal min, max;
                m_cells.ScaleCell.GetRangeDecimal(out min, out max);

                // add and sub because negative offsets for log mode results in bog's that are above the new top of range
                m_cells.BeginningOfGraphCell.SetRangeDecimal(tog - max, tog - min);
            }
            else
            {
                decimal min, max;
                m_cells.EndOfGraphCell.GetRangeDecimal(out min, out max);
                // The linear bottom range is the top range shifted down by the current scale, so
                // bottom + scale stays inside the allowed top range.
                m_cells.BeginningOfGraphCell.SetRangeDecimal(min - m_cells.ScaleCell.ValueDecimal,
                    max - m_cells.ScaleCell.ValueDecimal);  
            }
        }

        private void UpdateUnits(bool restoringSetup)
        {
            // The unit change, scale recompute and reference level tracking run inside one
            // subtransaction. The scale is recomputed in the finally block, so it also happens if
            // SetPowerUnits throws.
            ISDB.BeginSubtransaction(true);
            try
            {
                SetPowerUnits(CurrentPowerUnits);
            }
            finally
            {
                // in any case, we want to redetermine the scale
                if (LogMode)
                {
                    // keep the dB/div units constant and change the scale 
                    m_cells.ScaleCell.ValueDecimal = m_dBperDiv.ValueDecimal * 10;
                }
                // if units changed, reset reflevel to make sure tov is reset
                if (!restoringSetup)
                {
                    TrackRefLevel();
                }
                ISDB.EndSubtransaction();

                // this needs to be done after ISDB transaction in restore or
                // cell validation will fail due to invalid settings
                if (!restoringSetup)
                {
                    SetScaleRange(LogMode);
                }
            }
        }
		#endregion
    }    
}
