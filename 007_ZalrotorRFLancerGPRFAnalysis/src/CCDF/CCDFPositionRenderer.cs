using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public class CCDFPositionRenderer : Renderer
    {
        #region Public Properties

        public ICCDFParameters Parameters
        {
            set
            {
                m_parameters = value;
                // Redraws when the readout x position changes; Results below handles the y side.
                this.NotifyHelper.Add(m_parameters.ReadoutX, "ValueChanged", Readout_ValueChanged, false);
                this.NotifyHelper.Initialize();
            }
        }

        public ICCDFResults Results
        {
            set
            {
                m_results = value;
                this.NotifyHelper.Add(m_results.ReadoutY, "ValueChanged", Readout_ValueChanged, false);
                this.NotifyHelper.Initialize();
            }
        }

        public override void Draw(System.Drawing.Graphics g, CoordinateTransform ct, System.Drawing.Rectangle r)
        {
            // Nothing is drawn until both the parameters and the results have been set.
            if (m_results == null || m_parameters == null)
            {
                return;
            }

            double x = m_parameters.ReadoutX.Value;
            // The arrow's y comes from ReadoutYPosition, while redraws are triggered by changes to
            // ReadoutY.
            double y = m_results.ReadoutYPosition.Value;
            DrawPositionArrow(g, ct, r, x, y);
        }

        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                // TopOnly: the arrow is drawn above the trace data.
                return RenderingPlaneType.TopOnly;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Instructs this renderer to update its renderings cached color resources.
        /// </summary>
        /// <remarks>A handler for this method is responsible for updating named color resources cached
        /// in this class.</remarks>
        protected override void UpdateColors()
        {
            base.UpdateColors();
            // The brush is rebuilt from the current palette each time the colors update, so the
            // arrow follows palette changes.
            this.brush = new SolidBrush(this.CurrentPalette.ErsatzMarker);
        }

        /// <summary>
        /// Instructs this renderer to cleanup its cached graphics resources in preparation for its disposal.
        /// </summary>
        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            // Disposes the cached brush and clears the field.
            this.DisposeObject<Brush>(ref this.brush);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called to draw the position indicator arrow, pinned to the graph edge when the position is off screen.
        /// </summary>
        /// <param name="g">The graphics context to render into</param>
        /// <param name="ct">The CoordinateTransform to apply to render the data</param>
        /// <param name="r">The bounds of the draw area</param>
        /// <param name="x">x-position of the readout marker.</param>
        /// <param name="y">y-position of the readout marker.</param>
        private void DrawPositionArrow(Graphics g, CoordinateTransform ct, Rectangle r, double x, double y)
        {
            Point p = ct.MapWorldToClientCoordinates(x, y);

            Point[] points = new Point[3];
            // Off the left edge the arrow lies flat at a fixed height (12 px), pointing left at x
            // = 0, with its base 8 px inward from its tip.
            if (p.X < 0)
            {
                points[0].X = 0;
                points[0].Y = m_positionArrowYPos;

                points[1].X = m_positionArrowSize;
                points[1].Y = m_positionArrowYPos - m_positionArrowSize / 2;

                points[2].X = m_positionArrowSize;
                points[2].Y = m_positionArrowYPos + m_positionArrowSize / 2;
            }
            else if (r.Right < p.X)
            {
                points[0].X = r.Right;
                points[0].Y = m_positionArrowYPos;

                points[1].X = r.Right - m_positionArrowSize;
                points[1].Y = m_positionArrowYPos - m_positionArrowSize / 2;

                points[2].X = r.Right - m_positionArrowSize;
                points[2].Y = m_positionArrowYPos + m_positionArrowSize / 2;
            }
            else
            {
                // On screen the tip sits on the point and the base is 8 px below it, 4 px either
                // side, so the arrow points up at the readout. Only the x range is checked; y is
                // not clamped.
                points[0].X = p.X;
                points[0].Y = p.Y;

                points[1].X = p.X - m_positionArrowSize / 2;
                points[1].Y = p.Y + m_positionArrowSize;

                points[2].X = p.X + m_positionArrowSize / 2;
                points[2].Y = p.Y + m_positionArrowSize;
            }

            SafeFillPolygon(g, points);
        }

        /// <summary>
        /// Exception safe version of FillPolygon
        /// </summary>
        /// <param name="g">The graphics context to render into</param>
        /// <param name="points">The polygon vertices</param>
        private void SafeFillPolygon(Graphics g, Point[] points)
        {
            try
            {
                // Any exception from filling the polygon is swallowed, so the arrow is simply not
                // drawn and rendering of the graph goes on.
                g.FillPolygon(brush, points);
            }
            catch (Exception)
            {
                // could be out-of-memory exception or something else... ignore the exception
            }
        }

        /// <summary>
        /// Event handler called when the readout value changes
        /// </summary>
        private void Readout_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
        #endregion

        #region Private Data
        ICCDFParameters m_parameters;
        ICCDFResults m_results;
        /// <summary>
        /// Size of the arrow in pixels: its length, and its base width when on screen.
        /// </summary>
        int m_positionArrowSize = 8;
        /// <summary>
        /// Fixed client y in pixels used for the arrow whenever it is pinned to the left or right
        /// edge.
        /// </summary>
        int m_positionArrowYPos = 12;
        Brush brush;
        #endregion
    }
}
