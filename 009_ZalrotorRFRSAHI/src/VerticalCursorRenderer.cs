/*
 * Draws a cursor on the overlay plane: a vertical line over the full height of the plot area and a
 * 10-pixel horizontal tick crossing it. Both positions come from numeric parameters or from scalar
 * results, in world units mapped through the coordinate transform. Any change of a source only
 * requests a redraw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    public class VerticalCursorRenderer : Renderer
    {
        private IScalarResult xPositionResult = null;
        private IScalarResult tickPositionResult = null;
        private INumericParameter xPositionParameter = null;
        private INumericParameter tickPositionParameter = null;
        /// <summary>
        /// Fixed color, not taken from the palette.
        /// </summary>
        private Pen pen = new Pen( Color.DodgerBlue );

        public override void Draw( Graphics g, CoordinateTransform ct, Rectangle r )
        {
            int x = MapX( ct );
            DrawCursor( g, ct, r, x );
            DrawTick( g, ct, r, x );
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        #region Public Interface

        public void SetResults( IScalarResult xPosition, IScalarResult tickPosition )
        {
            // SetResults and SetParameters each drop all earlier subscriptions, so only the
            // sources of the latest call notify. The fields set by the other call stay, and MapX
            // and MapY still read them.
            this.NotifyHelper.RemoveAll();
            xPositionResult = xPosition;
            tickPositionResult = tickPosition;
            this.NotifyHelper.Add( xPosition, new EventHandler( OnChanged ), true );
            this.NotifyHelper.Add( tickPosition, new EventHandler( OnChanged ), true );
            this.NotifyHelper.Initialize();
        }

        public void SetParameters( INumericParameter xPosition, INumericParameter tickPosition )
        {
            this.NotifyHelper.RemoveAll();
            xPositionParameter = xPosition;
            tickPositionParameter = tickPosition;
            this.NotifyHelper.Add( xPosition, new EventHandler( OnChanged ), true );
            this.NotifyHelper.Add( tickPosition, new EventHandler( OnChanged ), true );
            this.NotifyHelper.Initialize();
        }

        #endregion

        #region Helper Methods

        private int MapX( CoordinateTransform ct )
        {
            // -1 means nothing to draw. A parameter takes precedence over a result, and a result
            // that is still warming up gives -1. A mapped position below 0, left of the area, also
            // suppresses the cursor.
            int x = -1;

            if( xPositionParameter != null )
            {
                x = ct.MapWorldXToClientX( xPositionParameter.Value );
            }
            else if (xPositionResult != null && xPositionResult.Status != ResultStatus.WarmingUp)
            {
                x = ct.MapWorldXToClientX( xPositionResult.Value );
            }
            return x;
        }

        private int MapY( CoordinateTransform ct )
        {
            int y = -1;

            if (tickPositionParameter != null)
            {
                y = ct.MapWorldYToClientY( tickPositionParameter.Value );
            }
            else if (tickPositionResult != null && tickPositionResult.Status != ResultStatus.WarmingUp)
            {
                y = ct.MapWorldYToClientY( tickPositionResult.Value );
            }
            
            return y;
        }

        private void DrawCursor( Graphics g, CoordinateTransform ct, Rectangle r, int x )
        {
            if( x >= 0 )
            {
                g.DrawLine( pen, x, r.Bottom, x, r.Top );
            }
        }

        private void DrawTick( Graphics g, CoordinateTransform ct, Rectangle r, int x )
        {
            // The tick is drawn only where the cursor is drawn; with x 100 and y 40 it runs from
            // (95,40) to (105,40).
            if( x >= 0 )
            {
                int y = MapY( ct );
                if( y >= 0 )
                {
                    g.DrawLine( pen, x - 5, y, x + 5, y );
                }
            }
        }

        #endregion

        private void OnChanged( Object sender, EventArgs e )
        {
            RequestRedraw();
        }
    }
}
