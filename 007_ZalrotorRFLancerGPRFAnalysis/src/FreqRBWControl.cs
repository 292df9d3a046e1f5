/*
 * A user control that binds instrument parameters to entry fields for center frequency, step size,
 * resolution bandwidth and an optional video bandwidth. Callers hand parameters in through
 * write-only setters. The step and RBW setters pass the same parameter to both an entry box and
 * its Auto check box. The VBW entry stays hidden until SetVideoBandwidthParameter supplies its
 * parameters.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public partial class FreqRBWControl : UserControl
    {
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public FreqRBWControl()
        {
            InitializeComponent();
        }

        public INumericParameter CenterFreqParameter
        {
            set
            {
                necCenter.Parameter = value;
            }
        }

        /// <summary>
        /// The step entry and its Auto box share one parameter, so a change through either one acts
        /// on the same value. The reference is also kept in centerFreqStepParameter.
        /// </summary>
        public INumericParameter CenterFreqStepParameter
        {
            set
            {
                centerFreqStepParameter = value;
                necStep.Parameter = value;
                checkBoxStepsizeAuto.Parameter = value;
            }
        }

        INumericParameter centerFreqStepParameter;

        public INumericParameter RBWParameter
        {
            set
            {
                rbwParameter = value;
                necRBW.Parameter = value;
                npacbRBW.Parameter = value;
            }
        }

        INumericParameter rbwParameter;

        public void SetVideoBandwidthParameter(IBooleanParameter enable, INumericParameter vbw)
        {
            // The designer creates this control hidden, and it becomes visible only here, together
            // with its VBW and enable parameters.
            checkedNumericEntryControl1.Visible = true;
            checkedNumericEntryControl1.SetParameters(vbw, enable);
        }

        #region Protected Methods

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">True if resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // helper is disposed only on the disposing path, together with components.
                helper.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

    }
}
