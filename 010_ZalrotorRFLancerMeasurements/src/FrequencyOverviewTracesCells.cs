/*
 * Composite cell holding the frequency overview's single trace, the spectrogram. The trace is
 * built in the constructor as Trace1, active and enabled. It is exposed both as the one-element
 * Traces array and as SpectrogramTrace.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The one trace of the frequency overview: the spectrogram of the acquisition.
    /// </summary>
    public class FrequencyOverviewTracesCells : CompositeCell, IFrequencyOverviewTraces
    {
        private FrequencyOverviewTraceParameterCells m_spectrogramTrace;

        public FrequencyOverviewTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Because CreateChildren runs from the constructor, both accessors return the trace as
            // soon as the object exists.
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_spectrogramTrace = new FrequencyOverviewTraceParameterCells(ISDB, "spectrogramTrace", "Spectrogram", TraceSelection.Trace1, true, true);
            AddChild(m_spectrogramTrace);
        }

        public TraceCells[] Traces
        {
            // Each call builds a new one-element array, so changing the returned array does not
            // affect the cell.
            get { return new TraceCells[] { m_spectrogramTrace }; }
        }

        public IFrequencyOverviewTraceParameters SpectrogramTrace
        {
            get { return m_spectrogramTrace; }
        }
    }
}
