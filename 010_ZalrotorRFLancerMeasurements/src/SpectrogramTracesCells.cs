/*
 * Holds the single spectrum trace of the spectrogram as a child cell in the instrument state
 * database. The constructor stores the spectrogram parameters before CreateChildren builds the
 * trace from them. The properties then expose that trace as a one-item array, by its own type, and
 * through its detector.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The one trace of the spectrogram: the spectrum from which each spectrogram line is made.
    /// </summary>
    public class SpectrogramTracesCells : CompositeCell, ISpectrogramTraces
    {
        public const string TraceFileExtension = "Spectrogram";

        private ISpectrogramParameters m_parameters;
        private SpectrogramTraceParametersCells m_trace;

        public SpectrogramTracesCells(InstrumentStateDatabase db, string name, ISpectrogramParameters parameters)
            : base(db, name)
        {
            // Set before CreateChildren, which passes these parameters into the trace cell.
            m_parameters = parameters;
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The only trace, on Trace1, made active and enabled from the start.
            m_trace = new SpectrogramTraceParametersCells(ISDB, "trace", "Spectrogram", m_parameters, TraceSelection.Trace1, true, true);
            AddChild(m_trace);
        }

        public TraceCells[] Traces
        {
            // One-element array, rebuilt on each call.
            get { return new TraceCells[] { m_trace }; }
        }

        public SpectrogramTraceParametersCells Trace { get { return m_trace; } }

        ISpectrogramTraceParameters ISpectrogramTraces.Trace { get { return m_trace; } }

        /// <summary>
        /// The detector of the trace; CISPRDetectorUsage picks the CISPR ones.
        /// </summary>
        public TraceDetection[] CISPRDetectorsInUse
        {
            // Reads the detector's current value each time, so the array follows later changes to
            // it.
            get { return new TraceDetection[] { m_trace.Detection.Value }; }
        }

        public bool FastFrameSupported
        {
            // Write-only; it forwards the value to the trace cell, which keeps it.
            set { m_trace.FastFrameSupported = value; }
        }
    }
}
