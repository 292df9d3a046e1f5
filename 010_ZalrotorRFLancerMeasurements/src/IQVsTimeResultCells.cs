/*
 * Exposes the in-phase and quadrature waveforms of a signal-vs-time result set by reusing the
 * first two trace cells built by SignalVsTimeResultCells. It adds no cells or initialization of
 * its own, and QTrace is null when the parameters hold fewer than two traces.
 */
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
namespace Zalrotor.RF.Lancer.Measurements
{
    public class IQVsTimeResultCells : SignalVsTimeResultCells, IIQVsTimeResults
    {
        public IQVsTimeResultCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis, IQVsTimeParameterCells paramCells, ISignalVsTimeMeasurementInformation measInfo)
            : base(db, name, analysis, paramCells, measInfo)
        {

        }
        public IWaveformResult ITrace
        {
            get
            {
                return m_trace;
            }
        }
        public IWaveformResult QTrace
        {
            get
            {
                return m_trace2;
            }
        }
    }
}
