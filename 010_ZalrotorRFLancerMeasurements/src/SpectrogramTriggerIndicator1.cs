/*
 * Draws a trigger marker at the right edge of a spectrogram plot. SpectrogramTriggerIndicator is a
 * subplot that owns one SpectrogramTriggerRenderer and forwards its Result and LineMapping setters
 * to it. The renderer subscribes to the result's change events, caches the trigger line number
 * when it changes and requests a redraw. Draw converts that spectrogram line to a display row
 * through the mapping and paints a small glyph there when the row lies inside the plot rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramTriggerIndicator : Subplot
    {
        /// <summary>
        /// Provides HI where we can display the trigger.
        /// </summary>
        private SpectrogramTriggerRenderer trenderer =
            new SpectrogramTriggerRenderer();

       
        public SpectrogramTriggerIndicator()
        {
            // The renderer is registered once here; the setters below only pass data to it.
            this.AddRenderer(this.trenderer); ;
        }
        public ISpectrogramResult Result
        {
            set
            {
                this.trenderer.Result = value;
            }
        }

        public IMapSpectrogramLine LineMapping
        {
            set
            {
                this.trenderer.LineMapping = value;
            }
        }
    }
    
    class SpectrogramTriggerRenderer : Renderer
    {
        private System.Drawing.Pen pen = Pens.DarkRed;
        private ISpectrogramResult result = null;
        private IMapSpectrogramLine mapping = null;
        private long line = 0;
        
        public SpectrogramTriggerRenderer() : base() { }

        public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Without a mapping no display row can be computed, so nothing is drawn.
            if (this.mapping == null)
            {
                return;
            }

            // A negative cached line draws nothing.
            if (this.line >= 0)
            {
                int offset = this.mapping.MapSpectrogramLineToDisplayLine(this.line);
                // Rows outside the rectangle vertically are skipped.
                if (offset <= r.Bottom && offset >= r.Top)
                {
                    // These two lines form a T: a bar at offset-4 from Right-11 to Right-5, and a
                    // stem at Right-8 running down to offset+3.
                    g.DrawLine(this.pen, r.Right - 11, offset - 4, r.Right - 5, offset - 4);
                    g.DrawLine(this.pen, r.Right - 8, offset - 4, r.Right - 8, offset + 3);

                    // Tip of a right-pointing arrowhead on the trigger row, ending one pixel
                    // inside the right edge.
                    g.DrawLine(this.pen, r.Right - 3, offset - 0, r.Right - 1, offset - 0);

                    // Widens the arrowhead to the left: extent 1 draws a vertical line at Right-2
                    // spanning offset±1, and extent 2 one at Right-3 spanning offset±2.
                    for (int extent = 1; extent < 3; ++extent)
                    {
                        g.DrawLine(this.pen, r.Right - 1 - extent, offset + extent, r.Right - 1 - extent, offset - extent);
                    }
                }
            }
        }

        public ISpectrogramResult Result
        {
            set
            {
                this.result = value;
                
                // Three events are registered; only the trigger event passes true, and Initialize
                // runs after all three are added.
                this.NotifyHelper.Add(result, "ValueChanged", new System.EventHandler(this.result_ValueChanged), false);
                this.NotifyHelper.Add(result, "RangeOfLinesChanged", new System.EventHandler(this.result_RangeOfLinesChanged), false);
                this.NotifyHelper.Add(result, "TriggerLineNumberChanged", new System.EventHandler(this.result_TriggerLineNumberChanged), true);
                
                this.NotifyHelper.Initialize();
            }
        }
        
        private void result_ValueChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }
        private void result_RangeOfLinesChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }
        private void result_TriggerLineNumberChanged(object sender, EventArgs e)
        {
            // Draw reads only this cached value, never the result itself.
            this.line = this.result.TriggerLineNumber;
            this.RequestRedraw();
        }
        public override RenderingPlaneType RenderingPlane
        {
            get
            {
			    return RenderingPlaneType.Static;
            }
        }
        public IMapSpectrogramLine LineMapping
        {
            set
            {
                this.mapping = value;
            }
        }
    }
}
