/*
 * Creates and owns the paired parameter and result cell groups for one channel-power analysis
 * instance. The constructor picks the parameter variant from the name, builds the result cells
 * from those parameters and then gives the parameters a reference back to the results, so each
 * side can reach the other. Dispose releases both groups.
 */
using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public class ACPRCells : IDisposable
    {
        private ACPRParameterCells m_paramCells;
        private ACPRResultCells m_resultCells;
        private CellArchive m_cellArchive = new CellArchive ();
        private IRSASystem m_system;
        
        public ACPRCells (IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            m_system = sys;

            // Only the exact, case-sensitive name "acpr" gets the basic parameter set; any other
            // name gets the advanced one.
            if (name == "acpr")
            {
                m_paramCells = new BasicACPRParameterCells (sys.ISDB as InstrumentStateDatabase, name, analysis);
            }
            else
            {
                m_paramCells = new AdvancedACPRParameterCells (sys.ISDB as InstrumentStateDatabase, name, analysis);
            }

            m_resultCells = new ACPRResultCells (sys.ISDB as InstrumentStateDatabase, name, analysis, m_paramCells);
            // This back-link is set only after the result cells exist, because the result cells
            // are built from the parameter cells and so must be created second.
            m_paramCells.ResultCells = m_resultCells;
        }

        public ACPRParameterCells ParameterCells
        {
            get
            {
                return m_paramCells;
            }
        }

        public ACPRResultCells ResultCells
        {
            get
            {
                return m_resultCells;
            }
        }

        #region IDisposable Members

        public void Dispose ()
        {
            if (m_paramCells != null)
            {
                m_paramCells.Dispose ();
            }

            if (m_resultCells != null)
            {
                m_resultCells.Dispose ();
            }
        }

        #endregion
    }
}
