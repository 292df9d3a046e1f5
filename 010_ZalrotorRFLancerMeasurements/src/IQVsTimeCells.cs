using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    /// <summary>
    /// Pairs the parameter cells of one IQ versus time measurement with the result cells built from
    /// them.
    /// </summary>
    public class IQVsTimeCells : IDisposable {
        private IQVsTimeParameterCells m_paramCells;
        private IQVsTimeResultCells m_resultCells;

        private IRSASystem m_system;

        public IQVsTimeCells(IRSASystem sys, IAnalysis analysis, String name, ISignalVsTimeMeasurementInformation measurement) {
            m_system = sys;
            m_paramCells = new IQVsTimeParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
            m_resultCells = new IQVsTimeResultCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, m_paramCells, measurement);
            // The result cells are given the parameter cells at construction; this sets the link
            // back, so each side can reach the other.
            m_paramCells.ResultCells = m_resultCells;
        }

        public IQVsTimeParameterCells ParameterCells { get { return m_paramCells; } }

        public IQVsTimeResultCells ResultCells { get { return m_resultCells; } }

        public void Dispose() {
            // Dispose anything involved in event handling
            if (m_paramCells != null) m_paramCells.Dispose();
            if (m_resultCells != null) m_resultCells.Dispose();
        }
    }
}
