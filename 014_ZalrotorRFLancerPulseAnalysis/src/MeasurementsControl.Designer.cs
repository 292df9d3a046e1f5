namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    partial class MeasurementsControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableTime;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnablePhaseDev;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableFreqDev;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnablePkPhaseErr;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableRMSPhaseErr;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnablePkFreqErr;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableRMSFreqErr;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnablePulseToPulseCarrierFreq;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnablePulseToPulseCarrierPhase;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableDroop;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableRipple;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableDutyFactorRatio;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableDutyFactorPercent;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableRepetitionRate;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableRepetitionInterval;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableFallTime;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableRiseTime;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnablePulseWidth;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableAverageTransmittedPower;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnablePeakPower;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableAverageOnPower;
        private System.Windows.Forms.Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.pcbEnableTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePhaseDev = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableFreqDev = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePkPhaseErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRMSPhaseErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePkFreqErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRMSFreqErr = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePulseToPulseCarrierFreq = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePulseToPulseCarrierPhase = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableDroop = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRipple = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableDutyFactorRatio = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableDutyFactorPercent = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRepetitionRate = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRepetitionInterval = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableFallTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableRiseTime = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePulseWidth = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableAverageTransmittedPower = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnablePeakPower = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.pcbEnableAverageOnPower = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.pcbEnableTime);
            this.panel1.Controls.Add(this.pcbEnablePhaseDev);
            this.panel1.Controls.Add(this.pcbEnableFreqDev);
            this.panel1.Controls.Add(this.pcbEnablePkPhaseErr);
            this.panel1.Controls.Add(this.pcbEnableRMSPhaseErr);
            this.panel1.Controls.Add(this.pcbEnablePkFreqErr);
            this.panel1.Controls.Add(this.pcbEnableRMSFreqErr);
            this.panel1.Controls.Add(this.pcbEnablePulseToPulseCarrierFreq);
            this.panel1.Controls.Add(this.pcbEnablePulseToPulseCarrierPhase);
            this.panel1.Controls.Add(this.pcbEnableDroop);
            this.panel1.Controls.Add(this.pcbEnableRipple);
            this.panel1.Controls.Add(this.pcbEnableDutyFactorRatio);
            this.panel1.Controls.Add(this.pcbEnableDutyFactorPercent);
            this.panel1.Controls.Add(this.pcbEnableRepetitionRate);
            this.panel1.Controls.Add(this.pcbEnableRepetitionInterval);
            this.panel1.Controls.Add(this.pcbEnableFallTime);
            this.panel1.Controls.Add(this.pcbEnableRiseTime);
            this.panel1.Controls.Add(this.pcbEnablePulseWidth);
            this.panel1.Controls.Add(this.pcbEnableAverageTransmittedPower);
            this.panel1.Controls.Add(this.pcbEnablePeakPower);
            this.panel1.Controls.Add(this.pcbEnableAverageOnPower);
            this.panel1.Location = new System.Drawing.Point(192, 8);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(312, 128);
            this.panel1.TabIndex = 6;
            // 
            // pcbEnableTime
            // 
            this.pcbEnableTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableTime.Location = new System.Drawing.Point(8, 488);
            this.pcbEnableTime.Name = "pcbEnableTime";
            this.pcbEnableTime.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableTime.TabIndex = 20;
            // 
            // pcbEnablePhaseDev
            // 
            this.pcbEnablePhaseDev.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePhaseDev.Location = new System.Drawing.Point(8, 464);
            this.pcbEnablePhaseDev.Name = "pcbEnablePhaseDev";
            this.pcbEnablePhaseDev.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePhaseDev.TabIndex = 19;
            // 
            // pcbEnableFreqDev
            // 
            this.pcbEnableFreqDev.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableFreqDev.Location = new System.Drawing.Point(8, 440);
            this.pcbEnableFreqDev.Name = "pcbEnableFreqDev";
            this.pcbEnableFreqDev.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableFreqDev.TabIndex = 18;
            // 
            // pcbEnablePkPhaseErr
            // 
            this.pcbEnablePkPhaseErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePkPhaseErr.Location = new System.Drawing.Point(8, 416);
            this.pcbEnablePkPhaseErr.Name = "pcbEnablePkPhaseErr";
            this.pcbEnablePkPhaseErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePkPhaseErr.TabIndex = 17;
            // 
            // pcbEnableRMSPhaseErr
            // 
            this.pcbEnableRMSPhaseErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRMSPhaseErr.Location = new System.Drawing.Point(8, 392);
            this.pcbEnableRMSPhaseErr.Name = "pcbEnableRMSPhaseErr";
            this.pcbEnableRMSPhaseErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRMSPhaseErr.TabIndex = 16;
            // 
            // pcbEnablePkFreqErr
            // 
            this.pcbEnablePkFreqErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePkFreqErr.Location = new System.Drawing.Point(8, 368);
            this.pcbEnablePkFreqErr.Name = "pcbEnablePkFreqErr";
            this.pcbEnablePkFreqErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePkFreqErr.TabIndex = 15;
            // 
            // pcbEnableRMSFreqErr
            // 
            this.pcbEnableRMSFreqErr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRMSFreqErr.Location = new System.Drawing.Point(8, 344);
            this.pcbEnableRMSFreqErr.Name = "pcbEnableRMSFreqErr";
            this.pcbEnableRMSFreqErr.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRMSFreqErr.TabIndex = 14;
            // 
            // pcbEnablePulseToPulseCarrierFreq
            // 
            this.pcbEnablePulseToPulseCarrierFreq.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePulseToPulseCarrierFreq.Location = new System.Drawing.Point(8, 320);
            this.pcbEnablePulseToPulseCarrierFreq.Name = "pcbEnablePulseToPulseCarrierFreq";
            this.pcbEnablePulseToPulseCarrierFreq.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePulseToPulseCarrierFreq.TabIndex = 13;
            // 
            // pcbEnablePulseToPulseCarrierPhase
            // 
            this.pcbEnablePulseToPulseCarrierPhase.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePulseToPulseCarrierPhase.Location = new System.Drawing.Point(8, 296);
            this.pcbEnablePulseToPulseCarrierPhase.Name = "pcbEnablePulseToPulseCarrierPhase";
            this.pcbEnablePulseToPulseCarrierPhase.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePulseToPulseCarrierPhase.TabIndex = 12;
            // 
            // pcbEnableDroop
            // 
            this.pcbEnableDroop.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableDroop.Location = new System.Drawing.Point(8, 272);
            this.pcbEnableDroop.Name = "pcbEnableDroop";
            this.pcbEnableDroop.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableDroop.TabIndex = 11;
            // 
            // pcbEnableRipple
            // 
            this.pcbEnableRipple.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRipple.Location = new System.Drawing.Point(8, 248);
            this.pcbEnableRipple.Name = "pcbEnableRipple";
            this.pcbEnableRipple.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRipple.TabIndex = 10;
            // 
            // pcbEnableDutyFactorRatio
            // 
            this.pcbEnableDutyFactorRatio.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableDutyFactorRatio.Location = new System.Drawing.Point(8, 224);
            this.pcbEnableDutyFactorRatio.Name = "pcbEnableDutyFactorRatio";
            this.pcbEnableDutyFactorRatio.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableDutyFactorRatio.TabIndex = 9;
            // 
            // pcbEnableDutyFactorPercent
            // 
            this.pcbEnableDutyFactorPercent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableDutyFactorPercent.Location = new System.Drawing.Point(8, 200);
            this.pcbEnableDutyFactorPercent.Name = "pcbEnableDutyFactorPercent";
            this.pcbEnableDutyFactorPercent.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableDutyFactorPercent.TabIndex = 8;
            // 
            // pcbEnableRepetitionRate
            // 
            this.pcbEnableRepetitionRate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRepetitionRate.Location = new System.Drawing.Point(8, 176);
            this.pcbEnableRepetitionRate.Name = "pcbEnableRepetitionRate";
            this.pcbEnableRepetitionRate.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRepetitionRate.TabIndex = 7;
            // 
            // pcbEnableRepetitionInterval
            // 
            this.pcbEnableRepetitionInterval.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRepetitionInterval.Location = new System.Drawing.Point(8, 152);
            this.pcbEnableRepetitionInterval.Name = "pcbEnableRepetitionInterval";
            this.pcbEnableRepetitionInterval.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRepetitionInterval.TabIndex = 6;
            // 
            // pcbEnableFallTime
            // 
            this.pcbEnableFallTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableFallTime.Location = new System.Drawing.Point(8, 128);
            this.pcbEnableFallTime.Name = "pcbEnableFallTime";
            this.pcbEnableFallTime.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableFallTime.TabIndex = 5;
            // 
            // pcbEnableRiseTime
            // 
            this.pcbEnableRiseTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableRiseTime.Location = new System.Drawing.Point(8, 104);
            this.pcbEnableRiseTime.Name = "pcbEnableRiseTime";
            this.pcbEnableRiseTime.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableRiseTime.TabIndex = 4;
            // 
            // pcbEnablePulseWidth
            // 
            this.pcbEnablePulseWidth.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePulseWidth.Location = new System.Drawing.Point(8, 80);
            this.pcbEnablePulseWidth.Name = "pcbEnablePulseWidth";
            this.pcbEnablePulseWidth.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePulseWidth.TabIndex = 3;
            // 
            // pcbEnableAverageTransmittedPower
            // 
            this.pcbEnableAverageTransmittedPower.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableAverageTransmittedPower.Location = new System.Drawing.Point(8, 56);
            this.pcbEnableAverageTransmittedPower.Name = "pcbEnableAverageTransmittedPower";
            this.pcbEnableAverageTransmittedPower.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableAverageTransmittedPower.TabIndex = 2;
            // 
            // pcbEnablePeakPower
            // 
            this.pcbEnablePeakPower.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnablePeakPower.Location = new System.Drawing.Point(8, 32);
            this.pcbEnablePeakPower.Name = "pcbEnablePeakPower";
            this.pcbEnablePeakPower.Size = new System.Drawing.Size(176, 24);
            this.pcbEnablePeakPower.TabIndex = 1;
            // 
            // pcbEnableAverageOnPower
            // 
            this.pcbEnableAverageOnPower.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableAverageOnPower.Location = new System.Drawing.Point(8, 8);
            this.pcbEnableAverageOnPower.Name = "pcbEnableAverageOnPower";
            this.pcbEnableAverageOnPower.Size = new System.Drawing.Size(176, 24);
            this.pcbEnableAverageOnPower.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(64, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 23);
            this.label1.TabIndex = 5;
            this.label1.Text = "Show in Pulse Table:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MeasurementsControl
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "MeasurementsControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
