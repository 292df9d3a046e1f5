/*
 * Draws a spectrogram as a stack of one-pixel-high colored strips, one per spectrogram line, and
 * converts between spectrogram line numbers and display rows. Setting Result, Parameters and
 * GlobalHIParameters subscribes handlers that keep the cached scale, offset, line range and color
 * converter current. Most of those handlers then call UpdateSpectrogram, which builds any strip
 * not already valid from result.GetLine and requests a redraw. FormatStrip turns one line of data
 * into pixel colors by taking the peak value within each pixel's frequency window. While the zoom
 * window differs from the committed scale or offset, Draw stretches or shifts the cached strips
 * instead of drawing normally.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using RSA = Zalrotor.RF.RSA.Shared;
using PluginsShared= Zalrotor.RF.Lancer.PluginsShared;
using Lancer = Zalrotor.RF.Lancer;
using System.Drawing;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;

namespace  Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Renders the spectrogram
    /// </summary>
    public class SpectrogramRenderer : OGramRendererBase, IMapSpectrogramLine
    {
        private ISpectrogramResult result;
        private ISpectrogramParameters parameters;
        private IGlobalHIParameters hiparameters;
        /// <summary>
        /// Starts at -100..0 from the constructor and is replaced from ColorMappingMinY/MaxY and
        /// the gradient once both parameter objects are set.
        /// </summary>
        private PluginsShared.ValueToColorConverter converter = new PluginsShared.ValueToColorConverter();
        /// <summary>
        /// Replaced by result_RangeOfLinesChanged; UpdateSpectrogram only builds strips whose line
        /// falls inside it and invalidates the rest.
        /// </summary>
        private LineRange range = new LineRange(0, 0);
        /// <summary>
        /// Committed vertical scale and offset, copied in by the VerticalScale and VerticalOffset
        /// handlers; Draw compares them with the zoom window to choose between normal drawing and a
        /// preview transform.
        /// </summary>
        private int vscale;
        private Int64 voffset;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SpectrogramRenderer()
            : base()
        {
            // Default color range, kept until ColorMapping_ValueChanged runs with both parameter
            // sets present.
            converter.ValueMin = -100;
            converter.ValueMax = 0;
        }

        /// <summary>
        /// Only one transform is applied per call: a scale change wins over an offset change.
        /// Neither updates vscale or voffset, so the preview repeats on every Draw until the
        /// parameter handlers commit the new values.
        /// </summary>
        public override void Draw(System.Drawing.Graphics g, Zalrotor.RF.RSA.HI.CoordinateTransform t, Rectangle r)
        {
            if (strips == null || parameters == null)
                    return;

            // The zoom window is rounded to whole units, so a change smaller than half a unit
            // still takes the normal drawing path.
            int newVscale = RSA.Shared.RSAMath.RoundInt(parameters.VerticalZoomWindow.Scale.ValueDecimal);
            int newVoffset = RSA.Shared.RSAMath.RoundInt(parameters.VerticalZoomWindow.Offset.ValueDecimal);

            if (newVscale == vscale && newVoffset == voffset)
            {
                base.Draw(g, t, r);
                return;
            }
           
            // Zoom in vertical axis
            if (newVscale != vscale)
            {
                ZoomBitmap(g, t, r, newVscale);
                return;
            }
         
            // Shift up/dwn    
            if (newVoffset != voffset)
            {
                ShiftBitmap(g, t, r, newVoffset);
                return;
            }
        }

        private void ZoomBitmap(Graphics g, Zalrotor.RF.RSA.HI.CoordinateTransform t, Rectangle r, int curScale)
        {
            // p is the strip index drawn at the pivot row. Unzoomed, strip i sits at row 2 +
            // StripCount - i - 1, so with StripCount 100 and pivot 50, p is 51 and strip 51 lands
            // on row 50.
            int p = 2 + StripCount - RSA.Shared.RSAMath.RoundInt(parameters.VerticalZoomWindow.PivotPosition) - 1;
                   
            if (curScale > vscale)
            {
                // Zooming in by n steps stretches each strip over 2^n rows around p. With p = 51
                // and zf = 2, strip 51 covers rows 50-51 and strip 50 covers rows 52-53. Rows
                // outside 0..StripCount-1 are skipped.
                int zf = 1 << (curScale - vscale);
                for (int i = 0; i < strips.Length; i++)
                {
                    OGramStrip strip = strips[i];

                    if (strip.Valid)
                    {
                        int p2 = 2 + StripCount - ((p - (p - i)*zf)) - 1;
                        for (int j = 0; j < zf; j++)
                        {
                            int k = j + p2;
                            if (k >= 0 && k < StripCount)
                            {
                                g.DrawImage(strips[i].Bitmap, 2, k);
                            }
                        }
                    }
                }                      
            }
            else
            {
                // Zooming out by n steps keeps one strip in every 2^n, counted from p, and packs
                // them toward the pivot. With p = 51 and zf = 2, strip 51 stays on row 50 and
                // strip 49 moves to row 51. The remainder is zero for multiples on either side of
                // p, negative differences included.
                int zf = 1 << (vscale - curScale);
                for (int i = 0; i < strips.Length; i++)
                {
                    if (((p - i) % zf) == 0)
                    {
                        OGramStrip strip = strips[i];
                        if (strip.Valid)
                        {
                            int p2 = 2 + StripCount - ((p - (p - i) / zf)) - 1;
                            g.DrawImage(strips[i].Bitmap, 2, p2);
                        }
                    }
                }            
            }
        }

        private void ShiftBitmap(Graphics g, Zalrotor.RF.RSA.HI.CoordinateTransform t, Rectangle r, Int64 curOffset)
        { 
            // Every strip moves by the offset difference; an increase of 3 draws strip 0 three
            // rows below its usual row 2 + StripCount - 1.
            int o = (int)(curOffset - voffset);

            for (int i = 0; i < strips.Length; i++)
            {
                OGramStrip strip = strips[i];
                if (strip.Valid)
                {
                    g.DrawImage(strips[i].Bitmap, 2, 2 + StripCount - i - 1 + o);
                }
            }
        }

        /// <summary>
        /// Notification of when the spectrogram is resized (changed in height).
        /// </summary>
        public override void ResizeBitmap(int width, int height)
        {
            // StripCount is captured before base.ResizeBitmap so that a height change that alters
            // the strip count can be written back to VerticalRange before the strips are refilled.
            int strip = StripCount;
            base.ResizeBitmap (width, height);
            if (parameters != null)
            {
                if (strip != StripCount)
                {
                    parameters.VerticalRange.Value = StripCount;
                }

                UpdateSpectrogram();
            }
        }

           
        public ISpectrogramParameters Parameters
        {
            set
            {
                this.parameters = value;

                // Both color bounds share ColorMapping_ValueChanged, and frequency offset and
                // scale share FrequencyAxis_ValueChanged, since either change of a pair alters
                // every strip's colors.
                NotifyHelper.Add(parameters.VerticalOffset, VerticalOffset_ValueChanged, true);
                NotifyHelper.Add(parameters.VerticalScale, VerticalScale_ValueChanged, true);
                NotifyHelper.Add(parameters.ColorMappingMinY, ColorMapping_ValueChanged, true);
                NotifyHelper.Add(parameters.ColorMappingMaxY, ColorMapping_ValueChanged, true);
                NotifyHelper.Add(parameters.FrequencyOffset, FrequencyAxis_ValueChanged, true);
                NotifyHelper.Add(parameters.FrequencyScale, FrequencyAxis_ValueChanged, true);
                NotifyHelper.Initialize();
            }
        }

        public IGlobalHIParameters GlobalHIParameters
        {
            set
            {
                this.hiparameters = value;

                // Gradient changes go through the same handler as the color bounds, which does
                // nothing until the spectrogram parameters are also set.
                NotifyHelper.Add(hiparameters.IntensityColorGradient, "ValueChanged", ColorMapping_ValueChanged, true);
                NotifyHelper.Initialize();
            }
        }

        public ISpectrogramResult Result
        {
            set
            {
                this.result = value;

                NotifyHelper.Add(result, result_ValueChanged, false);                
                NotifyHelper.Add(result, "NewLines", result_NewLines, false);
                NotifyHelper.Add(result, "RangeOfLinesChanged", result_RangeOfLinesChanged, true);
                NotifyHelper.Add(result, "Recalled", result_Recalled, false);
                NotifyHelper.Initialize();
            }
        }

        /// <summary>
        /// We implement IMapSpectrogramLine in the renderer for convenience.
        /// </summary>
        public int MapSpectrogramLineToDisplayLine(long sl)
        {
            int dl = 2 + (int)(StripCount - 1 - sl + voffset);
            if (dl < 2)
            {
                dl = -1;
            }

            if (dl >= 2 + StripCount)
            {
                dl = 4 + StripCount + 1;
            }
            
            return dl;
        }

        public long MapDisplayLineToSpectrogramLine(int dl)
        {
            Int64 sl =  2 + ((StripCount - 1 - dl) + voffset);
            return System.Math.Max(voffset, sl);
        }

        private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
        {
            // Erase runs first because UpdateSpectrogram only rebuilds strips that are not already
            // valid, and a frequency change alters every strip.
            Erase();
            UpdateSpectrogram();
        }

        private void VerticalOffset_ValueChanged(object sender, EventArgs e)
        {
            // Unlike the frequency and color handlers, this one erases without calling
            // UpdateSpectrogram.
            voffset = RSA.Shared.RSAMath.RoundInt(parameters.VerticalOffset.ValueDecimal);
            Erase();
        }

        private void VerticalScale_ValueChanged(object sender, EventArgs e)
        {
            // The scale is only recorded; Draw uses it as the baseline for the zoom preview.
            vscale = RSA.Shared.RSAMath.RoundInt(parameters.VerticalScale.ValueDecimal);            
        }

        private void ColorMapping_ValueChanged(object sender, EventArgs e)
        {
            // Both parameter sets are required: the gradient comes from the global HI parameters
            // and the bounds come from the spectrogram parameters.
            if (parameters == null || hiparameters == null)
                return;

            RSA.Shared.IntensityColor c = hiparameters.IntensityColorGradient.Value;
            converter.ColorScheme = c;
            converter.ValueMin = (float)parameters.ColorMappingMinY.Value;
            converter.ValueMax = (float)parameters.ColorMappingMaxY.Value;
            Erase();
            UpdateSpectrogram();
        }

        private void result_ValueChanged(object sender, EventArgs e)
        {
            Erase();
            UpdateSpectrogram();
        }

        private void result_NewLines(object sender, EventArgs e)
        {
            // Expects e to be a ClientNotifyArgs wrapping a NewLinesEventArg; any other argument
            // yields null here and throws on the next access. Scroll moves the existing strips by
            // the new line count before UpdateSpectrogram fills any strip left invalid.
            RSA.Shared.ClientNotifyArgs arg = e as RSA.Shared.ClientNotifyArgs;
            NewLinesEventArg arg2 = arg.Argument as NewLinesEventArg;
            int nlines = arg2.NumberNewLines;

            Scroll(nlines);
            UpdateSpectrogram();
        }

        private void result_RangeOfLinesChanged(object sender, EventArgs e)
        {
            range = result.RangeOfLines;
            // An empty range still replaces the cached one, but the refill is skipped.
            if (range.Range == 0)
                return;

            UpdateSpectrogram();
        }

        private void result_Recalled(object sender, EventArgs e)
        {
            // A recall is handled as a range change, so the strips follow the recalled lines.
            result_RangeOfLinesChanged(sender, e);
        }

        private void UpdateSpectrogram()
        {
            if (result == null || parameters == null)
                return;

            // Horizontal axis params
            // Horizontal axis for spectrogram
            long count = StripWidth;
            // One color buffer of StripWidth entries is reused for every strip built in this pass.
            Color [] strip = new Color[count];
            // The visible band is centered on FrequencyOffset and has a total width of
            // FrequencyScale; for example, 1 GHz and 20 MHz give 990 to 1010 MHz.
            double viewSpan = parameters.FrequencyScale.Value / 2.0;
            double viewCenter = parameters.FrequencyOffset.Value;
            double viewFreqMin = viewCenter - viewSpan;
            double viewFreqMax = viewCenter + viewSpan;

            for (int i = 0; i < StripCount; i++)
            {
               OGramStrip s = strips[i];
               // Strip i shows spectrogram line i + voffset. Strips that are already valid keep
               // their colors. Strips whose lines lie outside the result's range are invalidated.
               // A line that comes back null or invalid leaves its strip untouched.
               if (range.InRange(i + voffset))
               {
                  if (!s.Valid)
                  {
                      SpectrogramLine data = result.GetLine(i + voffset);

                      if (data != null && data.Valid)
                      {
                          FormatStrip(data, strip, viewFreqMin, viewFreqMax);
                          s.SetColors(strip);
                      }
                   }
               }
               else
               {
                    s.Valid = false;
               }
            }

            base.RequestRedraw();
        }

        private void FormatStrip(SpectrogramLine data, Color [] strip, double fStripStart, double fStripStop)
        {
            if (data == null)
                return;

            // Each pixel covers its center frequency plus or minus half a pixel, and data point n
            // sits at XStart + n * XRange / (Count - 1). With a 5-pixel strip over 990-1010 MHz,
            // pixels are 5 MHz apart, so pixel 0 covers 987.5-992.5 MHz. With 11 data points over
            // the same span, pixel 0 collects the points at 990 and 992 MHz.
            double fPixelInterval = (fStripStop - fStripStart) / (strip.Length - 1); // Hz per pixel
            double fgWindow = fPixelInterval / 2.0;
            double fInterval = data.XRange / (data.Count - 1);
            double fDataStart = data.XStart;
            // Holds the values found in the current pixel's window; it is emptied after each
            // pixel's peak is taken.
            ArrayList p = new ArrayList();
            int n = 0;
    
            for (int i = 0; i < strip.Length; i++)
            {
                double fp = fStripStart + i*fPixelInterval;
                double fq = fp - fgWindow;
                double f1 = fp + fgWindow;

                while (n < data.Count && (n * fInterval + fDataStart < fq))
                {
                    n++;
                };

                while (n < data.Count && (n * fInterval + fDataStart >= fq && n * fInterval + fDataStart  <= f1))
                {
                    p.Add(data[n++]);
                };

                // corner case - if we didn't find any points, it is because we
                // captured less data than we requested.  In this case we need to
                // get the value from the last captured point.
                if (p.Count == 0 && n > 0 && n < data.Count)
                {                    
                    // The value is interpolated linearly between points n-1 and n at the window's
                    // upper edge f1.
                    double f = (f1 - ((n-1)*fInterval + fDataStart))/fInterval;
                    float d = data[n] - data[n-1];
                    float val = (float)(data[n-1] + f*d);

                    p.Add(val);
                }

                // Stepping back one point lets a point on the shared edge of two windows count for
                // both. In the example above, the 992 MHz point is checked again for pixel 1 but
                // falls below that pixel's 992.5 MHz lower edge.
                if (n > 0)
                    n--; // Conservative - in case overlap between windows

                if (p.Count > 0)
                {
                    // Each pixel shows the largest value in its window, so a narrow peak survives
                    // when many points share one pixel; a pixel with no value is drawn black.
                    float val = float.MinValue;
                
                    foreach (float f in p)
                    {
                        if (val < f)
                            val = f;
                    }
                    p.Clear();

                    strip[i] = converter.LookupColor(val);
                }
                else
                {
                    strip[i] = Color.Black;
                }
            }
        }
    }
} // end namespace
