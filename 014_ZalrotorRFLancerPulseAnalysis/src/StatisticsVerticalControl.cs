/*
 * Shows or hides the vertical-scale editors of a power graph, and binds them to statistics
 * parameters, according to plot type, result type and power units. Setting Parameters registers
 * three change handlers with a notify helper. The plot-type handler hands trend plots to the
 * result-type handler, which hands power results to the power-units handler. Parameters must be
 * set before any handler runs, since every handler reads m_parameters.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Vertical control panel for statistics.
    /// </summary>
    public class StatisticsVerticalControl : PowerVerticalControl
    {
        private System.ComponentModel.Container components = null;
        private IStatisticsParameters m_parameters;
        private IsdbNotifyHelper         m_notifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// Holds objects released together when the control is disposed.
        /// </summary>
        private DisposableContainer      m_disposables  = new DisposableContainer();

        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        public StatisticsVerticalControl()
        {
            InitializeComponent();

            // Registering the helper here lets Dispose release its subscriptions along with the
            // control.
            m_disposables.Add(m_notifyHelper);

        }

        /// <summary>
        /// Set parameters object
        /// </summary>
        public IStatisticsParameters Parameters
        {
            set
            {
                m_parameters = value;

                m_notifyHelper.Add(m_parameters.PowerUnits, new EventHandler(PowerUnitsChanged), false);
                m_notifyHelper.Add(m_parameters.ResultType, new EventHandler(ResultTypeValueChanged), false);
                // Only the plot-type registration passes true.
                m_notifyHelper.Add(m_parameters.PlotType, new EventHandler(PlotTypeValueChanged), true);
                // Runs after all three registrations have been added.
                m_notifyHelper.Initialize();
            }
        }
        #endregion
        
        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the notify helper before the designer components and the base control.
                m_disposables.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // tecTOG
            // 
            this.tecTOG.Name = "tecTOG";
            // 
            // tecDBPerDiv
            // 
            this.tecDBPerDiv.Name = "tecDBPerDiv";
            // 
            // labelLogBOG
            // 
            this.labelLogBOG.Name = "labelLogBOG";
            // 
            // tecLinOffset
            // 
            this.tecLinOffset.Name = "tecLinOffset";
            // 
            // StatisticsVerticalControl
            // 
            this.Name = "StatisticsVerticalControl";
            this.ResumeLayout(false);

        }
        #endregion

        #region private methods

        /// <summary>
        /// log mode - true or false
        /// </summary>
        private bool LogMode
        {
            get
            {
                // Reads the current units on every call, so the result follows later unit changes.
                AnalysisPowerUnits powerUnits = m_parameters.PowerUnits.Value;
                return PowerUnitsFormatHelper.LogScale(powerUnits);
            }
           
        }

        private void SetControlParameter()
        {
            tecTOG.Parameter = m_parameters.TopOfGraph;
            // Both the linear offset editor and the log label edit BottomOfGraph, so whichever is
            // visible changes the same value.
            tecLinOffset.Parameter = m_parameters.BottomOfGraph;
            labelLogBOG.Parameter = m_parameters.BottomOfGraph;
            tecDBPerDiv.Parameter = m_parameters.dBPerDiv;
        }

        /// <summary>
        /// True shows dB per division and the log bottom label and hides the linear offset. False
        /// does the reverse. The top-of-graph editor is never touched.
        /// </summary>
        private void SetControlVisible(bool logMode)
        {
            tecDBPerDiv.Visible = logMode;
            labelLogBOG.Visible = logMode;
            tecLinOffset.Visible = !logMode;

        }
        #endregion

        #region event handers

        private void PlotTypeValueChanged(object sender, EventArgs e)
        {
            if (m_parameters.PlotType.Value == PulseStatisticsPlotType.Trend)
            {
                ResultTypeValueChanged(sender, e);
            }
            else
            {
                // Non-trend plots always use the log layout, whatever the power units.
                SetControlParameter();
                SetControlVisible(true);
            }
        }

        private void ResultTypeValueChanged(object sender, EventArgs e)
        {
            if (m_parameters.PlotType.Value == PulseStatisticsPlotType.Trend)
            {
                SetControlParameter();
                // Only AvgON, PkPower and AvgTx depend on the power units. Any other result type
                // gets the linear layout.
                switch (m_parameters.ResultType.Value)
                {
                    case PulseResultType.AvgON:
                    case PulseResultType.PkPower:
                    case PulseResultType.AvgTx:
                        PowerUnitsChanged(sender, e);
                        break;
                    default:
                        SetControlVisible(false);
                        break;
                }
            }
        }


        private void PowerUnitsChanged(object sender, EventArgs e)
        {
            // A unit change does nothing unless the plot is a trend of one of the three power
            // results. Example: a Trend plot with PkPower uses the log layout when
            // PowerUnitsFormatHelper.LogScale returns true for the current units.
            if (m_parameters.PlotType.Value == PulseStatisticsPlotType.Trend)
            {
                switch (m_parameters.ResultType.Value)
                {
                    case PulseResultType.AvgON:
                    case PulseResultType.PkPower:
                    case PulseResultType.AvgTx:
                        SetControlVisible(LogMode);
                        break;
                }
            }
        }
        #endregion
    }
}
