/*
 * Maps float values onto a generated color gradient along a straight line that sends ValueMin to
 * the first color and ValueMax to the last, clamping anything outside. Each setter recomputes that
 * line and rebuilds a pixel table for the integer values 0 through 65535.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
  public class ValueToColorConverter
  {
    // Helps convert a value in to a color
    /// <udbmap type="internal"/>
    public Color LookupColor(float val)
    {
      // With 256 colors, ValueMin 0 and ValueMax 1, m is 255 and b is 0, so 0.5 gives ceil(127.5)
      // = 128.
      int index = (int)Math.Ceiling(m * val + b);
      int max = colors.Length - 1;
      if (index > max)
      {
        index = max;
      }
      if (index < 0)
      {
        index = 0;
      }
      return colors[index];
    }
    /// <udbmap type="internal"/>
    private System.Drawing.Color[] colors = Zalrotor.RF.RSA.Shared.ColorGradientGenerator.GenerateColors(IntensityColor.Spectral /* A mere default. */);
    private float valueMin;
    /// <udbmap type="internal"/>
    public PixelData[] PixelDataMap
    {
      get { return mappedPixelData; }
    }
    /// <udbmap type="internal"/>
    public IntensityColor ColorScheme
    {
      set
      {
        // The slope depends on the color count, so a new scheme also rebuilds the table.
        colors = Zalrotor.RF.RSA.Shared.ColorGradientGenerator.GenerateColors(value);
        UpdateColorLookup();
      }
    }

    /// <udbmap type="internal"/>
    public float ValueMin
    {
      set
      {
        valueMin = value;
        UpdateColorLookup();
      }
    }

    /// <udbmap type="internal"/>
    public float ValueMax
    {
      set
      {
        valueMax = value;
        UpdateColorLookup();
      }
    }
    private float valueMax = 1.0f;

    private float m = 1.0f;
    /// <udbmap type="internal"/>
    private float b;
    private PixelData[] mappedPixelData = new PixelData[65536];

    private void UpdateColorLookup()
    {
      m = (colors.Length - 1) / (valueMax - valueMin);
      b = -m * valueMin;
      // Table indexes are raw integer values, so with a 0 to 1 range every entry from 1 upward
      // takes the last color.
      for (int i = 0; i < mappedPixelData.Length; i++)
      {
        Color c = LookupColor(i);
        PixelData l;
        l.blue = c.B;
        l.green = c.G;
        l.red = c.R;
        l.alpha = c.A;
        mappedPixelData[i] = l;
      }
      return;
    }
  }
}
