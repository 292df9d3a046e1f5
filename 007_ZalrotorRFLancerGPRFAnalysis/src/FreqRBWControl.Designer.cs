using System.ComponentModel;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    partial class FreqRBWControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.necCenter = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necStep = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxStepsizeAuto = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.necRBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label3 = new System.Windows.Forms.Label();
            this.npacbRBW = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.checkedNumericEntryControl1 = new Zalrotor.RF.Lancer.PluginsShared.CheckedNumericEntryControl();
            this.SuspendLayout();
            // 
            // necCenter
            // 
            this.necCenter.Location = new System.Drawing.Point(104, 32);
            this.necCenter.Name = "necCenter";
            this.necCenter.Size = new System.Drawing.Size(96, 22);
            this.necCenter.TabIndex = 1;
            this.necCenter.TabStop = false;
            // 
            // necStep
            // 
            this.necStep.Location = new System.Drawing.Point(104, 88);
            this.necStep.Name = "necStep";
            this.necStep.Size = new System.Drawing.Size(96, 22);
            this.necStep.TabIndex = 3;
            this.necStep.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 14);
            this.label1.TabIndex = 2;
            this.label1.Text = "Center Freq:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(64, 91);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 14);
            this.label2.TabIndex = 3;
            this.label2.Text = "Step:";
            // 
            // checkBoxStepsizeAuto
            // 
            this.checkBoxStepsizeAuto.AutoSize = true;
            this.checkBoxStepsizeAuto.Location = new System.Drawing.Point(216, 91);
            this.checkBoxStepsizeAuto.Name = "checkBoxStepsizeAuto";
            this.checkBoxStepsizeAuto.Size = new System.Drawing.Size(53, 18);
            this.checkBoxStepsizeAuto.TabIndex = 4;
            this.checkBoxStepsizeAuto.Text = "Auto";
            this.checkBoxStepsizeAuto.UseVisualStyleBackColor = true;
            // 
            // necRBW
            // 
            this.necRBW.Location = new System.Drawing.Point(374, 32);
            this.necRBW.Name = "necRBW";
            this.necRBW.Size = new System.Drawing.Size(96, 22);
            this.necRBW.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(334, 36);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 14);
            this.label3.TabIndex = 6;
            this.label3.Text = "RBW:";
            // 
            // npacbRBW
            // 
            this.npacbRBW.AutoSize = true;
            this.npacbRBW.Location = new System.Drawing.Point(487, 34);
            this.npacbRBW.Name = "npacbRBW";
            this.npacbRBW.Size = new System.Drawing.Size(53, 18);
            this.npacbRBW.TabIndex = 8;
            this.npacbRBW.Text = "Auto";
            this.npacbRBW.UseVisualStyleBackColor = true;
            // 
            // checkedNumericEntryControl1
            // 
            this.checkedNumericEntryControl1.BackColor = System.Drawing.SystemColors.Control;
            this.checkedNumericEntryControl1.LabelText = "VBW:";
            this.checkedNumericEntryControl1.Location = new System.Drawing.Point(315, 88);
            this.checkedNumericEntryControl1.Name = "checkedNumericEntryControl1";
            this.checkedNumericEntryControl1.Size = new System.Drawing.Size(155, 22);
            this.checkedNumericEntryControl1.TabIndex = 9;
            this.checkedNumericEntryControl1.TextBoxWidth = 96;
            this.checkedNumericEntryControl1.Visible = false;
            // 
            // FreqRBWControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkedNumericEntryControl1);
            this.Controls.Add(this.npacbRBW);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBoxStepsizeAuto);
            this.Controls.Add(this.necRBW);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.necStep);
            this.Controls.Add(this.necCenter);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FreqRBWControl";
            this.Size = new System.Drawing.Size(608, 141);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private RSA.HI.NumericEntryControl necCenter;
        private RSA.HI.NumericEntryControl necStep;
        private Label label1;
        private Label label2;
        private RSA.HI.NumericParameterAutoCheckBox checkBoxStepsizeAuto;
        private RSA.HI.NumericEntryControl necRBW;
        private Label label3;
        private RSA.HI.NumericParameterAutoCheckBox npacbRBW;
        private PluginsShared.CheckedNumericEntryControl checkedNumericEntryControl1;
    }
}
