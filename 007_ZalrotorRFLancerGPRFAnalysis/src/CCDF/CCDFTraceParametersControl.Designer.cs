namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    partial class CCDFTraceParametersControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                m_notifyHelper.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Name = "buttonBrowse";
            // 
            // textBoxSavedTrace
            // 
            this.textBoxSavedTrace.Name = "textBoxSavedTrace";
            // 
            // eecDetection
            // 
            this.eecDetection.Name = "eecDetection";
            this.eecDetection.Visible = false;
            // 
            // buttonSaveTrace
            // 
            this.buttonSaveTrace.Name = "buttonSaveTrace";
            // 
            // eecProcessing
            // 
            this.eecProcessing.Name = "eecProcessing";
            this.eecProcessing.Visible = false;
            // 
            // checkBoxSavedTrace
            // 
            this.checkBoxSavedTrace.Name = "checkBoxSavedTrace";
            // 
            // necFunctionParameter
            // 
            this.necFunctionParameter.Name = "necFunctionParameter";
            this.necFunctionParameter.Visible = false;
            // 
            // labelFunctionParameter
            // 
            this.labelFunctionParameter.Location = new System.Drawing.Point(216, 92);
            this.labelFunctionParameter.Name = "labelFunctionParameter";
            this.labelFunctionParameter.Visible = false;
            // 
            // pcbFreezeTrace
            // 
            this.pcbFreezeTrace.Name = "pcbFreezeTrace";
            // 
            // pcbEnableTrace
            // 
            this.pcbEnableTrace.Name = "pcbEnableTrace";
            // 
            // labelFunction
            // 
            this.labelFunction.Name = "labelFunction";
            this.labelFunction.Visible = false;
            // 
            // labelDetection
            // 
            this.labelDetection.Name = "labelDetection";
            this.labelDetection.Visible = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Trace:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxSelectedTrace
            // 
            this.comboBoxSelectedTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectedTrace.Items.AddRange(new object[] {
            "Trace 1",
            "Trace 2",
            "Gaussian"});
            this.comboBoxSelectedTrace.Location = new System.Drawing.Point(88, 16);
            this.comboBoxSelectedTrace.Name = "comboBoxSelectedTrace";
            this.comboBoxSelectedTrace.Size = new System.Drawing.Size(96, 22);
            this.comboBoxSelectedTrace.TabIndex = 1;
            this.comboBoxSelectedTrace.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);
            // 
            // CCDFTraceParametersControl
            // 
            this.Controls.Add(this.comboBoxSelectedTrace);
            this.Controls.Add(this.label1);
            this.Name = "CCDFTraceParametersControl";
            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
    }
}
