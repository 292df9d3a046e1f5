/*
 * Draws the spectrum measurement. Renderers for search results, graticule and status are added
 * once in the constructor, and setting Parameters binds the reference level, graph settings and
 * axis limits. The axis limits follow the parameters through IsdbNotifyHelper callbacks on top and
 * bottom of graph and on display start and stop frequency. Each callback copies both limits into
 * the plot's range, rebuilds the transform and repaints. TraceWaveforms must be set after
 * Parameters, because it pairs each trace's parameters with its result to build one renderer per
 * trace.
 */
using System;
using System.ComponentModel;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Spectrum plot: traces 1 to 5 against frequency, the reference level line, search results
    /// and status. The vertical axis follows the top and bottom of graph, the horizontal axis the
    /// displayed frequency range.
    /// </summary>
    public class SpectrumPlot : PowerPlot
    {
        private Container components = null;
        private StatusRenderer m_statusRenderer = new StatusRenderer();
        private TraceSearchRenderer m_searchRenderer = new TraceSearchRenderer();
        private GraticuleRenderer m_graticuleRenderer = new GraticuleRenderer();
        /// <summary>
        /// Watches the four axis-limit parameters; the plot owns it and disposes it with itself.
        /// </summary>
        private IsdbNotifyHelper m_scaleNotifyHelper = new IsdbNotifyHelper();
        private ISpectrumAnalyzerParameters m_parameters;

        public SpectrumPlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Added once here; the trace renderers are kept separately in TraceRenderers and
            // rebuilt each time TraceWaveforms is set.
            this.AddRenderer(m_searchRenderer);
            this.AddRenderer(m_graticuleRenderer);
            this.AddRenderer(m_statusRenderer);
        }

        public override string MeasurementId
        {
            get { return SpectrumAnalyzerMeasurement.MeasId; }
        }

        public override IXDomainDescription XDomain
        {
            // Markers and the X axis are read as frequency.
            get { return MarkerX.Frequency; }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { m_statusRenderer.StatusConditions = value; }
        }

        public ISearchSystem SearchSystem
        {
            set { m_searchRenderer.SearchSystem = value; }
        }

        /// <summary>
        /// Binds the axes and the reference level to the measurement's parameters.
        /// </summary>
        public ISpectrumAnalyzerParameters Parameters
        {
            set
            {
                // Stored first, because VerticalChanged, HorizontalChanged and TraceWaveforms all
                // read m_parameters.
                m_parameters = value;
                ReferenceLevel = value.ReferenceLevel;
                m_graticuleRenderer.GraphParameters = value.Graph;
                GraphParameters = value.Graph;

                // Drops the subscriptions to any earlier parameter object, so that object can no
                // longer move this plot's axes.
                m_scaleNotifyHelper.RemoveAll();
                // The flag is false for the first of each pair and true for the second. Both
                // handlers read both limits, so a change to either limit updates the whole axis.
                m_scaleNotifyHelper.Add(value.TopOfGraph, VerticalChanged, false);
                m_scaleNotifyHelper.Add(value.BottomOfGraph, VerticalChanged, true);
                m_scaleNotifyHelper.Add(value.FrequencyDisplayStart, HorizontalChanged, false);
                m_scaleNotifyHelper.Add(value.FrequencyDisplayStop, HorizontalChanged, true);
                m_scaleNotifyHelper.Initialize();

                // Both axis windows come from the same parameter object, and the frequency axis
                // uses the linear display window.
                VerticalWindow = value.VerticalAxisWindow;
                FrequencyWindow = value.LinFrequencyDisplayAxisWindow;
            }
        }

        /// <summary>
        /// One renderer per trace; the parameters must be set first.
        /// </summary>
        public ISpectrumAnalyzerResults TraceWaveforms
        {
            set
            {
                // Reads m_parameters, so Parameters must be set first or this throws a
                // NullReferenceException.
                ISpectrumAnalyzerTraces traces = m_parameters.Traces;
                // Old renderers are removed first, so setting results again replaces the five
                // traces instead of adding more.
                TraceRenderers.RemoveAll();
                AddTrace(traces.Trace1, value.Trace1);
                AddTrace(traces.Trace2, value.Trace2);
                AddTrace(traces.Trace3, value.Trace3);
                AddTrace(traces.Trace4, value.Trace4);
                AddTrace(traces.Trace5, value.Trace5);
                // Subscribe runs only after all five renderers have been added.
                TraceRenderers.Subscribe();
                // Search gets the same five results in trace order, with index 0 being Trace1.
                m_searchRenderer.Traces = new IWaveformResult[] { value.Trace1, value.Trace2, value.Trace3, value.Trace4, value.Trace5 };
                Invalidate();
            }
        }

        /// <summary>
        /// Pairs one trace's settings with its result in a new renderer. The renderer is added but
        /// not subscribed, which TraceWaveforms does for all of them at once.
        /// </summary>
        private void AddTrace(ITraceParameters parameters, IWaveformResult result)
        {
            TraceRenderer renderer = new TraceRenderer();
            renderer.TraceParameters = parameters;
            renderer.TraceResult = result;
            TraceRenderers.Add(renderer);
        }

        private void VerticalChanged(object sender, EventArgs e)
        {
            // Ignored until Parameters has been set once.
            if (m_parameters == null)
                return;
            // Top of graph becomes YMax and bottom YMin; for example, a top of 0 and a bottom of
            // -100 give a vertical range of 100.
            YMax = m_parameters.TopOfGraph.Value;
            YMin = m_parameters.BottomOfGraph.Value;

            // The transform is rebuilt before Invalidate, so the repaint uses the new limits.
            UpdateTransform();
            Invalidate();
        }

        private void HorizontalChanged(object sender, EventArgs e)
        {
            if (m_parameters == null)
                return;
            // Display start becomes XMin and stop XMax; for example, a start of 1e9 and a stop of
            // 2e9 spread a range of 1e9 across the plot width.
            XMin = m_parameters.FrequencyDisplayStart.Value;
            XMax = m_parameters.FrequencyDisplayStop.Value;

            // The transform is rebuilt before Invalidate, so the repaint uses the new frequency
            // limits.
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
                // The notify helper is released only on explicit disposal, together with the
                // component container.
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
