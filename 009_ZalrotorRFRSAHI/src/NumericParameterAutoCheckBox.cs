using System.Diagnostics.CodeAnalysis;
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>Represents a Windows CheckBox that reflects the "Auto" state of a NumericParameter.</summary>
    public class NumericParameterAutoCheckBox : CheckBox
    {
        /// <summary>
        ///     Initializes an instance of NumericParameterAutoCheckBox
        /// </summary>
        public NumericParameterAutoCheckBox()
        {
            InitializeComponent();

            // Subscribing here lets user clicks push the new state to the parameter; changes made
            // by the parameter itself are filtered out by inOnParameterChanged.
            CheckedChanged += new EventHandler(NumericParameterAutoCheckBox_CheckedChanged);
        }

        /// <summary>
        /// Set only while OnParameterAutoChanged copies the parameter's state into Checked, so the
        /// resulting CheckedChanged does not write the same value back to the parameter.
        /// </summary>
        private bool inOnParameterChanged;
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        INumericParameter m_parameter;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // The notify helper is disposed only on an explicit Dispose, not from a finalizer.
                m_notifyHelper.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required designer variable
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///     Required method for Designer support - do not modify
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"),
        SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        ///     Sets the numeric parameter control
        /// </summary>
        public INumericParameter Parameter
        {
            set
            {
                m_parameter = value;

                // Subscribes to the AutoChanged notification of the assigned parameter, and
                // Initialize follows the registration.
                m_notifyHelper.Add(m_parameter, "AutoChanged", new EventHandler(OnParameterAutoChanged), true);
                m_notifyHelper.Initialize();
            }
        }

        private void OnParameterAutoChanged(object sender, EventArgs a)
        {
            // Raised before Checked is assigned because that assignment fires CheckedChanged
            // synchronously.
            inOnParameterChanged = true;

            if (m_parameter != null)
                Checked = m_parameter.Auto;

            inOnParameterChanged = false;
        }

        private void NumericParameterAutoCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // A click before Parameter is set only toggles the box. If SetAuto does not report
            // SETVAL_COMPLETED, the box is reset to the parameter's actual Auto state, so it never
            // shows a mode the parameter refused.
            if ((m_parameter != null) && (!inOnParameterChanged))
                if (m_parameter.SetAuto(Checked) != SetVal.SETVAL_COMPLETED)
                    Checked = m_parameter.Auto;
        }
}
}
