using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Owns the parameter and result cells of one measurement, and disposes both.
    /// </summary>
    public class PhaseNoiseCells : IDisposable
    {
        PhaseNoiseParameterCells m_paramCells;
        PhaseNoiseResultCells m_resultCells;

        // creates instances of parameter cells and result cells
        public PhaseNoiseCells(InstrumentStateDatabase db, IAnalysis analysis, string name)
        {
            // create the parameter, control and result cells
            m_paramCells = new PhaseNoiseParameterCells(db, name, analysis);
            m_resultCells = new PhaseNoiseResultCells(db, name, analysis, m_paramCells);
            // pass results to param cells in case we need to invalidate
            m_paramCells.Results = m_resultCells;
        }

        // read-only access to the different types of measurement cells
        #region Access methods for measurement cells
        public PhaseNoiseParameterCells ParameterCells { get { return m_paramCells; } }
        public PhaseNoiseResultCells ResultCells { get { return m_resultCells; } }
        #endregion

        // dispose cells
        #region Dispose
        /// <summary>
        /// Implements the IDisposable dispose method.
        /// </summary>
        public void Dispose()
        {
            // ensure that cells are disposed
            if (m_paramCells != null)
                m_paramCells.Dispose();

            if (m_resultCells != null)
                m_resultCells.Dispose();
        }
        #endregion
    }
}
