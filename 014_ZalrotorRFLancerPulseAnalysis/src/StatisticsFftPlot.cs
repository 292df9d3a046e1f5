/*
 * Displays the statistics FFT trace as a plot against frequency. Setting Parameters subscribes to
 * result-type and plot-type changes, and both rebuild the scale subscriptions and axis windows
 * through ScalesReplaced. Setting Results subscribes to the reprocessed flag so new results
 * repaint the control. Scale notifications copy the graph's top, bottom, offset and span into the
 * plot limits, then refresh the transform and repaint. The marker renderer receives the parameters
 * whether it is created before or after they are set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
    /// Plot of the statistics FFT trace.
	/// </summary>
	public class  StatisticsFftPlot : TimePlot 
    {
        #region Private Variables
        /// <summary>
        /// Designer container, released in Dispose.
        /// </summary>
        private System.ComponentModel.Container components;
        
        private IStatisticsParameters m_parameters;
        private IStatisticsResults m_results;

        private StatisticsMarkerRenderer m_markerRenderer;
        /// <summary>
        /// Created with the control so both setters can hand it parameters and results before
        /// anything is drawn.
        /// </summary>
        private PulsePositionRenderer    m_pulsePositionRenderer = new PulsePositionRenderer();

        /// <summary>
        /// Two helpers: scale subscriptions are cleared and rebuilt on every scale change, so
        /// keeping them apart stops that RemoveAll from dropping the result-type, plot-type and
        /// reprocessed subscriptions.
        /// </summary>
        private IsdbNotifyHelper    m_notifyHelper       = new IsdbNotifyHelper();
        private IsdbNotifyHelper    m_scaleNotifyHelper  = new IsdbNotifyHelper();
        private DisposableContainer m_disposables        = new DisposableContainer();
        #endregion
        
        public StatisticsFftPlot()
        {
            InitializeComponent();
            AddRenderer(m_pulsePositionRenderer);
            
            // Both helpers are released together when the control is disposed.
            m_disposables.Add(m_notifyHelper);
            m_disposables.Add(m_scaleNotifyHelper);
        }
        /// <summary>
        /// Link to Parameters class.
        /// </summary>
        public IStatisticsParameters Parameters 
        {
            set {
                // The value is dereferenced below, so a null assignment throws.
                m_parameters = value;
                m_pulsePositionRenderer.Parameters = value;
                if (m_markerRenderer != null)
                    m_markerRenderer.Parameters = m_parameters;

                // Result-type and plot-type changes both end in ScalesReplaced, because either one
                // brings a new set of scale parameters.
                m_notifyHelper.Add(m_parameters.ResultType,    OnResultTypeChanged, false);
                m_notifyHelper.Add(m_parameters.PlotType,      OnPlotTypeChanged,   true);
                m_notifyHelper.Initialize();
            }
        }
        /// <summary>
        /// Link to Results class.
        /// </summary>
        public IStatisticsResults Results 
        {
            set {
                m_results = value; 
                m_pulsePositionRenderer.Results = value;
                // Initialize is called again after this subscription is added.
                m_notifyHelper.Add(value.ResultsReprocessed, ResultsReprocessed, false);
                m_notifyHelper.Initialize();
            }
        }


        public override MarkerRenderer CreateMarkerRenderer
            (IMeasurementMarkerParameter mmp, IXDomainDescription xDomain) 
        {
            // Parameters are assigned here and in the Parameters setter, so the renderer gets them
            // whichever of the two runs first.
            m_markerRenderer = new StatisticsMarkerRenderer(mmp, xDomain, null);

            if (m_parameters != null)
                m_markerRenderer.Parameters = m_parameters;

            return m_markerRenderer;
        }
        
        protected override void Dispose(bool disposing) 
        {
            if (disposing) {
                m_disposables.Dispose();
                if (components != null) { components.Dispose(); }
            }
            base.Dispose(disposing);
        }


        public override IXDomainDescription XDomain
        {
            // Frequency matches the x domain of the traceFft waveform cell in
            // StatisticsResultCells, which this plot draws.
            get { return MarkerX.Frequency; }
        }

        #region Component Designer
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #region Handlers
        #region Results and Display
            
        //-------------------------------------------------------------------------------------------
        private void ResultsReprocessed(object sender, EventArgs e)
        {
            // Notifications can arrive before Results is assigned; nothing is drawn until then.
            if (m_results == null)   return;
            this.Invalidate();
        }

        //-------------------------------------------------------------------------------------------
        void OnResultTypeChanged(object sender, EventArgs e) 
        {
            ScalesReplaced();
        }
        //-------------------------------------------------------------------------------------------
        void OnPlotTypeChanged(object sender, EventArgs e) 
        {
            ScalesReplaced();
        }



        //-------------------------------------------------------------------------------------------
        private void ScalesReplaced()
        {
            if (m_parameters == null) 
                return;

            // RemoveAll comes first so repeated result-type or plot-type changes don't stack
            // duplicate scale handlers.
            m_scaleNotifyHelper.RemoveAll();
            m_scaleNotifyHelper.Add(m_parameters.TopOfGraph,        VerticalChanged,   false);
            m_scaleNotifyHelper.Add(m_parameters.BottomOfGraph,     VerticalChanged,   true);
            m_scaleNotifyHelper.Add(m_parameters.HorizontalScale,   HorizontalChanged, false);
            m_scaleNotifyHelper.Add(m_parameters.HorizontalOffset,  HorizontalChanged, true);
            m_scaleNotifyHelper.Initialize();
            
            // The axis windows are reassigned along with the subscriptions so the plot follows the
            // current parameter set.
            VerticalWindow = m_parameters.VerticalAxisWindow;
            HorizontalWindow = m_parameters.HorizontalAxisWindow;
        }

        //-------------------------------------------------------------------------------------------
        private void VerticalChanged(object sender, EventArgs e)
        {
            if (m_results == null || m_parameters == null)  return;
            YMax = m_parameters.TopOfGraph.Value;
            YMin = m_parameters.BottomOfGraph.Value;

            // The transform is updated before Invalidate so the repaint uses the new limits.
            UpdateTransform();
            Invalidate();
        }

        //-------------------------------------------------------------------------------------------
        private void HorizontalChanged(object sender, EventArgs e)
        {
            if (m_results == null || m_parameters == null)
                return;
            XMin = m_parameters.HorizontalOffset.Value;
            // The span is measured from the offset; an offset of 2 with a scale of 10 gives XMin 2
            // and XMax 12.
            XMax = XMin + m_parameters.HorizontalScale.Value;

            UpdateTransform();
            Invalidate();
        }

        #endregion
        #endregion
    }
}
