/*
 * A subplot that draws a small dark-red T marker at the top of a time graph, at the trigger time.
 * Assigning TriggerPosition passes the scalar result to a nested renderer. The renderer subscribes
 * to the result's ValueChanged event. On each change it stores the value, records whether the
 * status allows drawing, and requests a redraw. Draw maps the stored time to a client x pixel.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Rectangle=System.Drawing.Rectangle;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class TimePlotTriggerIndicator : Subplot
    {
        private TriggerRenderer tRenderer = new TriggerRenderer();

        public TimePlotTriggerIndicator()
        {
            AddRenderer(tRenderer);
        }
        
        public IScalarResult TriggerPosition
        {
            set { tRenderer.TriggerPosition = value; }
        }

        class TriggerRenderer : Renderer
        {
            private bool valid;
            private IScalarResult triggerPosition;

            ////////////////////////////////////////////////////////////////////////////
            // Draws the trigger indicator above the graph

            public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, Rectangle r)
            {
                if (valid)
                {
                    // Example: if the time maps to pixel 100, the bar at y=1 spans x 98 to 102,
                    // and the stem runs from y=1 to 6 at x 100.
                    int pixel = ct.MapWorldXToClientX(triggerTime);
                    g.DrawLine(pen, pixel - 2, 1, pixel+2, 1);
                    g.DrawLine(pen, pixel, 1, pixel , 6);
                }
            }
            public override RenderingPlaneType RenderingPlane
            {
                get { return RenderingPlaneType.rpGraphBackground; }
            }

            System.Drawing.Pen pen = System.Drawing.Pens.DarkRed;
            /// <summary>
            /// Used only until the first ValueChanged arrives. Until then valid is false, so
            /// nothing is drawn.
            /// </summary>
            double triggerTime = .1;

            public IScalarResult TriggerPosition
            {
                set
                {
                    triggerPosition = value;
                    NotifyHelper.Add(triggerPosition, "ValueChanged", TriggerPosition_ValueChanged, true);
                    NotifyHelper.Initialize();
                }
            }

            void TriggerPosition_ValueChanged(object sender, System.EventArgs e)
            {
                ResultStatus status = triggerPosition.Status;
                // Any other status hides the marker, but the value is still stored below.
                valid = status == ResultStatus.UpToDate || status == ResultStatus.Invalidated;

                triggerTime = triggerPosition.Value;
                RequestRedraw();
            }
        }
    }
}
