using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The start (or stop) of an axis given as center and range: when the center or range
    /// changes, the start becomes center - range / 2 and the stop center + range / 2. A change
    /// started at the start or stop itself is left alone; the center and range follow it instead.
    /// </summary>
    public class StartStopCell : NumericCell
    {
        #region Private fields
        private bool m_isStart;
        private NumericCell m_center;
        private NumericCell m_range;
        private NumericCell m_other;
        private NumericCell m_dependee4;
        private NumericCell m_dependee5;
        #endregion

        #region Construction
        public StartStopCell(InstrumentStateDatabase db, bool start, string name, decimal initialValue, decimal defaultValue, int decimalDigits)
            : base(db, name, initialValue, defaultValue, decimalDigits)
        {
            m_isStart = start;
        }
        #endregion

        #region Public members
        /// <summary>
        /// Names the center and range cells, and the other end of the axis (the stop for a start
        /// cell). The last two are further cells to depend on; either may be null.
        /// </summary>
        public void SetDependees(NumericCell center, NumericCell range, NumericCell other, NumericCell dependee4, NumericCell dependee5)
        {
            m_center = center;
            m_range = range;
            m_other = other;
            m_dependee4 = dependee4;
            m_dependee5 = dependee5;
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            foreach (NumericCell cell in new NumericCell[] { m_center, m_range, m_other, m_dependee4, m_dependee5 })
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

            if (m_center == null || m_range == null)
            {
                return;
            }

            Cell initiator = ISDB.TransactionInitiator;
            if (initiator != null && (initiator == this || initiator == m_other))
            {
                return;
            }

            if (ISDB.CellChangeReasonIncludes(m_center, ChangeReason.ValueChanged) ||
                ISDB.CellChangeReasonIncludes(m_range, ChangeReason.ValueChanged))
            {
                decimal halfRange = m_range.ValueDecimal / 2;
                decimal center = m_center.ValueDecimal;
                InternalSetValue(m_isStart ? center - halfRange : center + halfRange);
            }
        }
        #endregion
    }
}
