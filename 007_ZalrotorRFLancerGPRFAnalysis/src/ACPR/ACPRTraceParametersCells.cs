/*
 * Defines the settings of the ACPR spectrum trace as database cells. On top of the processed-trace
 * cells built by the base class, it adds one enumerated cell that chooses how successive traces
 * are combined. That cell is exposed through IACPRTraceParameters.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Settings of the ACPR spectrum trace: its multi-trace function.
    /// </summary>
    public class ACPRTraceParametersCells : ProcessedTraceCells, IACPRTraceParameters
    {
        /// <summary>
        /// Passed twice to the base constructor, so the same extension is used for both trace file
        /// arguments.
        /// </summary>
        public const string TraceFileExtension = "ACPR";

        private EnumCell<TraceProcessing> m_multiTraceProcessing;

        public ACPRTraceParametersCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace,
            bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, TraceFileExtension, TraceFileExtension, defaultActive, defaultEnabled)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Both the default and the initial value are None. Range then limits the choice to the
            // four functions listed.
            m_multiTraceProcessing = new EnumCell<TraceProcessing>(ISDB, "multiTrace", TraceProcessing.None, TraceProcessing.None);
            m_multiTraceProcessing.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average, TraceProcessing.MaxHold, TraceProcessing.MinHold };
            m_multiTraceProcessing.SetDisplayAttributes("Function");
            AddChild(m_multiTraceProcessing);
        }

        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            get { return m_multiTraceProcessing; }
        }
    }
}
