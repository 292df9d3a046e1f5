using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public partial class ModulationControl
    {
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.helper.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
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
            this.label3 = new System.Windows.Forms.Label();
            this.referenceFilterControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPFilterTypeControl();
            this.label2 = new System.Windows.Forms.Label();
            this.measurementFilterControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPFilterTypeControl();
            this.tecSymbolRate = new Zalrotor.RF.RSA.HI.UnstackedTEC();
            this.modulationTypeControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPModulationTypeControl();
            this.label1 = new System.Windows.Forms.Label();
            this.necRefFilterParam = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(336, 64);
            this.label3.Name = "label3";
            this.label3.TabIndex = 5;
            this.label3.Text = "Reference Filter:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // referenceFilterControl
            // 
            this.referenceFilterControl.Location = new System.Drawing.Point(440, 64);
            this.referenceFilterControl.Name = "referenceFilterControl";
            this.referenceFilterControl.Size = new System.Drawing.Size(136, 22);
            this.referenceFilterControl.TabIndex = 6;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(312, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 23);
            this.label2.TabIndex = 3;
            this.label2.Text = "Measurement Filter:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // measurementFilterControl
            // 
            this.measurementFilterControl.Location = new System.Drawing.Point(440, 16);
            this.measurementFilterControl.Name = "measurementFilterControl";
            this.measurementFilterControl.Size = new System.Drawing.Size(136, 22);
            this.measurementFilterControl.TabIndex = 4;
            // 
            // tecSymbolRate
            // 
            this.tecSymbolRate.KnobIcon = false;
            this.tecSymbolRate.LabelText = "Symbol Rate:";
            this.tecSymbolRate.Location = new System.Drawing.Point(56, 64);
            this.tecSymbolRate.Name = "tecSymbolRate";
            this.tecSymbolRate.Size = new System.Drawing.Size(208, 19);
            this.tecSymbolRate.TabIndex = 2;
            this.tecSymbolRate.TabStop = false;
            this.tecSymbolRate.TextBoxVisible = true;
            // 
            // modulationTypeControl
            // 
            this.modulationTypeControl.Location = new System.Drawing.Point(136, 16);
            this.modulationTypeControl.Name = "modulationTypeControl";
            this.modulationTypeControl.Size = new System.Drawing.Size(128, 22);
            this.modulationTypeControl.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(32, 16);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Modulation type:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // necRefFilterParam
            // 
            this.necRefFilterParam.Location = new System.Drawing.Point(440, 110);
            this.necRefFilterParam.Name = "necRefFilterParam";
            this.necRefFilterParam.Size = new System.Drawing.Size(72, 22);
            this.necRefFilterParam.TabIndex = 8;
            this.necRefFilterParam.TabStop = false;
            this.necRefFilterParam.Text = "";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(336, 110);
            this.label4.Name = "label4";
            this.label4.TabIndex = 7;
            this.label4.Text = "Filter Parameter:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ModulationControl
            // 
            this.Controls.Add(this.label4);
            this.Controls.Add(this.necRefFilterParam);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.referenceFilterControl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.measurementFilterControl);
            this.Controls.Add(this.tecSymbolRate);
            this.Controls.Add(this.modulationTypeControl);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ModulationControl";
            this.Size = new System.Drawing.Size(608, 152);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label label3;
        private GPFilterTypeControl referenceFilterControl;
        private System.Windows.Forms.Label label2;
        private GPFilterTypeControl measurementFilterControl;
        private UnstackedTEC tecSymbolRate;
        private GPModulationTypeControl modulationTypeControl;
        private System.Windows.Forms.Label label1;
        private NumericEntryControl necRefFilterParam;
        private System.Windows.Forms.Label label4;

    }
}
