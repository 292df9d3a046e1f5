/*
 * An abstract WinForms plot control that draws itself through a list of renderers, one rendering
 * plane at a time, and turns left-button mouse gestures into marker moves or axis window zoom and
 * pan. The constructor subscribes to preset and color scheme notifications from the global system,
 * takes the suspend flag of the first analysis, and adds the trace renderer collection. Renderer
 * data changes and results notifications invalidate the control, and OnPaint redraws every
 * renderer. A left press picks a drag activity (a nearby marker first, then the axis windows for
 * the current menu mode); mouse moves feed it, and the release ends it or opens the context menu
 * after a long hold. Derived plots supply the measurement id, the x domain and optional renderer
 * or drag activity factories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using System.Reflection;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The base MeasurementId and XDomain return null, so derived plots override them to get marker
    /// lookups and status conditions for a specific measurement.
    /// </summary>
    public abstract class Plot : Control
    {
        #region Private Variables
        /// <summary>
        /// A left press held longer than this with no activated drag is treated as a right click on
        /// release. For example, a press held 900 ms while the pointer moves 5 px opens the context
        /// menu instead of ending a drag.
        /// </summary>
        private const int RightMouseHoldDelayMillis = 700;
        /// <summary>
        /// Status condition code that Render adds to the measurement's conditions when a renderer
        /// throws OutOfMemoryException, and removes again once a paint succeeds.
        /// </summary>
        private const int UiOutOfMemoryCondition = 127;

        /// <summary>
        /// Draw list; within one rendering plane, later entries paint over earlier ones.
        /// Markers_ActiveMarkerChanged moves the active marker's renderer to the end so it draws on
        /// top.
        /// </summary>
        private List<Renderer> renderers = new List<Renderer>();
        /// <summary>
        /// Maps between client pixels and world coordinates; UpdateTransform refreshes it on every
        /// resize and at the start of every Render.
        /// </summary>
        protected CoordinateTransform transform = new CoordinateTransform();
        /// <summary>
        /// Time of the last mouse move that OnMouseMove actually processed; moves arriving within
        /// 50 ms of it are dropped.
        /// </summary>
        private DateTime lastMouseMoveTime = DateTime.Now;

        /// <summary>
        /// World bounds start as the unit square and change only through the protected
        /// XMin/XMax/YMin/YMax setters, which raise WorldCoordinatesChanged and repaint.
        /// </summary>
        private double xMin = 0;
        private double xMax = 1;
        private double yMin = 0;
        private double yMax = 1;
        /// <summary>
        /// Receives the same results collection as ResultsToSynchronize and is disposed with the
        /// control.
        /// </summary>
        private ResultsConsumerSynchronization synchronizer = new ResultsConsumerSynchronization();

        /// <summary>
        /// Order of the passes in Render: graticule first, readout last. A renderer is drawn only
        /// in the pass that matches its RenderingPlane, so a renderer on a plane not listed here is
        /// never drawn.
        /// </summary>
        private RenderingPlaneType[] renderingOrder = {
            RenderingPlaneType.Graticule,
            RenderingPlaneType.Background,
            RenderingPlaneType.Data,
            RenderingPlaneType.Overlay, 
            RenderingPlaneType.Readout 
        };

        /// <summary>
        /// Null until the Markers property is set; the context menu disables its marker items while
        /// it is null.
        /// </summary>
        protected IMarkers markers;
        /// <summary>
        /// Kept so that marker renderers created later by the Markers setter also receive the graph
        /// parameters.
        /// </summary>
        private IGraphParameters graphParameters;
        private IResultsCollectionParameter results;
        /// <summary>
        /// Set on every mouse down and compared against RightMouseHoldDelayMillis on a left
        /// release.
        /// </summary>
        private DateTime mousePressTime;
        /// <summary>
        /// The analysis Suspend flag written by EnableStateMachine. It stays null when there is no
        /// system or no analysis, and then suspending does nothing.
        /// </summary>
        private IBooleanParameter suspend;
        private IAnalysis analysis;
        /// <summary>
        /// Out-of-memory result of the previous Render, so the status condition is only added or
        /// removed when the result changes.
        /// </summary>
        private bool outOfMemory;
        /// <summary>
        /// Location of the last mouse down, handed to OnContextMenuOpening when the menu opens.
        /// </summary>
        private Point mouseLocation;
        /// <summary>
        /// Axis windows are set from outside through write-only properties; a null window hides the
        /// related menu items and is skipped while dragging.
        /// </summary>
        private IAxisWindow horizontal;
        private IAxisWindow frequency;
        private IAxisWindow vertical;
        /// <summary>
        /// Current drag mode chosen through the context menu check items; its default value is
        /// Select, the first enum member, which matches the initially checked Select item.
        /// </summary>
        private DragMode mode;
        /// <summary>
        /// Activity started by the current left press; cleared on every left release while the
        /// control holds capture.
        /// </summary>
        private IDragActivity dragActivity;
        #endregion

        #region Events
        /// <summary>
        /// Raised after Add marker and after each peak search, and passed to marker drag
        /// activities, which raise it at the end of a marker drag with the activity as sender.
        /// </summary>
        public event EventHandler MarkerSelected;
        /// <summary>
        /// Raised whenever one world bound actually changes, carrying all four current bounds.
        /// </summary>
        public event WorldCoordinatesChangedHandler WorldCoordinatesChanged;
        #endregion

        public Plot()
        {
            // InitializeComponent must run first because it creates the context menu items that
            // System_PresetReceived and cms_Opening use.
            InitializeComponent();
            // The control paints everything itself in OnPaint, skips the separate background erase
            // and draws into an off-screen buffer, which avoids flicker on frequent repaints.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            IRSASystem system = RSASystem.System;

            // Written through base because the public BackColor below is hidden and read-only;
            // ColorScheme_ValueChanged later replaces it with the palette background.
            base.BackColor = Color.White;

            if (system != null)
            {
                // Subscriptions are registered on the helper first and activated by Initialize;
                // Dispose releases them through the helper.
                systemHelper.Add(system, "PresetReceived", new EventHandler(System_PresetReceived), true);
                Zalrotor.RF.Lancer.ILancerSystem lancer = system as Zalrotor.RF.Lancer.ILancerSystem;
                systemHelper.Add(lancer.GlobalHIParameters.ColorScheme, "ValueChanged", new EventHandler(ColorScheme_ValueChanged), true);
                systemHelper.Initialize();

                // Only the first analysis identifier is used, so the suspend flag always belongs
                // to that analysis.
                Identifier id = system.AnalysisChains.AnalysisIdentifiers[0];
                analysis = system.Analyses.GetAnalysisInstance(id);
                if (analysis != null)
                {
                    suspend = analysis.SystemParameters.Suspend;
                }
            }

            // TraceLegendSupported is virtual and read here in the base constructor, so a derived
            // override runs before the derived constructor body and must not depend on state that
            // body sets.
            traceRenderers.LegendSupported = this.TraceLegendSupported;
            // Trace renderers become the first list entry, so within each plane they draw before
            // the marker renderers added later.
            AddRenderer(traceRenderers);
        }

        #region Plot Overrides
        /// <summary>
        /// Used to pick each marker's measurement marker and the status conditions for this plot;
        /// the base returns null.
        /// </summary>
        public virtual string MeasurementId
        {
            get { return null; }
        }
        public virtual IXDomainDescription XDomain
        {
            get { return null; }
        }
        /// <summary>
        /// Factory used by the Markers setter; derived plots can return a specialised marker
        /// renderer.
        /// </summary>
        public virtual MarkerRenderer CreateMarkerRenderer(IMeasurementMarkerParameter mmp, IXDomainDescription xDomain)
        {
            return new MarkerRenderer(mmp, xDomain, null);
        }
        /// <summary>
        /// Returns a marker drag activity when FindCandidateMarker finds a marker near the point,
        /// otherwise null. It runs on each left press and on each processed hover move (for the
        /// cursor).
        /// </summary>
        protected virtual IDragActivity DetermineSelectDragActivity(Point point)
        {
            IDragActivity dragActivity = null;            
            
            IMeasurementMarkerParameter mmp = FindCandidateMarker(point); 
            if (mmp != null)
            {                
                dragActivity = CreateMarkerDragActivity(point, transform, mmp, this.MarkerSelected);
            }

            return dragActivity;
        }
        /// <summary>
        /// Called from OnMouseUp after a long left hold; showing the strip raises cms_Opening,
        /// which updates item visibility before display.
        /// </summary>
        protected virtual void SimulateRightMouseClick(Point p)
        {
            if (ContextMenuStrip != null)
            {
                ContextMenuStrip.Show(this, p);
            }
        }
        protected virtual bool TraceLegendSupported
        {
            get { return false; }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Each renderer is unsubscribed before disposal so a late DataChanged cannot invalidate a
        /// disposed control; only renderers still in the list are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
                foreach (Renderer renderer in this.renderers)
                {
                    // Removing a new delegate instance works because delegates with the same
                    // target and method compare equal.
                    renderer.DataChanged -= new EventHandler(this.renderer_DataChanged);
                    renderer.Dispose();
                }
                this.synchronizer.Dispose();
                this.resultsHelper.Dispose();
                this.markerHelper.Dispose();
                this.systemHelper.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Renders over the whole client rectangle; base.OnPaint runs afterwards, so Paint
            // event handlers draw on top of the renderers.
            Render(pe.Graphics, ClientRectangle);
            base.OnPaint(pe);
        }

        protected override void OnResize(EventArgs e)
        {
            // The transform must follow the new client size before the repaint, otherwise
            // renderers and hit tests would use the old mapping.
            UpdateTransform();
            Invalidate();
            base.OnResize(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button starts a drag, but the press time below is recorded for every
            // button.
            base.OnMouseDown(e);
            mouseLocation = e.Location;

            if (e.Button == MouseButtons.Left)
            {
                dragActivity = DetermineDragActivity(e.Location);

                if (dragActivity != null)
                {
                    // Neither drag activity in this class overrides SuspendAnalysisDuringDrag, so
                    // only a derived activity turns suspension on; OnMouseUp resumes it.
                    if (dragActivity.SuspendAnalysisDuringDrag)
                    {
                        EnableStateMachine(false);
                    }

                    dragActivity.BeginDrag();
                }
            }
            // Read in OnMouseUp to tell a long hold from a short click.
            mousePressTime = System.DateTime.Now;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            DateTime currentMouseMoveTime = System.DateTime.Now;

            // Processed moves must be more than 50 ms apart. For example, moves at 0, 30 and 60
            // ms: 0 is processed, 30 is dropped (30 ms), 60 is processed (60 ms since 0). This
            // throttling also applies to drag moves.
            if ((currentMouseMoveTime - lastMouseMoveTime).TotalMilliseconds > 50)
            {
                //for responsiveness - this is done because sometimes notify can take a long time to 
                //process and if we continue process these move events they accumulate and make it
                //worse 
                lastMouseMoveTime = currentMouseMoveTime;
                // DragInProgress also needs Capture, which WinForms holds while a mouse button is
                // down over the control.
                if (DragInProgress && e.Button == MouseButtons.Left)
                {
                    dragActivity.ContinueDrag(e.Location, transform);
                }
                else if (e.Button == MouseButtons.None)
                {
                    // With no button down, this works out what a press here would start and shows
                    // that activity's cursor. In any mode other than Select, an axis activity is
                    // always returned, so the mode cursor shows everywhere except near a marker.
                    IDragActivity da = this.DetermineDragActivity(e.Location);
                    this.Cursor = (da != null) ? da.Cursor : Cursors.Arrow;
                }
            }
            base.OnMouseMove(e);
        }


        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only a left release while the control holds capture ends a gesture; other buttons
            // fall straight through to the base.
            if (this.Capture && e.Button == MouseButtons.Left)
            {
                // Short press: the drag ends normally. Long press with no activity, or with an
                // activity that never passed its movement threshold: the context menu opens and
                // EndDrag is not called. For example, a 300 ms press ends the drag, and a 900 ms
                // press that moved 5 px opens the menu.
                if ((System.DateTime.Now - mousePressTime).TotalMilliseconds > RightMouseHoldDelayMillis
                    && ((this.dragActivity == null) || !this.dragActivity.HasDragActivated))
                {
                    this.SimulateRightMouseClick(e.Location);
                }
                else if (dragActivity != null)
                {
                    this.dragActivity.EndDrag();
                }

                // Resumes analysis on every left release, even if the press did not suspend it,
                // and drops the activity so the next hover starts fresh.
                EnableStateMachine(true);
                this.dragActivity = null;
            }
            base.OnMouseUp(e);
        }
        #endregion

        /// <summary>
        /// Moves the renderer of the newly active marker to the end of the draw list so it paints
        /// over the others. Only the draw list changes; FindCandidateMarker uses markerRenderers,
        /// whose order stays the same.
        /// </summary>
        private void Markers_ActiveMarkerChanged(object sender, EventArgs e)
        {
            IMarkerParameter markerParameter = this.markers.ActiveMarker;
            if (markerParameter == null) return;
            int markerNum = markerParameter.MarkerNumber;
            MarkerRenderer mr = null;
            foreach (Renderer renderer in this.renderers)
            {
                MarkerRenderer rendererMarker = renderer as MarkerRenderer;
                if ((rendererMarker != null) && (rendererMarker.Marker != null) && (rendererMarker.Marker.MarkerNumber == markerNum))
                {
                    mr = rendererMarker;
                    break;
                }
            }
            if (mr != null)
            {
                renderers.Remove(mr);
                renderers.Add(mr);
            }
        }

        #region Public members
        public IMarkers Markers
        {
            // Subscribes to active marker changes, then creates a renderer for each marker that
            // has a measurement marker for this plot's MeasurementId; markers without one get no
            // renderer.
            set
            {
                this.markers = value;
                this.markerHelper.Add(
                    this.markers, 
                    "ActiveMarkerChanged", 
                    new EventHandler(this.Markers_ActiveMarkerChanged),
                    false);
                    
                for (int i = 0; i < this.markers.Markers.Length; i++)
                {
                    IMarkerParameter marker = this.markers.Markers[i];
                    IMeasurementMarkerParameter mmp = marker.GetMeasurementMarker(this.MeasurementId) as IMeasurementMarkerParameter;

                    if (mmp != null)
                    {
                        MarkerRenderer renderer = this.CreateMarkerRenderer(mmp, this.XDomain);

                        // Handles GraphParameters being set before Markers; if it is set
                        // afterwards, the GraphParameters setter updates the existing marker
                        // renderers instead.
                        if (graphParameters != null)
                        {
                            renderer.GraphParameters = graphParameters;
                        }

                        AddRenderer(renderer);
                    }
                }
            }
        }

        public virtual IGraphParameters GraphParameters
        {
            // Pushes the value to the trace collection and to every marker renderer in the draw
            // list at this moment, and keeps it for marker renderers created later.
            set
            {
                graphParameters = value;
                TraceRenderers.GraphParameters = value;
                // GetRenderers returns a snapshot array, so the loop does not depend on changes to
                // the live list.
                Renderer[] renderers = this.GetRenderers(this);
                foreach (Renderer renderer in renderers)
                {
                    MarkerRenderer markerRenderer = renderer as MarkerRenderer;
                    if (markerRenderer != null)
                    {
                        markerRenderer.GraphParameters = graphParameters;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Hidden from the designer and get-only, so the background follows the color scheme
        /// through GetBackground rather than a serialized property.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Color BackColor
        {
            get { return base.BackColor; }
        }

        protected virtual void Render(Graphics g, Rectangle r)
        {
            // Updates the transform from the rectangle being drawn, so a derived Render passing
            // another rectangle gets a matching mapping.
            UpdateTransform(r);
            g.SetClip(r);

            bool testOutOfMemory = false;
            // Every renderer is checked once per plane. With 5 planes and 3 renderers that is 15
            // checks, and each renderer is drawn only in its own plane's pass.
            foreach (RenderingPlaneType planeType in renderingOrder)
            {
                foreach (Renderer renderer in renderers)
                {
                    // Catching per renderer lets the remaining renderers still draw when one runs
                    // out of memory; no other exception type is caught.
                    try
                    {
                        if (renderer.RenderingPlane == planeType)
                        {
                            renderer.Draw(g, this.transform, r);
                        }
                    }
                    catch (OutOfMemoryException) 
                    {
                        testOutOfMemory = true;
                    }
                }
            }

            // Acts only on a change. Two failing paints in a row add the condition once, and the
            // next clean paint removes it.
            if (testOutOfMemory != this.outOfMemory)
            {
                this.outOfMemory = testOutOfMemory;
                if (this.analysis != null)
                {
                    IStatusConditions conditions = this.analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(this.MeasurementId);
                    if (conditions != null)
                    {
                        if (testOutOfMemory)
                        {
                            conditions.AddStatusCondition(UiOutOfMemoryCondition);
                        }
                        else
                        {
                            conditions.RemoveStatusCondition(UiOutOfMemoryCondition);
                        }
                    }
                }
            }

            // Clears the clip set above so later drawing on this Graphics, such as Paint handlers,
            // is not limited to r.
            g.ResetClip();
        }

        void renderer_DataChanged(object sender, EventArgs e)
        {
            // Any renderer data change queues a full repaint; no per-renderer region is computed.
            Invalidate();
        }

        protected void UpdateTransform()
        {
            UpdateTransform(ClientRectangle);
        }
        protected void UpdateTransform(Rectangle r)
        {
            this.transform.Update(r, this.xMin, this.yMin, this.xMax, this.yMax);
        }

        #region World Coordinate accessors and modifiers
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public double XMin
        {
            get { return this.xMin; }
            protected set { this.UpdateCoordinate(ref this.xMin, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public double XMax
        {
            get { return this.xMax; }
            protected set { this.UpdateCoordinate(ref this.xMax, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public double YMin
        {
            get { return this.yMin; }
            protected set { this.UpdateCoordinate(ref this.yMin, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public double YMax
        {
            get { return this.yMax; }
            protected set { this.UpdateCoordinate(ref this.yMax, value); }
        }
        /// <summary>
        /// Uses exact equality, so assigning the same value raises no event and causes no repaint.
        /// The event carries all four bounds, so setting two bounds fires twice. For example, from
        /// (0,1,0,1), setting XMin to 2 fires (2,1,0,1), where min exceeds max, and then setting
        /// XMax to 5 fires (2,5,0,1).
        /// </summary>
        private void UpdateCoordinate(ref double coordinate, double val)
        {
            if (coordinate == val) return;
            coordinate = val;
            // Changing the coordinates will notify observers
            if (this.WorldCoordinatesChanged != null)
            {
                this.WorldCoordinatesChanged(this, new WorldCoordinatesChangedArgs(this.xMin, this.xMax, this.yMin, this.yMax));
            }
            Invalidate();
        }

        #endregion
        #region Synchronize to Results
        public IResultsCollectionParameter ResultsToSynchronize
        {
            protected get
            {
                return this.results;
            }
            set
            {
                // Only a different instance triggers resubscription; the old subscription is
                // always removed, and assigning null leaves the plot unsubscribed.
                if (this.results != value)
                {
                    this.results = value;
                    this.synchronizer.ResultsToSynchronize = value;
                    this.resultsHelper.RemoveAll();
                    if (this.results != null)
                    {
                        this.resultsHelper.Add(
                            this.results, 
                            "ResultsChanged", 
                            new EventHandler(this.OnResultsChanged),
                            true);
                        this.resultsHelper.Initialize();
                    }
                }
            }
        }

        /// <summary>
        /// Repaints on every results notification; derived plots can override it to do more before
        /// or instead of the repaint.
        /// </summary>
        protected virtual void OnResultsChanged(object sender, EventArgs e)
        {
            Invalidate();
        }
        #endregion

        #region Renderer Management

        protected TraceCollectionRenderer TraceRenderers
        {
            get { return traceRenderers; }
        }
        protected void AddRenderer(Renderer renderer)
        {
            // Adding the same renderer twice is ignored. Marker renderers are also recorded in
            // markerRenderers so FindCandidateMarker can hit-test them.
            if (!renderers.Contains(renderer))
            {
                this.renderers.Add(renderer);
                renderer.DataChanged += new EventHandler(this.renderer_DataChanged);
                renderer.ParentControl = this;
                MarkerRenderer mr = renderer as MarkerRenderer;
                if (mr != null)
                {
                    this.markerRenderers.Add(mr);
                }
            }
        }

        protected void RemoveRenderer(Renderer renderer)
        {
            // Reverses AddRenderer but does not dispose the renderer; ownership returns to the
            // caller.
            if (this.renderers.Contains(renderer))
            {
                this.renderers.Remove(renderer);
                renderer.DataChanged -= new EventHandler(this.renderer_DataChanged);
                renderer.ParentControl = null;
                MarkerRenderer mr = renderer as MarkerRenderer;
                if (mr != null)
                {
                    this.markerRenderers.Remove(mr);
                }
            }
        }

        /// <summary>
        /// Takes a Plot parameter so a derived class can read the private list of any plot; the
        /// array is a copy.
        /// </summary>
        protected Renderer[] GetRenderers(Plot p)
        {
            return p.renderers.ToArray();
        }
        protected IResultsCollectionParameter GetResultsToSynchronize(Plot p)
        {
            return p.results;
        }
        #endregion

        #region Context Menu

        protected void AddToContextMenu(ToolStripItem[] items)
        {
            // A separator is added first so extra items are set apart from the built-in marker
            // commands at the end of the menu.
            ToolStripSeparator toolStripSeparator = new ToolStripSeparator();
            toolStripSeparator.Name = "toolStripSeparator";

            cms.Items.Add(toolStripSeparator);
            cms.Items.AddRange(items);
        }

        /// <summary>
        /// Hook called at the end of cms_Opening with the last mouse-down location, after the
        /// built-in items are configured.
        /// </summary>
        protected virtual void OnContextMenuOpening(Point location)
        {
        }
        #endregion

        #region HIS result collaboration logic

        private void System_PresetReceived(object sender, EventArgs e)
        {
            // Setting Checked raises CheckedChanged, which calls SelectDragMode(Select). If Select
            // is already checked, no event is raised and nothing changes.
            tsmiSelect.Checked = true; // this will trigger the whole thing
        }

        private void ColorScheme_ValueChanged(object sender, EventArgs e)
        {
            base.BackColor = GetBackground();
            Invalidate();
        }

        protected virtual Color GetBackground()
        {
            // The palette background is looked up from the global color scheme on each call.
            Zalrotor.RF.Lancer.ILancerSystem system = RSASystem.System as Zalrotor.RF.Lancer.ILancerSystem;
            Zalrotor.RF.Lancer.ColorSchemeSelection background = system.GlobalHIParameters.ColorScheme.Value;
            PlotPalette palette = PlotPaletteManager.GetPalette(background);
            return palette.Background;
        }

        private void cms_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Zoom, pan and reset items need a horizontal or vertical window, while the two
            // frequency-window items need only the frequency window.
            bool hasWindows = (horizontal != null) || (vertical != null);
            tsmiSelect.Visible = hasWindows;
            tsmiSpanZoom.Visible = frequency != null;
            tsmiCFPan.Visible = frequency != null;
            tsmiZoom.Visible = hasWindows;
            tsmiPan.Visible = hasWindows;
            tssResetScale.Visible = hasWindows;
            tsmiResetScale.Visible = hasWindows;
            tssAxisWindow.Visible = hasWindows;

            if (this.markers == null)
            {
                this.tsmiMarkerToPeak.Enabled = false;
                this.tsmiNextPeak.Enabled = false;
                this.tsmiAddMarker.Enabled = false;
                this.tsmiDeleteMarker.Enabled = false;
                this.tsmiAllMarkersOff.Enabled = false;
            }
            else
            {
                AvailableMarkerCapabilities mc = AvailableMarkerCapabilities.None;
                IMarkerParameter activeMarker = this.markers.ActiveMarker;
                bool activeMarkerDefined = activeMarker != null;
                // With no active marker, the first marker stands in for capability checks. Marker
                // to peak can then be enabled, because GetActiveMeasurementMarker enables a marker
                // first, but the directional next-peak items stay disabled.
                if (activeMarker == null)
                {
                    activeMarker = this.markers.Markers[0];
                }
                if (activeMarker != null)
                {
                    IMeasurementMarkerParameter mmp = activeMarker.GetMeasurementMarker(this.MeasurementId);
                    if (mmp != null)
                    {
                        mc = mmp.Capabilities.Value;
                    }
                }

                // Example: capabilities with MinimumMaximum and NextRightLeft but no active marker
                // enable Marker to peak only; with an active marker, Next left, Next right and
                // Next peak are enabled as well.
                this.tsmiMarkerToPeak.Enabled = (mc & AvailableMarkerCapabilities.MinimumMaximum) != 0;

                bool enableX = activeMarkerDefined && ((mc & AvailableMarkerCapabilities.NextRightLeft) != 0);
                bool enableY = activeMarkerDefined && ((mc & AvailableMarkerCapabilities.NextSmallerLarger) != 0);

                this.tsmiNextLeft.Enabled = enableX;
                this.tsmiNextRight.Enabled = enableX;
                this.tsmiNextLower.Enabled = enableY;
                this.tsmiNextHigher.Enabled = enableY;

                this.tsmiNextPeak.Enabled = enableX || enableY;

                // Add is enabled while some markers are still off. With 4 markers all enabled, Add
                // is disabled; with none enabled, Delete and All markers off are disabled.
                int markerCount = this.markers.EnabledMarkerCount;
                this.tsmiAddMarker.Enabled = markerCount < this.markers.Count;
                this.tsmiDeleteMarker.Enabled = markerCount > 0;
                this.tsmiAllMarkersOff.Enabled = markerCount > 0;
            }

            OnContextMenuOpening(mouseLocation);
        }

        private void tsmiSelect_CheckedChanged(object sender, EventArgs e)
        {
            // Only reacts when the item becomes checked. Unchecking by SelectDragMode also raises
            // this event, with Checked false, and returns at once, so there is no recursion.
            if (tsmiSelect.Checked)
            {
                this.SelectDragMode(DragMode.Select);
            }
        }

        private void tsmiSpanZoom_CheckedChanged(object sender, EventArgs e)
        {
            if (tsmiSpanZoom.Checked)
            {
                this.SelectDragMode(DragMode.SpanZoom);
            }
        }

        private void tsmiCFPan_CheckedChanged(object sender, EventArgs e)
        {
            if (tsmiCFPan.Checked)
            {
                this.SelectDragMode(DragMode.CFPan);
            }
        }

        private void tsmiZoom_CheckedChanged(object sender, EventArgs e)
        {
            if (tsmiZoom.Checked)
            {
                this.SelectDragMode(DragMode.Zoom);
            }
        }

        private void tsmiPan_CheckedChanged(object sender, EventArgs e)
        {
            if (tsmiPan.Checked)
            {
                this.SelectDragMode(DragMode.Pan);
            }
        }

        /// <summary>
        /// Gives the five mode items radio behavior: exactly the item for dm is checked. Setting an
        /// item that is already in the requested state raises no event.
        /// </summary>
        private void SelectDragMode(DragMode dm)
        {
            mode = dm;
            tsmiSelect.Checked = (dm == DragMode.Select);
            tsmiSpanZoom.Checked = (dm == DragMode.SpanZoom);
            tsmiCFPan.Checked = (dm == DragMode.CFPan);
            tsmiZoom.Checked = (dm == DragMode.Zoom);
            tsmiPan.Checked = (dm == DragMode.Pan);
        }

        private void tsmiResetScale_Click(object sender, EventArgs e)
        {
            // Only the horizontal and vertical windows are reset; the frequency window is left as
            // is.
            if (horizontal != null)
            {
                horizontal.ResetWindow();
            }
            if (vertical != null)
            {
                vertical.ResetWindow();
            }
        }

        private void tsmiAddMarker_Click(object sender, EventArgs e)
        {
            if (this.markers != null)
            {
                // With no markers set, this still raises MarkerSelected below.
                this.markers.EnableNextMarker();
            }
            if (this.MarkerSelected != null)
            {
                this.MarkerSelected(this, new EventArgs());
            }
        }

        private void tsmiAllMarkersOff_Click(object sender, EventArgs e)
        {
            if (this.markers != null)
            {
                this.markers.DisableAllMarkers();
            }
        }

        private void tsmiDeleteMarker_Click(object sender, EventArgs e)
        {
            if (this.markers != null)
            {
                this.markers.DisableLastMarker();
            }
        }

        private void tsmiMarkerToPeak_Click(object sender, EventArgs e)
        {
            this.PeakSearch(SearchMode.Peak);
        }

        private void tsmiNextLeft_Click(object sender, EventArgs e)
        {
            this.PeakSearch(SearchMode.Left);
        }

        private void tsmiNextRight_Click(object sender, EventArgs e)
        {
            this.PeakSearch(SearchMode.Right);
        }

        private void tsmiNextLower_Click(object sender, EventArgs e)
        {
            this.PeakSearch(SearchMode.Lower);
        }

        private void tsmiNextHigher_Click(object sender, EventArgs e)
        {
            this.PeakSearch(SearchMode.Higher);
        }

        /// <summary>
        /// Gets the active measurement marker (enabling one if none is active), runs the search in
        /// the given mode, then notifies listeners.
        /// </summary>
        private void PeakSearch(SearchMode mode)
        {
            IMeasurementMarkerParameter marker = this.GetActiveMeasurementMarker();
            marker.SetXValues(mode);
            if (this.MarkerSelected != null)
            {
                this.MarkerSelected(this, new EventArgs());
            }
        }

        protected IMeasurementMarkerParameter GetActiveMeasurementMarker()
        {
            // When no marker is active, this enables the next marker and then reads ActiveMarker
            // again, relying on that marker having become active.
            IMarkerParameter marker = this.markers.ActiveMarker;
            if (marker == null)
            {
                this.markers.EnableNextMarker();
                marker = this.markers.ActiveMarker;
            }
            return marker.GetMeasurementMarker(this.MeasurementId);
        }

        #endregion

        #region Modifiers

        /// <summary>
        /// Picks the marker renderer with the smallest proximity to the point, scanning from last
        /// to first. Because the test is strict, a tie keeps the later renderer: with proximities 5
        /// and 5, the second one wins. A match needs proximity below 20; with no marker renderers
        /// the result is null.
        /// </summary>
        private IMeasurementMarkerParameter FindCandidateMarker(Point point)
        {
            // Check our markers to see if any are close - draw them last so their
            // handles will be at the top of the stack
            int minProximity = Int32.MaxValue;
            MarkerRenderer renderer = null;
            for (int i = this.markerRenderers.Count - 1; i >= 0; i--)
            {
                MarkerRenderer r = this.markerRenderers[i];
                int proximity = r.MeasureProximity(point.X, point.Y);
                if (minProximity > proximity)
                {
                    minProximity = proximity;
                    renderer = r;
                }
            }

            IMeasurementMarkerParameter mmp = null;
            if (minProximity < 20)
            {
                mmp = renderer.Marker.GetMeasurementMarker(MeasurementId);
            }
            return mmp;
        }

        /// <summary>
        /// Factory so that derived plots can supply their own marker drag behavior.
        /// </summary>
        protected virtual IDragActivity CreateMarkerDragActivity(Point anchor, CoordinateTransform transform, IMeasurementMarkerParameter marker, EventHandler finished)
        {
            return new MarkerDragActivity(anchor, transform, marker, this.XDomain, finished);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IAxisWindow HorizontalWindow
        {
            set
            {
                this.horizontal = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IAxisWindow FrequencyWindow
        {
            set
            {
                this.frequency = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IAxisWindow VerticalWindow
        {
            set
            {
                this.vertical = value;
            }
        }

        /// <summary>
        /// Factory so that derived plots can supply their own axis drag behavior.
        /// </summary>
        protected virtual IDragActivity CreateAxisWindowDragActivity(Point point, Size size, IAxisWindow xAxisWindow, IAxisWindow yAxisWindow, DragMode mode)
        {
            return new AxisWindowDragActivity(point, size, xAxisWindow, yAxisWindow, mode);
        }

        private IDragActivity DetermineDragActivity(Point point)
        {
            // A marker under the pointer always takes priority. In Select mode only markers can be
            // dragged; other modes fall back to an axis activity, even when both windows are null
            // (ContinueDrag then skips them).
            IDragActivity activity = DetermineSelectDragActivity(point);
            if (mode != DragMode.Select && activity == null)
            {
                IAxisWindow xWindow = horizontal;
                // SpanZoom and CFPan drive the frequency window on x, while Zoom and Pan use the
                // horizontal window; y always uses the vertical window.
                if (mode == DragMode.SpanZoom || mode == DragMode.CFPan)
                {
                    xWindow = frequency;
                }
                activity = CreateAxisWindowDragActivity(point, ClientRectangle.Size, xWindow, vertical, mode);
            }
            return activity;
        }

        /// <summary>
        /// True only between a left press that produced an activity and its release, while capture
        /// is held.
        /// </summary>
        protected bool DragInProgress
        {
            get { return Capture && dragActivity != null; }
        }

        /// <summary>
        /// Passing true clears the suspend flag and false sets it; with no flag available this does
        /// nothing.
        /// </summary>
        private void EnableStateMachine(bool enable)
        {
            if (suspend != null)
            {
                suspend.Value = !enable;
            }
        }

        #endregion

        #region Drag logic
        protected enum DragMode { Select, SpanZoom, CFPan, Zoom, Pan };

        /// <summary>
        /// Call order: BeginDrag once on the left press, ContinueDrag for each processed move, and
        /// EndDrag on release unless a long hold opened the menu. Cursor is read for hover
        /// feedback.
        /// </summary>
        public interface IDragActivity
        {
            bool HasDragActivated { get; }
            bool SuspendAnalysisDuringDrag { get; }
            Cursor Cursor { get; }
            void BeginDrag();
            void ContinueDrag(Point point, CoordinateTransform ct);
            void EndDrag();
        }

        /// <summary>
        /// Locks drag axes. An axis activates once the pointer is more than 10 px from the anchor
        /// on that axis, and needs 50 px if the other axis is already active. Once active, an axis
        /// stays active.
        /// </summary>
        protected abstract class DragActivityBase
        {
            private const int initialAxisThreshold = 10;
            private const int secondaryAxisThreshold = 50;

            private Point anchor;
            private bool xDragEnabled = false;
            private bool yDragEnabled = false;

            public bool HasDragActivated
            {
                get { return XDragEnabled || YDragEnabled; }
            }
            public virtual bool SuspendAnalysisDuringDrag
            {
                get { return false; }
            }
            protected DragActivityBase(Point anchor)
            {
                this.anchor = anchor;
            }

            /// <summary>
            /// x is tested before y within one call. From anchor (100,100), moving to (120,120)
            /// activates x (20 &gt; 10), then y needs 50 and 20 is not enough. A later move to
            /// (120,160) activates y (60 &gt; 50).
            /// </summary>
            protected void UpdateLocation(Point p)
            {
                if (!this.xDragEnabled)
                {
                    int threshold = yDragEnabled ? secondaryAxisThreshold : initialAxisThreshold;
                    this.xDragEnabled = Math.Abs(p.X - this.anchor.X) > threshold;
                }
                if (!this.yDragEnabled)
                {
                    int threshold = xDragEnabled ? secondaryAxisThreshold : initialAxisThreshold;
                    this.yDragEnabled = Math.Abs(p.Y - this.anchor.Y) > threshold;
                }
            }

            protected bool XDragEnabled { get { return xDragEnabled; } }

            protected bool YDragEnabled { get { return yDragEnabled; } }

            protected int AnchorX { get { return anchor.X; } }

            protected int AnchorY { get { return anchor.Y; } }
        }

        /// <summary>
        /// Moves a marker horizontally to follow the pointer, snapping it to a local peak when the
        /// marker can tune.
        /// </summary>
        protected class MarkerDragActivity : DragActivityBase, IDragActivity
        {
            #region Protected Variables

            protected IMeasurementMarkerParameter marker;
            protected CoordinateTransform transform;
            private IXDomainDescription xDomain;
            private EventHandler finished;
            #endregion

            #region Constructor
            public MarkerDragActivity(Point anchor, CoordinateTransform transform, IMeasurementMarkerParameter marker, IXDomainDescription xDomain, EventHandler finished)
                : base(anchor)
            {
                this.marker = marker;
                this.xDomain = xDomain;
                this.transform = transform;
                this.finished = finished;
            }
            #endregion

            #region Plot.IDragActivity
            /// <summary>
            /// Activating the dragged marker on press makes it the active marker before any
            /// movement.
            /// </summary>
            void IDragActivity.BeginDrag()
            {
                // Make the marker active 
                this.marker.Activate(); 
            }
            /// <summary>
            /// The ct argument is ignored; the transform captured at construction is used.
            /// </summary>
            void IDragActivity.ContinueDrag(Point point, CoordinateTransform ct)
            {
                UpdateLocation(point);
                DragMarker(point);
            }
            /// <summary>
            /// The finished callback is raised with this activity as sender, not the plot.
            /// </summary>
            void IDragActivity.EndDrag()
            {
                if (this.finished != null)
                {
                    this.finished(this, new EventArgs());
                }
            }

            /// <summary>
            /// Shared by all marker drag activities and loaded once by the static constructor.
            /// </summary>
            private static Cursor cursor;
            Cursor IDragActivity.Cursor
            {
                get { return cursor; }
            }

            #endregion

            #region Modifiers
            protected virtual void DragMarker(Point point)
            {
                // Only horizontal movement moves the marker; y movement only affects axis
                // activation.
                if (XDragEnabled)
                {
                    const int MarkerArea = 25;

                    // The search width is the world width of 50 pixels around the pointer. For
                    // example, at 0.1 world units per pixel the width is 5.0.
                    double xMinZ = transform.MapClientXToWorldX(point.X - MarkerArea);
                    double xMaxZ = transform.MapClientXToWorldX(point.X + MarkerArea);
                    // First set the width we want
                    marker.LocalPeakSearchWidth = xMaxZ - xMinZ;

                    // Now command the marker to that domain's peak near the cursor
                    double siteX = transform.MapClientXToWorldX(point.X);
                    var result = this.marker.SetXValues(SearchMode.None, 
                        new MarkerXValue(this.xDomain, 
                        siteX));  
                    // Unless the marker reports Tuned or Reset, its x value is set directly to the
                    // pointer's world position, so the marker still follows the drag.
                    if (result != SetVal.Tuned && result != SetVal.Reset)
                    {
                        this.marker.X[this.xDomain].SetValue(siteX);
                    }                    
                }
            }
            #endregion

            static MarkerDragActivity()
            {                
                Assembly a = Assembly.GetAssembly(typeof(Plot));
                // Resource names must match the embedded cursor's manifest name exactly, or no
                // stream is returned.
                using (System.IO.Stream s = a.GetManifestResourceStream("Zalrotor.RF.RSA.HI.Plots.MarkerMove.cur"))
                {
                    cursor = new Cursor(s);
                }
            }
        }

        /// <summary>
        /// Zooms or pans one or two axis windows from pointer movement, each axis gated by the
        /// DragActivityBase thresholds.
        /// </summary>
        protected class AxisWindowDragActivity : DragActivityBase, IDragActivity
        {
            #region Protected Variables

            protected IAxisWindow xAxisWindow;
            protected IAxisWindow yAxisWindow;
            protected DragMode mode;
            protected int xPrevious;
            protected int yPrevious;
            protected Size size;

            #endregion
           
            #region Constructor
            public AxisWindowDragActivity(Point anchor, Size size, IAxisWindow xAxisWindow, 
                IAxisWindow yAxisWindow, DragMode mode)
                : base(anchor)
            {
                this.xAxisWindow = xAxisWindow;
                this.yAxisWindow = yAxisWindow;
                this.mode = mode;
                this.size = size;
            }
            #endregion

            #region Plot.IDragActivity

            public virtual void BeginDrag()
            {
                if (this.xAxisWindow != null) 
                { 
                    // The pivot is the anchor's fraction across the control. The y pivot is
                    // measured from the bottom: with height 200 and AnchorY 50, it is 0.75.
                    this.xAxisWindow.PivotPosition = (double)AnchorX / (double)size.Width; 
                }
                if (this.yAxisWindow != null) 
                { 
                    this.yAxisWindow.PivotPosition = 1.0 - (double)AnchorY / (double)size.Height; 
                }
                this.xPrevious = AnchorX;
                // yPrevious uses the same bottom-up measure as DragY, so it is 150 in that
                // example.
                this.yPrevious = size.Height - AnchorY;
            }

            void IDragActivity.ContinueDrag(Point point, CoordinateTransform ct)
            {
                UpdateLocation(point);
                // Each axis moves only after passing its threshold and only if its window exists.
                if (XDragEnabled && (xAxisWindow != null))
                {
                    DragX(point.X);
                }
                if (YDragEnabled && (yAxisWindow != null))
                {
                    DragY(point.Y);
                }
            }

            /// <summary>
            /// Does nothing, because every step is already committed in DragDimension.
            /// </summary>
            public virtual void EndDrag()
            {
            }

            private static Cursor spanZoomCursor;
            private static Cursor cfPanCursor;
            private static Cursor zoomCursor;
            private static Cursor panCursor;
            /// <summary>
            /// Select mode never creates this activity, so Pan is the fallback cursor for any other
            /// mode.
            /// </summary>
            Cursor IDragActivity.Cursor
            {
                get
                {
                    if (mode == Plot.DragMode.SpanZoom)
                    {
                        return spanZoomCursor;
                    }
                    else if (mode == Plot.DragMode.CFPan)
                    {
                        return cfPanCursor;
                    }
                    else if (mode == Plot.DragMode.Zoom)
                    {
                        return zoomCursor;
                    }
                    else
                    {
                        return panCursor;
                    }
                }
            }


            #endregion

            #region Logic

            protected virtual void DragX(int x)
            {
                DragDimension(xAxisWindow, x, ref this.xPrevious, size.Width, false);
            }

            protected virtual void DragY(int y)
            {
                DragDimension(yAxisWindow, y, ref this.yPrevious, size.Height, true);
            }

            private void DragDimension(IAxisWindow window, int location, ref int previous, int size, bool invert)
            {
                // Inverting y makes upward pointer motion increase location, as on a plot axis.
                if (invert)
                {
                    location = size - location;
                }
                // The delta is previous minus current, so a drag right or up gives a negative
                // value.
                int dDimension = previous - location;
                previous = location;
                
                // The scale and offset writes for this step are grouped in one ISDB transaction,
                // opened again on every processed move.
                using (ITransaction transaction = RSASystem.System.ISDB.BeginTransaction())
                {
                    double oldScale, offset, newScale;
                    switch (mode)
                    {
                        case DragMode.SpanZoom:
                        case DragMode.Zoom:
                            oldScale = window.Scale.Value;
                            offset = window.Offset.Value;
                            // The scale changes exponentially with the delta: dragging right 50 px
                            // (delta -50) multiplies it by e^-0.5 ≈ 0.607, and dragging left 50 px
                            // by about 1.649.
                            window.Scale.Value = oldScale * Math.Exp(dDimension / 100.0);
                            // Reading the value back means the offset uses the scale actually
                            // stored, not the computed one.
                            newScale = window.Scale.Value;
                            // Keeps offset + scale × pivot unchanged. For example, old scale 10,
                            // new 6.07 and zero-based pivot 0.25 raise the offset by about 0.98.
                            window.Offset.Value = (oldScale - newScale) * this.ZeroBasedPivotPosition(window) + offset;
                            break;
                        case DragMode.CFPan:
                        case DragMode.Pan:
                            // Pan moves the offset by the pixel delta as a fraction of the size
                            // times the scale. For example, with size 500 and scale 10, dragging
                            // right 25 px lowers the offset by 0.5.
                            window.PivotPosition = (double)location / (double)size;
                            window.Offset.Value = window.Offset.Value + (double)dDimension / (double)size * window.Scale.Value;
                            break;
                    }
                }
            }

            /// <summary>
            /// Shifts the pivot by 0.5 for Decimal and by 1 for Integer, and leaves it unchanged
            /// otherwise. For example, a pivot of 0.25 becomes -0.25 in Decimal mode.
            /// </summary>
            private double ZeroBasedPivotPosition(IAxisWindow window)
            {
                double pivotPosition = window.PivotPosition;
                switch (window.OffsetMode)
                {
                    default:
                    case OffsetMode.Undefined:
                        break;
                    case OffsetMode.Decimal:
                        pivotPosition -= 0.5;
                        break;
                    case OffsetMode.Integer:
                        pivotPosition -= 1;
                        break;
                }
                return pivotPosition;
            }
            #endregion

            /// <summary>
            /// Loads all four mode cursors once for every axis drag activity; each resource name
            /// must match its embedded manifest name.
            /// </summary>
            static AxisWindowDragActivity()
            {
                Assembly a = Assembly.GetAssembly(typeof(Plot));
                using (System.IO.Stream s = a.GetManifestResourceStream("Zalrotor.RF.RSA.HI.Plots.SpanZoom.cur"))
                {
                    spanZoomCursor = new Cursor(s);
                }
                using (System.IO.Stream s = a.GetManifestResourceStream("Zalrotor.RF.RSA.HI.Plots.CFPan.cur"))
                {
                    cfPanCursor = new Cursor(s);
                }
                using (System.IO.Stream s = a.GetManifestResourceStream("Zalrotor.RF.RSA.HI.Plots.ZoomGlass.cur"))
                {
                    zoomCursor = new Cursor(s);
                }
                using (System.IO.Stream s = a.GetManifestResourceStream("Zalrotor.RF.RSA.HI.Plots.PanHand.cur"))
                {
                    panCursor = new Cursor(s);
                }
            }
        }
        #endregion
        
        #region Designer generated code

        #region Private Variables
        /// <summary>
        /// Owns the context menu strip; Dispose disposes it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem tsmiMarkerToPeak;
        private ToolStripMenuItem tsmiNextPeak;
        private ToolStripMenuItem tsmiAddMarker;
        private ToolStripMenuItem tsmiDeleteMarker;
        private ToolStripMenuItem tsmiAllMarkersOff;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiNextLeft;
        private ToolStripMenuItem tsmiNextRight;
        private ToolStripMenuItem tsmiNextLower;
        private ToolStripMenuItem tsmiNextHigher;
        private ToolStripMenuItem tsmiPan;
        private ToolStripMenuItem tsmiZoom;
        private ToolStripSeparator tssResetScale;
        private ToolStripMenuItem tsmiResetScale;
        private ToolStripMenuItem tsmiSelect;
        private ToolStripSeparator tssAxisWindow;
        private ToolStripMenuItem tsmiSpanZoom;
        private ToolStripMenuItem tsmiCFPan;
        protected ContextMenuStrip cms;
        #endregion

        /// <summary>
        /// Select's Checked is set before its CheckedChanged handler is attached, so the initial
        /// state raises no event.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Plot));
            this.cms = new ContextMenuStrip(this.components);
            this.tsmiSelect = new ToolStripMenuItem();
            this.tsmiSpanZoom = new ToolStripMenuItem();
            this.tsmiCFPan = new ToolStripMenuItem();
            this.tsmiZoom = new ToolStripMenuItem();
            this.tsmiPan = new ToolStripMenuItem();
            this.tssResetScale = new ToolStripSeparator();
            this.tsmiResetScale = new ToolStripMenuItem();
            this.tssAxisWindow = new ToolStripSeparator();
            this.tsmiMarkerToPeak = new ToolStripMenuItem();
            this.tsmiNextPeak = new ToolStripMenuItem();
            this.tsmiNextLeft = new ToolStripMenuItem();
            this.tsmiNextRight = new ToolStripMenuItem();
            this.tsmiNextLower = new ToolStripMenuItem();
            this.tsmiNextHigher = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsmiAddMarker = new ToolStripMenuItem();
            this.tsmiDeleteMarker = new ToolStripMenuItem();
            this.tsmiAllMarkersOff = new ToolStripMenuItem();
            this.cms.SuspendLayout();
            this.SuspendLayout();
            // 
            // cms
            // 
            this.cms.Items.AddRange(new ToolStripItem[] {
                this.tsmiSelect,
                this.tsmiSpanZoom,
                this.tsmiCFPan,
                this.tsmiZoom,
                this.tsmiPan,
                this.tssResetScale,
                this.tsmiResetScale,
                this.tssAxisWindow,
                this.tsmiMarkerToPeak,
                this.tsmiNextPeak,
                this.toolStripSeparator1,
                this.tsmiAddMarker,
                this.tsmiDeleteMarker,
                this.tsmiAllMarkersOff});
            this.cms.Name = "cms";
            this.cms.ShowItemToolTips = false;
            this.cms.Size = new Size(158, 264);
            this.cms.Opening += new System.ComponentModel.CancelEventHandler(this.cms_Opening);
            // 
            // tsmiSelect
            // 
            this.tsmiSelect.Checked = true;
            this.tsmiSelect.CheckOnClick = true;
            this.tsmiSelect.CheckState = CheckState.Checked;
            this.tsmiSelect.Image = ((Image)(resources.GetObject("tsmiSelect.Image")));
            this.tsmiSelect.Name = "tsmiSelect";
            this.tsmiSelect.Size = new Size(157, 22);
            this.tsmiSelect.Text = "Select";
            this.tsmiSelect.CheckedChanged += new EventHandler(this.tsmiSelect_CheckedChanged);
            // 
            // tsmiSpanZoom
            // 
            this.tsmiSpanZoom.CheckOnClick = true;
            this.tsmiSpanZoom.Image = ((Image)(resources.GetObject("tsmiSpanZoom.Image")));
            this.tsmiSpanZoom.Name = "tsmiSpanZoom";
            this.tsmiSpanZoom.Size = new Size(157, 22);
            this.tsmiSpanZoom.Text = "Span Zoom";
            this.tsmiSpanZoom.CheckedChanged += new EventHandler(this.tsmiSpanZoom_CheckedChanged);
            // 
            // tsmiCFPan
            // 
            this.tsmiCFPan.CheckOnClick = true;
            this.tsmiCFPan.Image = ((Image)(resources.GetObject("tsmiCFPan.Image")));
            this.tsmiCFPan.Name = "tsmiCFPan";
            this.tsmiCFPan.Size = new Size(157, 22);
            this.tsmiCFPan.Text = "CF Pan";
            this.tsmiCFPan.CheckedChanged += new EventHandler(this.tsmiCFPan_CheckedChanged);
            // 
            // tsmiZoom
            // 
            this.tsmiZoom.CheckOnClick = true;
            this.tsmiZoom.Image = ((Image)(resources.GetObject("tsmiZoom.Image")));
            this.tsmiZoom.Name = "tsmiZoom";
            this.tsmiZoom.Size = new Size(157, 22);
            this.tsmiZoom.Text = "Zoom";
            this.tsmiZoom.CheckedChanged += new EventHandler(this.tsmiZoom_CheckedChanged);
            // 
            // tsmiPan
            // 
            this.tsmiPan.CheckOnClick = true;
            this.tsmiPan.Image = ((Image)(resources.GetObject("tsmiPan.Image")));
            this.tsmiPan.Name = "tsmiPan";
            this.tsmiPan.Size = new Size(157, 22);
            this.tsmiPan.Text = "Pan";
            this.tsmiPan.CheckedChanged += new EventHandler(this.tsmiPan_CheckedChanged);
            // 
            // tssResetScale
            // 
            this.tssResetScale.Name = "tssResetScale";
            this.tssResetScale.Size = new Size(154, 6);
            // 
            // tsmiResetScale
            // 
            this.tsmiResetScale.Name = "tsmiResetScale";
            this.tsmiResetScale.Size = new Size(157, 22);
            this.tsmiResetScale.Text = "Reset scale";
            this.tsmiResetScale.Click += new EventHandler(this.tsmiResetScale_Click);
            // 
            // tssAxisWindow
            // 
            this.tssAxisWindow.Name = "tssAxisWindow";
            this.tssAxisWindow.Size = new Size(154, 6);
            // 
            // tsmiMarkerToPeak
            // 
            this.tsmiMarkerToPeak.Name = "tsmiMarkerToPeak";
            this.tsmiMarkerToPeak.Size = new Size(157, 22);
            this.tsmiMarkerToPeak.Text = "Marker to peak";
            this.tsmiMarkerToPeak.Click += new EventHandler(this.tsmiMarkerToPeak_Click);
            // 
            // tsmiNextPeak
            // 
            this.tsmiNextPeak.DropDownItems.AddRange(new ToolStripItem[] {
                this.tsmiNextLeft,
                this.tsmiNextRight,
                this.tsmiNextLower,
                this.tsmiNextHigher});
            this.tsmiNextPeak.Name = "tsmiNextPeak";
            this.tsmiNextPeak.Size = new Size(157, 22);
            this.tsmiNextPeak.Text = "Next peak";
            // 
            // tsmiNextLeft
            // 
            this.tsmiNextLeft.Name = "tsmiNextLeft";
            this.tsmiNextLeft.Size = new Size(193, 22);
            this.tsmiNextLeft.Text = "Next left";
            this.tsmiNextLeft.Click += new EventHandler(this.tsmiNextLeft_Click);
            // 
            // tsmiNextRight
            // 
            this.tsmiNextRight.Name = "tsmiNextRight";
            this.tsmiNextRight.Size = new Size(193, 22);
            this.tsmiNextRight.Text = "Next right";
            this.tsmiNextRight.Click += new EventHandler(this.tsmiNextRight_Click);
            // 
            // tsmiNextLower
            // 
            this.tsmiNextLower.Name = "tsmiNextLower";
            this.tsmiNextLower.Size = new Size(193, 22);
            this.tsmiNextLower.Text = "Next lower (absolute)";
            this.tsmiNextLower.Click += new EventHandler(this.tsmiNextLower_Click);
            // 
            // tsmiNextHigher
            // 
            this.tsmiNextHigher.Name = "tsmiNextHigher";
            this.tsmiNextHigher.Size = new Size(193, 22);
            this.tsmiNextHigher.Text = "Next higher (absolute)";
            this.tsmiNextHigher.Click += new EventHandler(this.tsmiNextHigher_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(154, 6);
            // 
            // tsmiAddMarker
            // 
            this.tsmiAddMarker.Name = "tsmiAddMarker";
            this.tsmiAddMarker.Size = new Size(157, 22);
            this.tsmiAddMarker.Text = "Add marker";
            this.tsmiAddMarker.Click += new EventHandler(this.tsmiAddMarker_Click);
            // 
            // tsmiDeleteMarker
            // 
            this.tsmiDeleteMarker.Name = "tsmiDeleteMarker";
            this.tsmiDeleteMarker.Size = new Size(157, 22);
            this.tsmiDeleteMarker.Text = "Delete marker";
            this.tsmiDeleteMarker.Click += new EventHandler(this.tsmiDeleteMarker_Click);
            // 
            // tsmiAllMarkersOff
            // 
            this.tsmiAllMarkersOff.Name = "tsmiAllMarkersOff";
            this.tsmiAllMarkersOff.Size = new Size(157, 22);
            this.tsmiAllMarkersOff.Text = "All markers off";
            this.tsmiAllMarkersOff.Click += new EventHandler(this.tsmiAllMarkersOff_Click);
            // 
            // Plot
            // 
            this.ContextMenuStrip = this.cms;
            this.cms.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Markers
        /// <summary>
        /// The marker renderers from the draw list in insertion order, kept in step by AddRenderer
        /// and RemoveRenderer and scanned by FindCandidateMarker.
        /// </summary>
        private List<MarkerRenderer> markerRenderers = new List<MarkerRenderer>();
        #endregion

        #region Synchronization settings
        /// <summary>
        /// One helper per notification source, so ResultsToSynchronize can drop its results
        /// subscriptions without touching the marker or system ones.
        /// </summary>
        private IsdbNotifyHelper resultsHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper markerHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper systemHelper = new IsdbNotifyHelper();
        #endregion

        #region TraceRenderers support
        /// <summary>
        /// Created by a field initializer, which runs before the constructor body, so it already
        /// exists when the constructor configures and adds it.
        /// </summary>
        TraceCollectionRenderer traceRenderers = new TraceCollectionRenderer();
        #endregion
    }
}
