using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A stacked touch entry whose knob icon place holds a check box: the box switches the setting
    /// on and off, and the entry is enabled only while it is checked.
    /// </summary>
    public class CheckedTouchEntryControl : LeftStackedTEC
    {
        private ParameterCheckBox checkBox;

        private IBooleanParameter m_enable;
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        public CheckedTouchEntryControl()
        {
            this.checkBox = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = labelKnobIcon.Size;
            this.checkBox.TabIndex = 0;
            this.Controls.Add(this.checkBox);

            // The label keeps the place after the icon, where the check box now stands.
            KnobIcon = true;
        }

        /// <summary>
        /// The check box always stands in the knob icon's place.
        /// </summary>
        public override bool KnobIcon
        {
            get { return base.KnobIcon; }
            set
            {
                base.KnobIcon = true;
                labelKnobIcon.Visible = false;
                if (checkBox != null)
                {
                    checkBox.Location = labelKnobIcon.Location;
                }
            }
        }

        /// <summary>
        /// value is the setting entered; enable is the switch the check box shows.
        /// </summary>
        public void SetParameters(INumericParameter value, IBooleanParameter enable)
        {
            Parameter = value;
            checkBox.Parameter = enable;

            m_enable = enable;
            m_helper.RemoveAll();
            if (m_enable != null)
            {
                m_helper.Add(m_enable, new EventHandler(OnEnableChanged), true);
                m_helper.Initialize();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_helper.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnEnableChanged(object sender, EventArgs e)
        {
            if (m_enable != null)
            {
                nec.Enabled = m_enable.Value;
            }
        }
    }
}
