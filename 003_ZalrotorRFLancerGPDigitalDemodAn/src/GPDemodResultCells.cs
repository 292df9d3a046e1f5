/*
 * Extends the base result cell tree with a symbol offset scalar; SymbolOffset stays null until
 * CreateChildren has run.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class GPDemodResultCells : ResultCellsBase
    {
        ScalarResultCell m_symbolOffset;

        internal GPDemodResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        { 
        }

        public override void CreateChildren()
		{
			base.CreateChildren();

            m_symbolOffset = new ScalarResultCell(ISDB, "symOffset");
			// Marked not savable, so the offset is left out of saved instrument state.
			m_symbolOffset.Savable = false;
			AddChild(m_symbolOffset);

        } // CreateChildren

        public ScalarResultCell SymbolOffset
        {
            get { return m_symbolOffset; }
        }
    }
}
