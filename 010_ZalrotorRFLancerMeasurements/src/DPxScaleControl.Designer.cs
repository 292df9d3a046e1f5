namespace Zalrotor.RF.Lancer.Measurements
{
    partial class DPxScaleControl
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
            this.groupBoxColorScale = new System.Windows.Forms.GroupBox();
            this.eecColorScheme = new Zalrotor.RF.RSA.HI.IntensityColorControl();
            this.necColorMax = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.necColorMin = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label8 = new System.Windows.Forms.Label();
            this.colorLegend = new Zalrotor.RF.RSA.HI.ColorLegend();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBoxColorScale.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonResetScale
            // 
            this.buttonResetScale.Location = new System.Drawing.Point(412, 8);
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(214, 8);
            this.groupBox1.Size = new System.Drawing.Size(192, 128);
            // 
            // groupBox2
            // 
            this.groupBox2.Size = new System.Drawing.Size(192, 128);
            // 
            // groupBoxColorScale
            // 
            this.groupBoxColorScale.Controls.Add(this.eecColorScheme);
            this.groupBoxColorScale.Controls.Add(this.necColorMax);
            this.groupBoxColorScale.Controls.Add(this.label6);
            this.groupBoxColorScale.Controls.Add(this.label7);
            this.groupBoxColorScale.Controls.Add(this.necColorMin);
            this.groupBoxColorScale.Controls.Add(this.label8);
            this.groupBoxColorScale.Controls.Add(this.colorLegend);
            this.groupBoxColorScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxColorScale.Location = new System.Drawing.Point(412, 8);
            this.groupBoxColorScale.Name = "groupBoxColorScale";
            this.groupBoxColorScale.Size = new System.Drawing.Size(192, 128);
            this.groupBoxColorScale.TabIndex = 14;
            this.groupBoxColorScale.TabStop = false;
            this.groupBoxColorScale.Text = "DPX Bitmap (Signal Density)";
            // 
            // eecColorScheme
            // 
            this.eecColorScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecColorScheme.Location = new System.Drawing.Point(64, 28);
            this.eecColorScheme.Name = "eecColorScheme";
            this.eecColorScheme.Size = new System.Drawing.Size(112, 22);
            this.eecColorScheme.TabIndex = 9;
            // 
            // necColorMax
            // 
            this.necColorMax.Location = new System.Drawing.Point(64, 60);
            this.necColorMax.Name = "necColorMax";
            this.necColorMax.Size = new System.Drawing.Size(72, 22);
            this.necColorMax.TabIndex = 11;
            this.necColorMax.TabStop = false;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(24, 60);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(32, 24);
            this.label6.TabIndex = 10;
            this.label6.Text = "Max:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(24, 93);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(32, 24);
            this.label7.TabIndex = 12;
            this.label7.Text = "Min:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necColorMin
            // 
            this.necColorMin.Location = new System.Drawing.Point(64, 94);
            this.necColorMin.Name = "necColorMin";
            this.necColorMin.Size = new System.Drawing.Size(72, 22);
            this.necColorMin.TabIndex = 13;
            this.necColorMin.TabStop = false;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(24, 27);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 24);
            this.label8.TabIndex = 8;
            this.label8.Text = "Color:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // colorLegend
            // 
            this.colorLegend.BackColor = System.Drawing.Color.Black;
            this.colorLegend.Location = new System.Drawing.Point(142, 60);
            this.colorLegend.Name = "colorLegend";
            this.colorLegend.Size = new System.Drawing.Size(34, 56);
            this.colorLegend.TabIndex = 14;
            // 
            // DPxScaleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxColorScale);
            this.Name = "DPxScaleControl";
            this.Controls.SetChildIndex(this.buttonResetScale, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBoxColorScale, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBoxColorScale.ResumeLayout(false);
            this.groupBoxColorScale.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.GroupBox groupBoxColorScale;
        private Zalrotor.RF.RSA.HI.IntensityColorControl eecColorScheme;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necColorMax;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necColorMin;
        private System.Windows.Forms.Label label8;
        private Zalrotor.RF.RSA.HI.ColorLegend colorLegend;
    }
}
