/*
 * Keeps three on/off display settings of one measurement view as child cells of a composite named
 * "graph" in the instrument state database. The cells are built once, from the constructor, and
 * handed out only as read-only IBooleanParameter references, so everything that reads them shares
 * the same cells.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Graph display settings of one measurement view: graticule, marker readout and trace
    /// legend shown or not (the Display tab's check boxes and the plot's renderers read them).
    /// </summary>
    public class GraphCells : CompositeCell, IGraphParameters
    {
        private BooleanCell m_showGraticule;
        private BooleanCell m_showMarkerReadout;
        private BooleanCell m_showTraceLegend;

        public GraphCells(InstrumentStateDatabase db)
            : base(db, "graph")
        {
            // Set before CreateChildren runs, so the flag is already in place when the three cells
            // are added below.
            ChildrenInheritSaveSubsetMembership = true;
            CreateChildren();
        }

        public IBooleanParameter ShowGraticule
        {
            get { return m_showGraticule; }
        }

        public IBooleanParameter ShowMarkerReadout
        {
            get { return m_showMarkerReadout; }
        }

        public IBooleanParameter ShowTraceLegend
        {
            get { return m_showTraceLegend; }
        }

        public override void CreateChildren()
        {
            m_showGraticule = new BooleanCell(ISDB, "showGraticule", true, true);
            m_showGraticule.SetDisplayAttributes("Show graticule");
            AddChild(m_showGraticule);

            m_showMarkerReadout = new BooleanCell(ISDB, "showMarkerReadout", true, true);
            m_showMarkerReadout.SetDisplayAttributes("Show Marker readout in graph");
            AddChild(m_showMarkerReadout);

            // Unlike the two settings above, the trace legend starts off, and both boolean
            // arguments are false here where they are true above.
            m_showTraceLegend = new BooleanCell(ISDB, "showTraceLegend", false, false);
            m_showTraceLegend.SetDisplayAttributes("Show trace legend");
            AddChild(m_showTraceLegend);
        }
    }
}
