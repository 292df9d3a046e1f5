/*
 * Pairs a check box bound to a boolean parameter with a numeric entry bound to a value parameter,
 * and keeps the entry enabled only while the boolean is true. SetParameters binds both and
 * subscribes to the boolean's changes through the helper, which is disposed with the control.
 * Layout keeps the entry at its own width against the right edge and gives the check box the rest.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A check box that switches a setting on and off (its text is the label) followed by the
    /// entry box for the setting's value; the entry is enabled only while the box is checked.
    /// </summary>
    public class CheckedNumericEntryControl : UserControl
    {
        private ParameterCheckBox checkBox;
        private NumericEntryControl nec;

        private IBooleanParameter m_enable;
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public CheckedNumericEntryControl()
        {
            InitializeComponent();
        }

        [
        Category("Appearance"),
        Description("The text of the check box")
        ]
        public string LabelText
        {
            get { return checkBox.Text; }
            set { checkBox.Text = value; }
        }

        [
        Category("Appearance"),
        Description("The width of the entry box, which sits at the right edge")
        ]
        public int TextBoxWidth
        {
            get { return nec.Width; }
            set
            {
                nec.Width = value;
                // Repositions at once so the entry stays against the right edge at its new width.
                PositionControls();
            }
        }

        /// <summary>
        /// value is the setting entered in the box; enable is the switch the check box shows.
        /// </summary>
        public void SetParameters(INumericParameter value, IBooleanParameter enable)
        {
            nec.Parameter = value;
            checkBox.Parameter = enable;

            m_enable = enable;
            // Drops the subscription to any earlier boolean, so repeated calls leave a single
            // handler.
            m_helper.RemoveAll();
            // With a null enable, the entry keeps whatever Enabled state it had.
            if (m_enable != null)
            {
                m_helper.Add(m_enable, new EventHandler(OnEnableChanged), true);
                m_helper.Initialize();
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

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Runs after every layout, so resizing the control keeps the entry at the right edge.
            PositionControls();
        }

        private void OnEnableChanged(object sender, EventArgs e)
        {
            if (m_enable != null)
            {
                nec.Enabled = m_enable.Value;
            }
        }

        private void PositionControls()
        {
            // A control 155 wide with a 96-wide entry puts the entry at 59 and makes the check box
            // 59 wide; if the control is narrower than the entry, the entry starts at 0 and the
            // check box gets no width.
            nec.Left = Math.Max(0, this.Width - nec.Width);
            checkBox.Width = nec.Left;
        }

        private void InitializeComponent()
        {
            this.checkBox = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.nec = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            this.checkBox.Location = new System.Drawing.Point(0, 0);
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size(59, 22);
            this.checkBox.TabIndex = 0;
            this.checkBox.Text = "VBW:";
            // 
            // nec
            // 
            this.nec.Location = new System.Drawing.Point(59, 0);
            this.nec.Name = "nec";
            this.nec.Size = new System.Drawing.Size(96, 22);
            this.nec.TabIndex = 1;
            // 
            // CheckedNumericEntryControl
            // 
            this.Controls.Add(this.checkBox);
            this.Controls.Add(this.nec);
            this.Name = "CheckedNumericEntryControl";
            this.Size = new System.Drawing.Size(155, 22);
            this.ResumeLayout(false);
        }
    }
}
