/*
 * Places a marker on a spectrogram display: the x position comes from the marker's frequency
 * through the coordinate transform, and the y position comes from a line number in the marker's
 * extended result, mapped to a display line.
 */
using Zalrotor.RF.RSA.Shared;
using System.Drawing;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramMarkerRenderer : MarkerRenderer
    {
        /// <summary>
        /// Turns spectrogram line numbers into display rows; it is set only in the constructor.
        /// </summary>
        private IMapSpectrogramLine mapping;

        public SpectrogramMarkerRenderer(IMeasurementMarkerParameter marker, IMapSpectrogramLine mapping)
            : base(marker, MarkerX.Frequency, MarkerX.Time)  // points are in frequency and time
        {
            this.mapping = mapping;
        }
        
        protected override Point MapPoint(IMeasurementMarkerParameter marker, CoordinateTransform ct)
        {
            int clientX = ct.MapWorldXToClientX(marker.X[MarkerX.Frequency].XValue);
            int clientY = 0;  // default with no subtrace
            bool hideMarker;
            double lineNumber;
            IExtendedMarkerResult result = marker.Extension.GetExtendedResult(string.Empty);
            result.GetValue(out hideMarker, out lineNumber);
            clientY = mapping.MapSpectrogramLineToDisplayLine((int)lineNumber);
            return new Point(clientX, clientY);
        }
    }
}
