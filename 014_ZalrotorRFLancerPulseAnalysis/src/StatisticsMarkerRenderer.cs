using System.Drawing;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// A graphical adornment to be placed on the PlotCanvas such that it shows marker data
    /// </summary>
    public class StatisticsMarkerRenderer : MarkerRenderer
    {
        IStatisticsParameters m_parameters;

        public StatisticsMarkerRenderer(IMeasurementMarkerParameter marker, IXDomainDescription domainForHorizontal,
            IXDomainDescription domainForVertical)
            : base(marker, domainForHorizontal, domainForVertical)
        {
        }
  
        /// <summary>
        /// Internal storage for the statistics parameters for the current measurement mode
        /// </summary>
        public IStatisticsParameters Parameters
        {
            set { m_parameters = value; }
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Parameters has no getter and starts null, so nothing is drawn until a caller sets it
            // for the current measurement mode.
            if (m_parameters == null)
            {
                return;
            }

            // Only the FFT statistics plot shows markers; for any other plot type this returns
            // without drawing anything.
            if (m_parameters.PlotType.Value != PulseStatisticsPlotType.FFT)
            {
                return;
            }

            base.Draw(g, ct, r);
        }
    }
}
