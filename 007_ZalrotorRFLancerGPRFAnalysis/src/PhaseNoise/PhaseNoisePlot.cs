/*
 * Draws phase noise traces against a logarithmic frequency axis, with integration bandwidth,
 * marker, graticule and status overlays. The Parameters setter hands the parameter set to the
 * renderers and subscribes to the display start/stop and top/bottom cells. Their handlers copy
 * those values into the axis limits, rebuild the transform and repaint. The Results setter feeds
 * the trace and marker renderers, and a press near the marker starts a drag that writes the marker
 * offset back inside a transaction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise {
    public class PhaseNoisePlot : Plot {
        private const double kDefaultStartFrequency = 10;
        private const double kDefaultStopFrequency = 1000;

        private System.ComponentModel.IContainer components;

        private PhaseNoiseTraceRenderer rendererTrace1 = new PhaseNoiseTraceRenderer();
        private PhaseNoiseTraceRenderer rendererTrace2 = new PhaseNoiseTraceRenderer();
        private IntegrationBandwidthRenderer rendererIntBW = new IntegrationBandwidthRenderer();
        private PhaseNoiseMarkerRenderer rendererMarker = new PhaseNoiseMarkerRenderer();
        private GraticuleRenderer rendererGraticule = new GraticuleRenderer();
        private StatusRenderer rendererStatus = new StatusRenderer();

        /// <summary>
        /// Holds the cell subscriptions made in Parameters and is disposed along with the plot.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IPhaseNoiseParameters parameters;
        private IPhaseNoiseResults results;

        /// <summary>
        /// Defaults cover the axis until Parameters arrives; with the log X transform, 10 to 1000
        /// spans two decades.
        /// </summary>
        public PhaseNoisePlot() {
            InitializeComponent();

            XMin = kDefaultStartFrequency;
            XMax = kDefaultStopFrequency;

            transform.LogX = true;

            TraceRenderers.Add(rendererTrace2);
            TraceRenderers.Add(rendererTrace1);
            AddRenderer(rendererIntBW);
            AddRenderer(rendererMarker);
            AddRenderer(rendererGraticule);
            AddRenderer(rendererStatus);
        }

        #region Disposal
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
                helper.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region Parameter Setup

        /// <summary>
        /// Needs a non-null parameter set, since every line dereferences it. Graticule, graph and
        /// axis windows come from its Graph and Scale parts, and the four scale cells drive
        /// FrequencyAxis_ValueChanged and VerticalAxis_ValueChanged once helper.Initialize runs.
        /// </summary>
        public IPhaseNoiseParameters Parameters {
            set {
                parameters = value;

                rendererGraticule.GraphParameters = parameters.Graph;
                rendererGraticule.SetXLogDisplayParameters(parameters.Scale.LogFrequencyDisplay,
                    parameters.Scale.DisplayStart, parameters.Scale.DisplayStop);
                GraphParameters = parameters.Graph;

                rendererIntBW.Parameters = parameters;
                rendererMarker.Parameters = parameters;

                TraceParameters = parameters.Traces;

                VerticalWindow = parameters.Scale.VerticalAxisWindow;
                HorizontalWindow = parameters.Scale.HorizontalAxisWindow;

                helper.Add(parameters.Scale.DisplayStart, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.Scale.DisplayStop, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.Scale.TopOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
                helper.Add(parameters.Scale.BottomOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
               
                helper.Initialize();
            }
        }
        #endregion

        #region Plot results
        /// <summary>
        /// The marker renderer gets results here and parameters in Parameters.
        /// </summary>
        public IPhaseNoiseResults Results {
            set {
                results = value;

                rendererTrace1.TraceResult = results.Trace1;
                rendererTrace2.TraceResult = results.Trace2;
                rendererMarker.Results = results;
            }
        }

        /// <summary>
        /// Both traces get their parameters before Subscribe runs on the renderer list.
        /// </summary>
        private IPhaseNoiseTraces TraceParameters {
            set {
                rendererTrace1.TraceParameters = value.Trace1;
                rendererTrace2.TraceParameters = value.Trace2;
                TraceRenderers.Subscribe();
            }
        }

        public override string MeasurementId {
            get {
                return PhaseNoiseMeasurement.Info.MeasurementIdentifier;
            }
        }

        /// <summary>
        /// Marker X values are read as frequencies.
        /// </summary>
        public override IXDomainDescription XDomain {
            get {
                return MarkerX.Frequency;
            }
        }

        public IFilteredStatusConditions StatusConditions {
            set {
                rendererStatus.StatusConditions = value;
            }
        }
        #endregion

        #region Drag Handlers
        /// <summary>
        /// A press grabs the marker when it is under 10 pixels from it on both axes. A press at
        /// (105, 200) with the marker at (100, 195) gives 5 and 5 and starts a marker drag, while
        /// (110, 200) gives 10 and falls through to the base behaviour.
        /// </summary>
        protected override IDragActivity DetermineSelectDragActivity(Point point) {
            Point markerPoint = rendererMarker.MarkerLocation;
            int deltaX = Math.Abs(point.X - markerPoint.X);
            int deltaY = Math.Abs(point.Y - markerPoint.Y);

            if (deltaX < 10 && deltaY < 10) {
                return new PhaseNoiseMarkerDragActivity(point, parameters);
            }

            return base.DetermineSelectDragActivity(point);
        }

        /// <summary>
        /// Moves the marker horizontally only; the pointer's vertical position is ignored.
        /// </summary>
        protected class PhaseNoiseMarkerDragActivity : DragActivityBase, IDragActivity {

            private static Cursor cursor = Cursors.SizeWE;
            private IPhaseNoiseParameters parameters;

            public PhaseNoiseMarkerDragActivity(Point anchor, IPhaseNoiseParameters parameters) : base(anchor) {
                this.parameters = parameters;
            }

            #region IDragActivity Members

            Cursor IDragActivity.Cursor {
                get {
                    return cursor;
                }
            }

            void IDragActivity.BeginDrag() {
            }

            /// <summary>
            /// Each move maps the pointer's client X to a world frequency and writes it as the
            /// marker offset in its own transaction, but only while X dragging is enabled.
            /// </summary>
            void IDragActivity.ContinueDrag(Point point, CoordinateTransform ct) {
                UpdateLocation(point);
                if (XDragEnabled) {
                    double x = ct.MapClientXToWorldX(point.X);
                    using (RSASystem.System.ISDB.BeginTransaction()) {
                        parameters.MarkerOffset.Value = x;
                    }
                }
            }

            void IDragActivity.EndDrag() {
            }
            #endregion
        }
        #endregion

        #region Notification Handlers
        /// <summary>
        /// Copies display start and stop into the X limits, then rebuilds the transform and
        /// repaints; for example, 100 and 1e6 span four decades on the log axis.
        /// </summary>
        private void FrequencyAxis_ValueChanged(object sender, EventArgs e) {
            XMin = parameters.Scale.DisplayStart.Value;
            XMax = parameters.Scale.DisplayStop.Value;
            UpdateTransform();
            Invalidate();
        }

        /// <summary>
        /// Top of graph becomes YMax and bottom becomes YMin before the transform is rebuilt.
        /// </summary>
        private void VerticalAxis_ValueChanged(object sender, EventArgs e) {
            YMax = parameters.Scale.TopOfGraph.Value;
            YMin = parameters.Scale.BottomOfGraph.Value;
            UpdateTransform();
            Invalidate();
        }
        #endregion
    }
}
