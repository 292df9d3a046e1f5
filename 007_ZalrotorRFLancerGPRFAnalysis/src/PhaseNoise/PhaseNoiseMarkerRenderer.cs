using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
  /// <summary>
  /// PhaseNoiseMarkerRenderer
  /// </summary>
  public class PhaseNoiseMarkerRenderer : Renderer
  {
    /// <summary>
    /// marker location
    /// </summary>
    private Point pMarker = new Point(-100, -100);

    /// <summary>
    /// marker offset
    /// </summary>
    private double markerOffset;

    /// <summary>
    /// X format
    /// </summary>
    private FormattedDoubleNumber xFormat = new FormattedDoubleNumber();

    /// <summary>
    /// Y format
    /// </summary>
    private FormattedDoubleNumber yFormat = new FormattedDoubleNumber();

    /// <summary>
    /// X units
    /// </summary>
    private string xUnits;

    /// <summary>
    /// Y units
    /// </summary>
    private string yUnits;

    /// <summary>
    /// marker readout
    /// </summary>
    private bool markerReadout = true;

    /// <summary>
    /// parameters
    /// </summary>
    private IPhaseNoiseParameters parameters = null;

    /// <summary>
    /// results
    /// </summary>
    private IPhaseNoiseResults results = null;

    /// <summary>
    /// marker glyph brush
    /// </summary>
    private Brush brushMarkerGlyph = null;

    /// <summary>
    /// marker readout brush
    /// </summary>
    private Brush brushMarkerReadout = null;

    /// <summary>
    /// font
    /// </summary>
    private Font font = new Font("Arial", 8);

    /// <summary>
    /// marker readout background brush
    /// </summary>
    private Brush brushMarkerBackground = null;

    /// <summary>
    /// Redactor this renderer uses to redact data when security levels are in effect.
    /// </summary>
    private Redactor redactor = new Redactor();

    /// <summary>
    /// Constructor
    /// </summary>
    public PhaseNoiseMarkerRenderer()
    {
      // Redraws when the security level changes, so the readout shows or hides the noise value
      // without waiting for new data.
      this.NotifyHelper.Add(this.redactor, "SecurityLevelChanged", new EventHandler(this.redactor_SecurityLevelChanged));

      // make disposable
      AddDisposable(font);
      // The font and redactor are registered for disposal with the renderer, so they are not
      // disposed here.
      AddDisposable(redactor);
    }

    /// <summary>
    /// On marker offset changed
    /// </summary>
    /// <param name="sender">object that sent the event</param>
    /// <param name="e">arguments associated with the event</param>
    private void OnMarkerOffsetChanged(object sender, EventArgs e)
    {
      // Guards against the event firing before Parameters has been assigned.
      if (parameters == null)
      {
        return;
      }
      // The marker offset is read inside an ISDB transaction so that the value is read in a
      // consistent state.
      using (RSASystem.System.ISDB.BeginTransaction())
      {
        markerOffset = parameters.MarkerOffset.Value;
      }
      RequestRedraw();
    }

    /// <summary>
    /// Draw the marker
    /// </summary>
    /// <param name="g">the graphics we draw with</param>
    /// <param name="ct">coordinate transform for graticule and thus the marker</param>
    /// <param name="r">where the dots are drawn</param>
    public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
    {
      // Nothing is drawn until both Parameters and Results have been set.
      if (this.parameters == null || this.results == null)
      {
        return;
      }

      // Uses Trace1 while it is active; otherwise it falls back to Trace2, even if Trace2 is not
      // active either.
      IWaveform waveform = this.parameters.Traces.Trace1.Active.Value ? this.results.Trace1.GetValue() : this.results.Trace2.GetValue();
      // With an empty waveform there is no point to snap to, so neither the marker nor the readout
      // is drawn.
      if (waveform.Count == 0)
      {
        return;
      }

      // The marker snaps to the nearest sampled point rather than the exact offset, so the readout
      // shows the plotted value.
      WaveformPoint wp = waveform.GetClosestPoint(this.markerOffset);
      // The peak (yMaximum) is used, so the marker sits on top of the trace. pMarker keeps this
      // position for MarkerLocation until the next draw.
      this.pMarker = ct.MapWorldToClientCoordinates(wp.x, wp.yMaximum);

      // Marker Glyph
      Point[] points = 
      {
        new Point(pMarker.X, pMarker.Y),
        new Point(pMarker.X - 5, pMarker.Y - 5),
        new Point(pMarker.X, pMarker.Y - 10),
        new Point(pMarker.X + 5, pMarker.Y - 5),
        new Point(pMarker.X, pMarker.Y)
      };
      // Draws a 10 by 10 diamond whose bottom tip touches the trace point. For a marker at (200,
      // 80) the top tip is at (200, 70).
      g.FillPolygon(this.brushMarkerGlyph, points);

      // Display Readout in up corner
      if (this.markerReadout)
      {
        // Offset and Noise each take a line in the readout

        #region Build the text we want to draw

        string strMarkerReadout = "Offset: " + this.redactor.RedactString(FormatValue(wp.x, this.xFormat, this.xUnits));
        // Under a restricted security level the noise line is left out entirely. The offset stays,
        // but in redacted form.
        if (!this.redactor.HideSensitiveInformation) strMarkerReadout += "\n" + FormatValue(wp.yMaximum, this.yFormat, this.yUnits);

        #endregion

        // Calc the readout area based on the string size
        SizeF szReadout = g.MeasureString(strMarkerReadout, this.font);
        // The readout is anchored 110 px in from the right edge and 10 px down. Its width comes
        // from the measured text, so long strings can run past the edge.
        RectangleF rReadout = new RectangleF(new PointF(r.Width - 110, 10), szReadout);

        // Draw the background
        g.FillRectangle(this.brushMarkerBackground, rReadout);

        // Draw the readout
        g.DrawString(strMarkerReadout, this.font, this.brushMarkerReadout, rReadout);
      }
    }

    /// <summary>
    /// Rendering plane
    /// </summary>
    public override RenderingPlaneType RenderingPlane
    {
      get
      {
        // The marker is drawn on a transparent foreground plane over the trace plot.
        return RenderingPlaneType.TransparentForeground;
      }
    }

    /// <summary>
    /// Update Colors
    /// </summary>
    protected override void UpdateColors()
    {
      // The brushes are rebuilt whenever the palette changes. CleanupGraphicsResources disposes
      // the old ones.
      base.UpdateColors();

      // setup brushes
      brushMarkerGlyph = new SolidBrush(base.CurrentPalette.ErsatzMarker);
      brushMarkerReadout = new SolidBrush(base.CurrentPalette.Foreground);
      // Alpha 160 out of 255 keeps the trace faintly visible behind the readout.
      brushMarkerBackground = new SolidBrush(Color.FromArgb(160, base.CurrentPalette.Background));
    }

    /// <summary>
    /// Cleanup the graphics resources for this object  
    /// </summary>
    protected override void CleanupGraphicsResources()
    {
      base.CleanupGraphicsResources();

      // Cleanup the brushes
      DisposeObject(ref this.brushMarkerGlyph);
      // Every brush built in UpdateColors must be disposed here as well.
      DisposeObject(ref this.brushMarkerReadout);
      DisposeObject(ref this.brushMarkerBackground);
    }

    /// <summary>
    /// parameters
    /// </summary>
    public IPhaseNoiseParameters Parameters
    {
      set
      {
        // value must not be null; the next lines dereference it straight away.
        this.parameters = value;

        // Link the marker location
        this.NotifyHelper.Add(parameters.MarkerOffset, new EventHandler(OnMarkerOffsetChanged), true);

        // The final true argument appears to fire the handler once at registration, which seeds
        // markerOffset and markerReadout.
        this.NotifyHelper.Add(parameters.Graph.ShowMarkerReadout, "ValueChanged", new EventHandler(ShowMarkerReadout_ValueChanged), true);

        // Must run after both Add calls so that both subscriptions become active.
        this.NotifyHelper.Initialize();
      }
    }

    /// <summary>
    /// results
    /// </summary>
    public IPhaseNoiseResults Results
    {
      set
      {
        this.results = value;

        // The units and formats come from Trace1 only. Draw may show Trace2, so the two traces are
        // expected to share the same units.
        UnitsType xType = this.results.Trace1.XUnits;
        UnitsType yType = this.results.Trace1.YUnits;
        xFormat.SetupForUnitsType(xType);
        yFormat.SetupForUnitsType(yType);
        xUnits = AttributedEnum.ToString(xType);
        yUnits = AttributedEnum.ToString(yType);
      }
    }

    /// <summary>
    /// marker location
    /// </summary>
    public Point MarkerLocation
    {
      get { return this.pMarker; }
    }

    #region Events

    /// <summary>
    /// Show marker readout value changed
    /// </summary>
    /// <param name="sender">object that sent the event</param>
    /// <param name="e">arguments associated with the event</param>
    private void ShowMarkerReadout_ValueChanged(object sender, EventArgs e)
    {
      // Guards against the event firing before Parameters has been set.
      if (parameters == null)
      {
        return;
      }
      this.markerReadout = parameters.Graph.ShowMarkerReadout.Value;
      RequestRedraw();
    }

    /// <summary>
    /// Redactor this renderer uses to redact data when security levels are in effect.
    /// </summary>
    /// <param name="sender">object that sent the event</param>
    /// <param name="e">arguments associated with the event</param>
    private void redactor_SecurityLevelChanged(object sender, EventArgs e)
    {
      RequestRedraw();
    }

    #endregion

    #region Helper functions

    /// <summary>
    /// helper to format readouts
    /// </summary>
    /// <param name="val">value to format</param>
    /// <param name="format">formatter</param>
    /// <param name="units">units to use</param>
    /// <returns>string representing val and units</returns>
    private string FormatValue(double val, FormattedDoubleNumber format, string units)
    {
      string[] strNumber = format.GetNumberString(val);
      // GetNumberString returns a number part and a prefix part. The units are appended straight
      // after the prefix, so a result reads like "1.5 kHz".
      string formattedString = strNumber[0] + " " + strNumber[1] + units;
      return formattedString;
    }

    #endregion

  }
}
