/*
 * Draws a marker on a constellation display from the marker's waveform value. Its yMaximum and
 * yMinimum pair becomes the world point that the coordinate transform maps to client pixels. The
 * marker shows no readout.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using System.Drawing;
using custom = Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationMarkerRenderer : MarkerRenderer
    {
        public ConstellationMarkerRenderer(IMeasurementMarkerParameter marker)
            : base(marker, MarkerX.Time, null)
        {
        }

        protected override Point MapPoint(IMeasurementMarkerParameter marker, CoordinateTransform ct)
        {
            WaveformValue value;
            marker.GetValue(out value);
            double yMaximum = value.yMaximum;
            double yMinimum = value.yMinimum;
            // The maximum is passed first and the minimum second, as the world coordinate pair for
            // one plotted point.
            return ct.MapWorldToClientCoordinates(yMaximum, yMinimum);
        }

        protected override bool ReadoutEnabled
        {
            get { return false; }
        }
    }
}
