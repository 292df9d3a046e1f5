using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    /// <summary>
    /// Pairs the parameter cells of one spectrum measurement with the result cells built from
    /// them; both reach the spectrum cells shared by the analysis.
    /// </summary>
    public class SpectrumAnalyzerCells : IDisposable {
        private SpectrumAnalyzerParameterCells m_paramCells;
        private SpectrumAnalyzerResultCells m_resultCells;

        private IRSASystem m_system;

        public SpectrumAnalyzerCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, String name,
            MeasurementsSharedCells sharedCells) {
            m_system = sys;
            m_paramCells = new SpectrumAnalyzerParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, sharedCells);
            m_resultCells = new SpectrumAnalyzerResultCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, m_paramCells, sharedCells);
            // The result cells are given the parameter cells at construction; this sets the link
            // back, so each side can reach the other.
            m_paramCells.ResultCells = m_resultCells;
        }

        public SpectrumAnalyzerParameterCells ParameterCells { get { return m_paramCells; } }

        public SpectrumAnalyzerResultCells ResultCells { get { return m_resultCells; } }

        public void Dispose() {
            // Dispose anything involved in event handling
            if (m_paramCells != null) m_paramCells.Dispose();
            if (m_resultCells != null) m_resultCells.Dispose();
        }
    }
}
