using System;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Renders graticules
	/// </summary>
	public class GraticuleRenderer : Renderer
	{
        private bool showGraticule = true;
        private double xStart = 0.1;  // Log display start
        private double xStop = 1.0;   // Log display stop
        private int ny = 10;
        private int nx = 10;
        private bool xLogDisplay;     // false = Linear display, true = Log display
        private Pen pen;

        public GraticuleRenderer()
        {
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (showGraticule)
            {
                // Main border rectangle
                g.DrawRectangle(pen, new Rectangle(r.Location, new Size(r.Width - 1, r.Height - 1)));

                // Draw nx-1 divider lines in x direction
                if (xLogDisplay)
                {
                    DrawLogXGraticule(g, ct, r);
                }
                else
                {
                    DrawLinXGraticule(g, r);
                }

                // Draw ny-1 divider lines in y direction
                DrawLinYGraticule(g, r);
            }
       }

        // Draws the logarithmic x graticules
        private void DrawLogXGraticule(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing can fall in range unless 0 < xStart < xStop
            if (!(xStart > 0) || !(xStop > xStart))
            {
                return;
            }

            // Find the range nearest power of 10 and values
            double dStart = Math.Pow(10, Math.Floor(Math.Log10(xStart)));
            // Rounds xStart down and xStop up to powers of ten; for example, 0.3 and 45 give 0.1
            // and 100. Both values must be positive for Log10.
            double dStop = Math.Pow(10, Math.Ceiling(Math.Log10(xStop)));

            int pwr = 0;
            int numLines = 0;

            // Loop is so we ensure a minimum of 7 lines in x display
            do
            {
                // Earlier passes stay drawn, and only this pass's in-range lines count toward the
                // minimum of 7.
                numLines = 0;

                // Go in powers of 10 for drawing vertical lines
                for (double dStartPwrTen = dStart; dStartPwrTen < dStop; dStartPwrTen *= 10)
                {
                    // Draw lines within the current power of 10
                    double dStopPwrTen = dStartPwrTen;
                    double dStepPwrTen = dStartPwrTen * 10;
                    double step = dStartPwrTen / Math.Pow(10, pwr);

                    // Keep track of a minimum number of lines between graticules in x space
                    numLines += DrawMinorLogXGraticuleLines(g, ct, r, xStart, xStop, dStopPwrTen, dStepPwrTen, step);
                }
                // Each pass makes the step ten times finer. For the decade 1 to 10, pass 0 draws
                // 1, 2, ..., 10 and pass 1 draws 1.0, 1.1, ..., 10.
                pwr++;
            }
            while (numLines < 7);  // xAxisLogMinorGraticuleMin = 7 lines min
        }

        private int DrawMinorLogXGraticuleLines(Graphics g, CoordinateTransform ct, Rectangle r,
            double wStart, double wStop, double dStart, double dStop, double dStep)
        {
            int count = 0;

            // The inclusive bound also draws the start of the next decade. Lines outside xStart to
            // xStop are skipped and not counted.
            for (double d = dStart; d <= dStop; d += dStep)
            {
                // Do not plot if out of range
                if (d >= wStart && d <= wStop)
                {
                    int dMapped = ct.MapWorldXToClientX(d);

                    // Draw vertical line at graticule
                    g.DrawLine(pen, dMapped, r.Top, dMapped, r.Bottom);
                    count++;
                }
            }

            return count;
        }
 
        private void DrawLinXGraticule(Graphics g, Rectangle r)
        {
            // Draw nx-1 dividers, doesn't include main rectangle
            for (int i = 1; i < nx; ++i)
            {
                // Rounding each position separately spreads the dividers evenly; with a width of
                // 500 and nx of 10, they fall every 50 pixels from r.Left.
                int x = r.Left + (int)Math.Round((float)i * (float)r.Width / nx);
                // Stops at r.Bottom - 1 to stay inside the border, which is drawn one pixel short
                // of r's size.
                g.DrawLine(pen, x, r.Top, x, r.Bottom - 1);
            }
        }

        private void DrawLinYGraticule(Graphics g, Rectangle r)
        {
            // Draw ny-1 dividers, doesn't include main rectangle
            for (int i = 1; i < ny; ++i)
            {
                int y = r.Top + (int)Math.Round((float)i * (float)r.Height / ny);
                g.DrawLine(pen, r.Left, y, r.Right - 1, y);
            }
        }


		public override RenderingPlaneType RenderingPlane 
		{
			get {return RenderingPlaneType.Graticule;}
		}

		protected override void UpdateColors()
		{
			base.UpdateColors ();
			pen = new Pen (CurrentPalette.Graticule);
		}

		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources ();
            this.DisposeObject(ref pen);
		}

        public IGraphParameters GraphParameters
        {
            set
            {
                NotifyHelper.Add(value.ShowGraticule, "ValueChanged", ShowGraticule_ValueChanged, true);
                NotifyHelper.Initialize();
            }
        }

        private void ShowGraticule_ValueChanged(object sender, EventArgs e)
        {
            // Senders that are not boolean parameters are ignored.
            IBooleanParameter param = sender as IBooleanParameter;

            if (param != null)
            {
                this.showGraticule = param.Value;
                RequestRedraw();
            }
        }

        /// <summary>
        /// Until these parameters report a value, the log display uses xStart 0.1 and xStop 1.0.
        /// </summary>
        public void SetXLogDisplayParameters(
            IReadOnlyBooleanParameter xLogDisplayParameter,
            INumericParameter xStartParameter,
            INumericParameter xStopParameter)
        {
            NotifyHelper.Add(xLogDisplayParameter, "ValueChanged", xLogDisplayParameter_ValueChanged, true);
            NotifyHelper.Add(xStartParameter, "ValueChanged", xStartParameter_ValueChanged, true);
            NotifyHelper.Add(xStopParameter, "ValueChanged", xStopParameter_ValueChanged, true);

            NotifyHelper.Initialize();
        }

        private void xLogDisplayParameter_ValueChanged(object sender, EventArgs e)
        {
            IReadOnlyBooleanParameter param = sender as IReadOnlyBooleanParameter;

            if (param != null)
            {
                this.xLogDisplay = param.Value;
                RequestRedraw();
            }
        }

        private void xStartParameter_ValueChanged(object sender, EventArgs e)
        {
            INumericParameter param = sender as INumericParameter;

            if (param != null)
            {
                this.xStart = param.Value;
                RequestRedraw();
            }
        }

        private void xStopParameter_ValueChanged(object sender, EventArgs e)
        {
            INumericParameter param = sender as INumericParameter;

            if (param != null)
            {
                this.xStop = param.Value;
                RequestRedraw();
            }
        }
	}
}
