using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
    /// Plot of the pulse trace, with the arrows that mark the selected result on the pulse.
	/// </summary>
	public class PulseTracePlot : TimePlot
    {
        private DimensionalArrowsRenderer m_arrowsRenderer = new DimensionalArrowsRenderer();

        public PulseTracePlot()
        {
            AddRenderer(m_arrowsRenderer);
        }

        public IPulseTraceParameters Parameters
        {
            set { m_arrowsRenderer.Parameters = value; }
        }

        public IPulseTraceResults Results
        {
            set { m_arrowsRenderer.Results = value; }
        }
    }
}
