using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Summary description for PowerVerticalScaleControl.
    /// </summary>
    public class PowerVerticalScaleControl : ScaleControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        protected System.Windows.Forms.Button buttonResetScale;

        // vertical and horizontal reset scale parameters
        IBooleanParameter m_vertResetScale = null;
        IBooleanParameter m_horizResetScale = null;
        // power scaling parameters
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        INumericParameter m_topOfGraph = null;
        INumericParameter m_bottomOfGraph = null;
        INumericParameter m_vertScale = null;
        IBooleanParameter m_autoScale = null;
        IEnumParameter<AnalysisPowerUnits> m_units = null;

        public PowerVerticalScaleControl()
        {
            ///////////////////////////////////////////////////
            // This is a Microsoft Visual Studio call
            // ignore it at your discretion.
            InitializeComponent();
        }
        /// <summary>
        /// This method supplies the reset scale parameter
        /// </summary>
        public IBooleanParameter VerticalResetScaleParameter
        {
            set { m_vertResetScale = value; }
        }

        /// <summary>
        /// This method supplies the horizontal reset scale parameter
        /// </summary>
        public IBooleanParameter HorizontalResetScaleParameter
        {
            set
            {
                m_horizResetScale = value;
            }
        }

        /// <summary>
        /// This method supplies the power vertical scaling parameters.
        /// </summary>
        /// <param name="topOfGraph">top of graph parameter.</param>
        /// <param name="bottomOfGraph">bottom of graph parameter.</param>
        /// <param name="vertScale">Vertiacal scale parameter.</param>
        /// <param name="autoScale">Determines if the scaling is automatic or user-specified</param>
        /// <param name="powerUnits">The power units parameter.</param>
        public void SetPowerVerticalScaling(INumericParameter topOfGraph, INumericParameter bottomOfGraph,
            INumericParameter vertScale, IBooleanParameter autoScale, IEnumParameter<AnalysisPowerUnits> powerUnits)
        {
            m_topOfGraph = topOfGraph;
            m_bottomOfGraph = bottomOfGraph;
            m_vertScale = vertScale;
            m_autoScale = autoScale;
            m_units = powerUnits;
            // The final true appears to request an immediate callback, so the vertical binding is
            // chosen at once from the current units.
            m_notifyHelper.Add(m_units, OnPowerUnitsChanged, true);
            m_notifyHelper.Initialize();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
                // Drops the power units subscription so a disposed control no longer rebinds its
                // fields.
                m_notifyHelper.Dispose();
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
            this.buttonResetScale = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Name = "groupBox1";
            // 
            // groupBox2
            // 
            this.groupBox2.Location = new System.Drawing.Point(16, 8);
            this.groupBox2.Name = "groupBox2";
            // 
            // buttonVertAutoScale
            // 
            this.buttonVertAutoScale.Name = "buttonVertAutoScale";
            // 
            // necVertScale
            // 
            this.necVertScale.Name = "necVertScale";
            // 
            // necVertOffset
            // 
            this.necVertOffset.Name = "necVertOffset";
            // 
            // necHorizOffset
            // 
            this.necHorizOffset.Name = "necHorizOffset";
            // 
            // necHorizScale
            // 
            this.necHorizScale.Name = "necHorizScale";
            // 
            // labelVertScale
            // 
            this.labelVertScale.Name = "labelVertScale";
            // 
            // labelVertOffset
            // 
            this.labelVertOffset.Name = "labelVertOffset";
            // 
            // labelHorizScale
            // 
            this.labelHorizScale.Name = "labelHorizScale";
            // 
            // labelHorizOffset
            // 
            this.labelHorizOffset.Name = "labelHorizOffset";
            // 
            // buttonResetHorizScale
            // 
            this.buttonResetHorizScale.Name = "buttonResetHorizScale";
            // 
            // buttonResetScale
            // 
            this.buttonResetScale.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonResetScale.Location = new System.Drawing.Point(256, 64);
            this.buttonResetScale.Name = "buttonResetScale";
            this.buttonResetScale.Size = new System.Drawing.Size(88, 32);
            this.buttonResetScale.TabIndex = 13;
            this.buttonResetScale.Text = "Reset Scale";
            this.buttonResetScale.Click += new System.EventHandler(this.buttonResetScale_Click);
            // 
            // PowerVerticalScaleControl
            // 
            this.Controls.Add(this.buttonResetScale);
            this.Name = "PowerVerticalScaleControl";
            this.Size = new System.Drawing.Size(616, 144);
            this.Controls.SetChildIndex(this.buttonResetScale, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.ResumeLayout(false);

        }
        #endregion
        
        /// <summary>
        /// Reset the scale for both the vertical and horizontal axes
        /// </summary>
        private void buttonResetScale_Click(object sender, System.EventArgs e)
        {
            // Each axis resets only if its parameter was supplied, so a control bound for one axis
            // alone works.
            if (m_vertResetScale != null)
                m_vertResetScale.Value = true;
            if (m_horizResetScale != null)
                m_horizResetScale.Value = true;
        }

        /// <summary>
        /// Callback that indicates the power units have changed
        /// </summary>
        private void OnPowerUnitsChanged(object sender, EventArgs e)
        {
            // In log units the position field binds to the top of graph, otherwise to the bottom;
            // scale and autoscale stay the same in both cases.
            if( LogMode )
                SetVerticalParamters(m_topOfGraph, m_vertScale, m_autoScale);
            else
                SetVerticalParamters(m_bottomOfGraph, m_vertScale, m_autoScale);
        }

        /// <summary>
        /// Determines if the current power units are log (dBx)
        /// </summary>
        private bool LogMode
        {
            // Depends on SetPowerVerticalScaling having supplied m_units.
            get { return PowerUnitsFormatHelper.LogScale(m_units.Value); }
        }
    }
}
