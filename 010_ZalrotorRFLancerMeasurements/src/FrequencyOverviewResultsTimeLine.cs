/*
 * Draws a magenta band across a subplot to mark the time span covered by frequency overview
 * results. The outer subplot registers a private renderer when it is constructed and forwards each
 * Results assignment to it. The renderer draws nothing until results have been set.
 */
using System.Drawing;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// A subplot for drawing results under the time line.
    /// </summary>
    public class FrequencyOverviewResultsTimeLine : Subplot
    {
        Renderer renderer = new Renderer();

        /// <summary>
        /// Construct a FrequencyOverviewResultsTimeLine object.
        /// </summary>
        public FrequencyOverviewResultsTimeLine()
        {
            AddRenderer(renderer);
        }

        /// <summary>
        /// Set the renderer's results
        /// </summary>
        public IFrequencyOverviewResults Results
        {
            set { renderer.Results = value; }
        }

        /// <summary>
        /// Private class to do the rendering.
        /// </summary>
        class Renderer : Zalrotor.RF.RSA.HI.Renderer
        {
            IFrequencyOverviewResults results;
            public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r)
            {
                if (results == null) return;

                // Both ends are truncated to int and used directly as pixel distances measured up
                // from the bottom of the drawing rectangle.
                int range1 = (int)results.ResultsTimeRange.First;
                int range2 = (int)results.ResultsTimeRange.Last;

                // For r.Bottom 200, First 10 and Last 50, the band starts at y 150 with height 40,
                // so it covers rows 150 to 190 across the full width.
                g.FillRectangle(brush, r.Left, r.Bottom-range2, r.Width, range2 - range1);
            }

            public override RenderingPlaneType RenderingPlane
            {
                get {return RenderingPlaneType.Bitmap;}
            }

            System.Drawing.Pen pen = System.Drawing.Pens.Magenta;
            System.Drawing.Brush brush = System.Drawing.Brushes.Magenta;

            public IFrequencyOverviewResults Results
            {
                set { results = value; }
            }
        }
    }
}
