/*
 * Lets the user choose which of four timing values to edit (analysis offset, analysis length,
 * spectrum offset or spectrum length) and edit it in one shared numeric entry box. The four image
 * buttons write their choice into the overview enum parameter. When that parameter changes, the
 * entry box and the actual-value label are rebound to the matching member of the analysis timing
 * parameters, and the matching button is checked. Both a selection change and a spectrum mode
 * change end in ShowTimeControl, which decides what is visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.Measurements.Properties;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Summary description for TimeWindowEditControl.
	/// </summary>
	public class TimeWindowEditControl : UserControl
    {
        private RadioButton rbAnalysisOffset;
        private RadioButton rbAnalysisLength;
        private RadioButton rbSpectrumOffset;
        private RadioButton rbSpectrumLength;

        #region helper members
        NumericEntryControl necTimingParameter;
		Label labelActual;
		ParameterLabel labelActualValue;
		Label labelLockedToAnalysisTime;
		Container components = null;

		/// <summary>
		/// Tracks the ValueChanged subscriptions made by both property setters and is disposed in
		/// Dispose.
		/// </summary>
		IsdbNotifyHelper helper = new IsdbNotifyHelper();
		IAnalysisTimingParameters timing;
		IEnumParameter<OverviewControl> overview;

		#endregion

		#region Constructors, Destructor & Dispose

		public TimeWindowEditControl() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                helper.Dispose();
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelActual = new System.Windows.Forms.Label();
            this.necTimingParameter = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelLockedToAnalysisTime = new System.Windows.Forms.Label();
            this.rbSpectrumLength = new System.Windows.Forms.RadioButton();
            this.rbSpectrumOffset = new System.Windows.Forms.RadioButton();
            this.rbAnalysisLength = new System.Windows.Forms.RadioButton();
            this.rbAnalysisOffset = new System.Windows.Forms.RadioButton();
            this.labelActualValue = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.SuspendLayout();
            // 
            // labelActual
            // 
            this.labelActual.Location = new System.Drawing.Point(232, 3);
            this.labelActual.Name = "labelActual";
            this.labelActual.Size = new System.Drawing.Size(44, 16);
            this.labelActual.TabIndex = 45;
            this.labelActual.Text = "Actual:";
            this.labelActual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necTimingParameter
            // 
            this.necTimingParameter.Location = new System.Drawing.Point(120, 1);
            this.necTimingParameter.Name = "necTimingParameter";
            this.necTimingParameter.Size = new System.Drawing.Size(108, 20);
            this.necTimingParameter.TabIndex = 1;
            this.necTimingParameter.TabStop = false;
            // 
            // labelLockedToAnalysisTime
            // 
            this.labelLockedToAnalysisTime.Location = new System.Drawing.Point(120, 4);
            this.labelLockedToAnalysisTime.Name = "labelLockedToAnalysisTime";
            this.labelLockedToAnalysisTime.Size = new System.Drawing.Size(232, 16);
            this.labelLockedToAnalysisTime.TabIndex = 2;
            this.labelLockedToAnalysisTime.Text = "Using Analysis Time";
            this.labelLockedToAnalysisTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbSpectrumLength
            // 
            this.rbSpectrumLength.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbSpectrumLength.Image = Resources.SaLength_Normal;
            this.rbSpectrumLength.Location = new System.Drawing.Point(88, 0);
            this.rbSpectrumLength.Name = "rbSpectrumLength";
            this.rbSpectrumLength.Size = new System.Drawing.Size(28, 24);
            this.rbSpectrumLength.TabIndex = 46;
            this.rbSpectrumLength.TabStop = true;
            this.rbSpectrumLength.UseVisualStyleBackColor = true;
            this.rbSpectrumLength.CheckedChanged += new System.EventHandler(this.rbSpectrumLength_CheckedChanged);
            // 
            // rbSpectrumOffset
            // 
            this.rbSpectrumOffset.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbSpectrumOffset.Image = Resources.SaOS_Normal;
            this.rbSpectrumOffset.Location = new System.Drawing.Point(61, 0);
            this.rbSpectrumOffset.Name = "rbSpectrumOffset";
            this.rbSpectrumOffset.Size = new System.Drawing.Size(28, 24);
            this.rbSpectrumOffset.TabIndex = 46;
            this.rbSpectrumOffset.TabStop = true;
            this.rbSpectrumOffset.UseVisualStyleBackColor = true;
            this.rbSpectrumOffset.CheckedChanged += new System.EventHandler(this.rbSpectrumOffset_CheckedChanged);
            // 
            // rbAnalysisLength
            // 
            this.rbAnalysisLength.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbAnalysisLength.Image = Resources.AnLength_Normal;
            this.rbAnalysisLength.Location = new System.Drawing.Point(30, 0);
            this.rbAnalysisLength.Name = "rbAnalysisLength";
            this.rbAnalysisLength.Size = new System.Drawing.Size(28, 24);
            this.rbAnalysisLength.TabIndex = 46;
            this.rbAnalysisLength.TabStop = true;
            this.rbAnalysisLength.UseVisualStyleBackColor = true;
            this.rbAnalysisLength.CheckedChanged += new System.EventHandler(this.rbAnalysisLength_CheckedChanged);
            // 
            // rbAnalysisOffset
            // 
            this.rbAnalysisOffset.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbAnalysisOffset.Image = Resources.AnOS_Normal;
            this.rbAnalysisOffset.Location = new System.Drawing.Point(3, 0);
            this.rbAnalysisOffset.Name = "rbAnalysisOffset";
            this.rbAnalysisOffset.Size = new System.Drawing.Size(28, 24);
            this.rbAnalysisOffset.TabIndex = 46;
            this.rbAnalysisOffset.TabStop = true;
            this.rbAnalysisOffset.UseVisualStyleBackColor = true;
            this.rbAnalysisOffset.CheckedChanged += new System.EventHandler(this.rbAnalysisOffset_CheckedChanged);
            // 
            // labelActualValue
            // 
            this.labelActualValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelActualValue.Location = new System.Drawing.Point(282, 3);
            this.labelActualValue.Name = "labelActualValue";
            this.labelActualValue.Size = new System.Drawing.Size(72, 16);
            this.labelActualValue.TabIndex = 45;
            this.labelActualValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // TimeWindowEditControl
            // 
            this.Controls.Add(this.rbSpectrumLength);
            this.Controls.Add(this.rbSpectrumOffset);
            this.Controls.Add(this.rbAnalysisLength);
            this.Controls.Add(this.rbAnalysisOffset);
            this.Controls.Add(this.labelActualValue);
            this.Controls.Add(this.labelActual);
            this.Controls.Add(this.necTimingParameter);
            this.Controls.Add(this.labelLockedToAnalysisTime);
            this.Name = "TimeWindowEditControl";
            this.Size = new System.Drawing.Size(360, 24);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Properties

        /// <summary>
		/// The ReadOnly AnalysisTimingParameter
		/// </summary>
		public IAnalysisTimingParameters AnalysisTimingParameters
		{
			set
			{
				timing = value;
				// Watches SpectrumMode because in Common mode the spectrum entries give way to the
				// "Using Analysis Time" label.
				helper.Add(timing.SpectrumMode, "ValueChanged", new EventHandler(SpectrumMode_ValueChanged), true);
				helper.Initialize();
			}
		}

		/// <summary>
		/// the Overview Control Parameter
		/// </summary>
		public IEnumParameter<OverviewControl> OverviewControlParameter
		{
			set
			{
				overview = value;
				// overview_ValueChanged reads timing without a null check, so
				// AnalysisTimingParameters must be set before this handler can run.
				helper.Add(overview, "ValueChanged", new EventHandler(overview_ValueChanged), true);
				helper.Initialize();
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Event handler for when the overview selection changes...
		/// </summary>
		private void overview_ValueChanged(object sender, EventArgs e)
		{
			// Only the length choices bind both a requested value and an actual value; the offset
			// choices clear the actual label, which ShowTimeControl also hides.
			switch (overview.Value)
			{
				case OverviewControl.AnalysisLength:
					necTimingParameter.Parameter = timing.LengthRequested;
					labelActualValue.Parameter = timing.LengthActual;
                    rbAnalysisLength.Checked = true;
                    break;
				case OverviewControl.AnalysisOffset:
					necTimingParameter.Parameter = timing.Offset;
					labelActualValue.Parameter = null;
                    rbAnalysisOffset.Checked = true;
                    break;
				case OverviewControl.SpectrumLength:
					necTimingParameter.Parameter = timing.SpectrumLengthRequested;
					labelActualValue.Parameter = timing.SpectrumLengthActual;
                    rbSpectrumLength.Checked = true;
                    break;
				case OverviewControl.SpectrumOffset:
					necTimingParameter.Parameter = timing.SpectrumOffset;
					labelActualValue.Parameter = null;
                    rbSpectrumOffset.Checked = true;
                    break;
			}
			ShowTimeControl();
        }

		private void SpectrumMode_ValueChanged(object sender, EventArgs e)
		{
			ShowTimeControl();
		}

		private void ShowTimeControl()
		{
			// Returns early until both properties are set, so neither setter has to come first as
			// far as this method is concerned.
			if(overview == null || timing == null) return;

			OverviewControl whatToShow = overview.Value;
			bool showEditBoxes = true;
			switch (whatToShow)
			{
				case OverviewControl.SpectrumLength:
				case OverviewControl.SpectrumOffset:
					// Spectrum choices are editable only when spectrum timing is not Common. For
					// example, SpectrumLength in Common mode hides the entry box and the actual
					// labels and shows "Using Analysis Time", while AnalysisLength always shows
					// the box.
					showEditBoxes = timing.SpectrumMode.Value != SpectrumAnalysisTimeMode.Common;
					break;
			}
			necTimingParameter.Visible = showEditBoxes;
			labelLockedToAnalysisTime.Visible = !showEditBoxes;

			// The actual-value pair appears only for a visible length entry, since no actual
			// parameter is bound for offsets.
			bool LengthShown = showEditBoxes &&
                (whatToShow == OverviewControl.AnalysisLength ||
                 whatToShow == OverviewControl.SpectrumLength);

            labelActual.Visible = LengthShown;
            labelActualValue.Visible = LengthShown;
        }
        #endregion


		#region Radio Buttons
        private void rbAnalysisOffset_CheckedChanged(object sender, EventArgs e)
        {
            // Each button swaps between its pressed and normal image as it changes state; only the
            // button that becomes checked writes to overview, so the button being unchecked does
            // not overwrite the choice.
            rbAnalysisOffset.Image = rbAnalysisOffset.Checked ? Resources.AnOS_Pressed : Resources.AnOS_Normal;
            if (rbAnalysisOffset.Checked)
            {
                overview.Value = OverviewControl.AnalysisOffset;
            }
        }

        private void rbAnalysisLength_CheckedChanged(object sender, EventArgs e)
        {
            rbAnalysisLength.Image = rbAnalysisLength.Checked ? Resources.AnLength_Pressed : Resources.AnLength_Normal;
            if (rbAnalysisLength.Checked)
            {
                overview.Value = OverviewControl.AnalysisLength;
            }
        }

        private void rbSpectrumOffset_CheckedChanged(object sender, EventArgs e)
        {
            rbSpectrumOffset.Image = rbSpectrumOffset.Checked ? Resources.SaOS_Pressed : Resources.SaOS_Normal;
            if (rbSpectrumOffset.Checked)
            {
                overview.Value = OverviewControl.SpectrumOffset;
            }
        }

        private void rbSpectrumLength_CheckedChanged(object sender, EventArgs e)
        {
            rbSpectrumLength.Image = rbSpectrumLength.Checked ? Resources.SaLength_Pressed : Resources.SaLength_Normal;
            if (rbSpectrumLength.Checked)
            {
                overview.Value = OverviewControl.SpectrumLength;
            }
        }
        #endregion
    }
}
