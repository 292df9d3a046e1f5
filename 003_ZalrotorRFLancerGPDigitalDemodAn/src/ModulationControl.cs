/*
 * Binds the modulation settings panel to the shared demod parameters. SetParameters attaches each
 * selector and entry box to its parameter. It then subscribes to the filter parameter's
 * AutoChanged notification, so the manual filter-parameter box is disabled whenever that parameter
 * is in auto mode.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public partial class ModulationControl : UserControl
    {
        /// <summary>
        /// Holds the AutoChanged subscription. The designer's Dispose disposes it together with the
        /// form components.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public ModulationControl()
        {
            InitializeComponent();
        }

        private IGPDigitalDemodParameters demodParams;
        public void SetParameters(IGPDigitalDemodParameters demodParameters, ILancerAnalysisParameters systemParameters)
        {
            demodParams = demodParameters;

            // Modulation Type
            this.modulationTypeControl.Parameter = demodParameters.ModulationType;

            // Symbol Rate
            this.tecSymbolRate.Parameter = demodParameters.SymbolRate;

            // Measurement Filter
            this.measurementFilterControl.Parameter = demodParameters.MeasurementFilter;

            // Reference Filter
            this.referenceFilterControl.Parameter = demodParameters.ReferenceFilter;
            // Ref filter parameter control
            this.necRefFilterParam.Parameter = demodParameters.FilterParameter;

            // demodParams is assigned first because the handler reads it. Initialize is called
            // right after the subscription is added.
            helper.Add(demodParams.FilterParameter, "AutoChanged", FilterParameterAutoChanged, true);
            helper.Initialize();
        }

        private void FilterParameterAutoChanged(object sender, EventArgs e)
        {
            // Reads the current Auto state rather than the event arguments, so the result is
            // correct whenever the handler runs.
            this.necRefFilterParam.Enabled = !demodParams.FilterParameter.Auto;
        }

    }
}
