using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The traces of the spectrum: three processed traces, the math trace (Trace4) made from two
    /// of them, and the spectrogram's selected line (Trace5), which the spectrum and spectrogram
    /// of one analysis share, as they share the number of trace points.
    /// </summary>
    public class SpectrumAnalyzerTracesCells : CompositeCell, ISpectrumAnalyzerTraces
    {
        public const string TraceFileExtension = "Specan";
        public const string MathTraceFileExtension = "SpecanMath";

        private ISpectrumAnalyzerParameters m_parameters;
        private MeasurementsSharedCells m_sharedCells;
        private SpectrumAnalyzerTraceParametersCells m_trace1;
        private SpectrumAnalyzerTraceParametersCells m_trace2;
        private SpectrumAnalyzerTraceParametersCells m_trace3;
        private MathTraceCells m_trace4;

        public SpectrumAnalyzerTracesCells(InstrumentStateDatabase db, string name, ISpectrumAnalyzerParameters parameters,
            MeasurementsSharedCells sharedCells)
            : base(db, name)
        {
            m_parameters = parameters;
            m_sharedCells = sharedCells;
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Only Trace1 is shown at first.
            m_trace1 = new SpectrumAnalyzerTraceParametersCells(ISDB, "trace1", "Trace 1", TraceSelection.Trace1, true, true);
            AddChild(m_trace1);
            m_trace2 = new SpectrumAnalyzerTraceParametersCells(ISDB, "trace2", "Trace 2", TraceSelection.Trace2, false, false);
            AddChild(m_trace2);
            m_trace3 = new SpectrumAnalyzerTraceParametersCells(ISDB, "trace3", "Trace 3", TraceSelection.Trace3, false, false);
            AddChild(m_trace3);
            m_trace4 = new MathTraceCells(ISDB, "trace4", "Math", TraceSelection.Trace4, MathTraceFileExtension, false, false,
                new TraceSelection[] { TraceSelection.Trace1, TraceSelection.Trace2, TraceSelection.Trace3 },
                TraceSelection.Trace2, TraceSelection.Trace1);
            AddChild(m_trace4);
        }

        /// <summary>
        /// All five traces, in order.
        /// </summary>
        public TraceCells[] Traces
        {
            get { return new TraceCells[] { m_trace1, m_trace2, m_trace3, m_trace4, Trace5 }; }
        }

        public SpectrumAnalyzerTraceParametersCells Trace1 { get { return m_trace1; } }
        public SpectrumAnalyzerTraceParametersCells Trace2 { get { return m_trace2; } }
        public SpectrumAnalyzerTraceParametersCells Trace3 { get { return m_trace3; } }
        public MathTraceCells Trace4 { get { return m_trace4; } }
        public SavableTraceCells Trace5 { get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceParameters; } }

        public IEnumParameter<SpectrumTracePoints> NumberTracePoints
        {
            get { return m_sharedCells.SpecanParameterCells.SpectrumMeasurementTracePoints; }
        }

        /// <summary>
        /// The detectors of the enabled traces 1 to 3; CISPRDetectorUsage picks the CISPR ones.
        /// </summary>
        public TraceDetection[] CISPRDetectorsInUse
        {
            get
            {
                List<TraceDetection> detectors = new List<TraceDetection>();
                foreach (SpectrumAnalyzerTraceParametersCells trace in new SpectrumAnalyzerTraceParametersCells[] { m_trace1, m_trace2, m_trace3 })
                {
                    if (trace.Enable.Value)
                    {
                        detectors.Add(trace.Detection.Value);
                    }
                }
                return detectors.ToArray();
            }
        }

        /// <summary>
        /// The spectrum traces offer the same detectors with or without a FastFrame source.
        /// </summary>
        public bool FastFrameSupported
        {
            set { }
        }

        ISpectrumAnalyzerTraceParameters ISpectrumAnalyzerTraces.Trace1 { get { return m_trace1; } }
        ISpectrumAnalyzerTraceParameters ISpectrumAnalyzerTraces.Trace2 { get { return m_trace2; } }
        ISpectrumAnalyzerTraceParameters ISpectrumAnalyzerTraces.Trace3 { get { return m_trace3; } }
        IMathTraceParameters ISpectrumAnalyzerTraces.Trace4 { get { return m_trace4; } }
        ISavableTraceParameters ISpectrumAnalyzerTraces.Trace5 { get { return Trace5; } }
    }
}
