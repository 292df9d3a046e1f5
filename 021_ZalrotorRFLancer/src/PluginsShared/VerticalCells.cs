using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Vertical scale of a graph in linear units (phase, frequency, error percent...): bottom,
    /// top, scale and offset kept together by OffsetScaleCells, with auto scale and reset. Given
    /// only bottom and scale limits the bottom is the anchor; given offset limits as well the
    /// graph is centred on the offset. An auto scale asked for before any result has a valid
    /// point stays pending and is done when the results next change. The static helpers serve
    /// the power vertical cells too.
    /// </summary>
    public class VerticalCells : CompositeCell
    {
        private OffsetScaleCells m_cells;
        private BooleanCell m_autoScale;
        private BooleanCell m_resetScale;
        private AxisWindow m_yAxisWindow;
        private IWaveformResult[] m_results;
        private ITraceParameters[] m_resultParameters;
        private bool m_pendingAutoScale;

        private OffsetMode m_constraint;
        private OffsetMode m_axisMode;
        private UnitsType m_units;
        private int m_numDigits;
        private decimal m_minBottom, m_maxBottom, m_minScale, m_maxScale;
        private decimal m_minTop, m_maxTop, m_minOffset, m_maxOffset;

        /// <summary>
        /// Bottom anchored: the bottom of graph is the vertical offset.
        /// </summary>
        public VerticalCells(InstrumentStateDatabase db, decimal minBottom, decimal maxBottom,
            decimal minScale, decimal maxScale, UnitsType units, OffsetMode axisMode)
            : base(db, "vertParams")
        {
            m_constraint = OffsetMode.Beginning;
            Initialize(minBottom, maxBottom, minScale, maxScale, minBottom + minScale, maxBottom + maxScale,
                minBottom + minScale / 2, maxBottom + maxScale / 2, units, axisMode, int.MaxValue);
        }

        /// <summary>
        /// Centred on the offset, each of bottom, scale, top and offset with its own limits.
        /// </summary>
        public VerticalCells(InstrumentStateDatabase db, decimal minBottom, decimal maxBottom,
            decimal minScale, decimal maxScale, decimal minTop, decimal maxTop,
            decimal minOffset, decimal maxOffset, UnitsType units, OffsetMode axisMode, int numDigits)
            : base(db, "vertParams")
        {
            m_constraint = OffsetMode.Mid;
            Initialize(minBottom, maxBottom, minScale, maxScale, minTop, maxTop, minOffset, maxOffset,
                units, axisMode, numDigits);
        }

        /// <summary>
        /// The results that auto scale fits; the cell follows their changes while an auto scale
        /// is pending.
        /// </summary>
        public IWaveformResult[] Results
        {
            set
            {
                if (m_results != null)
                {
                    foreach (IWaveformResult result in m_results)
                    {
                        if (result is Cell)
                        {
                            RemoveDependencyOn((Cell)result);
                        }
                    }
                }
                m_results = value;
                if (m_results != null)
                {
                    foreach (IWaveformResult result in m_results)
                    {
                        if (result is Cell)
                        {
                            MakeDependentOn((Cell)result);
                        }
                    }
                }
            }
        }

        public ITraceParameters[] ResultParameters
        {
            set { m_resultParameters = value; }
        }

        public NumericCell TopOfGraphCell
        {
            get { return m_cells.EndOfGraphCell; }
        }

        public NumericCell BottomOfGraphCell
        {
            get { return m_cells.BeginningOfGraphCell; }
        }

        public NumericCell ScaleCell
        {
            get { return m_cells.ScaleCell; }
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

        /// <summary>
        /// Drops an auto scale still waiting for results, so restored scale values stay.
        /// </summary>
        public void RemovePendingAutoscale()
        {
            m_pendingAutoScale = false;
        }

        public override void CreateChildren()
        {
            decimal defaultScale = m_maxScale;
            decimal defaultOffset = m_constraint == OffsetMode.Mid
                ? Clamp(0, m_minOffset, m_maxOffset) : Clamp(0, m_minBottom, m_maxBottom);
            m_cells = new OffsetScaleCells(ISDB, "vScaleCells", defaultScale, defaultOffset, m_constraint, m_numDigits);
            m_cells.SetNumericDisplayAttributes(m_units, m_units, MetricPrefix.Auto, RoundMode.Significant, 4);
            m_cells.ScaleCell.SetRangeDecimal(m_minScale, m_maxScale);
            m_cells.BeginningOfGraphCell.SetRangeDecimal(m_minBottom, m_maxBottom);
            m_cells.EndOfGraphCell.SetRangeDecimal(Math.Min(m_minTop, m_maxTop), Math.Max(m_minTop, m_maxTop));
            m_cells.OffsetCell.SetRangeDecimal(m_minOffset, m_maxOffset);
            m_cells.BeginningOfGraphCell.ValueDecimal = defaultOffset;
            m_cells.EndOfGraphCell.ValueDecimal = defaultOffset + defaultScale;
            AddChild(m_cells);

            // Action cells like the power vertical cells': each write fires, nothing is saved.
            m_autoScale = new BooleanCell(ISDB, "AutoScale", false, false);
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
            m_resetScale.Defaultable = false;
            m_resetScale.UpdateFunction = UpdateResetScale;
            m_resetScale.MakeDependentOn(m_resetScale);
            AddChild(m_resetScale);

            NumericCell windowOffset = m_constraint == OffsetMode.Mid ? OffsetCell : BottomOfGraphCell;
            m_yAxisWindow = new AxisWindow(windowOffset, ScaleCell, m_axisMode, m_resetScale);
        }

        /// <summary>
        /// Does a pending auto scale once a result has changed.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (m_pendingAutoScale && m_results != null)
            {
                foreach (IWaveformResult result in m_results)
                {
                    if (result is Cell && ISDB.CellChangeReasonIncludes((Cell)result, ChangeReason.ValueChanged))
                    {
                        DoAutoScale();
                        break;
                    }
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            if (m_yAxisWindow != null)
            {
                m_yAxisWindow.Dispose();
            }
        }

        private void Initialize(decimal minBottom, decimal maxBottom, decimal minScale, decimal maxScale,
            decimal minTop, decimal maxTop, decimal minOffset, decimal maxOffset,
            UnitsType units, OffsetMode axisMode, int numDigits)
        {
            m_minBottom = minBottom;
            m_maxBottom = maxBottom;
            m_minScale = minScale;
            m_maxScale = maxScale;
            m_minTop = minTop;
            m_maxTop = maxTop;
            m_minOffset = minOffset;
            m_maxOffset = maxOffset;
            m_units = units;
            m_axisMode = axisMode;
            m_numDigits = numDigits;
            ConstraintPriority = NotifyPriority.Fallback + 50;
            ChildrenInheritSaveSubsetMembership = true;
            using (ISDB.BeginTransaction())
            {
                CreateChildren();
                CreateDependencies();
            }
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
                m_pendingAutoScale = false;
                SetScale(m_cells.ScaleCell.DefaultValueDecimal,
                    m_constraint == OffsetMode.Mid ? m_cells.OffsetCell.DefaultValueDecimal
                        : m_cells.BeginningOfGraphCell.DefaultValueDecimal);
            }
        }

        /// <summary>
        /// Fits the graph to the shown traces with a twentieth of the range spare above and
        /// below; without a valid point the auto scale waits for the results.
        /// </summary>
        private void DoAutoScale()
        {
            float min, max;
            if (m_results == null || !GetYRange(m_results, m_resultParameters, out min, out max))
            {
                m_pendingAutoScale = true;
                return;
            }
            m_pendingAutoScale = false;

            decimal low = RSAMath.SafeConvert(min);
            decimal high = RSAMath.SafeConvert(max);
            decimal span = (high - low) * 1.1m;
            if (span <= 0)
            {
                span = Math.Max(Math.Abs(high) * 0.2m, m_minScale);
            }
            span = Clamp(span, m_minScale, m_maxScale);
            decimal middle = (low + high) / 2;
            SetScale(span, m_constraint == OffsetMode.Mid ? middle : middle - span / 2);
        }

        /// <summary>
        /// Sets the scale, then the anchor (offset or bottom); the other edges follow.
        /// </summary>
        private void SetScale(decimal scale, decimal anchor)
        {
            m_cells.ScaleCell.ValueDecimal = Clamp(scale, m_minScale, m_maxScale);
            if (m_constraint == OffsetMode.Mid)
            {
                m_cells.OffsetCell.ValueDecimal = Clamp(anchor, m_minOffset, m_maxOffset);
            }
            else
            {
                m_cells.BeginningOfGraphCell.ValueDecimal = Clamp(anchor, m_minBottom, m_maxBottom);
            }
        }

        private static decimal Clamp(decimal value, decimal min, decimal max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        /// <summary>
        /// The smallest and largest valid Y over the enabled traces; a trace whose parameters are
        /// missing counts as enabled. False when no trace has a valid point.
        /// </summary>
        public static bool GetYRange(IWaveformResult[] results, ITraceParameters[] parameters, out float min, out float max)
        {
            bool found = false;
            min = float.MaxValue;
            max = float.MinValue;

            for (int i = 0; i < results.Length; i++)
            {
                IWaveformResult result = results[i];
                ITraceParameters trace = (parameters != null && i < parameters.Length) ? parameters[i] : null;
                if (result == null || (trace != null && !trace.Enable.Value))
                {
                    continue;
                }

                IWaveform waveform = result.GetValue();
                if (waveform == null)
                {
                    continue;
                }

                for (int p = 0; p < waveform.Count; p++)
                {
                    WaveformPoint point = waveform[p];
                    if (IsValid(point.yMaximum))
                    {
                        max = Math.Max(max, point.yMaximum);
                        min = Math.Min(min, point.yMaximum);
                        found = true;
                    }
                    if (IsValid(point.yMinimum))
                    {
                        min = Math.Min(min, point.yMinimum);
                        found = true;
                    }
                }
            }

            if (!found)
            {
                min = 0.0f;
                max = 0.0f;
            }
            return found;
        }

        /// <summary>
        /// Log scale: the top of graph is the largest value rounded up to a whole division, so the
        /// peak stays on screen (max -23.4 at 10 dB/div gives -20). fitDbPerDiv first sets dB/div
        /// to the smallest whole dB (at least 1) that holds the range in the ten divisions below
        /// that top (-10 ... -16 gives 1 dB/div, top -10), at most the cell's maximum; fitRange
        /// widens dB/div until the whole range (ten divisions) fits below the top.
        /// </summary>
        public static void SetAutoScaleAndOffset(float min, float max, NumericCell dBperDiv, OffsetScaleCells cells,
            bool fitDbPerDiv, bool fitRange)
        {
            if (fitDbPerDiv)
            {
                double fit = Math.Max(1, Math.Ceiling((max - min) / 10.0));
                while (fit < dBperDiv.Maximum && Math.Ceiling(max / fit) * fit - min > 10 * fit)
                    fit++;
                dBperDiv.Value = Math.Min(fit, dBperDiv.Maximum);
            }

            double division = dBperDiv.Value;
            if (division <= 0)
            {
                return;
            }

            double top = Math.Ceiling(max / division) * division;
            if (fitRange && top - min > 10 * division)
            {
                dBperDiv.Value = Math.Ceiling((top - min) / 10);
                division = dBperDiv.Value;
                top = Math.Ceiling(max / division) * division;
            }

            cells.EndOfGraphCell.Value = top;
        }

        private static bool IsValid(float value)
        {
            return value != WaveformPoint.InvalidValue && !float.IsNaN(value);
        }
    }
}
