/*
 * A control panel for CCDF settings that hosts one trace-settings control. The parameter
 * constructor binds that control to the measurement's traces. It also keeps the parameters, so
 * that Restore Defaults acts on them through Defaultable.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Control panel for the CCDF measurement settings: the settings of its traces.
    /// </summary>
    public class CCDFControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel
    {
        private ICCDFParameters parameters;
        private CCDFTraceParametersControl ccdfTraceParametersControl1;

        /// <summary>
        ///  We need this default constructor to enable the designer.
        /// </summary>
        public CCDFControlPanel()
        {
            InitializeComponent();
        }

        public CCDFControlPanel(ICCDFParameters parameters)
        {
            InitializeComponent();
            this.parameters = parameters;
            // Set after InitializeComponent has created the control, which is null until then.
            this.ccdfTraceParametersControl1.Traces = parameters.Traces;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.ccdfTraceParametersControl1 = new CCDFTraceParametersControl();
            this.panelControlArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.ccdfTraceParametersControl1);
            // 
            // ccdfTraceParametersControl1
            // 
            this.ccdfTraceParametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ccdfTraceParametersControl1.Location = new System.Drawing.Point(0, 0);
            this.ccdfTraceParametersControl1.Name = "ccdfTraceParametersControl1";
            this.ccdfTraceParametersControl1.Size = new System.Drawing.Size(608, 141);
            this.ccdfTraceParametersControl1.TabIndex = 0;
            // 
            // CCDFControlPanel
            // 
            this.Name = "CCDFControlPanel";
            this.PanelName = "CCDF";
            this.panelControlArea.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Restore defaults acts on the measurement parameters; null with the designer constructor.
        /// </summary>
        protected override IDefaultable Defaultable
        {
            get { return this.parameters; }
        }
    }
}
