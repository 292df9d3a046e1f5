using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Graph display settings of the ACPR view: the common ones plus whether the channel power
    /// levels are drawn under the channel names.
    /// </summary>
    public class ACPRGraphCells : GraphCells, IACPRGraphParameters
    {
        private BooleanCell m_showPowerLevelsInGraph;

        public ACPRGraphCells(InstrumentStateDatabase db)
            : base(db)
        {
        }

        public IBooleanParameter ShowPowerLevelsInGraph
        {
            get { return m_showPowerLevelsInGraph; }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_showPowerLevelsInGraph = new BooleanCell(ISDB, "showPowerLevels", true, true);
            m_showPowerLevelsInGraph.SetDisplayAttributes("Show power levels in graph");
            AddChild(m_showPowerLevelsInGraph);
        }
    }
}
