using System.Drawing;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// A subplot beside the frequency overview marking the analysis and spectrum time ranges of
    /// its lines.
    /// </summary>
    public class FrequencyOverviewTimeWindowsIndicator : Subplot
    {
        Renderer renderer = new Renderer();

        /// <summary>
        /// Construct a FrequencyOverviewTimeWindowsIndicator object.
        /// </summary>
        public FrequencyOverviewTimeWindowsIndicator()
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
        /// Draws the analysis range on the left half and the spectrum range on the right half, in
        /// lines up from the bottom edge, as FrequencyOverviewResultsTimeLine draws the results
        /// range.
        /// </summary>
        class Renderer : Zalrotor.RF.RSA.HI.Renderer
        {
            IFrequencyOverviewResults results;
            public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r)
            {
                if (results == null) return;

                int half = r.Width / 2;
                LineRange analysis = results.AnalysisTimeRange;
                LineRange spectrum = results.SpectrumTimeRange;
                g.FillRectangle(analysisBrush, r.Left, r.Bottom - (int)analysis.Last, half, (int)(analysis.Last - analysis.First));
                g.FillRectangle(spectrumBrush, r.Left + half, r.Bottom - (int)spectrum.Last, r.Width - half, (int)(spectrum.Last - spectrum.First));
            }

            public override RenderingPlaneType RenderingPlane
            {
                get {return RenderingPlaneType.Data;}
            }

            System.Drawing.Brush analysisBrush = System.Drawing.Brushes.Yellow;
            System.Drawing.Brush spectrumBrush = System.Drawing.Brushes.Cyan;

            public IFrequencyOverviewResults Results
            {
                set { results = value; }
            }
        }
    }
}
