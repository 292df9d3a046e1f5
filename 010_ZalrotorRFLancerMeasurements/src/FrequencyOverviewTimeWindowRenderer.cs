/*
 * Shades parts of a plot's data plane to mark the active time window. Draw reads the overview
 * control value from the parameters and picks either the analysis or the spectrum time range from
 * the results. DrawBand then fills two half-transparent gray rectangles, one above the upper limit
 * and one below the lower limit. Setting Parameters subscribes to changes in the control value, so
 * switching modes requests a redraw.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using Zalrotor.RF.RSA.HI;

    public class FrequencyOverviewTimeWindowRenderer : Renderer
    {
        private IFrequencyOverviewParameters parameters;
        private IFrequencyOverviewResults results;

        /// <summary>
        /// An alpha of 127 out of 255 makes the gray about half transparent, so the data under it
        /// stays visible.
        /// </summary>
        private Brush brush = new SolidBrush(Color.FromArgb(127, Color.Gray));

        public FrequencyOverviewTimeWindowRenderer()
        {

        }

        public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, System.Drawing.Rectangle r)
        {
            // Nothing is drawn until Results has been set.
            if (this.results == null)
                return;

            int first = 0;
            int last = 0;

            if (
                this.parameters.ControlParameter.Value == OverviewControl.AnalysisLength ||
                this.parameters.ControlParameter.Value == OverviewControl.AnalysisOffset)
            {
                // The First and Last values are cast to int, which drops any fraction before they
                // are used as pixel offsets.
                first = (int)this.results.AnalysisTimeRange.First;
                last = (int)this.results.AnalysisTimeRange.Last;
            }
            else
            {
                first = (int)this.results.SpectrumTimeRange.First;
                last = (int)this.results.SpectrumTimeRange.Last;
            }

            this.DrawBand(g, ct, r, brush, first, last);
        }

        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                return RenderingPlaneType.Data;
            }
        }

        public IFrequencyOverviewParameters Parameters
        {
            set
            {
                this.parameters = value;
                // Changing the control value can switch the band between the analysis and spectrum
                // ranges, so it triggers a redraw.
                this.NotifyHelper.Add(this.parameters.ControlParameter, "ValueChanged", new EventHandler(this.TimingParameter_ValueChanged), true);
            }
        }

        public IFrequencyOverviewResults Results
        {
            set
            {
                this.results = value;
            }
        }

        private void DrawBand(Graphics g, CoordinateTransform ct, Rectangle r, Brush brush, int lstart, int lstop)
        {
            // Both limits are measured upward from the rectangle's bottom edge. With r.Top 0,
            // r.Height 120, lstart 20 and lstop 80, the first fill covers 0 to 40 and the second
            // starts at 100, leaving 40 to 100 unshaded.
            g.FillRectangle(brush, r.Left, r.Top, r.Width, r.Height - lstop);
            g.FillRectangle(brush, r.Left, r.Bottom - lstart, r.Width, r.Bottom - lstart);
        }


        private void TimingParameter_ValueChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }


    }
}
