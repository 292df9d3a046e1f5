/*
 * Lets the user edit how pulses are defined for measurement, with one entry per setting. The
 * constructor builds and places the entries. The write-only Parameters setter then hands each
 * entry its matching member of an IPulseParameters set. The control keeps no reference to that set
 * itself.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Define tab of the pulse control panels: the kind of signal in the pulses, where on the
    /// pulse phase and frequency are measured, and the part of the top that ripple is measured over.
    /// </summary>
    public class DefineControl : System.Windows.Forms.UserControl
    {
        private PulseSignalTypeControl signalTypeControl;
        private System.Windows.Forms.Label labelSignalTypeControl;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necChirpBandwidth;
        private System.Windows.Forms.Label labelNecChirpBandwidth;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necPhaseMeasurementLocation;
        private System.Windows.Forms.Label labelNecPhaseMeasurementLocation;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necRipplePortionOfPulseTop;
        private System.Windows.Forms.Label labelNecRipplePortionOfPulseTop;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbAutoFreqPhaseMeasurementTime;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necFreqPhaseMeasurementTimeStart;
        private System.Windows.Forms.Label labelNecFreqPhaseMeasurementTimeStart;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necFreqPhaseMeasurementTimeStop;
        private System.Windows.Forms.Label labelNecFreqPhaseMeasurementTimeStop;

        /// <summary>
        /// This must finish before Parameters is set, since the entry fields stay null until
        /// InitializeComponent creates them.
        /// </summary>
        public DefineControl()
        {
            InitializeComponent();
        }

        public IPulseParameters Parameters
        {
            set
            {
                // A null value throws NullReferenceException here, before any entry is bound.
                // Setting the property again reassigns every entry's Parameter.
                signalTypeControl.Parameter = value.SignalType;
                necChirpBandwidth.Parameter = value.ChirpBandwidth;
                necPhaseMeasurementLocation.Parameter = value.PhaseMeasurementLocation;
                necRipplePortionOfPulseTop.Parameter = value.RipplePortionOfPulseTop;
                pcbAutoFreqPhaseMeasurementTime.Parameter = value.AutoFreqPhaseMeasurementTime;
                necFreqPhaseMeasurementTimeStart.Parameter = value.FreqPhaseMeasurementTimeStart;
                necFreqPhaseMeasurementTimeStop.Parameter = value.FreqPhaseMeasurementTimeStop;
            }
        }


        /// <summary>
        /// Lays the entries out in columns at x 12, 162, 312 and 462, with each label 18 pixels
        /// above its entry. SuspendLayout and ResumeLayout bracket the adds so layout runs once at
        /// the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.signalTypeControl = new PulseSignalTypeControl();
            this.labelSignalTypeControl = new System.Windows.Forms.Label();
            this.necChirpBandwidth = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecChirpBandwidth = new System.Windows.Forms.Label();
            this.necPhaseMeasurementLocation = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecPhaseMeasurementLocation = new System.Windows.Forms.Label();
            this.necRipplePortionOfPulseTop = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecRipplePortionOfPulseTop = new System.Windows.Forms.Label();
            this.pcbAutoFreqPhaseMeasurementTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necFreqPhaseMeasurementTimeStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecFreqPhaseMeasurementTimeStart = new System.Windows.Forms.Label();
            this.necFreqPhaseMeasurementTimeStop = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelNecFreqPhaseMeasurementTimeStop = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelSignalTypeControl
            // 
            this.labelSignalTypeControl.AutoSize = true;
            this.labelSignalTypeControl.Location = new System.Drawing.Point(12, 12);
            this.labelSignalTypeControl.Name = "labelSignalTypeControl";
            this.labelSignalTypeControl.Text = "Signal Type:";
            // 
            // signalTypeControl
            // 
            this.signalTypeControl.Location = new System.Drawing.Point(12, 30);
            this.signalTypeControl.Name = "signalTypeControl";
            this.signalTypeControl.Size = new System.Drawing.Size(130, 22);
            this.signalTypeControl.TabIndex = 0;
            // 
            // labelNecChirpBandwidth
            // 
            this.labelNecChirpBandwidth.AutoSize = true;
            this.labelNecChirpBandwidth.Location = new System.Drawing.Point(12, 64);
            this.labelNecChirpBandwidth.Name = "labelNecChirpBandwidth";
            this.labelNecChirpBandwidth.Text = "Chirp BW:";
            // 
            // necChirpBandwidth
            // 
            this.necChirpBandwidth.Location = new System.Drawing.Point(12, 82);
            this.necChirpBandwidth.Name = "necChirpBandwidth";
            this.necChirpBandwidth.Size = new System.Drawing.Size(130, 22);
            this.necChirpBandwidth.TabIndex = 1;
            // 
            // labelNecPhaseMeasurementLocation
            // 
            this.labelNecPhaseMeasurementLocation.AutoSize = true;
            this.labelNecPhaseMeasurementLocation.Location = new System.Drawing.Point(162, 12);
            this.labelNecPhaseMeasurementLocation.Name = "labelNecPhaseMeasurementLocation";
            this.labelNecPhaseMeasurementLocation.Text = "Measurement Point:";
            // 
            // necPhaseMeasurementLocation
            // 
            this.necPhaseMeasurementLocation.Location = new System.Drawing.Point(162, 30);
            this.necPhaseMeasurementLocation.Name = "necPhaseMeasurementLocation";
            this.necPhaseMeasurementLocation.Size = new System.Drawing.Size(130, 22);
            this.necPhaseMeasurementLocation.TabIndex = 2;
            // 
            // labelNecRipplePortionOfPulseTop
            // 
            this.labelNecRipplePortionOfPulseTop.AutoSize = true;
            this.labelNecRipplePortionOfPulseTop.Location = new System.Drawing.Point(162, 64);
            this.labelNecRipplePortionOfPulseTop.Name = "labelNecRipplePortionOfPulseTop";
            this.labelNecRipplePortionOfPulseTop.Text = "Ripple Portion:";
            // 
            // necRipplePortionOfPulseTop
            // 
            this.necRipplePortionOfPulseTop.Location = new System.Drawing.Point(162, 82);
            this.necRipplePortionOfPulseTop.Name = "necRipplePortionOfPulseTop";
            this.necRipplePortionOfPulseTop.Size = new System.Drawing.Size(130, 22);
            this.necRipplePortionOfPulseTop.TabIndex = 3;
            // 
            // pcbAutoFreqPhaseMeasurementTime
            // 
            this.pcbAutoFreqPhaseMeasurementTime.Location = new System.Drawing.Point(312, 12);
            this.pcbAutoFreqPhaseMeasurementTime.Name = "pcbAutoFreqPhaseMeasurementTime";
            this.pcbAutoFreqPhaseMeasurementTime.Size = new System.Drawing.Size(130, 40);
            this.pcbAutoFreqPhaseMeasurementTime.TabIndex = 4;
            this.pcbAutoFreqPhaseMeasurementTime.Text = "Auto Freq && Phase Time";
            // 
            // labelNecFreqPhaseMeasurementTimeStart
            // 
            this.labelNecFreqPhaseMeasurementTimeStart.AutoSize = true;
            this.labelNecFreqPhaseMeasurementTimeStart.Location = new System.Drawing.Point(312, 64);
            this.labelNecFreqPhaseMeasurementTimeStart.Name = "labelNecFreqPhaseMeasurementTimeStart";
            this.labelNecFreqPhaseMeasurementTimeStart.Text = "Start:";
            // 
            // necFreqPhaseMeasurementTimeStart
            // 
            this.necFreqPhaseMeasurementTimeStart.Location = new System.Drawing.Point(312, 82);
            this.necFreqPhaseMeasurementTimeStart.Name = "necFreqPhaseMeasurementTimeStart";
            this.necFreqPhaseMeasurementTimeStart.Size = new System.Drawing.Size(130, 22);
            this.necFreqPhaseMeasurementTimeStart.TabIndex = 5;
            // 
            // labelNecFreqPhaseMeasurementTimeStop
            // 
            this.labelNecFreqPhaseMeasurementTimeStop.AutoSize = true;
            this.labelNecFreqPhaseMeasurementTimeStop.Location = new System.Drawing.Point(462, 12);
            this.labelNecFreqPhaseMeasurementTimeStop.Name = "labelNecFreqPhaseMeasurementTimeStop";
            this.labelNecFreqPhaseMeasurementTimeStop.Text = "Stop:";
            // 
            // necFreqPhaseMeasurementTimeStop
            // 
            this.necFreqPhaseMeasurementTimeStop.Location = new System.Drawing.Point(462, 30);
            this.necFreqPhaseMeasurementTimeStop.Name = "necFreqPhaseMeasurementTimeStop";
            this.necFreqPhaseMeasurementTimeStop.Size = new System.Drawing.Size(130, 22);
            this.necFreqPhaseMeasurementTimeStop.TabIndex = 6;
            // 
            // DefineControl
            // 
            this.Controls.Add(this.labelSignalTypeControl);
            this.Controls.Add(this.signalTypeControl);
            this.Controls.Add(this.labelNecChirpBandwidth);
            this.Controls.Add(this.necChirpBandwidth);
            this.Controls.Add(this.labelNecPhaseMeasurementLocation);
            this.Controls.Add(this.necPhaseMeasurementLocation);
            this.Controls.Add(this.labelNecRipplePortionOfPulseTop);
            this.Controls.Add(this.necRipplePortionOfPulseTop);
            this.Controls.Add(this.pcbAutoFreqPhaseMeasurementTime);
            this.Controls.Add(this.labelNecFreqPhaseMeasurementTimeStart);
            this.Controls.Add(this.necFreqPhaseMeasurementTimeStart);
            this.Controls.Add(this.labelNecFreqPhaseMeasurementTimeStop);
            this.Controls.Add(this.necFreqPhaseMeasurementTimeStop);
            this.Name = "DefineControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
