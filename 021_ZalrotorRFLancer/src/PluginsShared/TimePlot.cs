using System;
using System.ComponentModel;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Plot of one or more traces against time. The vertical axis follows the top and bottom of
    /// graph parameters, the horizontal axis the time offset and scale; the traces are drawn by
    /// one trace renderer each, made from the trace information the view hands over.
    /// </summary>
    public class TimePlot : Plot
    {
        #region Nested types
        /// <summary>
        /// A trace to draw: its parameters, its waveform result and the colour the view gives it.
        /// </summary>
        public class TraceInformation
        {
            public readonly ITraceParameters Parameters;
            public readonly IWaveformResult Result;
            public readonly Color Color;

            public TraceInformation(ITraceParameters parameters, IWaveformResult result, Color color)
            {
                Parameters = parameters;
                Result = result;
                Color = color;
            }
        }
        #endregion

        #region Member Variables
        private Container components = null;
        private string m_measurementId = null;
        private StatusRenderer m_statusRenderer = new StatusRenderer();
        private GraticuleRenderer m_graticuleRenderer = new GraticuleRenderer();
        private IsdbNotifyHelper m_scaleNotifyHelper = new IsdbNotifyHelper();
        private INumericParameter m_bottomOfGraph;
        private INumericParameter m_topOfGraph;
        private INumericParameter m_horizontalOffset;
        private INumericParameter m_horizontalScale;
        #endregion

        public TimePlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.AddRenderer(m_graticuleRenderer);
            this.AddRenderer(m_statusRenderer);
        }

        #region Properties
        public override string MeasurementId
        {
            get { return m_measurementId; }
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Time; }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { m_statusRenderer.StatusConditions = value; }
        }

        public override IGraphParameters GraphParameters
        {
            set
            {
                m_graticuleRenderer.GraphParameters = value;
                base.GraphParameters = value;
            }
        }
        #endregion

        #region Public methods
        public void SetMeasurementId(string measurementId)
        {
            m_measurementId = measurementId;
        }

        /// <summary>
        /// Binds the axes: Y runs from the bottom to the top of graph, X from the horizontal offset
        /// over the horizontal scale. The axis windows let the plot zoom and pan those parameters.
        /// </summary>
        public void SetScaling(INumericParameter bottomOfGraph, INumericParameter topOfGraph, IAxisWindow verticalWindow,
            INumericParameter horizontalOffset, INumericParameter horizontalScale, IAxisWindow horizontalWindow)
        {
            m_bottomOfGraph = bottomOfGraph;
            m_topOfGraph = topOfGraph;
            m_horizontalOffset = horizontalOffset;
            m_horizontalScale = horizontalScale;

            m_scaleNotifyHelper.RemoveAll();
            m_scaleNotifyHelper.Add(m_topOfGraph, VerticalChanged, false);
            m_scaleNotifyHelper.Add(m_bottomOfGraph, VerticalChanged, true);
            m_scaleNotifyHelper.Add(m_horizontalScale, HorizontalChanged, false);
            m_scaleNotifyHelper.Add(m_horizontalOffset, HorizontalChanged, true);
            m_scaleNotifyHelper.Initialize();

            VerticalWindow = verticalWindow;
            HorizontalWindow = horizontalWindow;
        }

        /// <summary>
        /// Replaces the drawn traces with one renderer per trace given.
        /// </summary>
        public void CreateTraceRenderers(params TraceInformation[] traces)
        {
            TraceRenderers.RemoveAll();
            foreach (TraceInformation trace in traces)
            {
                if (trace == null)
                    continue;
                TraceRenderer renderer = new TraceRenderer();
                renderer.TraceParameters = trace.Parameters;
                renderer.TraceResult = trace.Result;
                TraceRenderers.Add(renderer);
            }
            TraceRenderers.Subscribe();
            Invalidate();
        }
        #endregion

        #region Handlers
        private void VerticalChanged(object sender, EventArgs e)
        {
            if (m_topOfGraph == null || m_bottomOfGraph == null)
                return;
            YMax = m_topOfGraph.Value;
            YMin = m_bottomOfGraph.Value;

            UpdateTransform();
            Invalidate();
        }

        private void HorizontalChanged(object sender, EventArgs e)
        {
            if (m_horizontalOffset == null || m_horizontalScale == null)
                return;
            XMin = m_horizontalOffset.Value;
            XMax = XMin + m_horizontalScale.Value;

            UpdateTransform();
            Invalidate();
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_scaleNotifyHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        #endregion
    }
}
