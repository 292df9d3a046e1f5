/*
 * Bundles the OBW parameter and result cells for one named analysis, creating the parameter cells
 * first because the result cells are given them, and disposes both together.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    public class OBWCells : IDisposable
    {
        private OBWParameterCells m_paramCells;
        private OBWResultCells m_resultCells;

        public OBWCells(InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            m_paramCells = new OBWParameterCells(db, name, analysis);
            m_resultCells = new OBWResultCells(db, name, analysis, m_paramCells);
        }

        public OBWParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public OBWResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        public void Dispose()
        {
            // Each field is null-checked before disposal, so Dispose tolerates a field that was
            // never assigned.
            if(m_paramCells != null)
                m_paramCells.Dispose();

            if(m_resultCells != null)
                m_resultCells.Dispose();
        }
    }
}
