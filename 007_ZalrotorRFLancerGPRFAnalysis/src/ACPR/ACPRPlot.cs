/*
 * A plot control that draws the ACPR spectrum trace with channel, graticule and status layers on
 * top. Setting Parameters wires each renderer to the measurement's parameter objects. Through
 * helper, it also listens for changes to the frequency offset and scale and to the top and bottom
 * of the graph, so that axis changes recompute the plot window and repaint. Setting Results passes
 * the latest trace and channel results to the renderers. Dispose releases helper together with the
 * designer container.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Plot of the ACPR/MCPR spectrum trace with the channel definitions drawn over it.
    /// </summary>
    public class ACPRPlot : Plot
    {
        private System.ComponentModel.IContainer components;

        private string m_measID;
        private TraceRenderer rendererTrace = new TraceRenderer();
        private ChannelDefinitionRenderer rendererChannels = new ChannelDefinitionRenderer();
        private GraticuleRenderer rendererGraticule = new GraticuleRenderer();
        private StatusRenderer rendererStatus = new StatusRenderer();

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private IACPRParameters parameters;

        public ACPRPlot()
        {
            InitializeComponent();

            // The trace renderer is registered through TraceRenderers, which Parameters later
            // subscribes once the trace settings are assigned. The other three are added as plain
            // renderers.
            TraceRenderers.Add(rendererTrace);
            AddRenderer(rendererChannels);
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
                // helper holds the ValueChanged registrations made in Parameters and is disposed
                // only on the managed path.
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

        public IACPRParameters Parameters
        {
            set
            {
                // Kept so the axis handlers can read the current values.
                parameters = value;
                rendererGraticule.GraphParameters = value.Graph;
                GraphParameters = value.Graph;
                rendererChannels.Parameters = value;

                rendererTrace.TraceParameters = value.SpectrumTrace;
                // Subscribe runs after TraceParameters is assigned, so the subscription uses the
                // new trace settings.
                TraceRenderers.Subscribe();

                VerticalWindow = value.VerticalAxisWindow;
                HorizontalWindow = value.HorizontalAxisWindow;

                // Both frequency values share one handler because the horizontal window depends on
                // both of them.
                helper.Add(value.FrequencyOffset, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(value.FrequencyScale, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(value.TopOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
                helper.Add(value.BottomOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
                helper.Initialize();
            }
        }

        public IACPRResults Results
        {
            set
            {
                rendererTrace.TraceResult = value.SpectrumTrace;
                rendererChannels.Results = value;
            }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { rendererStatus.StatusConditions = value; }
        }

        public string MeasID
        {
            get { return m_measID; }
            set { m_measID = value; }
        }

        public override string MeasurementId
        {
            // Reports MeasID, which is null until MeasID is set.
            get { return m_measID; }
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
            // The window is the scale centred on the offset: an offset of 1 GHz with a scale of 10
            // MHz gives XMin 995 MHz and XMax 1005 MHz. Parameters must have been set, because
            // parameters is read here.
            XMin = parameters.FrequencyOffset.Value - parameters.FrequencyScale.Value / 2;
            XMax = parameters.FrequencyOffset.Value + parameters.FrequencyScale.Value / 2;
            // The transform is recomputed before Invalidate so that the repaint uses the new
            // limits.
            UpdateTransform();
            Invalidate();
        }

        private void VerticalAxis_ValueChanged(object sender, EventArgs e)
        {
            // The top of the graph sets YMax and the bottom sets YMin, taken directly from the
            // parameters.
            YMax = parameters.TopOfGraph.Value;
            YMin = parameters.BottomOfGraph.Value;
            UpdateTransform();
            Invalidate();
        }
        #endregion
    }
}
