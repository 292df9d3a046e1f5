/*
 * Stores one TimeWindow in the instrument state database, reading and writing it inside implicit
 * transactions and signalling CellValue changes.
 */
using System;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
    public class TimeWindowCell : Cell, ITimeWindowResult
    {
        private TimeWindow m_value;

        public TimeWindowCell(InstrumentStateDatabase db, string name) : base(db, name)
        {
        }

        public TimeWindow Value
        {
            get
            {
                TimeWindow result;
                // Reads take the same implicit transaction that writes use.
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_value;
                }
                return result;
            }
            set
            {
                SetValue(value);
            }
        }

        private void SetValue(TimeWindow window)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // A window that compares equal under != is not stored and raises no change
                // notification.
                if (m_value != window)
                {
                    m_value = window;
                    Changed(ChangeReason.CellValue);
                }
            }
        }

        /// <summary>
        /// Handlers are registered with the base cell under ChangeReason.CellValue, the same reason
        /// SetValue raises.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.CellValue); }
            remove { removeEvent(value, ChangeReason.CellValue); }
        }
    }
}
