using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The center (or the range) of an axis given as center and range. When the user sets the
    /// start or stop of the axis, the center becomes their middle and the range their distance.
    /// A center cell's increment follows the step size cell unless tracking is on; a range cell's
    /// maximum can follow the span of the center cell's limits. With auto rounding the value is
    /// rounded to a thousandth of the quantized range whenever that changes.
    /// </summary>
    public class CenterRangeCell : NumericCell
    {
        #region Private fields
        private bool m_isCenter;
        private bool m_rangeMaxTrackCenterRange;
        private bool m_enableTracking = true;
        private bool m_autoRounding;
        private IncrPolicy m_trackingPolicy;
        private NumericCell m_center;
        private NumericCell m_start;
        private NumericCell m_stop;
        private NumericCell m_range;
        private NumericCell m_quantizedRange;
        private NumericCell m_stepSize;
        #endregion

        #region Construction
        public CenterRangeCell(InstrumentStateDatabase db, bool center, string name, decimal initialValue, decimal defaultValue, int decimalDigits)
            : this(db, center, name, initialValue, defaultValue, false, decimalDigits)
        {
        }

        public CenterRangeCell(InstrumentStateDatabase db, bool center, string name, decimal initialValue, decimal defaultValue,
            bool rangeMaxTrackCenterRange, int decimalDigits)
            : base(db, name, initialValue, defaultValue, decimalDigits)
        {
            m_isCenter = center;
            m_rangeMaxTrackCenterRange = rangeMaxTrackCenterRange;
        }
        #endregion

        #region Public members
        /// <summary>
        /// True (the default) lets the center's increment keep its own policy; false makes it step
        /// by the step size cell's value.
        /// </summary>
        public bool EnableTracking
        {
            get { return m_enableTracking; }
            set
            {
                if (m_enableTracking != value)
                {
                    m_enableTracking = value;
                    using (ISDB.BeginImplicitTransaction())
                    {
                        UpdateIncrement();
                    }
                }
            }
        }

        /// <summary>
        /// Names the cells this one is computed from; any of them may be null.
        /// </summary>
        public void SetDependees(NumericCell center, NumericCell start, NumericCell stop, NumericCell range,
            NumericCell quantizedRange, NumericCell stepSize)
        {
            SetDependees(center, start, stop, range, quantizedRange, stepSize, false);
        }

        public void SetDependees(NumericCell center, NumericCell start, NumericCell stop, NumericCell range,
            NumericCell quantizedRange, NumericCell stepSize, bool autoRounding)
        {
            m_center = center;
            m_start = start;
            m_stop = stop;
            m_range = range;
            m_quantizedRange = quantizedRange;
            m_stepSize = stepSize;
            m_autoRounding = autoRounding;
            m_trackingPolicy = GetIncrementPolicy(IncrementPolicySet.CurrentIncrementPolicy);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            foreach (NumericCell cell in new NumericCell[] { m_center, m_start, m_stop, m_range, m_quantizedRange, m_stepSize })
            {
                if (cell != null)
                {
                    MakeDependentOn(cell);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            Cell initiator = ISDB.TransactionInitiator;
            bool startStopSet = (initiator != null) && (initiator == m_start || initiator == m_stop);
            if (startStopSet && m_start != null && m_stop != null &&
                (ISDB.CellChangeReasonIncludes(m_start, ChangeReason.ValueChanged) ||
                 ISDB.CellChangeReasonIncludes(m_stop, ChangeReason.ValueChanged)))
            {
                decimal start = m_start.ValueDecimal;
                decimal stop = m_stop.ValueDecimal;
                InternalSetValue(m_isCenter ? (start + stop) / 2 : stop - start);
            }

            if (!m_isCenter && m_rangeMaxTrackCenterRange && m_center != null && m_center != this &&
                ISDB.CellChangeReasonIncludes(m_center, ChangeReason.RangeChanged))
            {
                decimal centerMin, centerMax;
                m_center.GetRangeDecimal(out centerMin, out centerMax);
                if (centerMax > centerMin && MaximumDecimal != centerMax - centerMin)
                {
                    SetMaximumDecimal(centerMax - centerMin);
                }
            }

            if (m_isCenter && m_stepSize != null && ISDB.CellChangeReasonIncludes(m_stepSize, ChangeReason.ValueChanged))
            {
                UpdateIncrement();
            }

            if (m_autoRounding && m_quantizedRange != null &&
                ISDB.CellChangeReasonIncludes(m_quantizedRange, ChangeReason.ValueChanged))
            {
                decimal resolution = Resolution(m_quantizedRange.ValueDecimal);
                if (resolution > 0)
                {
                    InternalSetValue(Math.Round(ValueDecimal / resolution) * resolution);
                }
            }
        }
        #endregion

        #region Private methods
        private void UpdateIncrement()
        {
            if (!m_isCenter || m_stepSize == null)
            {
                return;
            }

            if (m_enableTracking)
            {
                SetIncrementPolicy(IncrementPolicySet.CurrentIncrementPolicy, m_trackingPolicy);
            }
            else if (m_stepSize.ValueDecimal > 0)
            {
                SetIncrementPolicy(IncrementPolicySet.CurrentIncrementPolicy, IncrPolicy.Fixed);
                SetIncrementSizeDecimal(IncrementPolicySet.CurrentIncrementPolicy, m_stepSize.ValueDecimal);
            }
        }

        /// <summary>
        /// The power of ten at or below a thousandth of the range: 0.01 for a range of 20.
        /// </summary>
        private static decimal Resolution(decimal range)
        {
            if (range <= 0)
            {
                return 0;
            }
            return (decimal)Math.Pow(10, Math.Floor(Math.Log10((double)range / 1000)));
        }
        #endregion
    }
}
