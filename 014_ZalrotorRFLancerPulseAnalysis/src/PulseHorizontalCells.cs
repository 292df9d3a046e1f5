/*
 * Builds a horizontal axis for a pulse trace out of a start cell, a range cell and a
 * HorizontalScaleCells group whose offset and scale the user edits. CreateChildren wires the start
 * and range cells into the scale group as its inputs, so a new full scale written by SetFullScale
 * can reset the visible scale. CreateDependencies then makes the offset follow the scale and, when
 * a min and max were given, limits the range cell. The range cell is either created here or
 * supplied by the caller, who then keeps its limits and links.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    using System;
    using Zalrotor.RF.Lancer.PluginsShared;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;


    public class PulseHorizontalCells : CompositeCell
    {
        private NumericCell m_startCell;
        private NumericCell m_rangeCell;
        private HorizontalScaleCells m_scaleCells;

        /// <summary>
        /// A value of -1 in either bound means no range is applied to the range cell; the
        /// constructor that takes a range cell leaves both at -1.
        /// </summary>
        private decimal m_minScale = -1;
        private decimal m_maxScale = -1;
        private int m_numDecimalDigits = int.MaxValue - 1;
        private UnitsType m_units = UnitsType.Hz;


        public PulseHorizontalCells(InstrumentStateDatabase db, string name, decimal minScale, decimal maxScale, UnitsType units, int numDecimalDigit)
            : base(db, name)
        {
            m_minScale = minScale;
            m_maxScale = maxScale;
            m_units = units;
            m_numDecimalDigits = numDecimalDigit;
            CreateChildren();
        }

        /// <summary>
        /// The supplied range cell is used as is, so CreateChildren adds no range child of its own.
        /// </summary>
        public PulseHorizontalCells(InstrumentStateDatabase db, string name, NumericCell rangeCell, UnitsType units, int numDecimalDigit)
            : base(db, name)
        {
            m_rangeCell = rangeCell;
            m_units = units;
            m_numDecimalDigits = numDecimalDigit;
            CreateChildren();
        }

        public NumericCell OffsetCell
        {
            get { return m_scaleCells.OffsetCell; }
        }

        public NumericCell ScaleCell
        {
            get { return m_scaleCells.ScaleCell; }
        }

        public BooleanCell ResetScaleCell
        {
            get { return m_scaleCells.ResetScaleCell; }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get { return m_scaleCells.HorizontalAxisWindow; }
        }

        /// <summary>
        /// The getter reads only the offset cell; the setter writes the offset and scale cells
        /// together so they stay in the same mode.
        /// </summary>
        public bool IntegerMode
        {
            get
            {
                return m_scaleCells.OffsetCell.IntegerMode;
            }
            set
            {
                m_scaleCells.OffsetCell.IntegerMode = value;
                m_scaleCells.ScaleCell.IntegerMode = value;
            }
        }

        /// <summary>
        /// A negative range skips the whole update, start included. The range maximum is raised
        /// before the value is written so the new range fits its limit; for start 0 and range
        /// 0.001, both the maximum and the value become 0.001. MakeCurrentDefault then makes these
        /// values what a reset returns to.
        /// </summary>
        public void SetFullScale(decimal start, decimal range, bool setRange)
        {
            if (range >= 0)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_startCell.SetValueDecimal(start);
                    if (setRange)
                    {
                        m_rangeCell.MaximumDecimal = range;
                        m_rangeCell.SetValueDecimal(range);
                    }
                    m_startCell.MakeCurrentDefault();
                    if (setRange)
                        m_rangeCell.MakeCurrentDefault();
                }
            }
        }

        public void SetFullScale(decimal start, decimal range, decimal origin, bool setRange)
        {
            if (range >= 0)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_startCell.SetValueDecimal(start);
                    if (setRange)
                    {
                        m_rangeCell.MaximumDecimal = range;
                        m_rangeCell.SetValueDecimal(range);
                    }

                    m_startCell.MakeCurrentDefault();
                    if (setRange)
                        m_rangeCell.MakeCurrentDefault();
                }
            }
        }

        /// <summary>
        /// Both values are written in one implicit transaction, so dependents see offset and scale
        /// change together.
        /// </summary>
        public void SetScale(decimal offset, decimal length)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_scaleCells.OffsetCell.SetValueDecimal(offset);
                m_scaleCells.ScaleCell.SetValueDecimal(length);
            }
        }

        public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            m_scaleCells.OffsetCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
            m_scaleCells.ScaleCell.SetNumericDisplayAttributes(units, prefix, mode, digits);
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // The start cell gets one more decimal digit than the range cell.
            m_startCell = new NumericCell(ISDB, Name + "Offset", 0, 0, m_numDecimalDigits + 1);
            AddChild(m_startCell);

            if (m_rangeCell == null)
            {
                m_rangeCell = new NumericCell(ISDB, Name + "Range", 0, 0, m_numDecimalDigits);
                AddChild(m_rangeCell);
            }

            m_scaleCells = new HorizontalScaleCells(ISDB, Name + "HScale", m_numDecimalDigits, m_units);

            // The start and range cells become the inputs of the scale group, with their current
            // defaults as the initial span.
            m_scaleCells.InitializeStart(m_startCell, m_rangeCell, m_startCell.DefaultValueDecimal, m_rangeCell.DefaultValueDecimal, false);
            m_scaleCells.OffsetCell.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateOffset);
            // Only the scale, not the offset, is reset when the inputs change.
            m_scaleCells.ResetScaleOnInputsChanged = true;
            m_scaleCells.ResetScaleAndOffsetOnInputsChanged = false;
            AddChild(m_scaleCells);
            // Offset and scale show with a pico prefix and three significant digits until
            // SetNumericDisplayAttributes replaces this.
            m_scaleCells.OffsetCell.SetDisplayAttributes(new DisplayAttributes(string.Empty, "Offset", m_units, MetricPrefix.p, RoundMode.Significant, 3));
            m_scaleCells.ScaleCell.SetDisplayAttributes(new DisplayAttributes(string.Empty, "Scale", m_units, MetricPrefix.p, RoundMode.Significant, 3));
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            m_scaleCells.OffsetCell.MakeDependentOn(m_scaleCells.ScaleCell);
            // The limits are applied only when both bounds were given, which happens only through
            // the first constructor.
            if (m_minScale != -1 && m_maxScale != -1)
                m_rangeCell.SetRangeDecimal(m_minScale, m_maxScale);
        }

        public override void Update()
        {
            base.Update();
        }

        private void UpdateOffset(Cell _cell)
        {
        }
    }
}
