using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// The analysis' shared demod cells: its demodulation settings together with the results that
    /// all its measurements read (the symbol offset).
    /// </summary>
    public class GPDemodCells : GPDigitalDemodParameterCells
    {
        private GPDemodResultCells m_resultCells;

        public GPDemodCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : this(db, name, analysis, new GPDemodResultCells(db, name + "Results", analysis))
        {
        }

        private GPDemodCells(InstrumentStateDatabase db, string name, IAnalysis analysis, GPDemodResultCells resultCells)
            : base(db, name, analysis, resultCells)
        {
            m_resultCells = resultCells;
            AddChild(m_resultCells);
        }

        public GPDigitalDemodParameterCells ParameterCells
        {
            get { return this; }
        }

        public GPDemodResultCells ResultCells
        {
            get { return m_resultCells; }
        }
    }
}
