using System;
using System.ComponentModel;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Time overview plot: the power trace of the whole acquisition with the analysis (or
    /// spectrum) time window shaded, the reference level line and the status conditions. The
    /// vertical axis follows the top and bottom of graph, the horizontal axis the time axis start
    /// and scale.
    /// </summary>
    public class TimeOverviewPlot : PowerPlot
    {
        private Container components = null;
        private StatusRenderer m_statusRenderer = new StatusRenderer();
        private TimeOverviewTimeWindowRenderer m_timeWindowRenderer = new TimeOverviewTimeWindowRenderer();
        private GraticuleRenderer m_graticuleRenderer = new GraticuleRenderer();
        private IsdbNotifyHelper m_scaleNotifyHelper = new IsdbNotifyHelper();
        private ITimeOverviewParameters m_parameters;

        public TimeOverviewPlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.AddRenderer(m_timeWindowRenderer);
            this.AddRenderer(m_graticuleRenderer);
            this.AddRenderer(m_statusRenderer);
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Time; }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { m_statusRenderer.StatusConditions = value; }
        }

        public IAnalysisTimingParameters AnalysisTimingParameters
        {
            set { m_timeWindowRenderer.AnalysisTimingParameters = value; }
        }

        /// <summary>
        /// Binds the axes and the reference level; null unbinds them.
        /// </summary>
        public ITimeOverviewParameters Parameters
        {
            set
            {
                m_parameters = value;
                m_scaleNotifyHelper.RemoveAll();
                if (value == null)
                    return;
                m_timeWindowRenderer.Parameters = value;
                ReferenceLevel = value.ReferenceLevel;
                m_graticuleRenderer.GraphParameters = value.Graph;
                GraphParameters = value.Graph;

                m_scaleNotifyHelper.Add(value.TopOfGraph, VerticalChanged, false);
                m_scaleNotifyHelper.Add(value.BottomOfGraph, VerticalChanged, true);
                m_scaleNotifyHelper.Add(value.HorizontalScale, HorizontalChanged, false);
                m_scaleNotifyHelper.Add(value.HorizontalStart, HorizontalChanged, true);
                m_scaleNotifyHelper.Initialize();

                VerticalWindow = value.VerticalAxisWindow;
                HorizontalWindow = value.HorizontalAxisWindow;
            }
        }

        /// <summary>
        /// Draws the power trace; the parameters must be set first. Null removes it.
        /// </summary>
        public ITimeOverviewResults Results
        {
            set
            {
                TraceRenderers.RemoveAll();
                if (value != null && m_parameters != null)
                {
                    m_timeWindowRenderer.Results = value;
                    TraceRenderer renderer = new TraceRenderer();
                    renderer.TraceParameters = m_parameters.Traces.PowerTrace;
                    renderer.TraceResult = value.PowerTrace;
                    TraceRenderers.Add(renderer);
                    TraceRenderers.Subscribe();
                }
                Invalidate();
            }
        }

        private void VerticalChanged(object sender, EventArgs e)
        {
            if (m_parameters == null)
                return;
            YMax = m_parameters.TopOfGraph.Value;
            YMin = m_parameters.BottomOfGraph.Value;

            UpdateTransform();
            Invalidate();
        }

        private void HorizontalChanged(object sender, EventArgs e)
        {
            if (m_parameters == null)
                return;
            XMin = m_parameters.HorizontalStart.Value;
            XMax = XMin + m_parameters.HorizontalScale.Value;

            UpdateTransform();
            Invalidate();
        }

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
