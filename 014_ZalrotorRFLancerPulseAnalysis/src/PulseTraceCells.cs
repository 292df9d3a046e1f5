/*
 * Builds the parameter cells first, because the result cells take them in their constructor, then
 * gives the parameter cells the result cells so that each holds the other. Both sets of cells get
 * the same name, analysis and measurement, and Dispose releases the parameter cells before the
 * result cells.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Pairs the pulse trace parameter and result cells for one pulse measurement and disposes
    /// both together.
    /// </summary>
    public class PulseTraceCells : IDisposable
    {
        PulseTraceParameterCells m_paramCells = null;
        PulseTraceResultCells m_resultCells = null;

        public PulseTraceCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, PulseMeasurement measurement)
        {
            m_paramCells = new PulseTraceParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
            m_resultCells = new PulseTraceResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement, m_paramCells);
            // This back link can only be set once both objects exist, which closes the two-way
            // reference between parameters and results.
            m_paramCells.ResultCells = m_resultCells;
        }

        public PulseTraceParameterCells ParameterCells
        {
            get
            {
                return m_paramCells;
            }
        }

        public PulseTraceResultCells ResultCells
        {
            get
            {
                return m_resultCells;
            }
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
