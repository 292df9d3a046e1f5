/*
 * Presents the settings of a set of DPSA traces and keeps them in step with that trace set. The
 * combo box picks which trace is active, and DoActiveValueChangedActions reads the Active flags
 * back to choose the combo index, the detection label and which group of controls is visible.
 * Bitmap-only dot-persistence controls are two-way: parameter changes update the radio buttons and
 * enabled states, and radio changes write the persistence type back. Traces must be assigned
 * before any handler runs, since each one reads _traces.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// DPSATrace parameters HI control
    /// </summary>
    public partial class DPSATraceParametersControl : TraceParametersControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DPSATraceParametersControl"/> class.
        /// </summary>
        public DPSATraceParametersControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. It binds the operand selectors and bitmap controls directly to their
        /// parameters, then registers change handlers with _collectionHelper before calling
        /// Initialize. The value and its MathTrace and BitmapTrace must be non-null or the first
        /// lines throw.
        /// </summary>
        public IDPSATraces Traces 
        { 
            set 
            {
                this._traces = value;

                this.traceSelectionControlLeftOperand.Parameter = _traces.MathTrace.LeftOperand;
                this.traceSelectionControlRightOperand.Parameter = _traces.MathTrace.RightOperand;

                this.checkBoxDotPersistence.Parameter = _traces.BitmapTrace.DotPersistenceEnable;
                this.necVariablePersistence.Parameter = _traces.BitmapTrace.VariableDotPersistence;
                this.necIntensity.Parameter = _traces.BitmapTrace.Intensity;

                // All five Active flags share one handler, so a change on any trace makes the
                // control re-evaluate which trace it shows.
                _collectionHelper.Add(_traces.BitmapTrace.Active, this.Active_ValueChanged, doFirst: false);
                _collectionHelper.Add(_traces.MaxTrace.Active, this.Active_ValueChanged, doFirst: true);
                _collectionHelper.Add(_traces.MinTrace.Active, this.Active_ValueChanged);
                _collectionHelper.Add(_traces.AvgTrace.Active, this.Active_ValueChanged);
                _collectionHelper.Add(_traces.MathTrace.Active, this.Active_ValueChanged);

                _collectionHelper.Add(_traces.BitmapTrace.DotPersistence, this.DotPersistenceChanged, doFirst: true);
                _collectionHelper.Add(_traces.BitmapTrace.DotPersistenceEnable, this.DotPersistenceEnable_ValueChanged, doFirst: true);

                _collectionHelper.Initialize();
            }
        }

        /// <summary>
        /// Normal stands for the +Peak, -Peak and Avg traces, which share the detection and
        /// processing controls.
        /// </summary>
        enum WhichTrace { Normal, Math, Bitmap };

        /// <summary>
        /// The radio buttons follow the enable flag alone, while the numeric entry also needs the
        /// Variable type. For example, enabled with Infinite leaves both radios usable but the
        /// numeric entry disabled.
        /// </summary>
        private void DotPersistenceEnable_ValueChanged(object sender, EventArgs e)
        {
            bool enabled = _traces.BitmapTrace.DotPersistenceEnable.Value;
            bool variable = _traces.BitmapTrace.DotPersistence.Value == DotPersistenceType.Variable;

            this.radioButtonInfinitePersistence.Enabled = enabled;
            this.radioButtonVariableDotPersistence.Enabled = enabled;
            this.necVariablePersistence.Enabled = enabled && variable;
        }

        /// <summary>
        /// Mirrors the persistence type into the radio pair and the numeric entry.
        /// </summary>
        private void DotPersistenceChanged(object sender, EventArgs e)
        {
            bool variable = _traces.BitmapTrace.DotPersistence.Value == DotPersistenceType.Variable;

            // Changing Checked raises radioButtonVariable_CheckedChanged, which writes back the
            // same type that was just read.
            this.radioButtonVariableDotPersistence.Checked = variable;
            this.radioButtonInfinitePersistence.Checked = !variable;
            this.necVariablePersistence.Enabled = variable;
        }

        /// <summary>
        /// Only the Variable radio has a handler; it fires on both check and uncheck, and
        /// unchecking maps to Infinite. Clicking Infinite works because it unchecks Variable, which
        /// shares its parent.
        /// </summary>
        private void radioButtonVariable_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonVariableDotPersistence.Checked)
                _traces.BitmapTrace.DotPersistence.Value = DotPersistenceType.Variable;
            else
                _traces.BitmapTrace.DotPersistence.Value = DotPersistenceType.Infinite;
        }

        /// <summary>
        /// Each group is visible for exactly one kind: Math shows the minus label and both operand
        /// selectors, Bitmap shows persistence and intensity, Normal shows detection and
        /// processing.
        /// </summary>
        private void ShowHideControls(WhichTrace which)
        {
            bool isMath = (which == WhichTrace.Math);
            bool isNormal = (which == WhichTrace.Normal);
            bool isBitmap = (which == WhichTrace.Bitmap);

            // For Normal the function-parameter controls are left as they are, not forced visible.
            if (isNormal == false)
            {
                necFunctionParameter.Visible = false;
                labelFunctionParameter.Visible = false;
            }

            eecProcessing.Visible = isNormal;
            labelDetectionSetting.Visible = isNormal;
            labelDetection.Visible = isNormal;
            labelFunction.Visible = isNormal;

            labelMathMinus.Visible = isMath;
            traceSelectionControlLeftOperand.Visible = isMath;
            traceSelectionControlRightOperand.Visible = isMath;

            checkBoxDotPersistence.Visible = isBitmap;
            radioButtonVariableDotPersistence.Visible = isBitmap;
            radioButtonInfinitePersistence.Visible = isBitmap;
            necVariablePersistence.Visible = isBitmap;

            labelIntensity.Visible = isBitmap;
            necIntensity.Visible = isBitmap;
        }

        /// <summary>
        /// The flags are checked in the order Max, Min, Avg, Math, Bitmap, and the first true one
        /// wins. Setting SelectedIndex raises comboBoxSelectedTrace_SelectedIndexChanged, which
        /// returns early only when IgnoreSelectedTraceIndexChanged is set and otherwise marks the
        /// same trace active again.
        /// </summary>
        protected override void DoActiveValueChangedActions()
        {
            WhichTrace which = WhichTrace.Normal;

            ITraceParameters tp = null;

            if (_traces.MaxTrace.Active.Value == true)
            {
                tp = _traces.MaxTrace;
                comboBoxSelectedTrace.SelectedIndex = IndexMaxTrace;
                this.labelDetectionSetting.Text = "+Pk";
            }
            else if (_traces.MinTrace.Active.Value == true)
            {
                tp = _traces.MinTrace;
                comboBoxSelectedTrace.SelectedIndex = IndexMinTrace;
                this.labelDetectionSetting.Text = "-Pk";
            }
            else if (_traces.AvgTrace.Active.Value == true)
            {
                tp = _traces.AvgTrace;
                comboBoxSelectedTrace.SelectedIndex = IndexAvgTrace;
                this.labelDetectionSetting.Text = "Average";
            }
            else if (_traces.MathTrace.Active.Value == true)
            {
                which = WhichTrace.Math;
                tp = _traces.MathTrace;
                comboBoxSelectedTrace.SelectedIndex = IndexMathTrace;
            }
            else if (_traces.BitmapTrace.Active.Value == true)
            {
                which = WhichTrace.Bitmap;
                tp = _traces.BitmapTrace;
                comboBoxSelectedTrace.SelectedIndex = IndexBitmapTrace;
            }
            else
            {
                // With no trace active, the Bitmap trace is shown, the same as when Bitmap is
                // active.
                which = WhichTrace.Bitmap;
                tp = _traces.BitmapTrace;
                comboBoxSelectedTrace.SelectedIndex = IndexBitmapTrace;
            }

            ShowHideControls(which);

            // Traces that implement IDPSATraceParameters also pass their MultiTraceProcessing
            // setting; the others use the single-argument overload.
            IDPSATraceParameters pTrace = tp as IDPSATraceParameters;
            if (pTrace != null)
            {
                SetTraceParameters(pTrace, pTrace.MultiTraceProcessing, 
                    null);
            }
            else
            {
                SetTraceParameters(tp);
            }
        }

        private IDPSATraces _traces;
        private IsdbNotifyHelper _collectionHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Makes the chosen trace active; any index outside 0 to 4, such as -1 for no selection,
        /// changes nothing.
        /// </summary>
        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IgnoreSelectedTraceIndexChanged) return;

            switch (comboBoxSelectedTrace.SelectedIndex)
            {
                case IndexBitmapTrace:
                    _traces.BitmapTrace.Active.Value = true;
                    break;
                case IndexMaxTrace:
                    _traces.MaxTrace.Active.Value = true;
                    break;
                case IndexMinTrace:
                    _traces.MinTrace.Active.Value = true;
                    break;
                case IndexAvgTrace:
                    _traces.AvgTrace.Active.Value = true;
                    break;
                case IndexMathTrace:
                    _traces.MathTrace.Active.Value = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// These indexes must match the order of the items added to comboBoxSelectedTrace in
        /// InitializeComponent: Bitmap, +Peak, -Peak, Avg, Math.
        /// </summary>
        private const int IndexBitmapTrace = 0;
        private const int IndexMaxTrace = 1;
        private const int IndexMinTrace = 2;
        private const int IndexAvgTrace = 3;
        private const int IndexMathTrace = 4;
    }
}
