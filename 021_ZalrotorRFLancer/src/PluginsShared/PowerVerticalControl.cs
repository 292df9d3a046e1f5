/*
 * A WinForms control with a top-of-graph entry and two alternative bottom layouts that share one
 * screen area. The log layout shows dB/div plus a read-only bottom-of-graph label. The linear
 * layout shows the bottom of graph as an editable offset entry. SetParameters binds all four
 * widgets and subscribes to the power-units parameter. OnPowerUnitsChanged then shows one layout
 * and hides the other. SetParameters may be called again, and each call replaces the previous
 * subscription.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Vertical (power) axis entries shown beside a plot: the top of graph above, and below
    /// either dB/div with the bottom of graph as a label (log power units) or the bottom of graph
    /// as an entry (linear power units).
    /// </summary>
    public class PowerVerticalControl : UserControl
    {
        protected LeftStackedTEC tecTOG;
        protected LeftStackedTEC tecDBPerDiv;
        protected ParameterLabel labelLogBOG;
        protected LeftStackedTEC tecLinOffset;

        private IEnumParameter<AnalysisPowerUnits> m_powerUnits;
        /// <summary>
        /// When true, the log layout is kept whatever the power units are.
        /// </summary>
        private bool m_logLayoutOnly;
        /// <summary>
        /// Holds the power-units subscription; it is emptied on every SetParameters call and
        /// disposed with the control.
        /// </summary>
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public PowerVerticalControl()
        {
            InitializeComponent();
        }

        public void SetParameters(INumericParameter topOfGraph, INumericParameter bottomOfGraph,
                                  INumericParameter dBPerDiv, IEnumParameter<AnalysisPowerUnits> powerUnits)
        {
            SetParameters(topOfGraph, bottomOfGraph, dBPerDiv, powerUnits, false);
        }

        /// <summary>
        /// With logLayoutOnly the log layout (dB/div, bottom of graph as a label) is kept in any
        /// power units.
        /// </summary>
        public void SetParameters(INumericParameter topOfGraph, INumericParameter bottomOfGraph,
                                  INumericParameter dBPerDiv, IEnumParameter<AnalysisPowerUnits> powerUnits, bool logLayoutOnly)
        {
            tecTOG.Parameter = topOfGraph;
            tecDBPerDiv.Parameter = dBPerDiv;
            labelLogBOG.Parameter = bottomOfGraph;
            // The same bottom-of-graph parameter feeds both the log label and the linear entry;
            // only the visible one is seen.
            tecLinOffset.Parameter = bottomOfGraph;

            m_powerUnits = powerUnits;
            m_logLayoutOnly = logLayoutOnly;

            // Drops the handler on any earlier power-units parameter, so a rebind never leaves two
            // parameters driving the layout.
            m_helper.RemoveAll();
            if (m_powerUnits != null)
            {
                m_helper.Add(m_powerUnits, new EventHandler(OnPowerUnitsChanged), true);
                m_helper.Initialize();
            }
            else
            {
                // With no power-units parameter nothing will notify, so the layout is chosen once
                // here, and it is always the log layout.
                OnPowerUnitsChanged(null, EventArgs.Empty);
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                m_helper.Dispose();
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// The units that choose the layout; a view whose plot shows other units overrides it.
        /// Read only while power units are set.
        /// </summary>
        protected virtual AnalysisPowerUnits CurrentPowerUnits
        {
            // Throws if no power-units parameter is bound; OnPowerUnitsChanged checks for null
            // before it reads this.
            get { return m_powerUnits.Value; }
        }

        private void OnPowerUnitsChanged(object sender, EventArgs e)
        {
            // The null test comes before CurrentPowerUnits, so the property is never read without
            // units. Example: logLayoutOnly false and linear units give LogScale false, so logMode
            // is false and only the offset entry is shown.
            bool logMode = m_logLayoutOnly || m_powerUnits == null || PowerUnitsFormatHelper.LogScale(CurrentPowerUnits);

            tecDBPerDiv.Visible = logMode;
            labelLogBOG.Visible = logMode;
            tecLinOffset.Visible = !logMode;
        }

        /// <summary>
        /// tecLinOffset starts hidden and lies over the label area near the bottom, so before
        /// SetParameters the control shows the log layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.tecTOG = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.tecDBPerDiv = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.labelLogBOG = new Zalrotor.RF.RSA.HI.ParameterLabel();
            this.tecLinOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.SuspendLayout();
            // 
            // tecTOG
            // 
            this.tecTOG.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tecTOG.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecTOG.KnobIcon = true;
            this.tecTOG.LabelText = "Ref:";
            this.tecTOG.Location = new System.Drawing.Point(0, 0);
            this.tecTOG.Name = "tecTOG";
            this.tecTOG.Size = new System.Drawing.Size(72, 38);
            this.tecTOG.TabIndex = 0;
            this.tecTOG.TextBoxVisible = false;
            // 
            // tecDBPerDiv
            // 
            this.tecDBPerDiv.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tecDBPerDiv.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecDBPerDiv.KnobIcon = true;
            this.tecDBPerDiv.LabelText = "dB/div:";
            this.tecDBPerDiv.Location = new System.Drawing.Point(0, 204);
            this.tecDBPerDiv.Name = "tecDBPerDiv";
            this.tecDBPerDiv.Size = new System.Drawing.Size(72, 38);
            this.tecDBPerDiv.TabIndex = 1;
            this.tecDBPerDiv.TextBoxVisible = false;
            // 
            // labelLogBOG
            // 
            this.labelLogBOG.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLogBOG.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labelLogBOG.Location = new System.Drawing.Point(0, 280);
            this.labelLogBOG.Name = "labelLogBOG";
            this.labelLogBOG.Size = new System.Drawing.Size(72, 20);
            this.labelLogBOG.TabIndex = 2;
            // 
            // tecLinOffset
            // 
            this.tecLinOffset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.tecLinOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecLinOffset.KnobIcon = true;
            this.tecLinOffset.LabelText = "Offset:";
            this.tecLinOffset.Location = new System.Drawing.Point(0, 262);
            this.tecLinOffset.Name = "tecLinOffset";
            this.tecLinOffset.Size = new System.Drawing.Size(72, 38);
            this.tecLinOffset.TabIndex = 3;
            this.tecLinOffset.TextBoxVisible = false;
            this.tecLinOffset.Visible = false;
            // 
            // PowerVerticalControl
            // 
            this.Controls.Add(this.tecTOG);
            this.Controls.Add(this.tecDBPerDiv);
            this.Controls.Add(this.labelLogBOG);
            this.Controls.Add(this.tecLinOffset);
            this.Name = "PowerVerticalControl";
            this.Size = new System.Drawing.Size(72, 300);
            this.ResumeLayout(false);
        }
    }
}
