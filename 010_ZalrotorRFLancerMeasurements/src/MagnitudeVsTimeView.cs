namespace Zalrotor.RF.Lancer.Measurements
{
    using System.Drawing;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.PluginsShared;

    /// <summary>
    /// This class implements magnitude vs. time
    /// </summary>
    internal class MagnitudeVsTimeView : MagnitudeVsTimeViewBase
    {
        #region Private Fields
        private IMagnitudeVsTimeParameters m_magParameters;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MagnitudeVsTimeView" /> class.
        /// </summary>
        /// <param name="system">The RSA system.</param>
        /// <param name="measurement">The measurement.</param>
        public MagnitudeVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new MagnitudeVsTimeInformation())
        {            
            this.Text = MagnitudeVsTimeInformation.Information.DisplayName;
            var typedMeasurement = measurement as MagnitudeVsTimeMeasurement;
            // Parameters must be assigned before results. The MagnitudeResults setter reads
            // m_magParameters to pair each trace's settings with its data.
            MagnitudeParameters = typedMeasurement.Parameters;
            MagnitudeResults = typedMeasurement.Results;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sets the parameters of the view
        /// </summary>
        public IMagnitudeVsTimeParameters MagnitudeParameters
        {
            set
            {
                // The typed copy is kept so the results setter can reach Traces.Trace1..Trace4
                // without a cast. The base setter is then run to wire up the plot and the
                // controls.
                this.m_magParameters = value;
                this.Parameters = value;
            }
        }

        /// <summary>
        /// Sets the results of the view
        /// </summary>
        public IMagnitudeVsTimeResults MagnitudeResults
        {
            set
            {
                // This view always plots four traces. Each array slot pairs trace N's parameters
                // with trace N's result data and a fixed colour: yellow, cyan, magenta, white.
                const int count = 4;

                IMagnitudeVsTimeResults trueResults = value;
                TimePlot.TraceInformation[] traceResults = new TimePlot.TraceInformation[count];
                traceResults[0] = new TimePlot.TraceInformation(this.m_magParameters.Traces.Trace1, value.Trace1, Color.Yellow);
                traceResults[1] = new TimePlot.TraceInformation(this.m_magParameters.Traces.Trace2, value.Trace2, Color.Cyan);
                traceResults[2] = new TimePlot.TraceInformation(this.m_magParameters.Traces.Trace3, value.Trace3, Color.Magenta);
                traceResults[3] = new TimePlot.TraceInformation(this.m_magParameters.Traces.Trace4, value.Trace4, Color.White);
                this.SetResults(trueResults, traceResults);
            }
        }
        #endregion        

        #region Controlpanel
        /// <summary>
        /// Creates the correct view's ControlPanel
        /// </summary>
        /// <param name="parameters">The parameters to associate with the control panel</param>
        protected override ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return new MagnitudeVsTimeControlPanel(parameters as IMagnitudeVsTimeParameters, systemParameters);
        }
        #endregion

        #region Information

        private static MeasurementViewInformation[] s_infos;

        static MagnitudeVsTimeView()
        {
            // Static, one-entry table describing this view. The Information property returns it
            // without creating a view.
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = MagnitudeVsTimeInformation.Information;
        }

        /// <summary>
        /// Gets the measurement view information.
        /// </summary>
        /// <value>The measurement view information.</value>
        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
        #endregion


    }
}
