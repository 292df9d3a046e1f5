/*
 * Draws a small filled triangle on the data plane of a trend plot to mark the value of the readout
 * pulse. Draw does nothing until both Parameters and Results have been assigned, and it draws only
 * for the Trend plot type. It reads the readout pulse number, its zero-based index and the pulse
 * count, then fetches that pulse's scalar result for the current trace result type.
 * DrawPulsePositionArrow maps the pulse number and value to client pixels and builds a three-point
 * polygon. The fill brush comes from the palette in UpdateColors and is released in
 * CleanupGraphicsResources.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using System.Drawing;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulsePositionRenderer : Renderer
    {
        private IStatisticsParameters m_parameters;
        private IStatisticsResults m_results;

        /// <summary>
        /// Triangle size in pixels. Integer division makes half of it 4, which is the half-width of
        /// the base or the half-height of a sideways arrow.
        /// </summary>
        private int m_pulsePositionArrowSize = 8;
        /// <summary>
        /// Y pixel where the off-edge arrows are drawn. With a size of 8 they span rows 8 to 16.
        /// </summary>
        private int m_pulsePositionArrowYPos = 12;

        private Brush brush;

        public PulsePositionRenderer() : base() { }

        public IStatisticsParameters Parameters
        {
            set { m_parameters = value; }
        }

        public IStatisticsResults Results
        {
            set { m_results = value; }
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Both setters must have been called before anything is drawn.
            if (m_results == null || m_parameters == null)
            {
                return;
            }

            if (m_parameters.PlotType.Value != PulseStatisticsPlotType.Trend)
            {
                return;
            }

            // The one-based pulse number is the world X coordinate, and the zero-based index
            // selects the record in the result collection.
            int pulseNumber = (int)m_results.ReadoutPulseNumber.ValueDecimal;
            int pulseArrayIndex = (int)m_results.ZeroBasedReadoutPulseNumber.ValueDecimal;
            ISinglePulseResultCollection singlePulseResults = m_results.SinglePulseResultsArray;
            int numRecords = (int)m_results.TotalNumOfPulses.ValueDecimal;

            try
            {
                // With 10 pulses, only indices 0 to 9 pass this check. With 0 pulses nothing is
                // drawn.
                if (0 <= pulseArrayIndex && pulseArrayIndex <= numRecords - 1)
                {
                    IScalarResult result = singlePulseResults.GetResult(m_results.TraceResultType.Value, pulseArrayIndex);

                    // A pulse whose result is Invalid gets no marker.
                    if (result.Status != ResultStatus.Invalid)
                    {
                        DrawPulsePositionArrow(g, ct, r, pulseNumber, result.Value);
                    }
                }
            }
            catch {}
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Data; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            brush = new SolidBrush(CurrentPalette.ErsatzMarker);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            DisposeObject(ref brush);
        }

        private void DrawPulsePositionArrow(Graphics g, CoordinateTransform ct, Rectangle r, int pulseNumber, double readoutValue)
        {
            Point readoutDataPoint = ct.MapWorldToClientCoordinates(pulseNumber, readoutValue);
            Point[] badPointPositionPoints = new Point[3];

            // Off the left edge, the tip sits at x = 0 and the base at x = 8 spans y 8 to 16, so
            // the arrow points left.
            if (readoutDataPoint.X < 0)
            {
                // Point off the left end of the graph
                badPointPositionPoints[0].X = 0;
                badPointPositionPoints[0].Y = m_pulsePositionArrowYPos;
                badPointPositionPoints[1].X = m_pulsePositionArrowSize;
                badPointPositionPoints[1].Y = m_pulsePositionArrowYPos - m_pulsePositionArrowSize / 2;
                badPointPositionPoints[2].X = m_pulsePositionArrowSize;
                badPointPositionPoints[2].Y = m_pulsePositionArrowYPos + m_pulsePositionArrowSize / 2;
            }
            else if (readoutDataPoint.X > r.Right)
            {
                // Point off the right end of the graph
                badPointPositionPoints[0].X = r.Right;
                // Off the right edge, the same arrow is mirrored, with its tip at r.Right and its
                // base 8 pixels to the left.
                badPointPositionPoints[0].Y = m_pulsePositionArrowYPos;
                badPointPositionPoints[1].X = r.Right - m_pulsePositionArrowSize;
                badPointPositionPoints[1].Y = m_pulsePositionArrowYPos - m_pulsePositionArrowSize / 2;
                badPointPositionPoints[2].X = r.Right - m_pulsePositionArrowSize;
                badPointPositionPoints[2].Y = m_pulsePositionArrowYPos + m_pulsePositionArrowSize / 2;
            }
            else
            {
                // Point is a valid distance
                badPointPositionPoints[0].X = readoutDataPoint.X;
                // In range, the tip is on the data point and the base lies 8 pixels below it. For
                // the point (100, 50) the corners are (100, 50), (96, 58) and (104, 58).
                badPointPositionPoints[0].Y = readoutDataPoint.Y;
                badPointPositionPoints[1].X = readoutDataPoint.X - m_pulsePositionArrowSize / 2;
                badPointPositionPoints[1].Y = readoutDataPoint.Y + m_pulsePositionArrowSize;
                badPointPositionPoints[2].X = readoutDataPoint.X + m_pulsePositionArrowSize / 2;
                badPointPositionPoints[2].Y = readoutDataPoint.Y + m_pulsePositionArrowSize;
            }

            SafeFillPolygon(g, badPointPositionPoints);
        }
        /// <summary>
        /// Any exception from FillPolygon, for example one thrown before UpdateColors has created
        /// the brush, is caught here, and the marker is simply not drawn.
        /// </summary>
        private void SafeFillPolygon(Graphics g, Point[] points)
        {
            try
            {
                g.FillPolygon(brush, points);
            }
            catch (Exception)
            {
            }
        }

    }
}
