using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Display settings of the spectrogram: the graph settings of DisplayUserControl and the number
    /// of spectrum trace points.
    /// </summary>
    public class SpectrogramDisplayControl : DisplayUserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelTracePoints;
        private EnumControl<SpectrumTracePoints> tracePointsControl;

        public SpectrogramDisplayControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// The graph boxes follow the measurement's graph settings and the trace points selector its
        /// number of spectrum trace points.
        /// </summary>
        public ISpectrogramParameters Parameters
        {
            set
            {
                GraphParameters = value.Graph;
                tracePointsControl.Parameter = value.NumberSpectrumTracePoints;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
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
            this.labelTracePoints = new System.Windows.Forms.Label();
            this.tracePointsControl = new EnumControl<SpectrumTracePoints>();
            this.SuspendLayout();
            // 
            // labelTracePoints
            // 
            this.labelTracePoints.AutoSize = true;
            this.labelTracePoints.Location = new System.Drawing.Point(207, 23);
            this.labelTracePoints.Name = "labelTracePoints";
            this.labelTracePoints.Size = new System.Drawing.Size(78, 14);
            this.labelTracePoints.TabIndex = 7;
            this.labelTracePoints.Text = "Trace points:";
            // 
            // tracePointsControl
            // 
            this.tracePointsControl.AbbreviatedNames = false;
            this.tracePointsControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tracePointsControl.FormattingEnabled = true;
            this.tracePointsControl.Location = new System.Drawing.Point(316, 19);
            this.tracePointsControl.Name = "tracePointsControl";
            this.tracePointsControl.Size = new System.Drawing.Size(115, 22);
            this.tracePointsControl.TabIndex = 8;
            // 
            // SpectrogramDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelTracePoints);
            this.Controls.Add(this.tracePointsControl);
            this.Name = "SpectrogramDisplayControl";
            this.Controls.SetChildIndex(this.tracePointsControl, 0);
            this.Controls.SetChildIndex(this.labelTracePoints, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
