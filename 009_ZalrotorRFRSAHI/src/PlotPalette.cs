/*
 * Groups the colors used to draw a plot, one public field per drawn element, such as background,
 * graticule, five traces, trigger, search and spurious regions; as a struct, each assigned copy is
 * an independent value.
 */
using System.Drawing;

namespace Zalrotor.RF.RSA.HI
{
  /// <summary>
  /// Summary description for PlotPalette struct.
  /// </summary>
  public struct PlotPalette
  {
    public Color Background;
    public Color Foreground;
    public Color Graticule;
    public Color Trace1;
    public Color Trace2;
    public Color Trace3;
    public Color Trace4;
    public Color Trace5;
    public Color StatusText;
    public Color ShadedBackground;
    public Color RefLevel;
    public Color SearchArea;
    public Color SearchMatch;
    public Color HorizontalSpan;
    public Color TriggerBrush;
    public Color TriggerPen;
    public Color ErsatzMarker;
    public Color ConstellationSymbols;
    public Color SpuriousRangeAbs;
    public Color SpuriousRangeRel;
    public Color SpuriousHighlight;
  }
}
