/*
 * Draws the CCDF graph's graticule, a border inset by one pixel plus evenly spaced interior grid
 * lines, using the palette's graticule color, unless the graph parameters turn the graticule off.
 */
using System.Drawing;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    public class CCDFGraticuleRenderer : Renderer
    {
        private IGraphParameters graphParameters;
        private Pen pen;

        /// <summary>
        /// These are division counts, not line counts: ny 6 gives 5 horizontal interior lines and
        /// nx 10 gives 9 vertical ones.
        /// </summary>
        int ny = 6;
        int nx = 10;

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // With no parameters assigned the graticule is always drawn.
            if ((graphParameters != null) && !graphParameters.ShowGraticule.Value)
                return;

            g.DrawRectangle(pen, new Rectangle(r.Location, new Size(r.Width-1, r.Height-1)));
            
            for (int i = 1; i < ny; ++i)
            {
                // For r.Top 0 and a height of 300, i from 1 to 5 gives y at 50, 100, 150, 200 and
                // 250.
                int y = r.Top + i * (r.Bottom - r.Top) / ny;
                g.DrawLine(pen, r.Left, y, r.Right-1, y);
            }
            
            for (int i = 1; i < nx; ++i)
            {
                int x = r.Left + i * r.Width / nx;
                g.DrawLine(pen, x, r.Top, x, r.Bottom-1);
            }
        }

        public IGraphParameters GraphParameters
        {
            set { graphParameters = value; }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Graph; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();

            pen = new Pen(CurrentPalette.Graticule);
        }
        
        protected override void CleanupGraphicsResources() 
        {
            base.CleanupGraphicsResources();
            DisposeObject<Pen>(ref pen);
        }

        public int XGridLines
        {
            get { return nx; }
        }

        public int YGridLines
        {
            get { return ny; }
        }
    }
}
