namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    partial class RangesControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.labelFilterShape = new System.Windows.Forms.Label();
            this.enumControlRangeDetection = new Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.RangeDetectionControl();
            this.necRangeExcursion = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necRangeThreshold = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.checkBoxRangeAutoBw = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
            this.necRangeBW = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.enumControlRangeFilter = new Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.RangeFilterControl();
            this.cnecVBW = new Zalrotor.RF.Lancer.PluginsShared.CheckedNumericEntryControl();
            this.SuspendLayout();
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(189, 65);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(65, 14);
            this.label18.TabIndex = 44;
            this.label18.Text = "Detection:";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(419, 65);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(62, 14);
            this.label17.TabIndex = 43;
            this.label17.Text = "Excursion:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(302, 65);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(65, 14);
            this.label16.TabIndex = 42;
            this.label16.Text = "Threshold:";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(21, 117);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(30, 14);
            this.label15.TabIndex = 41;
            this.label15.Text = "BW:";
            // 
            // labelFilterShape
            // 
            this.labelFilterShape.AutoSize = true;
            this.labelFilterShape.Location = new System.Drawing.Point(21, 65);
            this.labelFilterShape.Name = "labelFilterShape";
            this.labelFilterShape.Size = new System.Drawing.Size(73, 14);
            this.labelFilterShape.TabIndex = 40;
            this.labelFilterShape.Text = "Filter shape:";
            // 
            // enumControlRangeDetection
            // 
            this.enumControlRangeDetection.AbbreviatedNames = false;
            this.enumControlRangeDetection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumControlRangeDetection.FormattingEnabled = true;
            this.enumControlRangeDetection.Location = new System.Drawing.Point(193, 84);
            this.enumControlRangeDetection.Name = "enumControlRangeDetection";
            this.enumControlRangeDetection.Size = new System.Drawing.Size(88, 22);
            this.enumControlRangeDetection.TabIndex = 37;
            // 
            // necRangeExcursion
            // 
            this.necRangeExcursion.Location = new System.Drawing.Point(420, 84);
            this.necRangeExcursion.Name = "necRangeExcursion";
            this.necRangeExcursion.Size = new System.Drawing.Size(88, 22);
            this.necRangeExcursion.TabIndex = 36;
            // 
            // necRangeThreshold
            // 
            this.necRangeThreshold.Location = new System.Drawing.Point(305, 84);
            this.necRangeThreshold.Name = "necRangeThreshold";
            this.necRangeThreshold.Size = new System.Drawing.Size(88, 22);
            this.necRangeThreshold.TabIndex = 35;
            // 
            // checkBoxRangeAutoBw
            // 
            this.checkBoxRangeAutoBw.AutoSize = true;
            this.checkBoxRangeAutoBw.Location = new System.Drawing.Point(147, 116);
            this.checkBoxRangeAutoBw.Name = "checkBoxRangeAutoBw";
            this.checkBoxRangeAutoBw.Size = new System.Drawing.Size(53, 18);
            this.checkBoxRangeAutoBw.TabIndex = 34;
            this.checkBoxRangeAutoBw.Text = "Auto";
            this.checkBoxRangeAutoBw.UseVisualStyleBackColor = true;
            // 
            // necRangeBW
            // 
            this.necRangeBW.Location = new System.Drawing.Point(57, 114);
            this.necRangeBW.Name = "necRangeBW";
            this.necRangeBW.Size = new System.Drawing.Size(83, 22);
            this.necRangeBW.TabIndex = 33;
            // 
            // enumControlRangeFilter
            // 
            this.enumControlRangeFilter.AbbreviatedNames = false;
            this.enumControlRangeFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumControlRangeFilter.FormattingEnabled = true;
            this.enumControlRangeFilter.Location = new System.Drawing.Point(57, 84);
            this.enumControlRangeFilter.Name = "enumControlRangeFilter";
            this.enumControlRangeFilter.Size = new System.Drawing.Size(100, 22);
            this.enumControlRangeFilter.TabIndex = 32;
            // 
            // cnecVBW
            // 
            this.cnecVBW.BackColor = System.Drawing.SystemColors.Control;
            this.cnecVBW.LabelText = "VBW:";
            this.cnecVBW.Location = new System.Drawing.Point(248, 114);
            this.cnecVBW.Name = "cnecVBW";
            this.cnecVBW.Size = new System.Drawing.Size(145, 22);
            this.cnecVBW.TabIndex = 45;
            this.cnecVBW.TextBoxWidth = 88;
            // 
            // RangesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cnecVBW);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.labelFilterShape);
            this.Controls.Add(this.enumControlRangeDetection);
            this.Controls.Add(this.necRangeExcursion);
            this.Controls.Add(this.necRangeThreshold);
            this.Controls.Add(this.checkBoxRangeAutoBw);
            this.Controls.Add(this.necRangeBW);
            this.Controls.Add(this.enumControlRangeFilter);
            this.Name = "RangesControl";
            this.Controls.SetChildIndex(this.enumControlRangeFilter, 0);
            this.Controls.SetChildIndex(this.necRangeBW, 0);
            this.Controls.SetChildIndex(this.checkBoxRangeAutoBw, 0);
            this.Controls.SetChildIndex(this.necRangeThreshold, 0);
            this.Controls.SetChildIndex(this.necRangeExcursion, 0);
            this.Controls.SetChildIndex(this.enumControlRangeDetection, 0);
            this.Controls.SetChildIndex(this.labelFilterShape, 0);
            this.Controls.SetChildIndex(this.label15, 0);
            this.Controls.SetChildIndex(this.label16, 0);
            this.Controls.SetChildIndex(this.label17, 0);
            this.Controls.SetChildIndex(this.label18, 0);
            this.Controls.SetChildIndex(this.cnecVBW, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private RangeFilterControl enumControlRangeFilter;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label labelFilterShape;
        private RangeDetectionControl enumControlRangeDetection;
        private RSA.HI.NumericEntryControl necRangeExcursion;
        private RSA.HI.NumericEntryControl necRangeThreshold;
        private RSA.HI.NumericParameterAutoCheckBox checkBoxRangeAutoBw;
        private RSA.HI.NumericEntryControl necRangeBW;
        private PluginsShared.CheckedNumericEntryControl cnecVBW;

    }
}
