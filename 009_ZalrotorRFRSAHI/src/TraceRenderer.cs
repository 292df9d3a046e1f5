using System;
using Zalrotor.RF.RSA.Shared;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zalrotor.RF.RSA.HI
{
	#region TraceRenderer Class
	///<summary>
	/// The trace renderer is repsonsible for drawing a trace on a graticule.
	///</summary>
	public class TraceRenderer : Renderer
	{
		#region Fields
		private const int MARKER_SIZE = 6;
		private ITraceParameters traceParameters;
		private bool traceEnabled = false;
		private bool traceValid = false;
		private IWaveformResult traceResult;
		private int traceCount = 0;
		private ResultStatus traceStatus;
		private string traceDescription = String.Empty;
		private Font legendFont = new Font("Arial", 8.0F);
		private Point legendLocation = new Point(0, 0);

		private List<Point> points = new List<Point>();
		
		/// <summary>
		/// The current waveform.
		/// </summary>
		protected IWaveform waveform;

		private Bin[] bins;
		private Pen pen;
		private Brush brush;
		private Brush brushMinMax;

		private Brush brushLegendBackground;
		#endregion

		#region Private Methods
		/// <summary>
		/// Collects the smallest and largest Y that fall into one pixel column. Min starts at
		/// MaxValue and max at MinValue, so the first Add sets both.
		/// </summary>
		private class Bin
		{
			private double minimum;
			private double maximum;
			private bool isValid;
			private bool lastOfContiguous;
			public Bin()
			{
				Clear();
			}
			public void Clear()
			{
				isValid = false;
				minimum = Double.MaxValue;
				maximum = Double.MinValue;
			}
			public void Add(double y)
			{
				isValid = true;
				if (maximum < y)
					maximum = y;
				if (minimum > y)
					minimum = y;
			}
			public double MinValue{get {return minimum;}}
			public double MaxValue{get {return maximum;}}
			public bool IsValid {get {return isValid;}}
			/// <summary>
			/// Set when any point in the column ends a contiguous run, so the next column is not
			/// joined to this one.
			/// </summary>
			public bool LastOfContiguous
			{
				get
				{
					return lastOfContiguous;
				}
				set
				{
					lastOfContiguous = value;
				}
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Draws the trace.
		/// </summary>
		public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			if (this.CanDraw)
			{
				this.waveform = this.traceResult.GetValue();
				double xstart, xstop;
				this.waveform.GetXRange(out xstart, out xstop);
				int left = ct.MapWorldXToClientX(xstart);
				int right = ct.MapWorldXToClientX(xstop);
				if (right == left)
					right = left + 1;
				// Integer division: both operands are int, so 25 points over 3 pixels gives 8, not
				// 8.33. Width is forced to at least one pixel above, so this never divides by
				// zero.
				double pointsPerPixel = this.waveform.Count / (right - left);
				// More than ten points per pixel switches to per-pixel min/max bins; otherwise
				// every point is joined by a line.
				bool compress = pointsPerPixel > 10;
				if (compress)
				{
					this.DrawCompressed(g, ct, r);
				}
				else
				{
					this.DrawConnectedPoints(g, ct, r, this.waveform.MinMax);
				}
			}
		}

		///<summary>
		/// Used by the graticule to determine the order in which renderers should be drawn. All renderers that return
		/// Background are drawn first, then all renderers that return Data, then all renderers that return Readout.
		///</summary>
		public override RenderingPlaneType RenderingPlane
		{
			get
			{
				return RenderingPlaneType.Data;
			}
		}

		///<summary/>
		public override object Clone()
		{
			TraceRenderer renderer = new TraceRenderer();
			renderer.TraceParameters = this.traceParameters;
			renderer.TraceResult = this.traceResult;
			return renderer;
		}
		#endregion

		#region Protected Methods

		/// <summary>Creates Pen and Brush instances based on the current palette.</summary>
		protected override void UpdateColors()
		{
			// Call the base class version first.
			base.UpdateColors();

			// Now set the actual colors for this measurement.
			Color color = this.GetTraceColor();
			// New pens and brushes are made on each palette update; CleanupGraphicsResources
			// disposes them.
			this.pen = new Pen(color);
			this.brush = new SolidBrush(color);
			// Alpha 100 of 255 makes the min/max band see-through, so the grid shows beneath it.
			this.brushMinMax = new SolidBrush(Color.FromArgb(100, color));
			this.brushLegendBackground = new SolidBrush(Color.FromArgb(160, this.CurrentPalette.Background));
		}

		/// <summary>Release all the pens/brushes.</summary>
		protected override void CleanupGraphicsResources()
		{
			this.DisposeObject<Pen>(ref pen);
			this.DisposeObject<Brush>(ref brush);
			this.DisposeObject<Brush>(ref brushMinMax);
			this.DisposeObject<Brush>(ref brushLegendBackground);
		}
		#endregion

		#region Implementation
		///<summary>
		/// The trace parameters for this trace.
		///</summary>
		public virtual ITraceParameters TraceParameters
		{
			get {return this.traceParameters;}
			set
			{
				this.traceParameters = value;
				// The last argument true appears to run the handler once at Initialize, so cached
				// state starts filled in.
				this.NotifyHelper.Add(traceParameters.Enable, "ValueChanged", new EventHandler(Enable_ValueChanged), true);
				this.NotifyHelper.Add(traceParameters.Valid, "ValueChanged", new EventHandler(Valid_ValueChanged), true);
				this.NotifyHelper.Add(traceParameters.SettingsDescription, "ValueChanged", new EventHandler(SettingsDescription_ValueChanged), true);
				this.NotifyHelper.Initialize();
				this.UpdateColors();
			}
		}

		private void Enable_ValueChanged(object sender, EventArgs e)
		{
			IBooleanParameter param = sender as IBooleanParameter;
			if (param != null)
			{
				this.traceEnabled = param.Value;
				this.RequestRedraw();
			}
		}

		private void Valid_ValueChanged(object sender, EventArgs e)
		{
			IBooleanParameter param = sender as IBooleanParameter;
			if (param != null)
			{
				this.traceValid = param.Value;
				this.RequestRedraw();
			}
		}

		private void SettingsDescription_ValueChanged(object sender, EventArgs e)
		{
			IStringParameter param = sender as IStringParameter;
			if (param != null)
			{
				this.traceDescription = param.Value;
				this.RequestRedraw();
			}
		}

		///<summary>
		/// The waveform result that provides data for this trace.
		///</summary>
		public virtual IWaveformResult TraceResult
		{
			get {return this.traceResult;}
			set
			{
				this.traceResult = value;
				// ValueChanged2 only asks for a redraw. The waveform itself is fetched again in
				// Draw.
				this.NotifyHelper.Add(this.traceResult, "ValueChanged2", new EventHandler(this.OnTraceValueChanged2), false);
				this.NotifyHelper.Add(this.traceResult, "CountChanged", new EventHandler(this.traceResult_CountChanged), true);
				this.NotifyHelper.Add(this.traceResult, "StatusChanged", new EventHandler(this.traceResult_StatusChanged), true);
				this.NotifyHelper.Initialize();
			}
		}

		private void traceResult_StatusChanged(object sender, EventArgs e)
		{
			this.traceStatus = this.traceResult.Status;
		}

		private void traceResult_CountChanged(object sender, EventArgs e)
		{
			this.traceCount = this.traceResult.Count;
		}

		private void OnTraceValueChanged2(object sender, EventArgs e)
		{
			this.RequestRedraw();
		}

		/// <summary>
		/// Sets the location of legend in report window. This is the pixel location from the top left corner of the report window
		/// </summary>
		internal Point LegendLocation
		{
			set
			{
				legendLocation = value;
			}
		}

		/// <summary>
		/// Draws the legend describing the trace in the top left corner of the report window.
		/// </summary>
		/// <param name="g">The graphics surface on which to draw.</param>
		/// <param name="r">The bounding rectangle.</param>
		internal void DrawLegend(Graphics g, Rectangle r)
		{
			if (this.CanDraw)
			{
				SmoothingMode smoothingMode = g.SmoothingMode;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				string traceDesignator = this.traceDescription;
				SizeF size = g.MeasureString(traceDesignator, this.legendFont);
				RectangleF rect = new RectangleF(r.Left + legendLocation.X, r.Top + legendLocation.Y, size.Width, size.Height);
				Rectangle containingRect = Rectangle.Ceiling(rect);
				g.FillRectangle(brushLegendBackground, containingRect);
				g.DrawString(traceDesignator, this.legendFont, brush, containingRect.X, containingRect.Y);
				g.SmoothingMode = smoothingMode;
			}
		}

		/// <summary>
		/// Connect all non-contiguous samples with a line.
		/// </summary>
		protected void DrawConnectedPoints(Graphics g, CoordinateTransform ct, Rectangle r, bool minmax)
		{
			int count = waveform.Count;
			int index = 0;
			bool isLeftSide = false;
			bool isRightSide = false;
			bool wasVisible = false;
			// Each pass of the outer loop builds one contiguous run of valid points and draws it
			// as a single polyline or polygon.
			while (index < count)
			{
				WaveformPoint wfm = waveform[index++];
				if (!this.ValidPoint(wfm, ct))
				{
					continue;
				}
				// A point that ends a run and starts no new one is skipped, so a lone closing
				// point never starts a run.
				if (wfm.LastOfContiguous)
				{
					continue;
				}
				this.points.Clear();
				bool hasValidPoints = false;
				do
				{
					double x;
					double y;
					this.GetPoint(wfm, out x, out y);
					Point client = ct.MapWorldToClientCoordinates(x, y);
					if (client.X < r.Left)
					{
						isLeftSide = true;
					}
					else if (client.X > r.Right)
					{
						isRightSide = true;
					}
					else
					{
						hasValidPoints = true;
					}
					points.Add(client);
					if (minmax)
					{
						int clientY = ct.MapWorldYToClientY(wfm.yMinimum);
						// In min/max mode the minimum points are put at the front in reverse
						// order, so the list goes around the band and FillPolygon fills the area
						// between min and max.
						points.Insert(0, new Point(client.X, clientY));
					}
					if (wfm.LastOfContiguous)
					{
						break;
					}
					// Leaving here keeps index at count, so the outer loop ends with no extra
					// read.
					if (index == count)
					{
						break;
					}
					try
					{
						wfm = waveform[index++];
					}
					catch
					{
						break;
					}
				}
				while (this.ValidPoint(wfm, ct));

				// Draw the points.
				if (hasValidPoints)
				{
					wasVisible = hasValidPoints;
					hasValidPoints = false;
					try
					{
						// A single point gives no line, so runs with one vertex draw nothing.
						if (points.Count > 1)
						{
							Point[] vertices = points.ToArray();
							if (minmax)
							{
								g.FillPolygon(this.brushMinMax, vertices);
								g.DrawPolygon(pen, vertices);
							}
							else
								g.DrawLines(pen, vertices);
						}
					}
					catch(Exception)
					{
						// don't care
					}
				}
			}
			// An arrow is drawn only when no run was visible and all data lay on one side of the
			// plot.
			if (isLeftSide && !wasVisible && !isRightSide)
				this.DrawLeftGlyph(g, r);
			else if (!isLeftSide && !wasVisible && isRightSide)
				this.DrawRightGlyph(g, r);
		}

		/// <summary>Extracts the X and Y from the specified waveform point.</summary>
		/// <param name="wfm">The curretn waveform.</param>
		/// <param name="x">[out] The X value.</param>
		/// <param name="y">[out] The Y values.</param>
		protected virtual void GetPoint(WaveformPoint wfm, out double x, out double y)
		{
			x = wfm.x;
			y = wfm.yMaximum;
		}

		/// <summary>
		/// Paints the trace using the minimum and maximum Y-value at each whole pixel along the X-Axis.
		/// </summary>
		private void DrawCompressed(Graphics g, CoordinateTransform ct, Rectangle r)
		{
			// Allocate (or reallocate) the bins.
			int count = waveform.Count;
			// One bin per pixel column across the width, plus one for the right edge.
			int n = r.Width + 1;
			bool isLeftSide = false;
			bool isRightSide = false;
			bool wasVisible = false;
			// Bins are kept between draws and only rebuilt when the plot width changes.
			if (bins == null || n != bins.Length)
			{
				bins = new Bin[n];
				for (int i = 0; i < n; ++i)
					bins[i] = new Bin();
			}
			else
			{
				for (int i = 0; i < n; ++i)
					bins[i].Clear();
			}

			// Populate the bins with the max and min Y values that fall into each pixel.
			for (int i = 0; i < count; ++i)
			{
				WaveformPoint wfm = waveform[i];
				if (this.ValidPoint(wfm, ct))
				{
					// X is relative to the plot's left edge, so it can index the bins directly.
					int x = ct.MapWorldXToClientX(wfm.x) - r.Left;
					if (x < 0)
					{
						isLeftSide = true;
					}
					else if (x >= r.Width)
					{
						isRightSide = true;
					}
					else
					{
						wasVisible = true;
					}
					// Points at x equal to the width are still put in the extra last bin, but they
					// count as off the right side.
					if (x >= 0 && x < n)
					{
						this.bins[x].Add(wfm.yMaximum);
						if (wfm.LastOfContiguous)
							this.bins[x].LastOfContiguous = true;
					}
				}
			}
			if (isLeftSide && !wasVisible && !isRightSide)
			{
				this.DrawLeftGlyph(g, r);
				return;
			}
			else if (!isLeftSide && !wasVisible && isRightSide)
			{
				this.DrawRightGlyph(g, r);
				return;
			}

			// Now draw the bins.
			Bin previousBin = null;
			int previousBinX = -1;
			for (int i = 0; i < n; ++i)
			{
				Bin thisBin = this.bins[i];
				if (thisBin.IsValid)
				{
					int yMax = ct.MapWorldYToClientY(thisBin.MaxValue);
					int yMin = ct.MapWorldYToClientY(thisBin.MinValue);
					// Note that in client coords, the max Y is actually the min value of Y in client Y.
					if (yMin > yMax)
						g.DrawLine(pen, r.Left + i, yMin, r.Left + i, yMax);
					else
						g.FillRectangle(brush, r.Left + i, yMax, 1, 1);

					// Connect to the previous bin to the left:
					if (previousBin != null && !previousBin.LastOfContiguous)
					{
						if (previousBin.MaxValue < thisBin.MinValue)
						{
							int prevY = ct.MapWorldYToClientY(previousBin.MaxValue);
							g.DrawLine(pen, previousBinX, prevY, r.Left + i, yMin);
						}
						else if (previousBin.MinValue > thisBin.MaxValue)
						{
							int prevY = ct.MapWorldYToClientY(previousBin.MinValue);
							g.DrawLine(pen, previousBinX, prevY, r.Left + i, yMax);
						}
					}
					previousBin = thisBin;
					previousBinX = r.Left + i;
				}
			}
		}

		/// <summary>
		/// Draw an a glyph to denote that some of the waveform is to the left of the current view.
		/// </summary>
		private void DrawLeftGlyph(Graphics g, Rectangle r)
		{
			Point top = new Point(r.Left, (r.Top + r.Bottom) / 2);
			Point[] vertices = new Point[] {
											   new Point(top.X, top.Y),
											   new Point(top.X + MARKER_SIZE, top.Y - MARKER_SIZE),
											   new Point(top.X + MARKER_SIZE, top.Y + MARKER_SIZE)
										   };
			DrawShape(g, vertices);
		}

		/// <summary>
		/// Draw an a glyph to denote that some of the waveform is to the right of the current view.
		/// </summary>
		private void DrawRightGlyph(Graphics g, Rectangle r)
		{
			Point top = new Point(r.Right, (r.Top + r.Bottom) / 2);
			Point[] vertices = new Point[] {
											   new Point(top.X, top.Y),
											   new Point(top.X - MARKER_SIZE, top.Y + MARKER_SIZE),
											   new Point(top.X - MARKER_SIZE, top.Y - MARKER_SIZE)
										   };
			DrawShape(g, vertices);
		}

		/// <summary>Strokes an outline of a shape with the specified vertices, using pen.</summary>
		/// <param name="g">The graphics surface.</param>
		/// <param name="vertices">The vertices.</param>
		private void DrawShape(Graphics g, Point[] vertices)
		{
			g.DrawPolygon(this.pen, vertices);
		}

		/// <summary>
		/// Drawing needs the trace to be enabled and valid, a count above zero and a status that is
		/// not Invalid.
		/// </summary>
		private bool CanDraw
		{
			get
			{
				return (this.traceEnabled && this.traceValid && this.traceCount > 0 &&
					!(this.traceStatus == ResultStatus.Invalid));
			}
		}

		private bool ValidPoint(WaveformPoint p, CoordinateTransform ct)
		{
			if (!p.IsValid)
				return false;
			// On a log X axis, zero and negative X have no position, so those points are dropped.
			if (p.x <= 0.0 && ct.LogX)
				return false;
			return true;
		}

		private Color GetTraceColor()
		{
			Color color = Color.White;
			// Without trace parameters the Trace1 colour is used; a selection not listed here
			// falls back to white.
			TraceSelection trace = (this.TraceParameters == null) ? TraceSelection.Trace1 : this.TraceParameters.Trace;
			switch (trace)
			{
				case TraceSelection.Trace1:
					color = this.CurrentPalette.Trace1;
					break;
				case TraceSelection.Trace2:
					color = this.CurrentPalette.Trace2;
					break;
				case TraceSelection.Trace3:
					color = this.CurrentPalette.Trace3;
					break;
				case TraceSelection.Trace4:
					color = this.CurrentPalette.Trace4;
					break;
				case TraceSelection.Trace5:
					color = this.CurrentPalette.Trace5;
					break;
			}
			return color;
		}
		#endregion
	}
	#endregion
}
