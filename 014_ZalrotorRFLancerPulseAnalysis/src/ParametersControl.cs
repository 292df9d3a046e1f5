/*
 * Lets the user edit how pulses are detected and measured, and SetParameters binds each entry to a
 * member of an IPulseParameters set. The bandwidth entry is the one entry whose target changes. A
 * notify helper watches the measurement filter parameter, with MeasurementFilterChanged registered
 * as its handler. That handler relabels the bandwidth entry and rebinds it to the filter bandwidth
 * or the measurement bandwidth. The helper is created with the control and disposed with it.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Params tab of the pulse control panels: how pulses are found (power and time thresholds),
    /// the measurement filter and bandwidth, and the limit on the number of pulses.
    /// </summary>
    public class ParametersControl : System.Windows.Forms.UserControl
    {
        private Zalrotor.RF.RSA.HI.NumericEntryControl necPowerThreshold;
        private System.Windows.Forms.Label labelNecPowerThreshold;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necTimeThreshold;
        private System.Windows.Forms.Label labelNecTimeThreshold;
        private PulseMeasurementFilterControl measurementFilterControl;
        private System.Windows.Forms.Label labelMeasurementFilterControl;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necMeasurementBW;
        private System.Windows.Forms.Label labelNecMeasurementBW;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableMaxNumberOfPulses;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necMaxNumberOfPulses;
        private System.Windows.Forms.Label labelNecMaxNumberOfPulses;
        /// <summary>
        /// Kept so MeasurementFilterChanged can reach both bandwidth parameters. It is null until
        /// SetParameters runs.
        /// </summary>
        private IPulseParameters m_parameters;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public ParametersControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the entries to the shared pulse parameters. The filter bandwidth is entered while a
        /// filter is selected, the measurement bandwidth otherwise.
        /// </summary>
        public void SetParameters(IPulseParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // Stored before the handler is registered below, because the handler reads this field.
            // Registering first would leave the handler reading null if it ran.
            m_parameters = parameters;
            necPowerThreshold.Parameter = parameters.PowerThreshold;
            necTimeThreshold.Parameter = parameters.TimeThreshold;
            measurementFilterControl.Parameter = parameters.MeasurementFilter;
            pcbEnableMaxNumberOfPulses.Parameter = parameters.EnableMaxNumberOfPulses;
            necMaxNumberOfPulses.Parameter = parameters.MaxNumberOfPulses;
            m_notifyHelper.Add(parameters.MeasurementFilter, MeasurementFilterChanged, true);
            m_notifyHelper.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper is disposed only on an explicit Dispose call, when disposing is true.
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }


        private void MeasurementFilterChanged(object sender, EventArgs e)
        {
            // Only Gaussian counts as filtered. For example, selecting Gaussian gives the label
            // "Filter BW:" and binds MeasurementFilterBW. Any other filter value gives
            // "Measurement BW:" and binds MeasurementBW.
            bool filtered = m_parameters.MeasurementFilter.Value == PulseMeasurementFilter.Gaussian;
            labelNecMeasurementBW.Text = filtered ? "Filter BW:" : "Measurement BW:";
            necMeasurementBW.Parameter = filtered ? m_parameters.MeasurementFilterBW : m_parameters.MeasurementBW;
        }

        private void InitializeComponent()
        {
            this.necPowerThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecPowerThreshold = new System.Windows.Forms.Label();
            this.necTimeThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecTimeThreshold = new System.Windows.Forms.Label();
            this.measurementFilterControl = new PulseMeasurementFilterControl();
            this.labelMeasurementFilterControl = new System.Windows.Forms.Label();
            this.necMeasurementBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecMeasurementBW = new System.Windows.Forms.Label();
            this.pcbEnableMaxNumberOfPulses = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necMaxNumberOfPulses = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecMaxNumberOfPulses = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelNecPowerThreshold
            // 
            this.labelNecPowerThreshold.AutoSize = true;
            this.labelNecPowerThreshold.Location = new System.Drawing.Point(12, 12);
            this.labelNecPowerThreshold.Name = "labelNecPowerThreshold";
            this.labelNecPowerThreshold.Text = "Power Threshold:";
            // 
            // necPowerThreshold
            // 
            this.necPowerThreshold.Location = new System.Drawing.Point(12, 30);
            this.necPowerThreshold.Name = "necPowerThreshold";
            this.necPowerThreshold.Size = new System.Drawing.Size(130, 22);
            this.necPowerThreshold.TabIndex = 0;
            // 
            // labelNecTimeThreshold
            // 
            this.labelNecTimeThreshold.AutoSize = true;
            this.labelNecTimeThreshold.Location = new System.Drawing.Point(12, 64);
            this.labelNecTimeThreshold.Name = "labelNecTimeThreshold";
            this.labelNecTimeThreshold.Text = "Min Off Time:";
            // 
            // necTimeThreshold
            // 
            this.necTimeThreshold.Location = new System.Drawing.Point(12, 82);
            this.necTimeThreshold.Name = "necTimeThreshold";
            this.necTimeThreshold.Size = new System.Drawing.Size(130, 22);
            this.necTimeThreshold.TabIndex = 1;
            // 
            // labelMeasurementFilterControl
            // 
            this.labelMeasurementFilterControl.AutoSize = true;
            this.labelMeasurementFilterControl.Location = new System.Drawing.Point(162, 12);
            this.labelMeasurementFilterControl.Name = "labelMeasurementFilterControl";
            this.labelMeasurementFilterControl.Text = "Measurement Filter:";
            // 
            // measurementFilterControl
            // 
            this.measurementFilterControl.Location = new System.Drawing.Point(162, 30);
            this.measurementFilterControl.Name = "measurementFilterControl";
            this.measurementFilterControl.Size = new System.Drawing.Size(130, 22);
            this.measurementFilterControl.TabIndex = 2;
            // 
            // labelNecMeasurementBW
            // 
            this.labelNecMeasurementBW.AutoSize = true;
            this.labelNecMeasurementBW.Location = new System.Drawing.Point(162, 64);
            this.labelNecMeasurementBW.Name = "labelNecMeasurementBW";
            this.labelNecMeasurementBW.Text = "Measurement BW:";
            // 
            // necMeasurementBW
            // 
            this.necMeasurementBW.Location = new System.Drawing.Point(162, 82);
            this.necMeasurementBW.Name = "necMeasurementBW";
            this.necMeasurementBW.Size = new System.Drawing.Size(130, 22);
            this.necMeasurementBW.TabIndex = 3;
            // 
            // pcbEnableMaxNumberOfPulses
            // 
            this.pcbEnableMaxNumberOfPulses.Location = new System.Drawing.Point(312, 30);
            this.pcbEnableMaxNumberOfPulses.Name = "pcbEnableMaxNumberOfPulses";
            this.pcbEnableMaxNumberOfPulses.Size = new System.Drawing.Size(130, 22);
            this.pcbEnableMaxNumberOfPulses.TabIndex = 4;
            this.pcbEnableMaxNumberOfPulses.Text = "Max Pulses";
            // 
            // labelNecMaxNumberOfPulses
            // 
            this.labelNecMaxNumberOfPulses.AutoSize = true;
            this.labelNecMaxNumberOfPulses.Location = new System.Drawing.Point(312, 64);
            this.labelNecMaxNumberOfPulses.Name = "labelNecMaxNumberOfPulses";
            this.labelNecMaxNumberOfPulses.Text = "Number of Pulses:";
            // 
            // necMaxNumberOfPulses
            // 
            this.necMaxNumberOfPulses.Location = new System.Drawing.Point(312, 82);
            this.necMaxNumberOfPulses.Name = "necMaxNumberOfPulses";
            this.necMaxNumberOfPulses.Size = new System.Drawing.Size(130, 22);
            this.necMaxNumberOfPulses.TabIndex = 5;
            // 
            // ParametersControl
            // 
            this.Controls.Add(this.labelNecPowerThreshold);
            this.Controls.Add(this.necPowerThreshold);
            this.Controls.Add(this.labelNecTimeThreshold);
            this.Controls.Add(this.necTimeThreshold);
            this.Controls.Add(this.labelMeasurementFilterControl);
            this.Controls.Add(this.measurementFilterControl);
            this.Controls.Add(this.labelNecMeasurementBW);
            this.Controls.Add(this.necMeasurementBW);
            this.Controls.Add(this.pcbEnableMaxNumberOfPulses);
            this.Controls.Add(this.labelNecMaxNumberOfPulses);
            this.Controls.Add(this.necMaxNumberOfPulses);
            this.Name = "ParametersControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
