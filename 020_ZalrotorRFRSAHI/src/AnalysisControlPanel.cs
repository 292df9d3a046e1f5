/*
 * A Windows Forms panel that binds a set of analysis parameters to four tabs: analysis time,
 * spectrum time, frequency and units. Setting AnalysisParameters hands each parameter to its entry
 * control and registers change callbacks for spectrum mode and phase units with a notify helper.
 * Those callbacks copy parameter values into the radio buttons and the spectrum group's
 * visibility. The radio button handlers write user choices back to the parameters. A shared
 * inOnParameterChanged flag stops the two directions from triggering each other.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

#endregion

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Provides a panel to control the analysis settings of the RSA.
    /// </summary>
    public class AnalysisControlPanel : ControlPanel
    {
        #region public methods

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AnalysisControlPanel()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper is created with the field, so it is non-null here even if
                // AnalysisParameters was never set.
                helper.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tab layout. The Phase group box is created with Visible set to false, so its
        /// degree and radian buttons do not show.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void InitializeComponent()
        {
            this.tabControlAnalysis = new System.Windows.Forms.TabControl();
            this.tabPageFrequency = new System.Windows.Forms.TabPage();
            this.necFrequency = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
            this.analysisTimeControl1 = new Zalrotor.RF.RSA.HI.AnalysisTimeControl();
            this.tabPageSpectrumTime = new System.Windows.Forms.TabPage();
            this.groupBoxSpectrumTime = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.labelActualLength = new System.Windows.Forms.Label();
            this.plSpectrumLengthActual = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.necSpectrumLength = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necSpectrumStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.acbSpectrumLength = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonUseAnalysisTime = new System.Windows.Forms.RadioButton();
            this.radioButtonIndependent = new System.Windows.Forms.RadioButton();
            this.tabPageUnits = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.eecPowerUnits = new Zalrotor.RF.RSA.HI.AnalysisPowerUnitsControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.radioButtonRadians = new System.Windows.Forms.RadioButton();
            this.radioButtonDegrees = new System.Windows.Forms.RadioButton();
            this.panelControlArea.SuspendLayout();
            this.tabControlAnalysis.SuspendLayout();
            this.tabPageAnalysisTime.SuspendLayout();
            this.tabPageSpectrumTime.SuspendLayout();
            this.groupBoxSpectrumTime.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageFrequency.SuspendLayout();
            this.tabPageUnits.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();

            //-------------------------------------------------

            this.panelControlArea.Controls.Add(this.tabControlAnalysis);
            this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
            this.labelControlPanelName.Text = "Analysis";

            // 
            // tabControlAnalysis
            // 
            this.tabControlAnalysis.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlAnalysis.Controls.Add(this.tabPageSpectrumTime);
            this.tabControlAnalysis.Controls.Add(this.tabPageFrequency);
            this.tabControlAnalysis.Controls.Add(this.tabPageUnits);
            this.tabControlAnalysis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlAnalysis.Location = new System.Drawing.Point(0, 0);
            this.tabControlAnalysis.Name = "tabControlAnalysis";
            this.tabControlAnalysis.Size = new System.Drawing.Size(616, 168);
            this.tabControlAnalysis.SelectedIndex = 0;
            this.tabControlAnalysis.TabIndex = 8;

            // 
            // tabPageFrequency
            // 
            this.tabPageFrequency.Controls.Add(this.necFrequency);
            this.tabPageFrequency.Controls.Add(this.label1);
            this.tabPageFrequency.Location = new System.Drawing.Point(4, 23);
            this.tabPageFrequency.Name = "tabPageFrequency";
            this.tabPageFrequency.Size = new System.Drawing.Size(608, 141);
            this.tabPageFrequency.TabIndex = 0;
            this.tabPageFrequency.Text = "Frequency";

            // 
            // necFrequency
            // 
            this.necFrequency.Location = new System.Drawing.Point(136, 48);
            this.necFrequency.Name = "necFrequency";
            this.necFrequency.Size = new System.Drawing.Size(128, 22);
            this.necFrequency.TabIndex = 1;
            this.necFrequency.TabStop = false;

            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(64, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Frequency:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // 
            // tabPageAnalysisTime
            // 
            this.tabPageAnalysisTime.Controls.Add(this.analysisTimeControl1);
            this.tabPageAnalysisTime.Location = new System.Drawing.Point(4, 23);
            this.tabPageAnalysisTime.Name = "tabPageAnalysisTime";
            this.tabPageAnalysisTime.Size = new System.Drawing.Size(608, 141);
            this.tabPageAnalysisTime.TabIndex = 1;
            this.tabPageAnalysisTime.Text = "Analysis Time";

            // 
            // analysisTimeControl1
            // 
            this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.analysisTimeControl1.Location = new System.Drawing.Point(0, 0);
            this.analysisTimeControl1.Name = "analysisTimeControl1";
            this.analysisTimeControl1.Size = new System.Drawing.Size(608, 160);
            this.analysisTimeControl1.TabIndex = 0;

            // 
            // tabPageSpectrumTime
            // 
            this.tabPageSpectrumTime.Controls.Add(this.groupBoxSpectrumTime);
            this.tabPageSpectrumTime.Controls.Add(this.groupBox1);
            this.tabPageSpectrumTime.Location = new System.Drawing.Point(4, 23);
            this.tabPageSpectrumTime.Name = "tabPageSpectrumTime";
            this.tabPageSpectrumTime.Size = new System.Drawing.Size(608, 141);
            this.tabPageSpectrumTime.TabIndex = 2;
            this.tabPageSpectrumTime.Text = "Spectrum Time";

            // 
            // groupBoxSpectrumTime
            // 
            this.groupBoxSpectrumTime.Controls.Add(this.label7);
            this.groupBoxSpectrumTime.Controls.Add(this.label9);
            this.groupBoxSpectrumTime.Controls.Add(this.labelActualLength);
            this.groupBoxSpectrumTime.Controls.Add(this.plSpectrumLengthActual);
            this.groupBoxSpectrumTime.Controls.Add(this.necSpectrumLength);
            this.groupBoxSpectrumTime.Controls.Add(this.necSpectrumStart);
            this.groupBoxSpectrumTime.Controls.Add(this.acbSpectrumLength);
            this.groupBoxSpectrumTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxSpectrumTime.Location = new System.Drawing.Point(280, 8);
            this.groupBoxSpectrumTime.Name = "groupBoxSpectrumTime";
            this.groupBoxSpectrumTime.Size = new System.Drawing.Size(304, 128);
            this.groupBoxSpectrumTime.TabIndex = 3;
            this.groupBoxSpectrumTime.TabStop = false;
            this.groupBoxSpectrumTime.Text = "Spectrum Time";

            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(16, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(112, 23);
            this.label7.TabIndex = 4;
            this.label7.Text = "Spectrum Offset:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(24, 72);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(104, 23);
            this.label9.TabIndex = 6;
            this.label9.Text = "Spectrum Length:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // 
            // labelActualLength
            // 
            this.labelActualLength.Location = new System.Drawing.Point(32, 104);
            this.labelActualLength.Name = "labelActualLength";
            this.labelActualLength.Size = new System.Drawing.Size(96, 16);
            this.labelActualLength.TabIndex = 9;
            this.labelActualLength.Text = "Actual:";
            this.labelActualLength.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            // 
            // plSpectrumLengthActual
            //
            this.plSpectrumLengthActual.Location = new System.Drawing.Point(136, 104);
            this.plSpectrumLengthActual.Name = "plSpectrumLengthActual";
            this.plSpectrumLengthActual.Size = new System.Drawing.Size(88, 16);
            this.plSpectrumLengthActual.TabIndex = 10;
            this.plSpectrumLengthActual.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // 
            // necSpectrumLength
            // 
            this.necSpectrumLength.Location = new System.Drawing.Point(136, 72);
            this.necSpectrumLength.Name = "necSpectrumLength";
            this.necSpectrumLength.Size = new System.Drawing.Size(88, 22);
            this.necSpectrumLength.TabIndex = 7;
            this.necSpectrumLength.TabStop = false;

            // 
            // necSpectrumStart
            // 
            this.necSpectrumStart.Location = new System.Drawing.Point(136, 24);
            this.necSpectrumStart.Name = "necSpectrumStart";
            this.necSpectrumStart.Size = new System.Drawing.Size(88, 22);
            this.necSpectrumStart.TabIndex = 5;
            this.necSpectrumStart.TabStop = false;
            
            // 
            // acbSpectrumLength
            // 
            this.acbSpectrumLength.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.acbSpectrumLength.Location = new System.Drawing.Point(232, 72);
            this.acbSpectrumLength.Name = "acbSpectrumLength";
            this.acbSpectrumLength.Size = new System.Drawing.Size(56, 24);
            this.acbSpectrumLength.TabIndex = 8;
            this.acbSpectrumLength.Text = "Auto";

            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonUseAnalysisTime);
            this.groupBox1.Controls.Add(this.radioButtonIndependent);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(24, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(224, 128);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Spectrum Time Mode";

            // 
            // radioButtonUseAnalysisTime
            // 
            this.radioButtonUseAnalysisTime.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonUseAnalysisTime.Location = new System.Drawing.Point(24, 80);
            this.radioButtonUseAnalysisTime.Name = "radioButtonUseAnalysisTime";
            this.radioButtonUseAnalysisTime.Size = new System.Drawing.Size(184, 24);
            this.radioButtonUseAnalysisTime.TabIndex = 2;
            this.radioButtonUseAnalysisTime.Text = "Use Analysis Time settings";

            // 
            // radioButtonIndependent
            // 
            this.radioButtonIndependent.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonIndependent.Location = new System.Drawing.Point(24, 32);
            this.radioButtonIndependent.Name = "radioButtonIndependent";
            this.radioButtonIndependent.Size = new System.Drawing.Size(104, 24);
            this.radioButtonIndependent.TabIndex = 1;
            this.radioButtonIndependent.Text = "Independent";
            this.radioButtonIndependent.CheckedChanged += new System.EventHandler(this.radioButtonIndependent_CheckedChanged);

            // 
            // tabPageUnits
            // 
            this.tabPageUnits.Controls.Add(this.groupBox2);
            this.tabPageUnits.Controls.Add(this.groupBox3);
            this.tabPageUnits.Location = new System.Drawing.Point(4, 23);
            this.tabPageUnits.Name = "tabPageUnits";
            this.tabPageUnits.Size = new System.Drawing.Size(608, 141);
            this.tabPageUnits.TabIndex = 3;
            this.tabPageUnits.Text = "Units";

            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.eecPowerUnits);
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox2.Location = new System.Drawing.Point(16, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(168, 128);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Amplitude";

            //
            // label2
            //
            this.label2.Location = new System.Drawing.Point(6, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(156, 34);
            this.label2.TabIndex = 6;
            this.label2.Text = "note: select .../m units when using antenna table";

            // 
            // eecPowerUnits
            // 
            this.eecPowerUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecPowerUnits.FormattingEnabled = true;
            this.eecPowerUnits.Location = new System.Drawing.Point(25, 34);
            this.eecPowerUnits.Name = "eecPowerUnits";
            this.eecPowerUnits.Size = new System.Drawing.Size(121, 22);
            this.eecPowerUnits.TabIndex = 5;

            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.radioButtonRadians);
            this.groupBox3.Controls.Add(this.radioButtonDegrees);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox3.Location = new System.Drawing.Point(200, 8);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(168, 128);
            this.groupBox3.TabIndex = 4;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Phase";
            this.groupBox3.Visible = false;

            // 
            // radioButtonRadians
            // 
            this.radioButtonRadians.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonRadians.Location = new System.Drawing.Point(32, 80);
            this.radioButtonRadians.Name = "radioButtonRadians";
            this.radioButtonRadians.Size = new System.Drawing.Size(104, 24);
            this.radioButtonRadians.TabIndex = 6;
            this.radioButtonRadians.Text = "Radians";

            // 
            // radioButtonDegrees
            // 
            this.radioButtonDegrees.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonDegrees.Location = new System.Drawing.Point(32, 32);
            this.radioButtonDegrees.Name = "radioButtonDegrees";
            this.radioButtonDegrees.Size = new System.Drawing.Size(104, 24);
            this.radioButtonDegrees.TabIndex = 5;
            this.radioButtonDegrees.Text = "Degrees";
            this.radioButtonDegrees.CheckedChanged += new System.EventHandler(this.radioButtonDegrees_CheckedChanged);

            //-------------------------------------------
            // AnalysisControlPanel
            // 
            this.Name = "AnalysisControlPanel";
            this.PanelName = "Analysis";

            this.panelControlArea.ResumeLayout(false);
            this.tabControlAnalysis.ResumeLayout(false);
            this.tabPageAnalysisTime.ResumeLayout(false);
            this.tabPageSpectrumTime.ResumeLayout(false);
            this.groupBoxSpectrumTime.ResumeLayout(false);
            this.groupBoxSpectrumTime.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tabPageFrequency.ResumeLayout(false);
            this.tabPageFrequency.PerformLayout();
            this.tabPageUnits.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sets the parameters Interface.
        /// </summary>
        /// <value>Parameters for the analysis.</value>
		public ILancerAnalysisParameters AnalysisParameters
        {
            set
            {
				// Assigning the same instance again returns early, so controls are not rebound and
				// callbacks are not registered twice.
				if (parameters == value)
					return;

                parameters = value;

				analysisTimeControl1.SetParameters(parameters, null);

				necSpectrumStart.Parameter = parameters.AnalysisTiming.SpectrumOffset;
				necSpectrumLength.Parameter = parameters.AnalysisTiming.SpectrumLengthRequested;
				acbSpectrumLength.Parameter = parameters.AnalysisTiming.SpectrumLengthRequested;
				plSpectrumLengthActual.Parameter = parameters.AnalysisTiming.SpectrumLengthActual;

				necFrequency.Parameter = parameters.MeasurementFrequency;

                eecPowerUnits.Parameter = parameters.PowerUnits;

				// Drops callbacks registered for a previous parameter set, so the old parameters
				// no longer update this panel.
				helper.RemoveAll();

				helper.Add(parameters.AnalysisTiming.SpectrumMode, SpectrumMode_ValueChanged, true);
                helper.Add(parameters.PhaseUnits, PhaseUnits_ValueChanged, true);

				helper.Initialize();
            }
        }

		internal void ShowFrequencyTab()
		{
			tabControlAnalysis.SelectedTab = tabPageFrequency;
		}

		/// <summary>
		/// Focus does not take while the frequency tab is not selected, so select it with
		/// ShowFrequencyTab first.
		/// </summary>
		internal void SelectFrequencyControl()
        {
            necFrequency.Focus();
        }

		#endregion

		#region private methods

		void SpectrumMode_ValueChanged(object sender, EventArgs e)
		{
            bool spectrumTimeIsIndependent = parameters.AnalysisTiming.SpectrumMode.Value == SpectrumAnalysisTimeMode.Independent;

			// Setting Checked below raises radioButtonIndependent_CheckedChanged. The flag makes
			// that handler return, so mirroring the mode does not write it back to the parameter.
			inOnParameterChanged = true;

			radioButtonIndependent.Checked = spectrumTimeIsIndependent;
			radioButtonUseAnalysisTime.Checked = !spectrumTimeIsIndependent;

			// The offset and length controls appear only in Independent mode and are hidden in
			// Common mode.
			groupBoxSpectrumTime.Visible = spectrumTimeIsIndependent;

			inOnParameterChanged = false;
		}

		private void radioButtonIndependent_CheckedChanged(object sender, EventArgs e)
		{
			if (parameters == null || inOnParameterChanged)
				return;

            // Only this button's event is wired. Choosing "Use Analysis Time settings" unchecks
            // this button, which raises the event with Checked false and yields Common.
            SpectrumAnalysisTimeMode mode = radioButtonIndependent.Checked ? SpectrumAnalysisTimeMode.Independent : SpectrumAnalysisTimeMode.Common;

            parameters.AnalysisTiming.SpectrumMode.Value = mode;
		}

		void PhaseUnits_ValueChanged(object sender, EventArgs e)
        {
			// Raised so that radioButtonDegrees_CheckedChanged ignores the Checked changes made
			// below.
			inOnParameterChanged = true;

            bool isDegrees = parameters.PhaseUnits.Value == AnalysisPhaseUnits.Degrees;

			radioButtonDegrees.Checked = isDegrees;
			radioButtonRadians.Checked = !isDegrees;

			inOnParameterChanged = false;
        }

		private void radioButtonDegrees_CheckedChanged(object sender, EventArgs e)
		{
			if (parameters == null || inOnParameterChanged)
				return;

            // Choosing Radians arrives here as Degrees becoming unchecked, since only the Degrees
            // button has a handler.
            AnalysisPhaseUnits units = radioButtonDegrees.Checked ? AnalysisPhaseUnits.Degrees : AnalysisPhaseUnits.Radians;

			parameters.PhaseUnits.Value = units;
		}
		#endregion

		#region designer stuff

		private System.Windows.Forms.TabControl tabControlAnalysis;
		private System.Windows.Forms.TabPage tabPageFrequency;
		private System.Windows.Forms.TabPage tabPageAnalysisTime;
		private System.Windows.Forms.TabPage tabPageSpectrumTime;
		private System.Windows.Forms.TabPage tabPageUnits;
		private System.Windows.Forms.Label label1;
		private NumericEntryControl necFrequency;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioButtonIndependent;
		private System.Windows.Forms.RadioButton radioButtonUseAnalysisTime;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton radioButtonRadians;
		private System.Windows.Forms.RadioButton radioButtonDegrees;
		private NumericEntryControl necSpectrumStart;
        private ParameterLabel plSpectrumLengthActual;
        private NumericParameterAutoCheckBox acbSpectrumLength;
		private NumericEntryControl necSpectrumLength;
        private System.Windows.Forms.Label labelActualLength;
		private System.Windows.Forms.GroupBox groupBoxSpectrumTime;
        private AnalysisTimeControl analysisTimeControl1;
		private AnalysisPowerUnitsControl eecPowerUnits;
		private System.Windows.Forms.Label label2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        #endregion

		#region private fields
		private ILancerAnalysisParameters parameters;
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// <summary>
		/// True while a parameter callback is updating radio buttons. It is checked by both
		/// CheckedChanged handlers.
		/// </summary>
		private bool inOnParameterChanged = false;
		#endregion

    }
}
