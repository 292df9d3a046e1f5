using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Vertical scale of the pulse graphs that show power: the analysis' power vertical cells
    /// under a name of their own, with a scale that can be set from a bottom and a length.
    /// </summary>
    public class PulsePowerVerticalCells : PowerVerticalCells, IVerticalCells
    {
        public PulsePowerVerticalCells(InstrumentStateDatabase db, string name, Identifier analysisId)
            : base(db, name, analysisId)
        {
        }

        /// <summary>
        /// Sets the scale to the length, then the top so that the bottom of graph is the offset.
        /// </summary>
        public void SetScale(decimal offset, decimal length)
        {
            using (ISDB.BeginTransaction())
            {
                ScaleCell.ValueDecimal = length;
                TopOfGraphCell.ValueDecimal = offset + length;
            }
        }
    }
}
