/*
 * Creates the time-overview parameter cells and result cells and links them in both directions.
 * The result cells receive the parameter cells when they are constructed, and the parameter cells
 * are then given the result cells. Both sets are created in the database taken from the system,
 * not the db argument. Dispose releases both sets.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    public class TimeOverviewCells : IDisposable {
        private TimeOverviewParameterCells m_paramCells;
        private TimeOverviewResultCells m_resultCells;

        private IRSASystem m_system;
        private CellArchive m_cellArchive = new CellArchive();

        public TimeOverviewCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, String name) {
            m_system = sys;
            m_paramCells = new TimeOverviewParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis);
            m_resultCells = new TimeOverviewResultCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, m_paramCells);
            // This back-link can be set only after the result cells exist, which is why it follows
            // their construction.
            m_paramCells.ResultCells = m_resultCells;
        }

        public TimeOverviewParameterCells ParameterCells { get { return m_paramCells; } }

        public TimeOverviewResultCells ResultCells { get { return m_resultCells; } }

        public void Dispose() {
            // Dispose anything involved in event handling
            if (m_paramCells != null) m_paramCells.Dispose();
            if (m_resultCells != null) m_resultCells.Dispose();
        }
    }
}
