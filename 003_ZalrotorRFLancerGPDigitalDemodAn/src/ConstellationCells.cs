/*
 * Builds the constellation measurement's parameter cells and result cells from the system's state
 * database under one name and owns them as a pair. Callers reach each through its property, and
 * Dispose releases both, skipping either that is null.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Pairs the constellation parameter and result holders under the same name and disposes both
    /// together.
    /// </summary>
    public class ConstellationCells : IDisposable
    {
        private ConstellationParameterCells m_paramCells;
        private ConstellationResultCells m_resultCells;

        public ConstellationCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, GPDigitalDemodMeasurement measurement)
        {
            m_paramCells = new ConstellationParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis);
            // The result cells are given the parameter cells made on the line before, so these two
            // statements can't swap order.
            m_resultCells = new ConstellationResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement, m_paramCells);
        }

        public ConstellationParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public ConstellationResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        public void Dispose()
        {
            if (m_paramCells != null)
            {
                m_paramCells.Dispose();
            }
            if (m_resultCells != null)
            {
                m_resultCells.Dispose();
            }
        }
    }
}
