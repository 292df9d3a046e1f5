/*
 * Groups three cell sets under one composite cell in the instrument state database: the shared
 * spectrum parameter cells, the shared spectrum result cells and the shared signal-vs-time
 * parameter cells. Each set is exposed through a read-only property. The result cells are built
 * from the parameter cells, so the parameter cells must be created first.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    public class MeasurementsSharedCells : CompositeCell {
        private SpectrumMeasurementsSharedParameterCells m_paramCells;
        private SpectrumMeasurementsSharedResultCells m_resultCells;
        private SignalVsTimeSharedParameterCells m_svtParamCells;

        internal MeasurementsSharedCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name) {
            m_paramCells = new SpectrumMeasurementsSharedParameterCells(db, name, analysis);
            m_resultCells = new SpectrumMeasurementsSharedResultCells(db, name, analysis, m_paramCells);
            // The signal-vs-time cells use the fixed name "svtCommon" rather than the name passed
            // in.
            m_svtParamCells = new SignalVsTimeSharedParameterCells(db, "svtCommon", analysis);

            this.AddChild(m_paramCells);
            this.AddChild(m_resultCells);
            this.AddChild(m_svtParamCells);
        }

        public SpectrumMeasurementsSharedParameterCells SpecanParameterCells {
            get { return m_paramCells; }
        }

        public SpectrumMeasurementsSharedResultCells SpecanResultCells {
            get { return m_resultCells; }
        }

        public SignalVsTimeSharedParameterCells SignalVTimeParameterCells {
            get { return m_svtParamCells; }
        }
    }
}
