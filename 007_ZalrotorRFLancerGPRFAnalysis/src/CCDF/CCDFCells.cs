/*
 * Builds the CCDF parameter cells and the result cells that read them, exposes both, and disposes
 * both together. Because the result cells take the parameter cells, the parameter cells must exist
 * first.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Owns the CCDF parameter and result cells and disposes both together.
    /// </summary>
    public class CCDFCells : IDisposable
    {
        private IRSASystem m_system;
        private CCDFParameterCells m_paramCells;
        private CCDFResultCells m_resultCells;

        public CCDFCells(IRSASystem system, InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            m_system = system;
            m_paramCells = new CCDFParameterCells(db, name, analysis);
            // This comes after the parameter cells because the result cells are given
            // m_paramCells; swapping the two lines would pass null.
            m_resultCells = new CCDFResultCells(db, name, analysis, m_paramCells);
        }

        public CCDFParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public CCDFResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        /// <summary>
        /// Disposes the parameter cells first, then the result cells; the system reference is only
        /// dropped, not disposed.
        /// </summary>
        public void Dispose()
        {
            if(m_paramCells != null)
                m_paramCells.Dispose();

            if(m_resultCells != null)
                m_resultCells.Dispose();
        }
    }
}
