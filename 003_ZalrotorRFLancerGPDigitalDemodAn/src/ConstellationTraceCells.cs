using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// The constellation trace: a trace with its drawing, vectors between the points or the
    /// points alone.
    /// </summary>
    public class ConstellationTraceCells : TraceCells, IConstellationTraceParameters
    {
        private EnumCell<ConstellationTraceDrawing> m_drawing;

        public ConstellationTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, defaultActive, defaultEnabled)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_drawing = new EnumCell<ConstellationTraceDrawing>(ISDB, "drawing", ConstellationTraceDrawing.Vectors, ConstellationTraceDrawing.Vectors);
            m_drawing.SetDisplayAttributes("Drawing");
            AddChild(m_drawing);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // The renderer draws the connecting vectors while the trace is enabled.
            ((Cell)Enable).MakeDependentOn(m_drawing);
            ((Cell)Enable).UpdateFunction = delegate { Enable.Value = m_drawing.Value == ConstellationTraceDrawing.Vectors; };
        }

        public IEnumParameter<ConstellationTraceDrawing> ConstellationDrawing
        {
            get { return m_drawing; }
        }
    }
}
