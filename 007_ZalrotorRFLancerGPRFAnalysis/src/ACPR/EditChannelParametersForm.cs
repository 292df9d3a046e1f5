/*
 * A dialog for one adjacent channel pair. The constructor titles the window with the pair's name
 * and binds two numeric entry controls to its frequency offset and bandwidth. The close button
 * returns OK and is also the accept button, so pressing Enter dismisses the dialog too.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Dialog that edits one adjacent channel pair: its offset from the main channels and its
    /// bandwidth. The entry controls are bound to the channel's parameters, so every edit takes
    /// effect at once; the dialog only closes.
    /// </summary>
    public class EditChannelParametersForm : Form
    {
        private Label labelOffset;
        private Label labelBandwidth;
        private NumericEntryControl necOffset;
        private NumericEntryControl necBandwidth;
        private Button buttonClose;

        private System.ComponentModel.IContainer components = null;

        public EditChannelParametersForm(IACPRChannelParameters channelParameters)
        {
            InitializeComponent();

            Text = "Adjacent Pair " + channelParameters.Name;
            // Binding has to follow InitializeComponent, because that method creates the entry
            // controls; before it runs they are null.
            necOffset.Parameter = channelParameters.FrequencyOffset;
            necBandwidth.Parameter = channelParameters.Bandwidth;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelOffset = new System.Windows.Forms.Label();
            this.labelBandwidth = new System.Windows.Forms.Label();
            this.necOffset = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necBandwidth = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelOffset
            // 
            this.labelOffset.AutoSize = true;
            this.labelOffset.Location = new System.Drawing.Point(12, 15);
            this.labelOffset.Name = "labelOffset";
            this.labelOffset.Text = "Offset:";
            // 
            // necOffset
            // 
            this.necOffset.Location = new System.Drawing.Point(100, 12);
            this.necOffset.Name = "necOffset";
            this.necOffset.Size = new System.Drawing.Size(100, 22);
            this.necOffset.TabIndex = 0;
            // 
            // labelBandwidth
            // 
            this.labelBandwidth.AutoSize = true;
            this.labelBandwidth.Location = new System.Drawing.Point(12, 47);
            this.labelBandwidth.Name = "labelBandwidth";
            this.labelBandwidth.Text = "Bandwidth:";
            // 
            // necBandwidth
            // 
            this.necBandwidth.Location = new System.Drawing.Point(100, 44);
            this.necBandwidth.Name = "necBandwidth";
            this.necBandwidth.Size = new System.Drawing.Size(100, 22);
            this.necBandwidth.TabIndex = 1;
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(125, 80);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 25);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Close";
            // 
            // EditChannelParametersForm
            // 
            this.AcceptButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(214, 117);
            this.Controls.Add(this.labelOffset);
            this.Controls.Add(this.necOffset);
            this.Controls.Add(this.labelBandwidth);
            this.Controls.Add(this.necBandwidth);
            this.Controls.Add(this.buttonClose);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditChannelParametersForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
