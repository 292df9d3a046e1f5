/*
 * Draws the OBW result. The constructor registers a trace renderer plus band, graticule and status
 * renderers. Assigning Parameters points these renderers at the graph and trace settings and sets
 * both axis windows. It also subscribes to four scale values through a notify helper: frequency
 * changes recompute XMin and XMax, and level changes recompute YMin and YMax, each followed by a
 * transform update and a repaint. Results passes the trace and the band results to their
 * renderers, and StatusConditions passes the filtered conditions to the status renderer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// Plot of the OBW spectrum trace with the reference level line and the measured band.
    /// </summary>
    public class OBWPlot : PowerPlot
    {
        private System.ComponentModel.IContainer components;

        private TraceRenderer rendererTrace = new TraceRenderer();
        private OBWBandRenderer rendererBand = new OBWBandRenderer();
        private GraticuleRenderer rendererGraticule = new GraticuleRenderer();
        private StatusRenderer rendererStatus = new StatusRenderer();

        /// <summary>
        /// Owns the change subscriptions that Parameters adds, and is disposed together with the
        /// plot.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        /// <summary>
        /// Cached for the two handlers; it is null until Parameters is assigned, and the handlers
        /// read it.
        /// </summary>
        private IOBWScaleParameters scale;

        public OBWPlot()
        {
            InitializeComponent();

            // The trace renderer goes into TraceRenderers, which Parameters later subscribes; the
            // other three are added as plain renderers.
            TraceRenderers.Add(rendererTrace);
            AddRenderer(rendererBand);
            AddRenderer(rendererGraticule);
            AddRenderer(rendererStatus);
        }

        #region Disposal
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The helper is released only on an explicit dispose, alongside the designer
                // container.
                helper.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public IOBWParameters Parameters
        {
            set
            {
                rendererGraticule.GraphParameters = value.Graph;
                GraphParameters = value.Graph;
                rendererBand.Parameters = value;

                // OBW has one trace.
                rendererTrace.TraceParameters = value.Traces.Traces[0];
                // Runs after the trace parameters are in place, so the subscription covers the
                // single trace.
                TraceRenderers.Subscribe();

                VerticalWindow = value.Scale.VerticalAxisWindow;
                HorizontalWindow = value.Scale.HorizontalAxisWindow;

                scale = value.Scale;
                // Both frequency values share one handler and both level values share the other,
                // so changing either value recomputes the whole axis.
                helper.Add(scale.FrequencyOffset, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(scale.FrequencyScale, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(scale.TopOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
                helper.Add(scale.BottomOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
                helper.Initialize();
            }
        }

        public IOBWResults Results
        {
            set
            {
                rendererTrace.TraceResult = value.Trace;
                rendererBand.Results = value;
            }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { rendererStatus.StatusConditions = value; }
        }

        public override string MeasurementId
        {
            get { return OBWMeasurement.Info.MeasurementIdentifier; }
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }

        #region Notification Handlers
        /// <summary>
        /// The frequency axis is the scale centred on the offset.
        /// </summary>
        private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
        {
            // The axis spans half the scale on each side of the offset. For example, offset 1000
            // MHz and scale 10 MHz give XMin 995 MHz and XMax 1005 MHz.
            XMin = scale.FrequencyOffset.Value - scale.FrequencyScale.Value / 2;
            XMax = scale.FrequencyOffset.Value + scale.FrequencyScale.Value / 2;
            // The transform is rebuilt before Invalidate, so the repaint uses the new limits.
            UpdateTransform();
            Invalidate();
        }

        private void VerticalAxis_ValueChanged(object sender, EventArgs e)
        {
            // The top of the graph sets YMax and the bottom sets YMin.
            YMax = scale.TopOfGraph.Value;
            YMin = scale.BottomOfGraph.Value;
            UpdateTransform();
            Invalidate();
        }
        #endregion
    }
}
