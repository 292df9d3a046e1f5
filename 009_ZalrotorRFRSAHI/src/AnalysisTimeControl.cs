/*
 * Lays out a panel for analysis timing: offset and length editors, each with an Auto check box, an
 * actual-length readout, a time-zero reference selector and an optional units selector. The
 * constructor builds and places the child controls, and SetParameters then binds each one to a
 * parameter.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Summary description for AnalysisTimeControl.
	/// </summary>
	public class AnalysisTimeControl : System.Windows.Forms.UserControl
	{
		private NumericParameterAutoCheckBox checkBoxAutoOffset;
		private ParameterLabel labelActualLength;
		private System.Windows.Forms.Label label2;
		private Zalrotor.RF.Lancer.PluginsShared.TimingReferenceControl referenceControl;
		protected System.Windows.Forms.Label labelUnits;
		private UnstackedTEC tecAnalysisLength;
		private UnstackedTEC tecAnalysisStart;
		private System.Windows.Forms.Label label1;
		private NumericParameterAutoCheckBox checkBoxAuto;
		protected AnalysisTimeUnitsControl analysisTimeUnitsControl;
		private System.ComponentModel.Container components = null;

		public AnalysisTimeControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Uses the requested and actual lengths from AnalysisTiming itself.
		/// </summary>
		public void SetParameters(ILancerAnalysisParameters analysisParameters, IEnumParameter<AnalysisTimeUnits> timeUnits)
		{
			this.SetParameters(analysisParameters, 
				timeUnits,
				analysisParameters.AnalysisTiming.LengthRequested, 
				analysisParameters.AnalysisTiming.LengthActual);
		}

		public void SetParameters(ILancerAnalysisParameters analysisParameters, 
			IEnumParameter<AnalysisTimeUnits> timeUnits,
			INumericParameter lengthRequested,
			INumericParameter lengthActual)
		{
			// When timeUnits is null, the units label and selector are hidden and the selector's
			// Parameter is left as it was.
			bool bUnits = (timeUnits != null);
			labelUnits.Visible = bUnits;
			analysisTimeUnitsControl.Visible = bUnits;
			if (bUnits)
			{
				analysisTimeUnitsControl.Parameter = timeUnits;
			}
			referenceControl.Parameter = analysisParameters.AnalysisTiming.StartReference;
			tecAnalysisStart.Parameter = analysisParameters.AnalysisTiming.Offset;
			tecAnalysisLength.Parameter = lengthRequested;
			this.labelActualLength.Parameter = lengthActual;

			// Each Auto check box is bound to the same parameter as its neighbouring editor.
			checkBoxAuto.Parameter = lengthRequested;
			this.checkBoxAutoOffset.Parameter = analysisParameters.AnalysisTiming.Offset;
		}

		private void InitializeComponent()
		{
			this.checkBoxAutoOffset = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
			this.labelActualLength = new Zalrotor.RF.RSA.HI.ParameterLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.referenceControl = new Zalrotor.RF.Lancer.PluginsShared.TimingReferenceControl();
			this.labelUnits = new System.Windows.Forms.Label();
			this.tecAnalysisLength = new Zalrotor.RF.RSA.HI.UnstackedTEC();
			this.tecAnalysisStart = new Zalrotor.RF.RSA.HI.UnstackedTEC();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxAuto = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
			this.analysisTimeUnitsControl = new Zalrotor.RF.RSA.HI.AnalysisTimeUnitsControl();
			this.SuspendLayout();
			// 
			// checkBoxAutoOffset
			// 
			this.checkBoxAutoOffset.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxAutoOffset.Location = new System.Drawing.Point(224, 24);
			this.checkBoxAutoOffset.Name = "checkBoxAutoOffset";
			this.checkBoxAutoOffset.Size = new System.Drawing.Size(52, 24);
			this.checkBoxAutoOffset.TabIndex = 1;
			this.checkBoxAutoOffset.Text = "Auto";
			// 
			// labelActualLength
			// 
			this.labelActualLength.Location = new System.Drawing.Point(128, 112);
			this.labelActualLength.Name = "labelActualLength";
			this.labelActualLength.Size = new System.Drawing.Size(152, 23);
			this.labelActualLength.TabIndex = 9;
			this.labelActualLength.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(20, 112);
			this.label2.Name = "label2";
			this.label2.TabIndex = 8;
			this.label2.Text = "Actual:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// referenceControl
			// 
			this.referenceControl.Location = new System.Drawing.Point(448, 24);
			this.referenceControl.Name = "referenceControl";
			this.referenceControl.TabIndex = 3;
			// 
			// labelUnits
			// 
			this.labelUnits.Location = new System.Drawing.Point(392, 80);
			this.labelUnits.Name = "labelUnits";
			this.labelUnits.Size = new System.Drawing.Size(48, 23);
			this.labelUnits.TabIndex = 6;
			this.labelUnits.Text = "Units:";
			this.labelUnits.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.labelUnits.Visible = false;
			// 
			// tecAnalysisLength
			// 
			this.tecAnalysisLength.KnobIcon = false;
			this.tecAnalysisLength.LabelText = "Analysis Length:";
			this.tecAnalysisLength.Location = new System.Drawing.Point(24, 80);
			this.tecAnalysisLength.Name = "tecAnalysisLength";
			this.tecAnalysisLength.Size = new System.Drawing.Size(184, 19);
			this.tecAnalysisLength.TabIndex = 4;
			this.tecAnalysisLength.TabStop = false;
			this.tecAnalysisLength.TextBoxVisible = true;
			// 
			// tecAnalysisStart
			// 
			this.tecAnalysisStart.KnobIcon = false;
			this.tecAnalysisStart.LabelText = " Analysis Offset:";
			this.tecAnalysisStart.Location = new System.Drawing.Point(24, 24);
			this.tecAnalysisStart.Name = "tecAnalysisStart";
			this.tecAnalysisStart.Size = new System.Drawing.Size(184, 19);
			this.tecAnalysisStart.TabIndex = 0;
			this.tecAnalysisStart.TabStop = false;
			this.tecAnalysisStart.TextBoxVisible = true;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(312, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Time Zero Reference:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// checkBoxAuto
			// 
			this.checkBoxAuto.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxAuto.Location = new System.Drawing.Point(224, 80);
			this.checkBoxAuto.Name = "checkBoxAuto";
			this.checkBoxAuto.Size = new System.Drawing.Size(52, 24);
			this.checkBoxAuto.TabIndex = 5;
			this.checkBoxAuto.Text = "Auto";
			// 
			// analysisTimeUnitsControl
			// 
			this.analysisTimeUnitsControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.analysisTimeUnitsControl.ItemHeight = 14;
			this.analysisTimeUnitsControl.Location = new System.Drawing.Point(448, 80);
			this.analysisTimeUnitsControl.Name = "analysisTimeUnitsControl";
			this.analysisTimeUnitsControl.TabIndex = 7;
			this.analysisTimeUnitsControl.Visible = false;
			// 
			// AnalysisTimeControl
			// 
			this.Controls.Add(this.checkBoxAutoOffset);
			this.Controls.Add(this.labelActualLength);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.referenceControl);
			this.Controls.Add(this.labelUnits);
			this.Controls.Add(this.analysisTimeUnitsControl);
			this.Controls.Add(this.tecAnalysisLength);
			this.Controls.Add(this.tecAnalysisStart);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBoxAuto);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "AnalysisTimeControl";
			this.Size = new System.Drawing.Size(608, 152);
			this.ResumeLayout(false);
		}
	}
}
