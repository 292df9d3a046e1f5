/*
 * Builds the vertical-axis settings for a phase noise display as a composite of cells in an
 * instrument state database. The settings are a scale/offset group, a dB-per-division value, and
 * two trigger flags for auto scale and reset. The dB-per-division cell and the group's scale cell
 * depend on each other, and their update functions keep scale equal to ten times dB/div. Setting
 * the auto scale flag reads the Y range of the trace results passed in through the write-only
 * properties and snaps the top of graph to a multiple of dB/div. Reset restores the defaults
 * instead.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
	public class PhaseNoiseVerticalCells : CompositeCell
	{
        private OffsetScaleCells m_cells;
        private NumericCell m_dBperDiv;
        private BooleanCell m_autoScale;
        private BooleanCell m_resetScale;
        private AxisWindow m_yAxisWindow;
        /// <summary>
        /// Stay null until a caller sets the write-only properties below; auto scale then finds no
        /// range and falls back to a reset.
        /// </summary>
        private IWaveformResult[] m_traceResults = null;
        private ITraceParameters[] m_traceParameters = null;


        /// <summary>
        /// Defaults and limits are tied together: 10 dB/div gives the default scale of 100, and the
        /// 0.01 to 20 dB/div range matches the scale range of 0.1 to 200 set on the scale cell.
        /// </summary>
        private const decimal defaultOffset = -50;
        private const decimal defaultDbPerDiv = 10;
        private const decimal minDbPerDiv = 0.01m;
        private const decimal maxDbPerDiv = 20;
		


        /// <summary>
		/// Creator of the cell
		/// </summary>
		/// <param name="db">Database of the spectrum.</param>
        public PhaseNoiseVerticalCells(InstrumentStateDatabase db)
            : base(db, "pnVertCells")
		{
			ConstraintPriority = NotifyPriority.ATTRIBUTES;
			ChildrenInheritSaveSubsetMembership = true;
 
			// Create cells and dependencies as part of a transaction
			using (db.BeginTransaction())
			{
				// Children must exist before dependencies are wired, since CreateDependencies
				// dereferences m_cells and m_dBperDiv.
				CreateChildren();
				CreateDependencies();
			}
		}

        public IWaveformResult[] TraceResults
        {
            set { m_traceResults = value; }
        }
        public ITraceParameters[] TraceParameters
        {
            set { m_traceParameters = value; }
        }

        public NumericCell dBperDivCell
        {
            get { return m_dBperDiv; }
        }

        public NumericCell ScaleCell
        {
            get { return m_cells.ScaleCell; }
        }

        public NumericCell TopOfGraphCell
        {
            get { return m_cells.EndOfGraphCell; }
        }

        public NumericCell BottomOfGraphCell
        {
            get { return m_cells.BeginningOfGraphCell; }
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
        
        #region PhaseNoiseCell members

        /// <summary>
		/// CreateChildren - Creates the child cells
		/// </summary>
		public override void CreateChildren()
		{
            m_cells = new OffsetScaleCells(ISDB, "pnOffsetScaleCells", 100m, defaultOffset, OffsetMode.Mid);
            // Scale limits are ten times the dB/div limits, so either cell can reach every value
            // the other allows.
            m_cells.ScaleCell.SetRange(0.1, 200);
            m_cells.ScaleCell.UpdateFunction = UpdateScale;
            m_cells.SetNumericDisplayAttributes(UnitsType.None, UnitsType.dB, MetricPrefix.None, RoundMode.Significant, 2);
            m_cells.ScaleCell.Defaultable = false;
            m_cells.EndOfGraphCell.Defaultable = false;
            // Top of graph is bounded to -200..20 dB, and the auto scale result is written into
            // this cell.
            m_cells.EndOfGraphCell.SetRange(-200, 20);
            m_cells.BeginningOfGraphCell.Defaultable = false;
			AddChild(m_cells);


            m_dBperDiv = new NumericCell(ISDB, "dbPerDiv", defaultDbPerDiv, defaultDbPerDiv);
            m_dBperDiv.InitRange(minDbPerDiv, maxDbPerDiv);
            m_dBperDiv.SetIncrementPolicy(IncrementPolicySet.LRC, IncrPolicy.SET_TO_1_2_5);
            m_dBperDiv.SetIncrementPolicy(IncrementPolicySet.ARC_UP, IncrPolicy.USER_ARC);
            m_dBperDiv.SetIncrementProportion(IncrementPolicySet.ARC_UP, 0.1);
            m_dBperDiv.SetDisplayAttributes(new DisplayAttributes("dB/div", "dB Per Div", UnitsType.dB, MetricPrefix.None, RoundMode.None, 3));
            m_dBperDiv.UpdateFunction = UpdatedBPerDiv;
            m_dBperDiv.ConstraintPriority = NotifyPriority.POST_NOTIFIES_ATTRIBUTES;
            AddChild(m_dBperDiv);

            m_autoScale = new BooleanCell(ISDB, "AutoScale", false, false);

            // With AlwaysChanged and a dependency on itself, each write to the flag re-runs
            // UpdateAutoScale even when the stored value is unchanged.
            m_autoScale.AlwaysChanged = true;
            m_autoScale.Savable = false;
            m_autoScale.Touchable = false;
            m_autoScale.Defaultable = false;
            m_autoScale.UpdateFunction = UpdateAutoScale;
            m_autoScale.MakeDependentOn(m_autoScale); 
            AddChild(m_autoScale);

            m_resetScale = new BooleanCell(ISDB, "ResetScale", false, false);
            m_resetScale.AlwaysChanged = true;
            m_resetScale.Savable = false;
            m_resetScale.Touchable = false;
            m_resetScale.UpdateFunction = UpdateResetScale;
            // Same self-trigger pattern as the auto scale flag, so every write to the flag can run
            // a reset.
            m_resetScale.MakeDependentOn(m_resetScale); 
            AddChild(m_resetScale);

            // The axis window reads top of graph and scale, so it follows any change made through
            // the cells above.
            m_yAxisWindow = new AxisWindow(TopOfGraphCell, ScaleCell, OffsetMode.Mid, ResetScaleCell);
		}

		/// <summary>
		/// Creates dependencies between cells, aside from those that are set up in the child constructors.
		/// </summary>
		public override void CreateDependencies()
		{
            base.CreateDependencies();
			m_cells.ConnectDependencies();
            // Scale and dB/div depend on each other. Each update function acts only when the other
            // cell's change reason includes UPDATE, so only the side not being edited is
            // recomputed. Setting dB/div to 5 gives scale 50, and setting scale to 30 gives dB/div
            // 3.
            m_cells.ScaleCell.MakeDependentOn(m_dBperDiv);
            m_dBperDiv.MakeDependentOn(m_cells.ScaleCell);

            // Bottom of graph follows top of graph and scale, and scale also follows bottom of
            // graph.
            m_cells.BeginningOfGraphCell.MakeDependentOn(m_cells.EndOfGraphCell);
            m_cells.ScaleCell.MakeDependentOn(m_cells.BeginningOfGraphCell);
            m_cells.BeginningOfGraphCell.MakeDependentOn(m_cells.ScaleCell);
        }

        public override void Dispose()
        {
            base.Dispose();

            // The axis window is disposed separately after the base disposal, since it is not
            // added as a child.
            if (m_yAxisWindow != null)
            {
                m_yAxisWindow.Dispose();
            }
        }

        private void UpdateAutoScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_autoScale, ChangeReason.UPDATE))
            {
                DoAutoScale();
            }
        }
        
        private void UpdateResetScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.UPDATE))
            {
                DoResetScale();
            }
        }
        private void UpdateScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_dBperDiv, ChangeReason.UPDATE))
            {
                // Ten divisions per scale: 2.5 dB/div becomes a scale of 25.
                m_cells.ScaleCell.ValueDecimal = m_dBperDiv.ValueDecimal * 10;
            }
        }
        private void UpdatedBPerDiv(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_cells.ScaleCell, ChangeReason.UPDATE))
            {
                // Inverse of UpdateScale: a scale of 80 becomes 8 dB/div.
                m_dBperDiv.ValueDecimal = m_cells.ScaleCell.ValueDecimal / 10;
            }
        }
        private void DoResetScale()
        {
            // Resetting dB/div also resets scale through UpdateScale, and the top of graph returns
            // to its own default.
            m_dBperDiv.MakeDefaultCurrent();
            m_cells.EndOfGraphCell.MakeDefaultCurrent();
        }

        private void DoAutoScale()
        {
            float min;
            float max;
            bool ok = GetResultsRange(out min, out max);
            SetAutoScaleAndOffset(ok, min, max);
        }

        private bool GetResultsRange(out float min, out float max)
        {
            bool ok = false;
            min = 0;
            max = 0;

            // Without results, ok stays false and min and max stay 0, so the caller resets instead
            // of scaling.
            if (m_traceResults != null)
            {
                ok = VerticalCells.GetYRange(m_traceResults, m_traceParameters, out min, out max);
            }

            return ok;
        }

        private void SetAutoScaleAndOffset(bool validRange, float min, float max)
        {
            if (validRange)
            {
                // dB/div is returned to its default before snapping. With 10 dB/div and a max of
                // -37.2, -3.72 rounds up to -3, so the top of graph becomes -30.
                m_dBperDiv.MakeDefaultCurrent();
                double scale = m_dBperDiv.Value;
                m_cells.EndOfGraphCell.Value =
                    Math.Ceiling(max / scale) * scale;
            }
            else
            {
                // An invalid or missing range resets both dB/div and the top of graph.
                DoResetScale();
            }
        }      
        #endregion
	}
}
