/*
 * Builds the parameter cells and result cells of one error vs time measurement from the system's
 * state database and owns them as a pair. Both are given the same measurement information, and
 * Dispose releases both, skipping either that is null.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Pairs the parameter and result holders of one error vs time measurement under the same name
    /// and disposes both together.
    /// </summary>
    public class ErrorVsTimeCells : IDisposable
    {
        private ErrorVsTimeParameterCells m_paramCells;
        private ErrorVsTimeResultCells m_resultCells;

        public ErrorVsTimeCells(IRSASystem sys, IAnalysis analysis, string name, IErrorVsTimeMeasurementInformation measurement, GPDigitalDemodMeasurement demodMeasurement)
        {
            // One cast of the system's database, shared by both holders.
            InstrumentStateDatabase db = sys.ISDB as InstrumentStateDatabase;
            m_paramCells = new ErrorVsTimeParameterCells(db, name, analysis, measurement);
            // Takes the parameter cells made on the line before, so the two constructions can't
            // swap order.
            m_resultCells = new ErrorVsTimeResultCells(db, name, analysis, measurement, demodMeasurement, m_paramCells);
        }

        public ErrorVsTimeParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public ErrorVsTimeResultCells ResultCells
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
