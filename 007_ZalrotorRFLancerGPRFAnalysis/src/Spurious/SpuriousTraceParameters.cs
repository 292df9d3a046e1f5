/*
 * Trace settings cell for the spurious measurement. It fixes the selection to Trace1 and passes
 * the same extension for both file-extension arguments. CreateChildren adds a multi-trace function
 * cell limited to none, average, max hold and min hold, and MultiTraceProcessing exposes that
 * cell.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Settings of the spurious trace: its multi-trace function.
    /// </summary>
    public class SpuriousTraceParameters : ProcessedTraceCells, ISpuriousTraceParameters
    {
        public const string TraceFileExtension = "Spurious";

        private EnumCell<TraceProcessing> m_multiTraceProcessing;

        public SpuriousTraceParameters(InstrumentStateDatabase db, string name, string description)
            : base(db, name, description, TraceSelection.Trace1, TraceFileExtension, TraceFileExtension, true, true)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // None is both default values. The field stays null until CreateChildren has run, so
            // MultiTraceProcessing returns null before that.
            m_multiTraceProcessing = new EnumCell<TraceProcessing>(ISDB, "multiTrace", TraceProcessing.None, TraceProcessing.None);
            // Range limits the function to these four choices.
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
