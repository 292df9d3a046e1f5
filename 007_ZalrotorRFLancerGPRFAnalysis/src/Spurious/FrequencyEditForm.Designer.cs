namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    partial class FrequencyEditForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.labelCarrier = new System.Windows.Forms.Label();
            this.labelFrequency = new System.Windows.Forms.Label();
            this.necCarrierFreq = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necChannelWidth = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelChannelWidth = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelErrorMessage = new System.Windows.Forms.Label();
            this.labelCarrierWarning = new System.Windows.Forms.Label();
            this.spuriousFrequencyGrid1 = new SpuriousFrequencyGrid();
            ((System.ComponentModel.ISupportInitialize)(this.spuriousFrequencyGrid1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(28, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 14);
            this.label1.TabIndex = 1;
            this.label1.Text = "Ranges";
            // 
            // labelCarrier
            // 
            this.labelCarrier.AutoSize = true;
            this.labelCarrier.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCarrier.Location = new System.Drawing.Point(440, 14);
            this.labelCarrier.Name = "labelCarrier";
            this.labelCarrier.Size = new System.Drawing.Size(47, 14);
            this.labelCarrier.TabIndex = 2;
            this.labelCarrier.Text = "Carrier";
            // 
            // labelFrequency
            // 
            this.labelFrequency.AutoSize = true;
            this.labelFrequency.Location = new System.Drawing.Point(440, 49);
            this.labelFrequency.Name = "labelFrequency";
            this.labelFrequency.Size = new System.Drawing.Size(68, 14);
            this.labelFrequency.TabIndex = 3;
            this.labelFrequency.Text = "Frequency:";
            // 
            // necCarrierFreq
            // 
            this.necCarrierFreq.Location = new System.Drawing.Point(511, 45);
            this.necCarrierFreq.Name = "necCarrierFreq";
            this.necCarrierFreq.Size = new System.Drawing.Size(116, 22);
            this.necCarrierFreq.TabIndex = 4;
            // 
            // necChannelWidth
            // 
            this.necChannelWidth.Location = new System.Drawing.Point(511, 83);
            this.necChannelWidth.Name = "necChannelWidth";
            this.necChannelWidth.Size = new System.Drawing.Size(116, 22);
            this.necChannelWidth.TabIndex = 5;
            // 
            // labelChannelWidth
            // 
            this.labelChannelWidth.AutoSize = true;
            this.labelChannelWidth.Location = new System.Drawing.Point(418, 87);
            this.labelChannelWidth.Name = "labelChannelWidth";
            this.labelChannelWidth.Size = new System.Drawing.Size(89, 14);
            this.labelChannelWidth.TabIndex = 6;
            this.labelChannelWidth.Text = "Channel width:";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(412, 205);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(99, 39);
            this.buttonOK.TabIndex = 8;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(540, 205);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(99, 39);
            this.buttonCancel.TabIndex = 9;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelErrorMessage
            // 
            this.labelErrorMessage.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.labelErrorMessage.Location = new System.Drawing.Point(423, 150);
            this.labelErrorMessage.Name = "labelErrorMessage";
            this.labelErrorMessage.Size = new System.Drawing.Size(215, 55);
            this.labelErrorMessage.TabIndex = 11;
            this.labelErrorMessage.Text = "There are frequency conflicts. Repair them, or click Cancel to discard changes";
            this.labelErrorMessage.Visible = false;
            // 
            // labelCarrierWarning
            // 
            this.labelCarrierWarning.Location = new System.Drawing.Point(436, 110);
            this.labelCarrierWarning.Name = "labelCarrierWarning";
            this.labelCarrierWarning.Size = new System.Drawing.Size(189, 38);
            this.labelCarrierWarning.TabIndex = 12;
            this.labelCarrierWarning.Text = "Frequency bands of carrier and ranges cannot overlap";
            // 
            // spuriousFrequencyGrid1
            // 
            this.spuriousFrequencyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.spuriousFrequencyGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.spuriousFrequencyGrid1.Location = new System.Drawing.Point(31, 40);
            this.spuriousFrequencyGrid1.Name = "spuriousFrequencyGrid1";
            this.spuriousFrequencyGrid1.RowHeadersWidth = 70;
            this.spuriousFrequencyGrid1.ShowEditingIcon = false;
            this.spuriousFrequencyGrid1.Size = new System.Drawing.Size(359, 200);
            this.spuriousFrequencyGrid1.TabIndex = 10;
            // 
            // FrequencyEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(660, 260);
            this.Controls.Add(this.labelCarrierWarning);
            this.Controls.Add(this.labelErrorMessage);
            this.Controls.Add(this.spuriousFrequencyGrid1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelChannelWidth);
            this.Controls.Add(this.necChannelWidth);
            this.Controls.Add(this.necCarrierFreq);
            this.Controls.Add(this.labelFrequency);
            this.Controls.Add(this.labelCarrier);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrequencyEditForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Edit Range and Carrier frequencies";
            ((System.ComponentModel.ISupportInitialize)(this.spuriousFrequencyGrid1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelCarrier;
        private System.Windows.Forms.Label labelFrequency;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necCarrierFreq;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necChannelWidth;
        private System.Windows.Forms.Label labelChannelWidth;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private SpuriousFrequencyGrid spuriousFrequencyGrid1;
        private System.Windows.Forms.Label labelErrorMessage;
        private System.Windows.Forms.Label labelCarrierWarning;
    }
}
