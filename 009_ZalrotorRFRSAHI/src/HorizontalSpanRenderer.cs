/*
 * Draws a horizontal line with an arrowhead at each end, spanning the X positions of two scalar
 * results at a chosen height in the plot. SetResults stores both results and subscribes to their
 * changes, and each change requests a redraw. Draw maps the current result values through the
 * coordinate transform every time it runs. UpdateColors creates the pen and brush from the
 * palette, and CleanupGraphicsResources releases them.
 */
using System;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Draws a span indicating horizontal distance
	/// </summary>
	public class HorizontalSpanRenderer : Renderer
	{
        public HorizontalSpanRenderer()
        {
        }

        private IScalarResult leftResult;
        private IScalarResult rightResult;

        private double vertPosition = 0.5; // 0.0 at bottom, 1.0 at top.
        private Pen pen;
        private Brush brush;

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            int left, right;
            MapPoints(ct, out left, out right);
            // Both results must be set before anything is drawn; a mapped X may lie left of the
            // visible area and be negative.
            if (leftResult != null && rightResult != null)
            {
                // Height is measured up from the bottom edge: with r.Bottom 300, r.Height 200 and
                // vertPosition 0.5, y is 200.
                int y = r.Bottom - RSAMath.RoundInt(r.Height * vertPosition);
 
                g.DrawLine(pen, left, y, right, y);
                GraphicsHelper.DrawArrow(g, left, y, GraphicsHelper.ArrowOrientation.Left, brush);
                GraphicsHelper.DrawArrow(g, right, y, GraphicsHelper.ArrowOrientation.Right, brush);
            }
		}

		public override RenderingPlaneType RenderingPlane 
		{
			get {return RenderingPlaneType.Overlay;}
		}

		protected override void UpdateColors()
		{
			base.UpdateColors ();
			pen = new Pen (CurrentPalette .HorizontalSpan);
			brush = new SolidBrush (CurrentPalette.HorizontalSpan);
		}

		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources ();
            this.DisposeObject(ref pen);
            this.DisposeObject(ref brush);
		}

        public void SetResults(IScalarResult leftResult, IScalarResult rightResult)
        {
            this.leftResult = leftResult;
            this.rightResult = rightResult;

            // Earlier subscriptions are dropped first, so results replaced by a later call stop
            // triggering redraws.
            NotifyHelper.RemoveAll();
            NotifyHelper.Add(leftResult, OnResultChanged, true);
            NotifyHelper.Add(rightResult, OnResultChanged, true);
            NotifyHelper.Initialize();
        }

        public double VerticalPositionPercent
        {
            set
            {
                if (this.vertPosition != value)
                {
                    // The percent is stored as a fraction, so 25 becomes 0.25.
                    this.vertPosition = value / 100.0;
                    RequestRedraw();
                }
            }
        }

        private void MapPoints(CoordinateTransform ct, out int left, out int right)
        {
            // -1 marks a side whose result is unset.
            left = right = -1;

            if (leftResult != null)
            {
                left = ct.MapWorldXToClientX(leftResult.Value);
            }

            if (rightResult != null)
            {
                right = ct.MapWorldXToClientX(rightResult.Value);
            }
        }

        private void OnResultChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
	}
}
