using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using TraceInformation = Zalrotor.RF.Lancer.PluginsShared.TimePlot.TraceInformation;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// SignalVsTime view class that displays IQ vs time data.
    /// </summary>
    internal class IQVsTimeView : SignalVsTimeView
    {
        #region Private Members

        private IIQVsTimeParameters m_iqParameters;
        static MeasurementViewInformation[] s_infos;

        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Construct the IQVsTime view
        /// </summary>
        /// <param name="system">The RSA system object.</param>
        /// <param name="measurement">The measurement that created this view.</param>
        /// <param name="viewId">The unique id of this view.</param>
        public IQVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new IQVsTimeInformation())
        {
            base.Text = IQVsTimeInformation.Information.DisplayName;
            IQVsTimeMeasurement thisMeas = measurement as IQVsTimeMeasurement;
            // The cast yields null when the measurement is not an IQVsTimeMeasurement, and the
            // next line then throws a NullReferenceException, so this view only works with
            // IQVsTimeMeasurement instances.
            IQParameters = thisMeas.Parameters;
            // This must run after IQParameters is set, because the IQResults setter reads
            // m_iqParameters to pair each trace setting with its data.
            IQResults = thisMeas.Results;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set the IqVsTImeParameters
        /// </summary>
        public IIQVsTimeParameters IQParameters
        {
            set
            {
                m_iqParameters = value;
                Parameters = value;
            }
        }

        /// <summary>
        /// Pass the IQVsTimeResults to the plotter for display.
        /// </summary>
        public IIQVsTimeResults IQResults
        {
            set
            {
                IIQVsTimeResults results = value;
                TraceInformation[] traceList =
                new TraceInformation[2] {  new TraceInformation(m_iqParameters.ITrace, value.ITrace, System.Drawing.Color.Yellow ),
											new TraceInformation(m_iqParameters.QTrace, value.QTrace, System.Drawing.Color.Cyan)};
                this.SetResults(results, traceList);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Indicate which control panel to use.
        /// </summary>
        protected override ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return new IQVsTimeControlPanel(parameters as IIQVsTimeParameters, systemParameters);
        }

        #endregion Methods

        /// <summary>
        /// Builds the one-entry information table once per type, so every read of Information
        /// returns the same array.
        /// </summary>
        static IQVsTimeView()
        {
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = IQVsTimeInformation.Information;
        }

        /// <summary>
        /// The new modifier hides the base class's static Information, so the value depends on
        /// which type the caller names.
        /// </summary>
        static new public IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }

    }
}
