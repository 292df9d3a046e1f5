/*
 * Keeps the vertical scale of a linear pulse graph as a set of linked cells. An OffsetScaleCells
 * child holds the bottom, top, middle offset and full scale, and a per-division cell is tied to
 * that scale by a factor of ten. Two action cells autoscale the graph to the data or reset it. The
 * constructor stores the limits first because CreateChildren reads them, then builds the children
 * and their dependencies in one transaction. SetRanges, AutoScale and ResetScale all end in the
 * same clamped SetScale path, and the Mode setter rebinds the axis window to whichever cell is the
 * anchor.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Vertical scale of the pulse graphs that show other results than power (frequency, phase,
    /// time...), in linear units. The limits and units change with the result type (SetRanges,
    /// SetNumericDisplayAttributes); the mode says whether the bottom or the middle of the graph is
    /// the anchor. Ten divisions span the graph.
    /// </summary>
    public class PulseNonPowerVerticalCells : CompositeCell, IVerticalCells
    {
        /// <summary>
        /// Holds the bottom, top, offset and scale cells; every public scale accessor below reads
        /// through it.
        /// </summary>
        private OffsetScaleCells m_cells;
        private NumericCell m_perDiv;
        private BooleanCell m_autoScale;
        private BooleanCell m_resetScale;
        private AxisWindow m_yAxisWindow;
        /// <summary>
        /// These are set from outside through the write-only properties and read only by
        /// UpdateAutoScale, which does nothing while m_results is null.
        /// </summary>
        private IWaveformResult[] m_results;
        private ITraceParameters[] m_resultParameters;

        /// <summary>
        /// Limits in the units of the current result; InitRanges turns them into cell ranges and
        /// SetScale clamps against them.
        /// </summary>
        private decimal m_minBottom, m_maxBottom, m_minScale, m_maxScale;
        private UnitsType m_units;
        private int m_numDigits;

        public PulseNonPowerVerticalCells(InstrumentStateDatabase db, string name, decimal minBottom, decimal maxBottom,
            decimal minScale, decimal maxScale, UnitsType units, int numDigits)
            : base(db, name)
        {
            // These must be stored before CreateChildren, which builds the cells from m_maxScale,
            // m_minBottom, m_numDigits and m_units.
            m_minBottom = minBottom;
            m_maxBottom = maxBottom;
            m_minScale = minScale;
            m_maxScale = maxScale;
            m_units = units;
            m_numDigits = numDigits;
            ConstraintPriority = NotifyPriority.Fallback + 50;
            ChildrenInheritSaveSubsetMembership = true;
            using (db.BeginTransaction())
            {
                CreateChildren();
                CreateDependencies();
            }
        }

        public IWaveformResult[] Results
        {
            set { m_results = value; }
        }

        public ITraceParameters[] ResultParameters
        {
            set { m_resultParameters = value; }
        }

        public NumericCell dBperDivCell
        {
            get { return m_perDiv; }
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

        /// <summary>
        /// The axis is always linear here.
        /// </summary>
        public bool LogMode
        {
            get { return false; }
        }

        /// <summary>
        /// Mid: the middle (offset) of the graph stays put; any other mode anchors the bottom.
        /// </summary>
        public OffsetMode Mode
        {
            get { return m_cells.Mode; }
            set
            {
                // Any value other than Mid becomes Beginning, so only two anchors ever reach the
                // cells and the axis window.
                OffsetMode anchor = value == OffsetMode.Mid ? OffsetMode.Mid : OffsetMode.Beginning;
                m_cells.Mode = anchor;
                // The axis window follows the anchor cell: OffsetCell in Mid mode,
                // BottomOfGraphCell otherwise.
                m_yAxisWindow.SetParameters(anchor == OffsetMode.Mid ? OffsetCell : BottomOfGraphCell, ScaleCell, anchor);
            }
        }

        /// <summary>
        /// New limits for the bottom of graph and the scale; the graph goes to the widest scale
        /// from the lowest bottom.
        /// </summary>
        public void SetRanges(decimal minBottom, decimal maxBottom, decimal minScale, decimal maxScale)
        {
            m_minBottom = minBottom;
            m_maxBottom = maxBottom;
            m_minScale = minScale;
            m_maxScale = maxScale;
            using (ISDB.BeginTransaction())
            {
                // Ranges are set first so the new scale and bottom are checked against the new
                // limits. Example: minBottom 0 and maxScale 100 in Mid mode give offset 50 and
                // scale 100, a graph from 0 to 100.
                InitRanges();
                SetScale(Mode == OffsetMode.Mid ? minBottom + maxScale / 2 : minBottom, maxScale);
            }
        }

        public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode roundMode, int numDigits)
        {
            m_units = units;
            // The cells and the per-division readout get the same units and format, so per
            // division reads in the units of the scale.
            m_cells.SetNumericDisplayAttributes(units, units, prefix, roundMode, numDigits);
            m_perDiv.SetNumericDisplayAttributes(units, prefix, roundMode, numDigits);
        }

        /// <summary>
        /// Sets the scale to the length and the anchor (middle or bottom, after the mode) to the
        /// offset, each within its limits.
        /// </summary>
        public void SetScale(decimal offset, decimal length)
        {
            using (ISDB.BeginTransaction())
            {
                // The scale is set before the anchor, clamped to m_minScale..m_maxScale.
                ScaleCell.ValueDecimal = Clamp(length, m_minScale, m_maxScale);
                // In Mid mode the offset is written unclamped and left to the range of OffsetCell;
                // in any other mode the bottom is clamped to m_minBottom..m_maxBottom.
                if (Mode == OffsetMode.Mid)
                {
                    OffsetCell.ValueDecimal = offset;
                }
                else
                {
                    BottomOfGraphCell.ValueDecimal = Clamp(offset, m_minBottom, m_maxBottom);
                }
            }
        }

        public override void CreateChildren()
        {
            // The graph starts at the widest scale from the lowest bottom, anchored on the bottom,
            // which is the same state ResetScale returns to.
            m_cells = new OffsetScaleCells(ISDB, "npvScaleCells", m_maxScale, m_minBottom, OffsetMode.Beginning, m_numDigits);
            m_cells.ScaleCell.UpdateFunction = UpdateScale;
            // Until SetNumericDisplayAttributes runs, values show with no prefix and four
            // significant digits.
            m_cells.SetNumericDisplayAttributes(m_units, m_units, MetricPrefix.None, RoundMode.Significant, 4);
            AddChild(m_cells);

            // Starts at a tenth of the starting scale, so the two cells agree before any update
            // runs.
            m_perDiv = new NumericCell(ISDB, "perDiv", m_maxScale / 10, m_maxScale / 10);
            m_perDiv.UpdateFunction = UpdatePerDiv;
            AddChild(m_perDiv);

            // Action cells: each write fires, nothing is saved.
            m_autoScale = new BooleanCell(ISDB, "AutoScale", false, false);
            m_autoScale.AlwaysChanged = true;
            m_autoScale.Savable = false;
            m_autoScale.Touchable = false;
            m_autoScale.Defaultable = false;
            m_autoScale.UpdateFunction = UpdateAutoScale;
            // The cell depends on itself so that a write to it reaches UpdateAutoScale.
            m_autoScale.MakeDependentOn(m_autoScale);
            AddChild(m_autoScale);

            m_resetScale = new BooleanCell(ISDB, "ResetScale", false, false);
            m_resetScale.AlwaysChanged = true;
            m_resetScale.Savable = false;
            m_resetScale.Touchable = false;
            m_resetScale.Defaultable = false;
            m_resetScale.UpdateFunction = UpdateResetScale;
            m_resetScale.MakeDependentOn(m_resetScale);
            AddChild(m_resetScale);

            // The ranges need the children created above; the axis window comes last and is
            // anchored on the bottom, like the cells.
            InitRanges();
            m_yAxisWindow = new AxisWindow(BottomOfGraphCell, ScaleCell, OffsetMode.Beginning, m_resetScale);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            m_cells.ConnectDependencies();
            // Scale and per division depend on each other; UpdateScale and UpdatePerDiv break the
            // loop by checking which of the two was the input.
            m_cells.ScaleCell.MakeDependentOn(m_perDiv);
            m_perDiv.MakeDependentOn(m_cells.ScaleCell);
        }

        public override void Dispose()
        {
            // The axis window is not added as a child, so it is disposed here, after the base.
            base.Dispose();
            if (m_yAxisWindow != null)
            {
                m_yAxisWindow.Dispose();
            }
        }

        private void InitRanges()
        {
            // The top range is bottom plus scale at both ends, the offset range is bottom plus
            // half the scale, and per division is a tenth of the scale. Example: a bottom of
            // -100..100 and a scale of 1..200 give a top of -99..300, an offset of -99.5..200 and
            // a per division of 0.1..20.
            m_cells.ScaleCell.SetRangeDecimal(m_minScale, m_maxScale);
            m_cells.BeginningOfGraphCell.SetRangeDecimal(m_minBottom, m_maxBottom);
            m_cells.EndOfGraphCell.SetRangeDecimal(m_minBottom + m_minScale, m_maxBottom + m_maxScale);
            m_cells.OffsetCell.SetRangeDecimal(m_minBottom + m_minScale / 2, m_maxBottom + m_maxScale / 2);
            m_perDiv.SetRangeDecimal(m_minScale / 10, m_maxScale / 10);
        }

        private void UpdateScale(Cell _cell)
        {
            // Only a per-division value that came from input drives the scale: 5 per division
            // gives a scale of 50.
            if (ISDB.CellChangeReasonIncludes(m_perDiv, ChangeReason.Input))
            {
                m_cells.ScaleCell.ValueDecimal = m_perDiv.ValueDecimal * 10;
            }
        }

        private void UpdatePerDiv(Cell _cell)
        {
            // Any other change sets per division to a tenth of the scale, so a scale of 30 gives
            // 3. A per-division input is left as entered, and UpdateScale carries it to the scale.
            if (!ISDB.CellChangeReasonIncludes(m_perDiv, ChangeReason.Input))
            {
                m_perDiv.ValueDecimal = m_cells.ScaleCell.ValueDecimal / 10;
            }
        }

        private void UpdateAutoScale(Cell _cell)
        {
            float min, max;
            // Acts only when the change came from input, results are set, and GetYRange finds a
            // range.
            if (ISDB.CellChangeReasonIncludes(m_autoScale, ChangeReason.Input)
                && m_results != null && VerticalCells.GetYRange(m_results, m_resultParameters, out min, out max))
            {
                // A twentieth of the range spare above and below.
                decimal low = RSAMath.SafeConvert(min);
                decimal high = RSAMath.SafeConvert(max);
                // The span is the data range plus a tenth, but never below m_minScale. Example:
                // min -2 and max 8 give a span of 11 centred at 3, so the bottom is -2.5 and the
                // top 8.5, though SetScale may still clamp the bottom to m_minBottom. A flat trace
                // gets m_minScale.
                decimal span = Math.Max((high - low) * 1.1m, m_minScale);
                SetScale(Mode == OffsetMode.Mid ? (low + high) / 2 : (low + high) / 2 - span / 2, span);
            }
        }

        private void UpdateResetScale(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_resetScale, ChangeReason.Input))
            {
                // Returns to the same state SetRanges sets: the widest scale from the lowest
                // bottom, with the middle at half the scale in Mid mode.
                SetScale(Mode == OffsetMode.Mid ? m_minBottom + m_maxScale / 2 : m_minBottom, m_maxScale);
            }
        }

        private static decimal Clamp(decimal value, decimal min, decimal max)
        {
            // The upper bound is applied first, so if min exceeds max the result is min.
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
