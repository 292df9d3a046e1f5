using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;
namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Class for rendering traces to a graph
    /// </summary>
    public class TraceCollectionRenderer :
            Renderer,
            IEnumerable<TraceRenderer>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TraceCollectionRenderer()
        {
        }

        /// <summary>
        /// Add a renderer to the collection and watch it for data changes.
        /// </summary>
        public void Add(TraceRenderer renderer)
        {
            // Only data changes are watched here; active and enable changes are hooked later by
            // Subscribe, so a renderer added after Subscribe is not reordered or placed in the
            // legend until Subscribe runs again.
            renderers.Add(renderer);
            NotifyHelper.Add(renderer,
                "DataChanged", renderer_DataChanged, false);
        }

        /// <summary>
        /// Subscribe to all of the elements
        /// </summary>
        public void Subscribe()
        {
            //subscribe to active and enable
            foreach (TraceRenderer renderer in renderers)
            {
                // Each call adds handlers for every renderer, so calling Subscribe twice without
                // RemoveAll hooks the same values twice.
                NotifyHelper.Add(renderer.TraceParameters.Active,
                    Active_ValueChanged);
                NotifyHelper.Add(renderer.TraceParameters.Enable,
                    Enable_ValueChanged);
            }
            NotifyHelper.Initialize();
        }

        /// <summary>
        /// Gets the trace parameters for the specified trace, or null if it doesn't exist.
        /// </summary>
        public ITraceParameters GetTraceParameters(TraceSelection trace)
        {
            // The loop does not stop at a match, so if two renderers share a trace the last one in
            // the list wins; null when none match.
            ITraceParameters result = null;
            foreach (TraceRenderer renderer in renderers)
            {
                if (renderer.TraceParameters.Trace == trace)
                {
                    result = renderer.TraceParameters;
                }
            }
            return result;
        }

        /// <summary>
        /// Remove all renderers from the list
        /// </summary>
        public void RemoveAll()
        {
            // Clearing the helper also drops the graph parameter legend subscription, so
            // GraphParameters must be set again to get legend updates.
            renderers.Clear();
            NotifyHelper.RemoveAll();
        }

        /// <summary>
        /// Set the graph parameters
        /// </summary>
        public IGraphParameters GraphParameters
        {
            set
            {
                graphParameters = value;
                // Reading graphParameters here means a null value throws; setting it again adds
                // another subscription without removing the first.
                NotifyHelper.Add(graphParameters.ShowTraceLegend,
                                 "ValueChanged",
                                 ShowTraceLegend_ValueChanged);
                NotifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Set whether or not legend is supported for this collection of
        /// trace renderers.
        /// </summary>
        public bool LegendSupported
        {
            set
            {
                legendSupported = value;
            }
        }

        /// <summary>
        /// Draw the waveform
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // List order is drawing order, so the last renderer is painted on top of the others.
            foreach (TraceRenderer renderer in renderers)
            {
                renderer.Draw(g, ct, r);
            }

            // Legends are drawn after all traces so no trace covers a legend.
            if( showLegend )
            {
                foreach( TraceRenderer renderer in renderers )
                {
                    renderer.DrawLegend(g, r);
                }
            }
        }

        /// <summary>
        /// Get the rendering plane type
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Data; }
        }

        /// <summary>
        /// Dispose Control
        /// </summary>
        protected override void DoDispose()
        {
            // Renderers are owned by this collection and disposed with it.
            foreach (TraceRenderer renderer in renderers)
            {
                renderer.Dispose();
            }
            renderers.Clear();
            base.DoDispose();
        }

        /// <summary>
        /// Clone the waveform
        /// </summary>
        /// <returns>Clone of this object</returns>
        public override object Clone()
        {
            // Always creates a new copy of this object.
            TraceCollectionRenderer traceCollectionClone = new TraceCollectionRenderer();
            // Each renderer is cloned, so the copy shares no renderer with this one and must be
            // subscribed by itself.
            foreach (TraceRenderer renderer in renderers)
            {
                traceCollectionClone.Add(renderer.Clone() as TraceRenderer);
            }

            traceCollectionClone.Subscribe();

            return traceCollectionClone;
        }

        /// <summary>
        /// Returns an enumerator.
        /// </summary>
        /// <returns>The enumerator</returns>
        public IEnumerator<TraceRenderer> GetEnumerator()
        {
            return renderers.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator.
        /// </summary>
        /// <returns>The enumerator</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return renderers.GetEnumerator();
        }

        private void Active_ValueChanged(object sender, EventArgs e)
        {
            // If the trace is active, bring it to the front.
            TraceRenderer toActivate = null;
            // Only the first active renderer in list order is moved, so if several are active the
            // earliest one goes to the end.
            foreach (TraceRenderer renderer in renderers)
            {
                if (renderer.TraceParameters.Active.Value)
                {
                    toActivate = renderer;
                    break;
                }
            }
            if (toActivate != null)
            {
                // Moving it to the end of the list makes Draw paint it last, on top of the others.
                renderers.Remove(toActivate);
                renderers.Add(toActivate);
                RequestRedraw();
            }
        }

        private void Enable_ValueChanged(object sender, EventArgs e)
        {
            // Update the legend locations of all of the traces.
            int yLoc = 60;
            // Only trace IDs 0 to 9 are looked at, in ID order, so legend order follows trace ID
            // rather than list order; traces with other IDs keep their old legend location.
            for (int i = 0; i < 10; ++i)
            {
                TraceRenderer renderer = FindTraceByID(i);
                if ((null != renderer) && (renderer.TraceParameters.Enable.Value))
                {
                    renderer.LegendLocation = new System.Drawing.Point(10, yLoc);
                    yLoc += 12;
                }
            }
        }

        private void ShowTraceLegend_ValueChanged(object sender, EventArgs e)
        {
            // The legend shows only when the graph asks for it and this collection supports it;
            // changing LegendSupported alone has no effect until the next ShowTraceLegend change.
            showLegend = graphParameters.ShowTraceLegend.Value && legendSupported;
            RequestRedraw();
        }

        private TraceRenderer FindTraceByID(int id)
        {
            TraceRenderer result = null;
            foreach (TraceRenderer renderer in renderers)
            {
                // Matches on the numeric value of the trace selection.
                if (id == (int)renderer.TraceParameters.Trace)
                {
                    result = renderer;
                    break;
                }
            }
            return result;
        }

        private void renderer_DataChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }

        private List<TraceRenderer> renderers = new List<TraceRenderer>();
        private bool legendSupported;
        private bool showLegend = false;
        private IGraphParameters graphParameters = null;
    }
}
