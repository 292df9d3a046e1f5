using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using System.Runtime.Remoting;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public partial class RangesControl : RangesControlBase
    {
        #region Data Members
        /// <summary>
        /// Measurement parameter status notification helper.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        private INumericParameter bwParameter;
        #endregion

        #region Construction/Destruction/Initialization
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RangesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On dispose, dispose all members that require it (like remotable 
        /// objects).  All disposable objects are usually contained within the
        /// components container.
        /// </summary>
        /// <param name="disposing">Indicates whether this object is disposing 
        /// of its own managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                helper.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Measurement Range changed
        /// <summary>
        /// Handles a change in the selected range index.
        /// </summary>
        protected override void SelectedRangeChanged()
        {
            base.SelectedRangeChanged();

            enumControlRangeFilter.Parameter = SelectedRange.FilterShape;
            necRangeThreshold.Parameter = SelectedRange.SpurAbsoluteThreshold;
            enumControlRangeDetection.Parameter = SelectedRange.Detector;
            // The bandwidth parameter is kept so that EnableFilterControls can read its range
            // limits.
            necRangeBW.Parameter = bwParameter = SelectedRange.FilterBandwidth;
            checkBoxRangeAutoBw.Parameter = SelectedRange.FilterBandwidth;
            necRangeExcursion.Parameter = SelectedRange.SpurExcursion;

            cnecVBW.SetParameters(SelectedRange.VideoBandwidth, 
                SelectedRange.VideoBandwidthEnable);

            // Handle notifications on parameters.
            helper.RemoveAll();
            helper.Add(SelectedRange.FilterBandwidth, "RangeChanged", 
                OnFilterBandwidthRangeChanged, true);
            helper.Add(SelectedRange.CISPRMode, OnCISPRModeChanged, true);

            // Registration comes before Initialize; the handlers are attached to this range's
            // parameters first.
            helper.Initialize();
        }

        /// <summary>
        /// Handles changes to the CISPR_MODE.
        /// </summary>
        private void OnCISPRModeChanged(object sender, EventArgs e)
        {
            bool cisprMode = SelectedRange.CISPRMode.Value;
            EnableFilterControls(cisprMode);
        }

        /// <summary>
        /// The allowed bandwidth range can change on its own, so the single-value test is run again
        /// here.
        /// </summary>
        private void OnFilterBandwidthRangeChanged(object sender, EventArgs e)
        {
            bool cisprMode = SelectedRange.CISPRMode.Value;
            EnableFilterControls(cisprMode);
        }

        /// <summary>
        /// Sets enable states from the CISPR mode and the current bandwidth limits. Both
        /// notification handlers call this so that the two rules are always applied together.
        /// </summary>
        private void EnableFilterControls(bool cisprMode)
        {
            bool isMinimumBw = false;
            // Outside CISPR mode the range is never read, and isMinimumBw stays false.
            if (cisprMode && bwParameter != null)
            {
                decimal min;
                decimal max;
                bwParameter.GetRangeDecimal(out min, out max);
                // When min equals max, only one bandwidth value is allowed, so there is nothing
                // for the user to choose.
                isMinimumBw = min == max;
            }

            // Bandwidth and Auto stay editable outside CISPR mode, and in CISPR mode only when the
            // bandwidth range holds more than one value.
            checkBoxRangeAutoBw.Enabled = !cisprMode || !isMinimumBw;
            necRangeBW.Enabled = !cisprMode || !isMinimumBw;
            // VBW is available only in CISPR Disabled mode.
            cnecVBW.Enabled = !cisprMode;
        }
        #endregion
    }
}
