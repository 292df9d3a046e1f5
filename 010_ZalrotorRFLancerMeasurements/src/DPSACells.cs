/*
 * Builds and owns the parameter and result cell groups for one DPSA analysis. The constructor
 * creates the parameter cells, then the result cells, which receive the parameter cells. It then
 * hands the result cells back to the parameter cells so each group can reach the other. Dispose
 * releases both groups.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This class provides organized access to the Cells that the DPSA needs.
    /// </summary>
    public class DPSACells : IDisposable
    {
        #region Fields

        private DPSAParameterCells m_paramCells;
        private DPSAResultCells m_resultCells;
        private IRSASystem m_system;
        private CellArchive m_cellArchive = new CellArchive();

        #endregion

        #region Constructors

        /// <summary>
        /// The order here is required. The result cells take the parameter cells as an argument,
        /// and the ResultCells setter on the parameter cells reads members of the result cells, so
        /// both objects must exist before the final assignment runs.
        /// </summary>
        public DPSACells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            m_system = sys;
            m_paramCells = new DPSAParameterCells(db, name, analysis);
            m_resultCells = new DPSAResultCells(db, name, analysis, m_paramCells);
            m_paramCells.ResultCells = m_resultCells;
        }

        #endregion

        #region Public Members

        #region Public Properties
        public DPSAParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public DPSAResultCells ResultCells
        {
            get { return m_resultCells; }
        }
        #endregion

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // Each group is checked separately, so a missing one does not stop the other from
            // being disposed.
            if (null != m_paramCells)
            {
                m_paramCells.Dispose();
            }
            if (null != m_resultCells)
            {
                m_resultCells.Dispose();
            }
        }

        #endregion
    }
}
