using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Renders a marker. This is a base class with several overrideable members. It provides
    /// essential functionality for drawing a two-layered glyph and a two-layered readout. 
    /// The overridable members add information or enhance the behavior.
    /// </summary>
    public class MarkerRenderer : Renderer
    {
        private Zalrotor.RF.RSA.Shared.IMeasurementMarkerParameter marker;
        private IGraphParameters graphParameters;

        private Font font = new Font("Arial", 8);
        private Pen penActiveForeground;
        private Pen penActiveBackground;
        private Brush brushActiveForeground;
        private Brush brushActiveBackground;
        private Pen penInactiveForeground;
        private Pen penInactiveBackground;
        private Brush brushInactiveForeground;
        private Brush brushInactiveBackground;

        // Position for last mapping
        private Point anchor = new Point(0, 0);

        // This field stores the current horizontal domain through which the marker's position is mapped.
        private Zalrotor.RF.RSA.Shared.IXDomainDescription hDomain;

        // This field stores the current vertical domain through which the marker's position is mapped.
        private Zalrotor.RF.RSA.Shared.IXDomainDescription vDomain;

        private Redactor redactor = new Redactor();

        /// <summary>
        /// Constructs a MarkerRenderer and defines the domains of its marker's value.
        /// </summary>
        /// <param name="marker">
        /// The marker being rendered.
        /// </param>
        /// <param name="domainForHorizontal">
        /// The domain for the marker's horizontal position.
        /// </param>
        /// <param name="domainForVertical">
        /// The domain for the marker's vertical position.
        /// </param>
        public MarkerRenderer(IMeasurementMarkerParameter marker, IXDomainDescription domainForHorizontal,
            IXDomainDescription domainForVertical)
        {
            this.marker = marker;
            this.hDomain = domainForHorizontal;
            this.vDomain = domainForVertical;

            NotifyHelper.Add(marker, "XValueChanged",
                new EventHandler(marker_XValueChanged));
            NotifyHelper.Add(marker, "ActiveChanged",
                new EventHandler(marker_ActiveChanged));
            NotifyHelper.Add(marker, "EnabledChanged",
                new EventHandler(marker_EnabledChanged));
            NotifyHelper.Add(marker, "TraceConnectionChanged",
                new EventHandler(marker_TraceConnectionChanged), true);
            NotifyHelper.Add(marker, "TraceEnabledChanged",
                new EventHandler(marker_TraceEnabledChanged));
            NotifyHelper.Add(marker.ParentCollection.Mode, "ValueChanged",
                new EventHandler(Mode_ValueChanged));
            NotifyHelper.Add(redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true);
            NotifyHelper.Initialize();

            AddDisposable(font);
            AddDisposable(redactor);
        }

        /// <summary>
        /// Draw the marker in the rectangle r using the object g.
        /// </summary>
        /// <param name="g">
        /// A Graphics object for drawing.
        /// </param>
        /// <param name="ct">
        /// A coordinate transformation object.
        /// </param>
        /// <param name="r">
        /// The rectangle to be rendered into.
        /// </param>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // The glyph is drawn only when the marker and its trace are both enabled;
            // MeasureProximity relies on the same test, so anchor is only meaningful while this
            // holds.
            if (GlyphEnabled)
            {
                // Determine the position of the marker.
                anchor = MapPoint(marker, ct);

                // findout whether the marker is out of the visible area
                if (anchor.X < r.Left)
                {
                    // An off-screen marker is pinned 2 pixels inside the edge and shown as an
                    // arrow pointing toward its true position.
                    anchor.X = r.Left + 2;

                    // pull out vertically
                    if (anchor.Y > r.Bottom)
                        anchor.Y = r.Bottom - 10;
                    else if (anchor.Y < r.Top)
                        anchor.Y = r.Top + 50 + 15 * marker.MarkerNumber;
                    DrawLeftArrow(g, r);
                }
                else if (anchor.X > r.Right)
                {
                    anchor.X = r.Right - 2;

                    // pull out vertically
                    if (anchor.Y > r.Bottom)
                        anchor.Y = r.Bottom - 10;
                    else if (anchor.Y < r.Top)
                        anchor.Y = r.Top + 50 + 15 * marker.MarkerNumber;
                    DrawRightArrow(g, r);
                }
                else if (anchor.Y > r.Bottom)
                {
                    anchor.Y = r.Bottom - 2;
                    DrawDownArrow(g, r);
                }
                else if (anchor.Y < r.Top)
                {
                    anchor.Y = r.Top + 2;
                    DrawUpArrow(g, r);
                }
                else if (marker.Delta)
                {
                    DrawDiamond(g, r);
                }
                else
                {
                    DrawSquare(g, r);
                }
            }

            // The readout needs the marker active as well as enabled, so only the active marker
            // shows a readout, and the graph's ShowMarkerReadout setting can hide it too.
            if (ReadoutEnabled)
            {
                SmoothingMode smoothingMode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                // Draw the readout

                string readout = marker.MarkerLabel + ": ";
                IMeasurementMarkerParameterExtension extension = marker.Extension;
                if (marker.TraceEnabled)
                {
                    // When sensitive information is hidden, the measured value is masked and the
                    // domain lines below are left out, so no position or value reaches the screen.
                    if (redactor.HideSensitiveInformation)
                    {
                        readout += "******";
                    }
                    else
                    {
                        string[] values;
                        // An extension replaces the built-in value only when it asks to ignore
                        // built-in results and has a selection; otherwise the marker's own value
                        // strings are used.
                        if (extension != null && extension.IgnoreBuiltinResults &&
                            extension.SelectedExtendedResults != null)
                            values = extension.SelectedExtendedResults.ToString(ExtendedMarkerResultAttribute.Value);
                        else
                            values = marker.ToStrings(MarkerAttribute.Value);
                        // Value strings are read as a pair, the number first and the unit second.
                        readout += values[0] + " " + values[1];
                    }
                }
                else
                {
                    readout += "-Trace Disabled-";
                }
                readout += "\n";
                if (!redactor.HideSensitiveInformation)
                {
                    if (hDomain != null)
                        readout += marker.X[hDomain].ToStrings(MarkerAttribute.Translated)[0] +
                            " " + marker.X[hDomain].ToStrings(MarkerAttribute.Translated)[1] +
                            "\n";
                    if (vDomain != null)
                    {
                        string[] s;
                        // A null result from the vertical domain leaves that line out of the
                        // readout.
                        if ((s = marker.X[vDomain].ToStrings(MarkerAttribute.Translated)) != null)
                            readout += s[0] + " " + s[1] + "\n";
                    }
                }

                // Measure the size of the string
                SizeF size = g.MeasureString(readout, font);

                // Set up a rectangle to place the readout into
                RectangleF theRect = new RectangleF(new PointF(10, 10), size);

                // This makes the text show up. The background goes first to make the text more 
                // visible against a noisy background.
                g.FillRectangle(brushActiveBackground, theRect);
                // The text uses the active brushes regardless of the marker state, because a
                // readout is only drawn for an active marker.
                g.DrawString(readout, font, brushActiveForeground, theRect);


                // A delta marker gets a second readout near the right edge that shows the delta
                // value and the anchored positions, built the same way as the first.
                if (marker.Delta)
                {
                    readout = "Δ" + marker.MarkerLabel + ": ";
                    if (marker.TraceEnabled)
                    {
                        if (redactor.HideSensitiveInformation)
                        {
                            readout += "******";
                        }
                        else
                        {
                            string[] values;
                            // Unlike the main readout, the extension is used for the delta value
                            // only when its selection also supports delta.
                            if (extension != null && extension.IgnoreBuiltinResults &&
                                extension.SelectedExtendedResults != null &&
                                extension.SelectedExtendedResults.SupportsDelta)
                                values = extension.SelectedExtendedResults.ToString(ExtendedMarkerResultAttribute.Delta);
                            else
                                values = marker.ToStrings(MarkerAttribute.Delta);
                            readout += values[0] + " " + values[1];
                        }
                    }
                    else
                    {
                        readout += "-Trace Disabled-";
                    }
                    readout += "\n";
                    if (!redactor.HideSensitiveInformation)
                    {
                        if (hDomain != null)
                            readout += marker.X[hDomain].ToStrings(MarkerAttribute.Anchored)[0] +
                                " " + marker.X[hDomain].ToStrings(MarkerAttribute.Anchored)[1] + "\n";
                        if (vDomain != null)
                        {
                            string[] s;
                            if ((s = marker.X[vDomain].ToStrings(MarkerAttribute.Anchored)) != null)
                                readout += s[0] + " " + s[1] + "\n";
                        }
                    }

                    // Measure the size of the string
                    SizeF size2 = g.MeasureString(readout, font);

                    // Set up a rectangle to place the readout into
                    RectangleF theRect2 = new RectangleF(new PointF(r.Width - 110, 10), size2);

                    g.FillRectangle(brushActiveBackground, theRect2);
                    g.DrawString(readout, font, brushActiveForeground, theRect2);
                }

                // The caller's smoothing mode is restored so other renderers drawing with the same
                // Graphics are not affected.
                g.SmoothingMode = smoothingMode;
            }
        }

        /// <summary>
        /// The rendering plane on which this renderer should be drawn.
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                return RenderingPlaneType.Readout;
            }
        }

        /// <summary>
        /// Method for processing changes to the current color palette
        /// </summary>
        protected override void UpdateColors()
        {
            base.UpdateColors();

            Color foreground = CurrentPalette.Foreground;
            Color background = CurrentPalette.Background;

            // Construct two sets of pens and brushes: one for the active marker and one for the inactive marker.

            penActiveForeground = new Pen(foreground);
            // The background pens and brushes are partly transparent (alpha 160 of 255) and the
            // pens are 3 pixels wide, which gives a halo under the 1-pixel foreground line so it
            // stays visible on a busy trace.
            penActiveBackground = new Pen(Color.FromArgb(160, background), 3);
            brushActiveForeground = new SolidBrush(foreground);
            brushActiveBackground = new SolidBrush(Color.FromArgb(160, background));

            // Inactive markers use the foreground color at the same alpha, so they look dimmer
            // than the active marker.
            penInactiveForeground = new Pen(Color.FromArgb(160, foreground), 1);
            penInactiveBackground = new Pen(Color.FromArgb(160, background), 3);
            brushInactiveForeground = new SolidBrush(Color.FromArgb(160, foreground));
            brushInactiveBackground = new SolidBrush(Color.FromArgb(160, background));
        }

        /// <summary>
        /// Method to release the gdi+ resources
        /// </summary>
        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            DisposeObject(ref this.penActiveForeground);
            DisposeObject(ref this.penActiveBackground);
            DisposeObject(ref this.brushActiveForeground);
            DisposeObject(ref this.brushActiveBackground);
            DisposeObject(ref this.penInactiveForeground);
            DisposeObject(ref this.penInactiveBackground);
            DisposeObject(ref this.brushInactiveForeground);
            DisposeObject(ref this.brushInactiveBackground);
        }

        /// <summary>
        /// Obtain a measure of how close the pixel coordinates (x,y) are to the glyph. The smaller the return
        /// value the closer the point is to the marker. Returns Int32.MaxValue if the glyphs are not
        /// currently enabled.
        /// </summary>
        /// <param name="x">
        ///  The X-coordinate in client rendering coordinates to measure proximity.
        /// </param>
        /// <param name="y">
        ///  The Y-coordinate in client rendering coordinates to measure proximity.
        /// </param>
        /// <returns>
        /// Measured proximity
        /// </returns>
        public int MeasureProximity(int x, int y)
        {
            // The distance is a Chebyshev distance, the larger of the two axis distances, so the
            // hit area around the anchor is a square; a point at (3, 7) pixels away measures 7.
            if (!GlyphEnabled) return int.MaxValue;
            int deltaX = Math.Abs(x - anchor.X);
            int deltaY = Math.Abs(y - anchor.Y);
            int distance = Math.Max(deltaX, deltaY);
            return distance;
        }

        /// <summary>
        /// Exposes the marker to external objects.
        /// </summary>
        public IMeasurementMarkerParameter Marker
        {
            get
            {
                return marker;
            }
        }

        /// <summary>
        /// Provides group parameters for this renderer.
        /// </summary>
        public IGraphParameters GraphParameters
        {
            set
            {
                graphParameters = value;
                if (graphParameters != null)
                {
                    // The readout visibility setting is subscribed here because ReadoutEnabled
                    // reads it at draw time.
                    NotifyHelper.Add(graphParameters.ShowMarkerReadout, MarkerReadout_ValueChanged);
                    NotifyHelper.Initialize();
                }
            }
        }

        /// <summary>
        /// Returns true if the marker contains some form of glyph.
        /// </summary>
        protected bool GlyphEnabled
        {
            get
            {
                return (marker != null) && marker.Enabled && marker.TraceEnabled;
            }
        }

        /// <summary>
        /// Returns true if the marker is enabled and active.
        /// </summary>
        protected virtual bool ReadoutEnabled
        {
            get
            {
                return ((marker != null) && marker.Enabled && marker.Active &&
                    ((graphParameters == null) || graphParameters.ShowMarkerReadout.Value));
            }
        }


        /// <summary>
        /// Sets the domain through which the value of the vertical position is changed to be mapped.
        /// </summary>
        protected IXDomainDescription VDomain { set { vDomain = value; } }

        /// <summary>
        /// Performs the transformation from the state of the marker to pixel coordinates.
        /// </summary>
        /// <param name="marker">
        /// The marker
        /// </param>
        /// <param name="ct">
        /// Coordinate transformation object
        /// </param>
        protected virtual Point MapPoint(IMeasurementMarkerParameter marker, CoordinateTransform ct)
        {
            double x, y;

            // Without a vertical domain the marker sits at the maximum of its waveform value.
            if (vDomain == null)
            {
                WaveformValue value;
                marker.GetValue(out value);
                y = value.yMaximum;
            }
            else
                y = ((IMarkerXDomain)marker.X[vDomain]).XValue;

            // Without a horizontal domain the marker maps to world x = 0.
            if (hDomain == null)
                x = 0.0;
            else
                x = ((IMarkerXDomain)marker.X[hDomain]).XValue;

            return ct.MapWorldToClientCoordinates(x, y);
        }

        /// <summary>
        /// Perform localized processing for a change in the trace connection.
        /// </summary>
        protected virtual void UpdateTraceConnection()
        {
        }

        private void DrawUpArrow(Graphics g, Rectangle r)
        {
            Point[] points = new Point[]
            {
                new Point(anchor.X, anchor.Y),
                new Point(anchor.X - 6, anchor.Y + 6),
                new Point(anchor.X + 6, anchor.Y + 6)
            };
            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 9, anchor.Y + 8, BrushForeground, g, r);
        }

        private void DrawRightArrow(Graphics g, Rectangle r)
        {
            Point[] points = new Point[]
            {
                new Point(anchor.X, anchor.Y),
                new Point(anchor.X - 6, anchor.Y + 6),
                new Point(anchor.X - 6, anchor.Y - 6)
            };
            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 26, anchor.Y - 6, BrushForeground, g, r);
        }

        private void DrawDownArrow(Graphics g, Rectangle r)
        {
            Point[] points = new Point[]
            {
                new Point(anchor.X, anchor.Y),
                new Point(anchor.X - 6, anchor.Y - 6),
                new Point(anchor.X + 6, anchor.Y - 6)
            };
            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 9, anchor.Y - 20, BrushForeground, g, r);
        }

        private void DrawLeftArrow(Graphics g, Rectangle r)
        {
            Point[] points = new Point[]
            {
                new Point(anchor.X, anchor.Y),
                new Point(anchor.X + 6, anchor.Y - 6),
                new Point(anchor.X + 6, anchor.Y + 6),
            };
            DrawMarkerShape(g, points);
            DrawLabel(anchor.X + 8, anchor.Y - 6, BrushForeground, g, r);
        }

        private void DrawDiamond(Graphics g, Rectangle r)
        {
            Point[] points = new Point[]
            {
                new Point(anchor.X, anchor.Y + 6),
                new Point(anchor.X - 6, anchor.Y),
                new Point(anchor.X, anchor.Y - 6),
                new Point(anchor.X + 6, anchor.Y),
            };
            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 8, anchor.Y - 20, BrushForeground, g, r);
        }

        private void DrawSquare(Graphics g, Rectangle r)
        {
            Point[] points = new Point[]
            {
                new Point(anchor.X - 5, anchor.Y - 5),
                new Point(anchor.X + 5, anchor.Y - 5),
                new Point(anchor.X + 5, anchor.Y + 5),
                new Point(anchor.X - 5, anchor.Y + 5)
            };
            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 9, anchor.Y - 20, BrushForeground, g, r);
        }

        private void DrawMarkerShape(Graphics g, Point[] points)
        {
            // The wide halo pen is drawn first so the thin foreground outline stays on top.
            g.DrawPolygon(PenBackground, points);
            g.DrawPolygon(PenForeground, points);
        }

        private void DrawLabel(int x, int y, Brush b, Graphics g, Rectangle r)
        {
            SmoothingMode smoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            PointF location;
            // A label that would sit at or above the top edge is moved 26 pixels down so it stays
            // inside the plot.
            if (y > r.Top)
                location = new PointF(x, y);
            else
                location = new PointF(x, y + 26);

            // Measure the size of the status string
            SizeF size = g.MeasureString(marker.MarkerLabel, font);
            // Set up a rectangle to place the status item into
            RectangleF theRect = new RectangleF(location, size);
            Rectangle rTemp = Rectangle.Truncate(theRect);

            // Draw
            // color background to make the text readable against
            // a busy display
            g.FillRectangle(BrushBackground, rTemp);

            g.DrawString(marker.MarkerLabel, font, BrushForeground, location);

            g.SmoothingMode = smoothingMode;
        }

        private void marker_XValueChanged(object sender, System.EventArgs e)
        {
            RequestRedraw();
        }

        private void marker_ActiveChanged(object sender, System.EventArgs e)
        {
            RequestRedraw();
        }

        private void marker_EnabledChanged(object sender, System.EventArgs e)
        {
            RequestRedraw();
        }

        private void MarkerReadout_ValueChanged(object sender, System.EventArgs e)
        {
            RequestRedraw();
        }

        private void marker_TraceConnectionChanged(object sender, System.EventArgs e)
        {
            // Subclasses update their trace state before the redraw so the next Draw sees the new
            // connection.
            UpdateTraceConnection();
            RequestRedraw();
        }

        private void marker_TraceEnabledChanged(object sender, System.EventArgs e)
        {
            RequestRedraw();
        }

        private void Mode_ValueChanged(object sender, System.EventArgs e)
        {
            RequestRedraw();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private Pen PenForeground
        {
            get
            {
                if (!Active)
                    return penInactiveForeground;
                return penActiveForeground;
            }
        }

        private Pen PenBackground
        {
            get
            {
                if (!Active)
                    return penInactiveBackground;
                return penActiveBackground;
            }
        }

        private Brush BrushForeground
        {
            get
            {
                if (!Active)
                    return brushInactiveForeground;
                return brushActiveForeground;
            }
        }

        private Brush BrushBackground
        {
            get
            {
                if (!Active)
                    return brushInactiveBackground;
                return brushActiveBackground;
            }
        }

        private bool Active
        {
            get
            {
                return ((marker != null) && marker.Active);
            }
        }
    }
}
