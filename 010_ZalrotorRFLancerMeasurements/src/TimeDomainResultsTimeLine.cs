/*
 * Draws a magenta band across a thin subplot strip to mark the span of a results time window. The
 * start and end of the window are mapped through the plot's coordinate transform. The outer
 * subplot only passes the window to a private renderer, which subscribes to the window's change
 * notifications and requests a redraw on each change.
 */
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using System;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class TimeDomainResultsTimeLine : Subplot
    {
        private Renderer renderer = new Renderer();

        private class Renderer : Zalrotor.RF.RSA.HI.Renderer
        {
            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // Nothing is drawn until a window is assigned, or while it holds
                // TimeWindow.Invalid.
                if (null == resultsTime || resultsTime.Value == TimeWindow.Invalid)
                {
                    return;
                }

                // Determine the client coordinates which correspond to the start and end times.
                int x1 = ct.MapWorldXToClientX(resultsTime.Value.Start);
                int x2 = ct.MapWorldXToClientX(resultsTime.Value.End);

                // Min and Max keep the rectangle valid when the transform reverses the axis or
                // when start equals end. For example, x1=120 and x2=80 give start 80 and width 40;
                // x1=x2=50 gives width 1, so a zero-length window still shows one pixel.
                int clientStart = Math.Min(x1, x2);
                int clientLength = Math.Max(Math.Abs(x2 - x1), 1);

                // Fill in the color.
                g.FillRectangle(brush, clientStart, r.Top, clientLength, r.Height);
            }

            public override RenderingPlaneType RenderingPlane
            {
                get
                {
                    return RenderingPlaneType.PlotBackground;
                }
            }

            private ITimeWindowResult resultsTime;

            public ITimeWindowResult ResultsTimeWindow
            {
                set
                {
                    resultsTime = value;

                    NotifyHelper.Add(resultsTime, new EventHandler(ResultsTimeWindow_ValueChanged), true);
                    NotifyHelper.Initialize();
                }
            }

            private void ResultsTimeWindow_ValueChanged(object sender, EventArgs e)
            {
                RequestRedraw();
            }

            private Pen pen = Pens.Magenta;
            private Brush brush = Brushes.Magenta;
        }

        public TimeDomainResultsTimeLine()
        {
            // The renderer is added once here, and the setter below only supplies its data, so the
            // strip draws nothing until a window is assigned.
            AddRenderer(renderer);
        }

        public ITimeWindowResult ResultsTimeWindow
        {
            set
            {
                renderer.ResultsTimeWindow = value;
            }
        }

    }
}
