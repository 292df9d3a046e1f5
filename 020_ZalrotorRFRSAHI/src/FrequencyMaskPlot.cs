using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// This is a specialization of the Plot class that specializes a few things for use with
    /// frequency masks.  It draws a graticule and the mask about the measurement frequency.
    /// </summary>
    public class FrequencyMaskPlot : Plot
    {                        
        private Container components = null;
        
        //A reference to the mask to be displayed.
        private IMask mask;
        
        //A reference to a plot currently being displayed.
        private Plot referencePlot;

        //If true, the control will append points to the end of the mask when mouse clicked.
        private bool insertMode;

        //If true, the user is currently dragging one of the points through the mouse.
        private bool dragging;

        //The center frequency of the current mask
        private INumericParameter measurementFrequency;

        //The renderers
        FrequencyMaskRenderer rendererMask = new FrequencyMaskRenderer(true);
        GraticuleRenderer rendererGraticule = new GraticuleRenderer();
        
        /// <summary>
        /// Construct an empty instance of this control.
        /// </summary>
        public FrequencyMaskPlot()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
            // The mask editor uses the right click to add points, so the base plot's context menu
            // is removed.
            ContextMenuStrip = null;

            //Add the renderers
            AddRenderer(rendererGraticule);
            // Added after the graticule so the mask is drawn on top of it.
            AddRenderer(rendererMask);
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        
        public ITriggerSettings TriggerSettings
        {
            set
            {
                // A null value is ignored, leaving the previous mask in place.
                if (value != null)
                {
                    mask = value.FrequencyViolationMaskInput;
                    rendererMask.TriggerSettings = value;
                }
            }
        }

        /// <summary>
        /// Set or get insertion mode.  If in insert mode, new points will be appended to the end
        /// of the mask the first time the user clicks the left mouse button on the plot.  Once
        /// a new point is created, the user may drag it up or down to the desired location.
        /// </summary>
        public bool InsertMode
        {
            set
            {
                insertMode = value;
            }
        }

        /// <summary>
        /// This prepares the control to display multiple waveforms by rendering in the background the waveforms drawn
        /// in the designated plot, with input.  The reference plot is saved to resize when the control resizes.
        /// </summary>
        /// <param name="referencePlot">The reference plot.</param>
        /// <param name="trace">The trace to display.</param>
        public void SetReferenceWaveform(Plot referencePlot, TraceSelection trace)
        {
            this.referencePlot = referencePlot;

            TraceRenderers.RemoveAll();

            bool found = false;
            foreach (Renderer r in GetRenderers(referencePlot))
            {
                // Stops scanning once one matching trace renderer has been copied, so at most one
                // trace is shown.
                if (found) break;

                TraceCollectionRenderer traceCollection = r as TraceCollectionRenderer;
                
                //If there is a renderer that is a trace collection renderer, copy the matching trace renderer.
                if (traceCollection != null)
                {
                    foreach (TraceRenderer t in traceCollection)
                    {
                        if (t.TraceParameters.Trace == trace)
                        {
                            // The renderer is cloned instead of shared, because a renderer belongs
                            // to one plot.
                            TraceRenderers.Add(t.Clone() as TraceRenderer);
                            found = true;
                            break;
                        }
                    }
                }
            }

            if (found)
            {
                // Results are synchronized only when a matching trace was found; otherwise this
                // plot is decoupled from the reference plot.
                ResultsToSynchronize = GetResultsToSynchronize(referencePlot);
            }
            else
            {
                ResultsToSynchronize = null;
            }


            Invalidate();
        }

        /// <summary>
        /// Set/Get the current measurement frequency.  The frequency mask is positioned
        /// about this frequency.  The measurement frequency is used to position new points in the mask.
        /// </summary>
        public INumericParameter MeasurementFrequency
        {
            set
            {
                measurementFrequency = value;
                rendererMask.CenterFrequency = value;
            }
        }

        /// <summary>
        /// This is the same as the base Plot implementation of Render except that the axis ranges are adjusted before
        /// the rendering continues.
        /// If the user called SetReferenceWaveform first, the y axis is set equal to the axis of the reference plot.
        /// Additionally, the x axis is adjusted to span a range of the measurement frequency, plus or minus half of the acquisition span.
        /// </summary>
        /// <param name="g">The graphics device to paint on.</param>
        /// <param name="r">The rectangle in which to paint.</param>
        protected override void Render(Graphics g, Rectangle r)
        {
            //Set the horizontal axis.
            double centerFreq = (measurementFrequency != null ? measurementFrequency.Value : 0);
            // Without a mask the plot spans ±100 around the center, so the axis never collapses to
            // zero width.
            double acqWidth = (mask != null ? mask.AcquisitionSpan / 2 : 100);
            // For example, a 1e9 center and a 40e6 span give an X range of 980e6 to 1020e6.
            XMin = centerFreq - acqWidth;
            XMax = centerFreq + acqWidth;

            //If there is a reference plot, set the vertical axis to its axis.
            //Otherwise, set it to a default axis.
            if (referencePlot != null)
            {
                // Copies the Y range from the reference plot on every render, so a rescaled
                // reference is followed without another call.
                YMin = referencePlot.YMin;
                YMax = referencePlot.YMax;
            }
            else
            {
                YMin = -100;
                YMax = 0;
            }

            //Do the rest of the painting.
            base.Render(g, r);

        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (mask == null) return;

            //If we are in insert mode or this is a right mouse click, we create a new point.
            if (insertMode || e.Button == MouseButtons.Right)
            {
                // Clicks are converted to world coordinates, and the mask stores X relative to the
                // center frequency, so CenterFrequency is subtracted here. For example, with a
                // center of 1e9 and a click at 1.001e9, the point is stored at X = 1e6.
                double worldX = transform.MapClientXToWorldX(e.X);
                double worldY = transform.MapClientYToWorldY(e.Y);

                mask.AddPoint(worldX - CenterFrequency, worldY);

                dragging = true;
            }
            else if (e.Button == MouseButtons.Left)
            {
                //Otherwise determine if within near to another point.
                double shortestDist = double.MaxValue;
                // Stays at -1 only when the mask has no points; then shortestDist remains MaxValue
                // and the threshold test fails.
                int shortestI = -1;

                for (int i = 0; i < mask.Count; i++)
                {
                    IMaskPoint p = mask[i];

                    Point p2 = transform.MapWorldToClientCoordinates(p.X.Value + CenterFrequency, p.Y.Value);

                    double dx = p2.X - e.X;
                    double dy = p2.Y - e.Y;
                    double t = (dx * dx) + (dy * dy);

                    if (shortestDist > t)
                    {
                        shortestDist = t;
                        shortestI = i;
                    }
                }

                //If this is close enough to another point, then start dragging it.
                if (shortestDist < 30)
                {
                    mask.SelectedIndex = shortestI;
                    dragging = (shortestI != -1);
                }
            }

            //If we are now dragging, then tell the Mask we're going to be editing the point.
            if (dragging)
            {
                // Every BeginPointEdit started here is paired with the EndPointEdit in OnMouseUp.
                mask.BeginPointEdit();
            }

            Invalidate();
        }

        //Called when the user moves the mouse.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (dragging)
            {
                double worldX = transform.MapClientXToWorldX(e.X);
                double worldY = transform.MapClientYToWorldY(e.Y);

                IMaskPoint sp = mask.SelectedPoint;
                // Uses the point chosen in OnMouseDown; a right click or insert mode is expected
                // to leave the new point selected.
                sp.X.Value = worldX - CenterFrequency;
                sp.Y.Value = worldY;
            }
        }

        /// <summary>
        /// Called when the user releases the mouse, to indicate that the point is no longer being dragged.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Ends the point edit only when a drag began in OnMouseDown.
            if (dragging)
            {
                mask.EndPointEdit();
            }
            dragging = false;
        }

        /// <summary>
        /// Handles a simulated right mouse click by adding a point at the mouse location,
        /// unless a point is being dragged.
        /// </summary>
        /// <param name="p"></param>
        protected override void SimulateRightMouseClick(Point p)
        {
            if (!dragging && mask != null)
            {
                double worldX = transform.MapClientXToWorldX(p.X);
                double worldY = transform.MapClientYToWorldY(p.Y);
                mask.AddPoint(worldX - CenterFrequency, worldY);
            }
        }

        double CenterFrequency
        {
            get
            {
                if (measurementFrequency == null)
                {
                    return 0;
                }
                else
                {
                    return measurementFrequency.Value;
                }
            }
        }


        protected override IDragActivity DetermineSelectDragActivity(Point point)
        {
            // Returns null so the base plot starts no selection drag; point dragging is handled in
            // the mouse overrides.
            return null;
        }
    }
}
