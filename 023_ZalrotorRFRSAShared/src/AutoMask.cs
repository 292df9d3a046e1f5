/*
 * Builds a simplified upper envelope (mask) of a waveform by rendering it into an off-screen
 * bitmap and reading the outline back. Generate runs four steps in a fixed order, and each step
 * works on the state left by the one before. BuildInitialMask fills m_normalized with one
 * data-unit value per bitmap column. SmoothMask and SimplifyMask reduce that array to a short list
 * in m_selectPoints. OutputMaskPoints maps column indices back to waveform X and lifts each point
 * by the Y spacing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    public class AutoMask
    {
        /// <summary>
        /// One value per bitmap column: pixel Y while drawing, then data-unit mask height after the
        /// scan.
        /// </summary>
        private double[] m_normalized;
        private List<MaskPoint> m_selectPoints = new List<MaskPoint>();
        private IWaveform m_wfm; 
        private double m_xSpacing;
        private double m_ySpacing;
        /// <summary>
        /// When set, it is drawn on and left undisposed; its width, not the sample count, then sets
        /// the column count.
        /// </summary>
        private Bitmap m_bitmap; // leave null, if you want AutoMask to create its own
        private int m_normPoints; 
        /// <summary>
        /// Never reassigned in the code shown, so the top-mask branches (max, scan from the top)
        /// are the ones taken.
        /// </summary>
        private bool m_isTopMask = true;

        public AutoMask(IWaveform waveform)
        {
            if (waveform == null)
            {
                throw new ArgumentException("Null waveform");
            }
            if (!waveform.EquallySpacedX)
            {
                throw new ArgumentException("Non-equally spaced X values not supported");
            }
            if (waveform.MinMax)
            {
                throw new ArgumentException("MinMax waveforms not supported");
            }
            m_wfm = waveform;
        }

        /// <summary>
        /// Steps must stay in this order, since each step reads m_normalized or m_selectPoints as
        /// the previous step left them.
        /// </summary>
        public void Generate(double xSpacing, double ySpacing, out MaskPoint[] mask)
        {
            m_xSpacing = xSpacing;
            m_ySpacing = ySpacing;

            BuildInitialMask();
            SmoothMask();
            SimplifyMask();

            mask = OutputMaskPoints();
        }

        private void BuildInitialMask()
        {
            int numPoints = m_wfm.Count;
            double[] ypts = GetWaveformPoints(m_wfm);
            // With two or fewer samples nothing is drawn, and m_normalized and m_normPoints keep
            // whatever an earlier call left.
            if (numPoints > 2)
            {
                Bitmap map = null;
                if (m_bitmap == null)
                {
                    // Size equals numPoints up to 801, so with the built-in bitmap there are at
                    // most as many columns as samples.
                    int size = Math.Min(801, numPoints);   // this controls the detail level
                    map = new Bitmap(size, size);
                }
                else
                {
                    map = m_bitmap;
                }
                Graphics g = Graphics.FromImage(map);
                g.Clear(Color.White);
                // Find the y-range of the waveform, with 10% margin
                float wfmMaxY;
                float wfmMinY;
                m_wfm.GetYRange(out wfmMinY, out wfmMaxY);
                // Get the x-range of the waveform
                double wfmMinX, wfmMaxX;
                m_wfm.GetXRange(out wfmMinX, out wfmMaxX);
                // extend range 10%
                wfmMinY -= (wfmMaxY - wfmMinY) / 10.0f;
                // Uses the already lowered minimum, so the top grows a little more. Example: 0..10
                // becomes -1..11.1.
                wfmMaxY += (wfmMaxY - wfmMinY) / 10.0f;

                // setup the physical offset
                double bitmapXMin = 0.0;
                double bitmapXMax = (double)(map.Width - 1);
                double bitmapYMin = 0.0;
                double bitmapYMax = (double)(map.Height - 1);

                double xPixelsPerPoint = (bitmapXMax - bitmapXMin) / (double)(numPoints - 1);
                // vertically we want to have at least 1.0 divergence to account for a single horizontal line
                double yPixelsPerUnit; // invert when rendering
                // A flat waveform has no range to scale. One pixel per unit is used, and the
                // minimum is lowered by half the bitmap height so the line sits mid-image.
                if (wfmMaxY == wfmMinY)
                {
                    yPixelsPerUnit = 1.0;
                    wfmMinY = (float)(wfmMinY - ((bitmapYMax - bitmapYMin) / (2.0 * yPixelsPerUnit)));
                }
                else
                {
                    yPixelsPerUnit = (bitmapYMax - bitmapYMin) / (wfmMaxY - wfmMinY);
                }

                // Radians per unit is x distance times the number of points per unit(step) times TWO
                // this takes the 0 to 45 degree set by the instantaneous ratio of pixels in 
                // x and y and changes them to a thickens
                // if you want a smoother or less angled mask, adjust the factor of 2
                double radiansPerUnitToAdd = 2.0 * m_xSpacing * (bitmapXMax - bitmapXMin) / (wfmMaxX - wfmMinX);
                double piOver4 = Math.Asin(1.0);

                // Example: 1001 samples on an 801-wide bitmap gives 0.8 pixels per point and
                // (int)(1001*0.8) = 800 columns.
                m_normPoints = (int)(numPoints * xPixelsPerPoint);
                m_normalized = new double[m_normPoints];

                // this is the 0-full bitmap range
                int x = 0;
                int lastX = 0;
                double lastY = 0.0;

                // draw lines on the map
                for (x = 0; x < m_normPoints; x++)
                {
                    // Each column covers samples [i1, i2). Below one pixel per point, several
                    // samples fall into one column and the max over them is taken.
                    int i1 = (int)(x / xPixelsPerPoint);
                    int i2 = (int)((x + 1) / xPixelsPerPoint);
                    // Rounding can leave trailing samples unassigned. Widening the last column to
                    // numPoints pulls them all into its max.
                    if ((x == m_normPoints - 1) && i2 < numPoints - 1)
                    {   // better to have an extra point than miss one
                        i2 = numPoints;
                    }
                    double val = m_isTopMask ? maxElement(ypts, i1, i2) : minElement(ypts, i1, i2);
                    // An empty or all-NaN range returns ±Double.MaxValue; it is drawn at the
                    // bottom of the range instead.
                    val = (Math.Abs(val) == Double.MaxValue) ? wfmMinY : val;
                    if ((x == m_normPoints - 1) && i2 < numPoints - 1)
                    {   // better to have an extra point than miss one
                        val = Math.Max(val, maxElement(ypts, i2, numPoints));
                    }

                    // inverse y (bitmaps have y at top)
                    double y = bitmapYMax - (val - wfmMinY) * yPixelsPerUnit;

                    // store the normalized value for easier analysis later
                    m_normalized[x] = y;

                    if (x > 0)
                    {
                        double rise = (y - lastY) / (x - lastX);
                        double radians = Math.Atan(rise);
                        double ratioToRightAngle = Math.Abs(radians) / piOver4;
                        // Pen width grows with the segment's steepness and is clamped to 1, so
                        // flat runs get a single-pixel line. A thicker pen pushes the black
                        // outline above steep edges, giving the mask extra clearance there.
                        float penWidth = (float)(ratioToRightAngle * radiansPerUnitToAdd);
                        penWidth = Math.Max(1.0f, penWidth);
                        // this pen will add some pan left and up a bit
                        Pen pen = new Pen(Color.Black, penWidth);
                        pen.LineJoin = LineJoin.MiterClipped;
                        pen.EndCap = LineCap.Flat;
                        pen.StartCap = LineCap.Flat;
                        g.DrawLine(pen, new Point(lastX, (int)lastY), new Point(x, (int)y));
                    }

                    lastX = x;
                    lastY = y;
                }

                // find actual Y points
                for (x = 0; x < m_normPoints; x++)
                {
                    bool found = false;

                    // Scans each column from the top edge down to the first black pixel, which is
                    // the upper edge of the thick stroke. Row bitmapYMax is never tested.
                    int y = (int)(m_isTopMask ? bitmapYMin : (bitmapYMax - 1.0));

                    int white = Color.White.ToArgb();
                    while ((!found) && (0 <= y) && ((double)y < bitmapYMax))
                    {
                        Color c = map.GetPixel(x, y);
                        if (c.ToArgb() != white)
                        {
                            found = true;
                        }
                        else
                        {
                            y = y + (m_isTopMask ? 1 : -1);
                        }
                    }

                    // Converts the pixel row back to data units. If no pixel was found, y ends at
                    // bitmapYMax and the value becomes wfmMinY.
                    double yData = wfmMinY + (bitmapYMax - y) / yPixelsPerUnit;

                    m_normalized[x] = yData;
                }

                g.Dispose();
                if (m_bitmap == null) map.Dispose();
            }
        }

        private void SmoothMask()
        {
            // Replaces each block of three columns with its max, flattening single-column dips.
            // Example: 800 columns give 266 blocks; columns 798 and 799 are left as they were.
            if (m_normPoints > 2)
            {
                int pts = (int)((m_normPoints) / 3.0);
                for (int j = 0; j < pts; j++)
                {
                    int j1 = j * 3;
                    int j2 = (j + 1) * 3;
                    double mink = m_isTopMask ? maxElement(m_normalized, j1, j2) : minElement(m_normalized, j1, j2);
                    fill(m_normalized, j1, j2, mink);
                }
            }
        }

        private void SimplifyMask()
        {
            // reduce slope changes
            if (m_normPoints > 2)
            {
                // slopeChange[i] is the absolute second difference at column i-1: how sharply the
                // outline bends there.
                double[] slopeChange = new double[m_normPoints];
                slopeChange[0] = slopeChange[1] = 0.0;
                int i;
                for (i = 2; i < m_normPoints; i++)
                {
                    double slope1 = (m_normalized[i - 1] - m_normalized[i - 2]);
                    double slope2 = (m_normalized[i] - m_normalized[i - 1]);
                    slopeChange[i] = Math.Abs(slope2 - slope1);
                }
                double maxSlope = maxElement(slopeChange, 0, m_normPoints);
                // Only bends above 5% of the largest bend keep a point. If the outline is a
                // straight line, the cutoff is 0 and only the two endpoints remain.
                double sloopeCutOff = maxSlope * 0.05;

                m_selectPoints.Clear();
                m_selectPoints.Add(new MaskPoint(0, m_normalized[0]));
                for (i = 2; i < m_normPoints - 1; i++)
                {
                    if (slopeChange[i] > sloopeCutOff)
                    {
                        // The bend measured at i sits at i-1, so that column becomes the vertex.
                        // Endpoints are always added separately.
                        m_selectPoints.Add(new MaskPoint(i - 1, m_normalized[i - 1]));
                    }
                }
                m_selectPoints.Add(new MaskPoint(m_normPoints - 1, m_normalized[m_normPoints - 1]));
            }
        }

        private MaskPoint[] OutputMaskPoints()
        {
            List<MaskPoint> maskPoints = new List<MaskPoint>();
            if (m_wfm != null)
            {
                double minX, maxX;
                m_wfm.GetXRange(out minX, out maxX);
                // Spreads the columns evenly over the X range, and each column is placed at its
                // centre (half a step in). Example: X 0..799 with 800 columns puts column 10 at
                // 10.5.
                double nStep = (maxX - minX) / (m_normPoints - 1);
                double nMinX = minX + nStep / 2.0;

                foreach (MaskPoint mp in m_selectPoints)
                {
                    double x = mp.x;
                    double y = mp.y;
                    // expand the mask by a bit, so that it passes for same waveform
                    y += m_ySpacing;
                    maskPoints.Add(new MaskPoint(nMinX + nStep * x, y));
                }
            }
            return maskPoints.ToArray();
        }

        private double[] GetWaveformPoints(IWaveform wfm)
        {
            double[] ypts = new double[wfm.Count];
            for (int i = 0; i < wfm.Count; i++)
            {
                WaveformPoint p = wfm[i];
                if (!p.IsValid)
                {
                    // NaN marks invalid samples; maxElement and minElement skip them.
                    ypts[i] = Double.NaN;
                }
                else
                {
                    ypts[i] = p.yMaximum;
                }
            }
            return ypts;
        }

        /// <summary>
        /// Max over [i1, i2), stopping at the array end and skipping NaN. An empty, reversed or
        /// all-NaN range yields double.MinValue, which callers must check.
        /// </summary>
        private double maxElement(double[] a, int i1, int i2)
        {
            if ((a == null) || (i1 > i2))
            {
                return double.MinValue;
            }
            double val = double.MinValue;
            for (int i = i1; i < i2; i++)
            {
                if (i >= a.Length) break;
                double v = a[i];
                if (!double.IsNaN(v))
                {
                    val = Math.Max(val, a[i]);
                }

            }
            return val;
        }

        private double minElement(double[] a, int i1, int i2)
        {
            if ((a == null) || (i1 > i2))
            {
                return double.MaxValue;
            }
            double val = double.MaxValue;
            for (int i = i1; i < i2; i++)
            {
                if (i >= a.Length) break;
                double v = a[i];
                if (!double.IsNaN(v))
                {
                    val = Math.Min(val, a[i]);
                }
            }
            return val;
        }

        /// <summary>
        /// Writes v into [i1, i2) and stops quietly at the array end, so a partial last block
        /// cannot overrun.
        /// </summary>
        private void fill(double[] a, int i1, int i2, double v)
        {
            if (a != null)
            {
                for (int i = i1; i < i2; i++)
                {
                    if (i >= a.Length) return;
                    a[i] = v;
                }
            }
        }
    }
}
