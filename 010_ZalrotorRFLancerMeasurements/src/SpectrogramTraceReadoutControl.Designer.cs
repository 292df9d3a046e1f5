namespace Zalrotor.RF.Lancer.Measurements {
    partial class SpectrogramTraceReadoutControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                ((Zalrotor.RF.RSA.Shared.RemotableObject)(helper)).Dispose();
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.labelOverlap = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelOverlap
            // 
            this.labelOverlap.Location = new System.Drawing.Point(0, 5);
            this.labelOverlap.Name = "labelOverlap";
            this.labelOverlap.Size = new System.Drawing.Size(120, 16);
            this.labelOverlap.TabIndex = 5;
            this.labelOverlap.Text = "Overlap:";
            // 
            // SpectrogramTraceReadoutControl
            // 
            this.Controls.Add(this.labelOverlap);
            this.Name = "SpectrogramTraceReadoutControl";
            this.Controls.SetChildIndex(this.labelOverlap, 0);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelOverlap;

    }
}
