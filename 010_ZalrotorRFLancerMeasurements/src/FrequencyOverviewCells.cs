/*
 * Owns the parameter and result cell sets for one named Frequency Overview measurement and
 * disposes both together. Both are built from the system's instrument state database. The result
 * cells receive the parameter cells at construction, so the parameter set has to be created first.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Creates and supports the cells used to save and recall state data for 
    /// the Frequency Overview measurement.
    /// </summary>
    public class FrequencyOverviewCells : IDisposable
    {
        public FrequencyOverviewCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            m_system = sys;
            m_paramCells = new FrequencyOverviewParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis);
            m_resultCells = new FrequencyOverviewResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, m_paramCells);
        }

        /// <summary>
        /// Returns the reference created in the constructor, so every caller shares the same
        /// parameter cells.
        /// </summary>
        public FrequencyOverviewParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public FrequencyOverviewResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Each set is disposed only if it exists: parameter cells first, then result cells.
            if (m_paramCells != null)
            {
                m_paramCells.Dispose();
            }

            if (m_resultCells != null)
            {
                m_resultCells.Dispose();
            }
        }

        #endregion

        private FrequencyOverviewParameterCells m_paramCells;
        private FrequencyOverviewResultCells m_resultCells;
        private IRSASystem m_system;
        private CellArchive m_cellArchive = new CellArchive();
    }
}
