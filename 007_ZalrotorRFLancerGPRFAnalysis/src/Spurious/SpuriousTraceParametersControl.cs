using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Trace tab of the spurious control panel: the one spurious trace with its function.
    /// </summary>
    public class SpuriousTraceParametersControl : TraceParametersControl
    {
        public SpuriousTraceParametersControl() : base()
        {
        }

        public ISpuriousParameters Parameters
        {
            set
            {
                SetTraceParameters(value.TraceParameters, value.TraceParameters.MultiTraceProcessing, null);
            }
        }
    }
}
