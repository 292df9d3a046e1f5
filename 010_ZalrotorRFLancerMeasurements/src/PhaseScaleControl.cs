/*
 * Extends the inherited scale panel with a Y-axis wrap selector and a Y reference entry, both
 * placed in the inherited groupBox2. Assigning PhaseParameters passes its axis behaviour and
 * reference to those two child controls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class PhaseScaleControl : ScaleControl
    {
        private Label label1;
        private LeftStackedTEC tecReference;
        private PhaseWrapControl phaseWrapControl1;

        private Container components = null;

        public PhaseScaleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. A null value throws NullReferenceException, because its members are read
        /// with no check.
        /// </summary>
        public IPhaseVsTimeParameters PhaseParameters
        {
            set
            {
                phaseWrapControl1.Parameter = value.YAxisBehaviour;
                tecReference.Parameter = value.PhaseReference;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each SetChildIndex call moves a control to index 0, so phaseWrapControl1 ends up
        /// frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tecReference = new LeftStackedTEC();
            this.phaseWrapControl1 = new PhaseWrapControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(400, 8);
            this.groupBox1.Size = new System.Drawing.Size(192, 128);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.phaseWrapControl1);
            this.groupBox2.Controls.Add(this.tecReference);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new System.Drawing.Point(16, 8);
            this.groupBox2.Size = new System.Drawing.Size(365, 128);
            this.groupBox2.Controls.SetChildIndex(this.labelVertOffset, 0);
            this.groupBox2.Controls.SetChildIndex(this.labelVertScale, 0);
            this.groupBox2.Controls.SetChildIndex(this.necVertOffset, 0);
            this.groupBox2.Controls.SetChildIndex(this.buttonVertAutoScale, 0);
            this.groupBox2.Controls.SetChildIndex(this.necVertScale, 0);
            this.groupBox2.Controls.SetChildIndex(this.label1, 0);
            this.groupBox2.Controls.SetChildIndex(this.tecReference, 0);
            this.groupBox2.Controls.SetChildIndex(this.phaseWrapControl1, 0);
            // 
            // buttonVertAutoScale
            // 
            this.buttonVertAutoScale.Location = new System.Drawing.Point(80, 96);
            // 
            // necVertScale
            // 
            this.necVertScale.Location = new System.Drawing.Point(80, 24);
            // 
            // necVertOffset
            // 
            this.necVertOffset.Location = new System.Drawing.Point(80, 60);
            // 
            // necHorizOffset
            // 
            this.necHorizOffset.Location = new System.Drawing.Point(80, 60);
            // 
            // necHorizScale
            // 
            this.necHorizScale.Location = new System.Drawing.Point(80, 24);
            // 
            // labelVertScale
            // 
            this.labelVertScale.Location = new System.Drawing.Point(8, 24);
            // 
            // labelVertOffset
            // 
            this.labelVertOffset.Location = new System.Drawing.Point(8, 59);
            // 
            // labelHorizScale
            // 
            this.labelHorizScale.Location = new System.Drawing.Point(8, 24);
            // 
            // labelHorizOffset
            // 
            this.labelHorizOffset.Location = new System.Drawing.Point(8, 59);
            // 
            // buttonResetHorizScale
            // 
            this.buttonResetHorizScale.Location = new System.Drawing.Point(80, 96);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(186, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 24);
            this.label1.TabIndex = 12;
            this.label1.Text = "Y axis:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // tecReference
            // 
            this.tecReference.KnobIcon = false;
            this.tecReference.LabelText = "Y Reference:";
            this.tecReference.Location = new System.Drawing.Point(186, 64);
            this.tecReference.Name = "tecReference";
            this.tecReference.Size = new System.Drawing.Size(163, 38);
            this.tecReference.TabIndex = 14;
            this.tecReference.TabStop = false;
            this.tecReference.TextBoxVisible = true;
            // 
            // phaseWrapControl1
            // 
            this.phaseWrapControl1.AbbreviatedNames = false;
            this.phaseWrapControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.phaseWrapControl1.Location = new System.Drawing.Point(186, 40);
            this.phaseWrapControl1.Name = "phaseWrapControl1";
            this.phaseWrapControl1.Size = new System.Drawing.Size(163, 22);
            this.phaseWrapControl1.TabIndex = 13;
            // 
            // PhaseScaleControl
            // 
            this.Name = "PhaseScaleControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

    }
}
