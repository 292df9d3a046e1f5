/*
 * Declares a signal-quality parameter cell group that adds nothing to ParameterCellsBase and only
 * forwards database, name and analysis.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SignalQualityParameterCells : ParameterCellsBase
    {
        internal SignalQualityParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            :base(db, name, analysis)
        {
        }
    }
}
