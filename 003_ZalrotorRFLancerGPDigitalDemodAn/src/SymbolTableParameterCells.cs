using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Tracking Symbol Measurement parameters instance class
	/// </summary>
	public class SymbolTableParameterCells : ParameterCellsBase, ISymbolTableParameters
	{
        private GraphCells m_graphCells;


        #region ISymbolTableParameters Members

        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }
 
        #endregion


		// friend constructor called only within this assembly (enables strict encapsulation of this class)
		internal SymbolTableParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
			: base(db, name, analysis)
		{}

        
        /// <summary>
		/// Build a tree of cells
		/// </summary>
		public override void CreateChildren()
		{
			// Base children are created first so ISDB is ready before the graph cells are built on
			// it.
			base.CreateChildren();

			this.m_graphCells = new GraphCells(ISDB);
			// Registering the graph cells as a child puts them in the cell tree, so Graph returns
			// a connected instance.
			base.AddChild(m_graphCells);
		} // CreateChildren
	}
}
