/*
 * Shades the region searched for the active trace and outlines the matches the search found.
 * Setting Traces watches each trace's Active flag; on a change the first active trace is chosen,
 * and DetermineActiveNode looks for the search node whose name equals that trace's name and
 * watches its limit. Setting SearchSystem watches the enable flag and the node list, and list
 * changes resubscribe to every node. Draw runs only for an enabled active trace with a matching
 * node while search is enabled; it then draws a scalar limit band or a mask region, followed by
 * the latest match spans.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Renders the area included in the combined search area for a trace
	/// </summary>
	public class TraceSearchRenderer : Renderer
	{
        /// <summary>
        /// Node and limit subscriptions live in their own helpers, apart from NotifyHelper, so
        /// RemoveAll can clear them without dropping the trace and search subscriptions.
        /// </summary>
        public TraceSearchRenderer()
        {
            AddDisposable(nodeHelper);
            AddDisposable(limitHelper);
        }

        /// <summary>
        /// Point buffers for one mask segment, kept between draws so they are reused while the
        /// point count stays the same; Area has three more slots than Trace to close the fill
        /// polygon.
        /// </summary>
        private class SegmentRenderingCache
        {
            private Point[] trace;
            private Point[] area;

            public SegmentRenderingCache(int size)
            {
                Size = size;
            }

            public int Size
            {
                get
                {
                    if (trace != null)
                    {
                        return trace.Length;
                    }
                    return 0; 
                }
                // Assigning Size always allocates new arrays and discards the old contents, so
                // callers compare with the current size first.
                set
                {
                    trace = new Point[value];
                    area = new Point[value + 3];
                }
            }

            public Point[] Trace
            {
                get { return trace; }
            }

            public Point[] Area
            {
                get { return area; }
            }
        }

        private IWaveformResult[] traces;
        private IWaveformResult activeTrace;

        private SegmentRenderingCache[] upperSegmentCache;
        private SegmentRenderingCache[] lowerSegmentCache;
        private Region regionMask = new Region();
        private Region regionClip = new Region();
        private GraphicsPath gpMask = new GraphicsPath();
        private IsdbNotifyHelper nodeHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper limitHelper = new IsdbNotifyHelper();

        private Pen penSearchArea;
        private Pen penSearchMatch;

        private Brush brushSearchArea;
        private Brush brushSearchMatch;

        private ISearchSystem search = null;
        private ISearchNode activeNode = null;

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // The search field is read only after activeNode passes its check, and
            // DetermineActiveNode sets activeNode only when search is non-null.
            if (activeTrace == null)
                return;

            if (activeTrace.Parameters.Enable.Value == false)
                return;

            if (activeNode == null)
                return;

            if (search.SearchEnabled.Value == false)
                return;

            // The operation is cast to both kinds; a failed cast passes null, so that method
            // returns at once.
            if (activeNode.SearchOperation != null)
            {
                DrawScalarSearchArea(activeNode.SearchOperation as IScalarSearchOperation, g, ct, r);
                DrawMaskSearchArea(activeNode.SearchOperation as IMaskSearchOperation, g, ct, r);
                DrawSearchMatches(g, ct, r);
            }
        }

        private void DrawScalarSearchArea(IScalarSearchOperation operation, Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (operation == null)
                return;

            INumericParameter limit = operation.LimitObject.LimitValue as INumericParameter;
            double limitValue = limit.Value;
            int limitMapped = ct.MapWorldYToClientY(limitValue);

            // Draw line crossing the display at the limit value.
            g.DrawLine(penSearchArea, r.Left, limitMapped, r.Right, limitMapped);

            ScalarLimitComparison comparison = operation.LimitComparison.Value;

            // LessThan and LessThanOrEqual shade from r.Top down to the limit line; other
            // comparisons shade from the line to r.Bottom. With r.Top 10, r.Bottom 210 and the
            // limit mapped to 60, the first case gives height 50 and the second a rectangle
            // starting at 60 with height 150.
            bool fillUp = (comparison == ScalarLimitComparison.LessThanOrEqual) ||
                          (comparison == ScalarLimitComparison.LessThan);

            Rectangle rect = new Rectangle(
                r.Left, 
                fillUp ? r.Top : limitMapped,
                r.Width,
                fillUp ? limitMapped - r.Top : r.Bottom - limitMapped);

            g.FillRectangle(brushSearchArea, rect);
        }

        private void DrawMaskSearchArea(IMaskSearchOperation operation, Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (operation == null)
                return;

            ILimitMask mask = operation.LimitObject.LimitValue as ILimitMask;

            LimitMaskSegment[] upper = mask.GetUpperSegments(true);
            LimitMaskSegment[] lower = mask.GetLowerSegments(true);

            CheckSegmentCache(ref this.upperSegmentCache, upper);
            CheckSegmentCache(ref this.lowerSegmentCache, lower);

            // Both regions are fields reused on every draw, so they are emptied before this
            // frame's segments are added.
            this.regionMask.MakeEmpty();
            this.regionClip.MakeEmpty();

            for (int i = 0 ; i < upper.Length ; i++)
            {
                LimitMaskSegment segment = upper[i];
                AddMaskSegment(segment, true, g, ct, r, this.regionMask, this.regionClip, this.upperSegmentCache[i]);
            }

            for (int i = 0; i < lower.Length; i++)
            {
                LimitMaskSegment segment = lower[i];
                AddMaskSegment(segment, false, g, ct, r, this.regionMask, this.regionClip, this.lowerSegmentCache[i]);
            }

            // Draw fill such that it only covers the rendered area of the mask

            Region currentClip = g.Clip;
            // The caller's clip is saved and then restored after the fill, so the narrower clip
            // applies only to this fill.
            g.Clip = this.regionClip;

            if (operation.LimitComparison.Value == ArrayLimitComparison.InsideMask)
            {
                // Inverts the search area for less than mask comparisons
                this.regionMask.Complement(r);
            }

            g.FillRegion(brushSearchArea, this.regionMask);

            g.Clip = currentClip;
        }

        /// <summary>
        /// Rebuilds the cache array only when the segment count changes; AddMaskSegment later
        /// matches each cache to its segment's point count.
        /// </summary>
        private void CheckSegmentCache(ref SegmentRenderingCache[] cache, LimitMaskSegment[] segments)
        {
            if ((cache == null) || (cache.Length != segments.Length))
            {
                cache = new SegmentRenderingCache[segments.Length];

                for (int i = 0 ; i < cache.Length ; i++)
                {
                    cache[i] = new SegmentRenderingCache(segments[i].Points.Count);
                }
            }
        }

        /// <summary>
        /// Draws one segment as a polyline through each point's x and yMaximum. It adds the polygon
        /// closed against the top edge (upper segments) or the bottom edge (lower segments) to
        /// regionMask, and the full-height strip between the first and last mapped X to regionClip.
        /// </summary>
        private void AddMaskSegment(
            LimitMaskSegment segment, 
            bool upper, 
            Graphics g, 
            CoordinateTransform ct,
            Rectangle r, 
            Region regionMask, 
            Region regionClip,
            SegmentRenderingCache cache)
        {
            IWaveform points = segment.Points;

            int points_count = points.Count;

            // Returning here also keeps points[points_count - 1] below from using index -1.
            if (points_count == 0)
                return;

            if (cache.Size != points_count)
            {
                cache.Size = points_count;
            }

            for (int i = 0; i < points_count; i++)
            {
                Point p = ct.MapWorldToClientCoordinates(points[i].x, points[i].yMaximum);
            
                cache.Trace[i] = p;
                cache.Area[i] = p;
            }

            g.DrawLines(penSearchArea, cache.Trace);

            // The extra slots close the polygon. With 3 points Area holds p0, p1, p2, then the
            // last X at the edge, then the first X at the edge, then p0 again.
            cache.Area[points_count].X = ct.MapWorldXToClientX(points[points_count - 1].x);
            cache.Area[points_count].Y = upper ? r.Top : r.Bottom;

            cache.Area[points_count + 1].X = cache.Area[0].X;
            cache.Area[points_count + 1].Y = upper ? r.Top : r.Bottom;

            cache.Area[points_count + 2] = cache.Area[0];

            this.gpMask.Reset ();
            this.gpMask.AddPolygon(cache.Area);
            regionMask.Union(this.gpMask);

            // Represents the clipping region as match + mask
            Rectangle clip = 
                new Rectangle(
                cache.Trace[0].X, 
                r.Top, 
                cache.Trace[points_count - 1].X - cache.Trace[0].X, 
                r.Height);

            regionClip.Union(clip);
        }

        private void DrawSearchMatches(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Specifically only do this when search has run
            if (search.CurrentSearch.LatestSearchResults != null)
            {
                foreach (ISearchResult result in search.CurrentSearch.LatestSearchResults)
                {
                    foreach (ISearchContext context in result.Matches)
                    {
                        int left = ct.MapWorldXToClientX(context.Begin);
                        int right = ct.MapWorldXToClientX(context.End);

                        // A match whose ends map to the same pixel gets one vertical line.
                        // Otherwise it gets an outlined, filled full-height span: ends at 40 and
                        // 70 give a rectangle 30 pixels wide.
                        if (left == right)
                        {
                            g.DrawLine(penSearchMatch, left, r.Top, left, r.Bottom);
                        }
                        else
                        {
                            Rectangle rc = new Rectangle(left, r.Top, right - left, r.Height);
                            g.DrawRectangle(penSearchMatch, rc);
                            g.FillRectangle(brushSearchMatch, rc);
                        }
                    }
                }
            }
        }

		public override RenderingPlaneType RenderingPlane 
		{
			get {return RenderingPlaneType.Background;}
		}

		protected override void UpdateColors()
		{
			base.UpdateColors ();

            Color color = CurrentPalette.SearchArea;
            Color colorMatch = CurrentPalette.SearchMatch;
            
            this.penSearchArea = new Pen(color);
            this.penSearchMatch = new Pen(colorMatch);

            // Alpha 79 of 255 makes the area fill about 31% opaque, and alpha 143 makes the match
            // fill about 56% opaque.
            this.brushSearchArea = new SolidBrush(Color.FromArgb(79, color));
            this.brushSearchMatch = new SolidBrush(Color.FromArgb(143, colorMatch));
        }

		protected override void CleanupGraphicsResources()
		{
			base.CleanupGraphicsResources ();
            this.DisposeObject(ref penSearchArea);
            this.DisposeObject(ref penSearchMatch);

            this.DisposeObject(ref brushSearchArea);
            this.DisposeObject(ref brushSearchMatch);
		}

        public ISearchSystem SearchSystem
        {
            set
            {
                this.search = value;
                NotifyHelper.Add(this.search.SearchEnabled, "ValueChanged", SearchEnabled_ValueChanged, false);
                NotifyHelper.Add(this.search.CurrentSearch, "NodesChanged", CurrentSearch_NodesChanged, true);
                NotifyHelper.Initialize();
            }
        }

        private void CurrentSearch_NodesChanged(object sender, EventArgs e)
        {
            // Notifications arriving after disposal are ignored. Otherwise all NodeChanged
            // subscriptions are replaced with one per current node, so removed nodes stop
            // triggering DetermineActiveNode.
            if (disposed)
                return;

            this.nodeHelper.RemoveAll();

            foreach (ISearchNode node in this.search.CurrentSearch.Nodes)
            {
                this.nodeHelper.Add(node, "NodeChanged", node_NodeChanged, true);
            }

            this.nodeHelper.Initialize();
        }

        private void node_NodeChanged(object sender, EventArgs e)
        {
            DetermineActiveNode();
        }

        private void SearchEnabled_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void limit_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        /// <summary>
        /// A node's name is its Source's name if it has a source, otherwise its ResultName. The
        /// loop does not stop at a match, so the last matching node becomes active, while limit
        /// subscriptions are added for every matching node. A redraw is requested even when nothing
        /// matches; Draw then returns early, so the area disappears.
        /// </summary>
        private void DetermineActiveNode()
        {
            if (disposed)
                return;

            this.activeNode = null;
            this.limitHelper.RemoveAll();
            string name;

            // search for node searching that trace
            if (this.search != null && activeTrace != null)
            {
                foreach (ISearchNode node in this.search.CurrentSearch.Nodes)
                {
                    name = node.ResultName;
                    if (node.Source != null)
                        name = node.Source.Name;

                    if (name == this.activeTrace.ResultInformation.Name)
                    {
                        this.activeNode = node;
                        ISearchOperation operation = this.activeNode.SearchOperation;
                        if (operation != null)
                        {
                            INumericParameter limit = operation.LimitObject.LimitValue as INumericParameter;
                            if (limit != null)
                                this.limitHelper.Add(limit, "ValueChanged", limit_ValueChanged, false);
                            ILimitMask mask = operation.LimitObject.LimitValue as ILimitMask;
                            if (mask != null)
                                this.limitHelper.Add(mask, "ValueChanged", limit_ValueChanged, false);
                        }
                    }
                }
            }

            RequestRedraw();
        }

        public IWaveformResult []Traces
        {
            set
            {
                this.traces = value;
                foreach (IWaveformResult trace in this.traces)
                {
                    NotifyHelper.Add(trace.Parameters.Active, "ValueChanged", Active_ValueChanged, true);
                }
                NotifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Picks the first trace in array order whose Active value is true, or null if none is,
        /// then resolves the node again for it.
        /// </summary>
        private void Active_ValueChanged(object sender, EventArgs e)
        {
            this.activeTrace = null;

            foreach (IWaveformResult trace in this.traces)
            {
                if (trace.Parameters.Active.Value)
                {
                    this.activeTrace = trace;
                    break;
                }
            }

            DetermineActiveNode();
        }
    }
}
