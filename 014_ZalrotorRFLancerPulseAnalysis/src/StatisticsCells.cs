/*
 * Pairs the statistics parameter cells and result cells under one name. The parameters are created
 * first so the result cells can be built with them, and the results are then linked back into the
 * parameters. Dispose releases both.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class StatisticsCells:IDisposable
    {
        StatisticsParameterCells m_paramCells = null;
        StatisticsResultCells m_resultCells = null;
        IRSASystem m_system;

        public StatisticsCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, string name, PulseMeasurement measurement)
        {
            m_system = sys;
            m_paramCells = new StatisticsParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
            m_resultCells = new StatisticsResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement, m_paramCells);
            // The back-link can only be made after both objects exist, because the result cells
            // need the parameter cells at construction.
            m_paramCells.ResultCells = m_resultCells;
        }

        public StatisticsParameterCells ParameterCells
        {
            get
            {
                return m_paramCells;
            }
        }

        public StatisticsResultCells ResultCells
        {
            get
            {
                return m_resultCells;
            }
        }

        // Clean up
        public void Dispose()
        {
            // Each member is null-checked separately, so one missing member does not stop the
            // other from being disposed.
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
