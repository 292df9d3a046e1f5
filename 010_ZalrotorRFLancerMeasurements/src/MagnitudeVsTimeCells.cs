/*
 * Builds the parameter cells of one amplitude versus time measurement and the result cells that
 * read them, both in the system's state database. It links the two both ways and disposes them
 * together.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    /// <summary>
    /// Pairs the parameter cells of one amplitude versus time measurement with the result cells
    /// built from them.
    /// </summary>
    public class MagnitudeVsTimeCells : IDisposable {
        private MagnitudeVsTimeParameterCells m_paramCells;
        private MagnitudeVsTimeResultCells m_resultCells;

        private IRSASystem m_system;

        public MagnitudeVsTimeCells(IRSASystem sys, IAnalysis analysis, String name, ISignalVsTimeMeasurementInformation measurement) {
            m_system = sys;
            // The parameter cells are created first because the result cells take them in their
            // constructor.
            m_paramCells = new MagnitudeVsTimeParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
            m_resultCells = new MagnitudeVsTimeResultCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, m_paramCells, measurement);
            // The back link can only be set once both objects exist.
            m_paramCells.ResultCells = m_resultCells;
        }

        public MagnitudeVsTimeParameterCells ParameterCells { get { return m_paramCells; } }

        public MagnitudeVsTimeResultCells ResultCells { get { return m_resultCells; } }

        /// <summary>
        /// The parameter cells are disposed before the result cells, and a null field is skipped.
        /// </summary>
        public void Dispose() {
            // Dispose anything involved in event handling
            if (m_paramCells != null) m_paramCells.Dispose();
            if (m_resultCells != null) m_resultCells.Dispose();
        }
    }
}
