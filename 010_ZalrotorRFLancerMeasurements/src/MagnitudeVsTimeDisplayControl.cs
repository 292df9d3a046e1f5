/*
 * Lays out a decimatable magnitude-versus-time display panel: it repositions the inherited
 * trace-point, label and decimation controls and adds a power trigger level check box. The
 * Parameters setter passes the graph, maximum trace points and decimation factor from one
 * parameter object to the inherited properties.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System.Drawing;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.HI;

    public class MagnitudeVsTimeDisplayControl : DecimatableDisplayUserControl
    {
        #region Constructor

        public MagnitudeVsTimeDisplayControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Overridden base methods

        /// <summary>
        /// Disposes the designer container only on an explicit Dispose, not from a finalizer, then
        /// lets the base class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor.The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.pcbShowTriggerLevel = new ParameterCheckBox();
            this.SuspendLayout();
            // 
            // MaxTracePointsControl
            // 
            this.maxTracePointsControl1.Location = new Point(313, 21);
            this.maxTracePointsControl1.Size = new Size(115, 22);
            // 
            // label1
            // 
            this.label1.Location = new Point(204, 24);
            // 
            // labelDecimating
            // 
            this.labelDecimating.Location = new Point(434, 24);
            // 
            // pcbShowTriggerLevel
            // 
            this.pcbShowTriggerLevel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbShowTriggerLevel.Location = new System.Drawing.Point(207, 101);
            this.pcbShowTriggerLevel.Name = "pcbShowTriggerLevel";
            this.pcbShowTriggerLevel.Size = new System.Drawing.Size(208, 24);
            this.pcbShowTriggerLevel.TabIndex = 4;
            this.pcbShowTriggerLevel.Text = "Show Power Trigger level";
            // 
            // MagnitudeVsTimeDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.Controls.Add(this.pcbShowTriggerLevel);
            this.Name = "MagnitudeVsTimeDisplayControl";
            this.Controls.SetChildIndex(this.maxTracePointsControl1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelDecimating, 0);
            this.Controls.SetChildIndex(this.pcbShowTriggerLevel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion



        #region Public Methods

        /// <summary>
        /// Write-only; a null value throws when Graph is first read.
        /// </summary>
        public IMagnitudeVsTimeParameters Parameters
        {
            set
            {
                this.GraphParameters = value.Graph;
                this.MaxTraceParameter = value.MaximumTracePoints;
                this.DecimationFactorParameter = value.DecimationFactor;
            }
        }

        #endregion
        #region Data Members

        private ParameterCheckBox pcbShowTriggerLevel;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
