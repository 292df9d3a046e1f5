namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    partial class RangesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelCarrier2 = new System.Windows.Forms.Label();
            this.labelCarrier3 = new System.Windows.Forms.Label();
            this.labelCarrier1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelCarrierFreq = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.labelCarrierBW = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.spuriousRangesGrid1 = new Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.SpuriousRangesGrid();
            ((System.ComponentModel.ISupportInitialize)(this.spuriousRangesGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCarrier2
            // 
            this.labelCarrier2.AutoSize = true;
            this.labelCarrier2.Location = new System.Drawing.Point(90, 385);
            this.labelCarrier2.Name = "labelCarrier2";
            this.labelCarrier2.Size = new System.Drawing.Size(68, 14);
            this.labelCarrier2.TabIndex = 1;
            this.labelCarrier2.Text = "Frequency:";
            // 
            // labelCarrier3
            // 
            this.labelCarrier3.AutoSize = true;
            this.labelCarrier3.Location = new System.Drawing.Point(287, 385);
            this.labelCarrier3.Name = "labelCarrier3";
            this.labelCarrier3.Size = new System.Drawing.Size(95, 14);
            this.labelCarrier3.TabIndex = 2;
            this.labelCarrier3.Text = "Integration BW:";
            // 
            // labelCarrier1
            // 
            this.labelCarrier1.AutoSize = true;
            this.labelCarrier1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCarrier1.Location = new System.Drawing.Point(28, 385);
            this.labelCarrier1.Name = "labelCarrier1";
            this.labelCarrier1.Size = new System.Drawing.Size(51, 14);
            this.labelCarrier1.TabIndex = 3;
            this.labelCarrier1.Text = "Carrier:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(28, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 14);
            this.label2.TabIndex = 4;
            this.label2.Text = "Ranges:";
            // 
            // labelCarrierFreq
            // 
            this.labelCarrierFreq.AutoSize = true;
            this.labelCarrierFreq.Location = new System.Drawing.Point(163, 385);
            this.labelCarrierFreq.Name = "labelCarrierFreq";
            this.labelCarrierFreq.Size = new System.Drawing.Size(0, 14);
            this.labelCarrierFreq.TabIndex = 5;
            // 
            // labelCarrierBW
            // 
            this.labelCarrierBW.AutoSize = true;
            this.labelCarrierBW.Location = new System.Drawing.Point(385, 385);
            this.labelCarrierBW.Name = "labelCarrierBW";
            this.labelCarrierBW.Size = new System.Drawing.Size(0, 14);
            this.labelCarrierBW.TabIndex = 6;
            // 
            // spuriousRangesGrid1
            // 
            this.spuriousRangesGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.spuriousRangesGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.spuriousRangesGrid1.Location = new System.Drawing.Point(12, 37);
            this.spuriousRangesGrid1.Name = "spuriousRangesGrid1";
            this.spuriousRangesGrid1.ReadOnly = true;
            this.spuriousRangesGrid1.Size = new System.Drawing.Size(777, 327);
            this.spuriousRangesGrid1.TabIndex = 0;
            // 
            // RangesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(801, 420);
            this.Controls.Add(this.labelCarrierBW);
            this.Controls.Add(this.labelCarrierFreq);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelCarrier1);
            this.Controls.Add(this.labelCarrier3);
            this.Controls.Add(this.labelCarrier2);
            this.Controls.Add(this.spuriousRangesGrid1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "RangesForm";
            this.Text = "Range Table";
            ((System.ComponentModel.ISupportInitialize)(this.spuriousRangesGrid1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private SpuriousRangesGrid spuriousRangesGrid1;
        private System.Windows.Forms.Label labelCarrier2;
        private System.Windows.Forms.Label labelCarrier3;
        private System.Windows.Forms.Label labelCarrier1;
        private System.Windows.Forms.Label label2;
        private Zalrotor.RF.RSA.HI.ParameterLabel labelCarrierFreq;
        private Zalrotor.RF.RSA.HI.ParameterLabel labelCarrierBW;
    }
}
