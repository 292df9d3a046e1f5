/*
 * Maps world values to client pixel coordinates and back, using a straight-line function per axis,
 * with an optional base-10 logarithmic X axis. Update stores the client rectangle and world
 * bounds, then ComputeTransform derives a slope and offset for each axis (mx, bx, my, by). The
 * forward maps compute m * w + b and clamp the result, and the reverse maps compute (c - b) / m.
 * Setting LogX also recomputes the transform, so it can be set before or after Update.
 */
using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Structure used for transform between world and client coordinates
    /// </summary>
    public class CoordinateTransform
    {
        /// <summary>
        /// Public access
        /// </summary>
        public void Update(Rectangle rClient,
                           double xMin, double yMin,
                           double xMax, double yMax)
        {
            // No change to transform unless all conditions are met
            if (rClient == this.rClient &&
                xMin == this.xMin &&
                yMin == this.yMin &&
                xMax == this.xMax &&
                yMax == this.yMax)
            {
                // Skips the recompute when nothing changed. The initial sentinel bounds make the
                // first call with finite bounds always fall through.
                return;
            }

            // No distance between max and min should not be allowed
            if (xMin == xMax)
            {
                // Widens a zero-width range by one on each side, so ComputeTransform never divides
                // by zero; for example, 5..5 becomes 4..6. The stored bounds are the widened ones,
                // so repeating such a call never matches the early return.
                xMin -= 1;
                xMax += 1;
            }

            if (yMin == yMax)
            {
                yMin -= 1;
                yMax += 1;
            }

            this.rClient = rClient;
            this.xMin = xMin;
            this.yMin = yMin;
            this.xMax = xMax;
            this.yMax = yMax;

            ComputeTransform();
        }
        //---------------------------------------------------------------------

        /// <summary>
        /// Get or set logarithmic X scaling
        /// </summary>
        public bool LogX
        {
            get { return logX; }
            set { logX = value; ComputeTransform(); }
        }
        //---------------------------------------------------------------------

        /// <summary>
        /// Transform world to client X-coordinate
        /// </summary>
        public int MapWorldXToClientX(double wx)
        {
            double v;

            // In log mode a world X of 0 gives negative infinity, which the clamp turns into
            // Int16.MinValue.
            v = (logX) ? Math.Log10(wx) : wx;
            return MapWorldValueToClientValue(v, mx, bx);
        }
        //---------------------------------------------------------------------

        /// <summary>
        /// Transform world to client Y-coordinate
        /// </summary>
        public int MapWorldYToClientY(double wy)
        {
            return MapWorldValueToClientValue(wy, my, by);
        }
        //---------------------------------------------------------------------

        /// <summary>
        /// Transform world to client coordinates
        /// </summary>
        public Point MapWorldToClientCoordinates(double wx, double wy)
        {
            return new Point(MapWorldXToClientX(wx), MapWorldYToClientY(wy));
        }
        //---------------------------------------------------------------------

        private int MapWorldValueToClientValue(double wval, double m, double b)
        {
            double val = m * wval + b;

            // Clamp value to prevent overflow errors
            int result;
            // Clamps to the Int16 range (-32768..32767), not the int range; for example, 40000.2
            // becomes 32767.
            if (val > Int16.MaxValue)
            {
                result = Int16.MaxValue;
            }
            else if (val < Int16.MinValue)
            {
                result = Int16.MinValue;
            }
            else
            {
                // Math.Round rounds halves to even by default: 2.5 gives 2 and 3.5 gives 4.
                result = (int)Math.Round(val);
            }

            return result;
        }
        //---------------------------------------------------------------------

        /// <summary>
        /// Transform client X-coordinate to world
        /// </summary>
        public double MapClientXToWorldX(int cx)
        {
            double val = MapClientValueToWorldValue(cx, mx, bx);

            if (logX)
            {
                // Undoes the log10 applied on the forward path.
                val = Math.Pow(10, val);
            }

            return val;
        }
        //---------------------------------------------------------------------

        /// <summary>
        /// Transform client Y-coordinate to world
        /// </summary>
        public double MapClientYToWorldY(int cy)
        {
            return MapClientValueToWorldValue(cy, my, by);
        }
        //---------------------------------------------------------------------

        private double MapClientValueToWorldValue(int val, double m, double b)
        {
            // Exact inverse of m * w + b with no rounding, so a round trip differs only by the
            // forward map's rounding.
            double r = (double)(val - b) / (double)m;
            return r;
        }
        //---------------------------------------------------------------------

        private void ComputeTransform()
        {
            double logXMax = (logX) ? Math.Log10(xMax) : xMax;
            double logXMin = (logX) ? Math.Log10(xMin) : xMin;

            // For X=10, Width=200 and world 0..100: mx=2, bx=10, so world 50 maps to 110. In log
            // mode with world 10..1000 (log 1..3): mx=100, bx=-90, so world 100 (log 2) maps to
            // 110.
            mx = (double)rClient.Width / (logXMax - logXMin);
            // The product is rounded to two decimals before it is subtracted from the client
            // origin.
            bx = rClient.X - Math.Round(mx * logXMin, 2);

            // Dividing by (yMin - yMax) makes my negative, so larger world Y values sit higher on
            // screen. For Y=0, Height=100 and world 0..50: my=-2, by=100; world 50 maps to 0 and
            // world 0 maps to 100.
            my = (double)rClient.Height / (yMin - yMax);
            by = rClient.Y - Math.Round(my * yMax, 2);
        }
        //---------------------------------------------------------------------

        private bool logX = false;
        /// <summary>
        /// Identity mapping until the first Update or LogX change.
        /// </summary>
        private double mx = 1.0;
        private double bx = 0.0;
        private double my = 1.0;
        private double by = 0.0;

        private Rectangle rClient = Rectangle.Empty;
        /// <summary>
        /// Inverted extremes that act as sentinels; no real bounds can equal them on the first
        /// Update.
        /// </summary>
        private double xMin = Double.MaxValue;
        private double yMin = Double.MaxValue;
        private double xMax = Double.MinValue;
        private double yMax = Double.MinValue;
    }
}
