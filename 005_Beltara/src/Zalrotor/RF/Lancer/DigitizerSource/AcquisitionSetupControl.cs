/*
 * Binds acquisition settings and RF input settings to the tabbed controls built in
 * InitializeComponent, and keeps the labels and enabled states in step as those parameters change.
 * The constructor hands each parameter set to a property setter. Each setter wires the controls,
 * registers change handlers on its own helper and then calls that helper's Initialize. The
 * onParameter flag is shared between OnTerminationChanged and the 50-ohm button handler so that
 * writing a parameter value into the radio buttons is not written back as a user change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public partial class AcquisitionSetupControl : UserControl
    {
        /// <summary>
        /// One helper per parameter set, so each setter registers only its own handlers; both are
        /// disposed with the control.
        /// </summary>
        IsdbNotifyHelper acqhelper = new IsdbNotifyHelper();
        IsdbNotifyHelper rfhelper = new IsdbNotifyHelper();
        IAcquisitionParametersInternal acqparameters;
        IRFInputSourceSettingsInternal rfparameters;
        /// <summary>
        /// True only while OnTerminationChanged sets the radio buttons, so
        /// radioButton50ohms_CheckedChanged does not push that change back into Termination.
        /// </summary>
        bool onParameter;


        public AcquisitionSetupControl( IAcquisitionParametersInternal acqParameters, IRFInputSourceSettingsInternal rfParameters, INumericParameter refLevel)
        {
            // Must run before the setters below, because they assign parameters to the controls it
            // creates.
            InitializeComponent();
            
            this.AcquisitionParameters = acqParameters;
            this.RFParameters = rfParameters;
            this.ReferenceLevelParameter = refLevel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The helpers are disposed only on the disposing path, together with the designer
                // components.
                acqhelper.Dispose();
                rfhelper.Dispose();
            }

            base.Dispose(disposing);
        }

        public IAcquisitionParametersInternal AcquisitionParameters
        {
            set
            {
                acqparameters = value;
                enumControl1.Parameter = value.AcquisitionControl;
                necAcqBW.Parameter = value.AcquisitionSpan;
                necAcqLen.Parameter = value.AcquisitionLength;
                necAcqSamples.Parameter = value.AcquisitionSamples;
                parameterLabelSamplingRate.Parameter = value.SamplingRate;
                parameterLabelSamplingInterval.Parameter = value.SamplingInterval;

                // Lowercases the digitizer type for DigitizerSettings, then capitalises only the
                // first letter for the tab captions; e.g. "XYZ" gives "xyz" for the settings
                // control and "Xyz Settings" / "Xyz Data" as tab titles.
                StringBuilder digType = new StringBuilder(value.DigitizerType.ToLower());
                digitizerSettings1.DigitizerType = digType.ToString();
                digitizerSettings1.Parameters = value;
                digType[0] = Char.ToUpper(digType[0]);
                this.tabPageSettings.Text = digType.ToString() + " Settings";
                this.tabPageData.Text = digType.ToString() + " Data";
                scalarResultsControlSampleRate.Result = value.DigitizerDataSampleRate;
                scalarResultsControlSamples.Result = value.DigitizerDataRecordLength;

                // Both MemoryUsedSeconds and MemoryUsedPercent route to OnMemoryUsedChanged, which
                // rebuilds the whole "Using" line from all three used values. The two
                // registrations differ in their third argument.
                acqhelper.Add(value.MemoryCapacitySeconds, OnMemoryCapacityChanged, true);
                acqhelper.Add(value.MemoryUsedSeconds, OnMemoryUsedChanged, false);
                acqhelper.Add(value.MemoryUsedPercent, OnMemoryUsedChanged, true);
                acqhelper.Add(value.AcquisitionControl, OnAcquisitionControlChanged, true);
                // Called after every Add, so all four registrations are in place before the helper
                // is initialised.
                acqhelper.Initialize();
            }
        }

        public IRFInputSourceSettingsInternal RFParameters
        {
            set
            {
                rfparameters = value;
                labelChannel.Text = value.InputsName.Value + ":";
                parameterComboBox1.ArrayParameter = value.Inputs;
                parameterComboBox1.SelectionParameter = value.SelectedInput;
                this.labelBW.Parameter = value.Bandwidth;
                this.labelCoupling.Parameter = value.Coupling;
                // Needs rfparameters already assigned, since SetupTermination reads it. It also
                // adds the termination handler to rfhelper before the Initialize call below.
                this.SetupTermination();
                rfhelper.Add(value.SelectedInputIsHardware, OnSelectedInputIsHardwareChanged, true);
                rfhelper.Initialize();
            }
        }

        void SetupTermination()
        {
            // The designer leaves both radio buttons disabled. Only termination values listed in
            // Range enable their button, other values are ignored, and nothing here disables a
            // button again.
            foreach (InputTermination term in rfparameters.Termination.Range)
            {
                switch (term)
                {
                    case InputTermination.FiftyOhms:
                        radioButton50ohms.Enabled = true;
                        break;

                    case InputTermination.OneMegOhms:
                        radioButton1Mohm.Enabled = true;
                        break;

                    default:
                        break;
                }
            }

            rfhelper.Add(rfparameters.Termination, OnTerminationChanged, true);
        }

        INumericParameter ReferenceLevelParameter
        {
            set
            {
                necRefLevel.Parameter = value;
            }
        }

        /// <summary>
        /// Mirrors Termination.Value into the radio buttons; any value other than the two known
        /// ones unchecks both.
        /// </summary>
        void OnTerminationChanged(object sender, EventArgs e)
        {
            onParameter = true;

            switch (rfparameters.Termination.Value)
            {
                case InputTermination.FiftyOhms:
                    radioButton50ohms.Checked = true;
                    radioButton1Mohm.Checked = false;
                    break;

                case InputTermination.OneMegOhms:
                    radioButton1Mohm.Checked = true;
                    radioButton50ohms.Checked = false;
                    break;

                default:
                    radioButton1Mohm.Checked = false;
                    radioButton50ohms.Checked = false;
                    break;
            }

            onParameter = false;
        }

        /// <summary>
        /// When the selected input is not hardware, this hides the coupling, bandwidth and
        /// termination controls and shows the warning that the reference level will not change
        /// hardware settings.
        /// </summary>
        void OnSelectedInputIsHardwareChanged(object sender, EventArgs e)
        {
            if (rfparameters != null)
            {
                bool isNotDemoMode = rfparameters.SelectedInputIsHardware.Value;

                labelCoup.Visible = isNotDemoMode;
                labelCoupling.Visible = isNotDemoMode;
                labelBandwidth.Visible = isNotDemoMode;
                labelBW.Visible = isNotDemoMode;
                labelTerm.Visible = isNotDemoMode;
                radioButton1Mohm.Visible = isNotDemoMode;
                radioButton50ohms.Visible = isNotDemoMode;
                labelWarning.Visible = !isNotDemoMode;
            }
        }

        /// <summary>
        /// Only the 50-ohm button has a handler. Both buttons share tabPageVertical, so selecting
        /// either one changes this button's Checked state. An unchecked 50-ohm button is therefore
        /// written as OneMegOhms.
        /// </summary>
        private void radioButton50ohms_CheckedChanged(object sender, EventArgs e)
        {
            if (rfparameters != null &&
                !onParameter)
            {
                InputTermination newterm = radioButton50ohms.Checked ? InputTermination.FiftyOhms : InputTermination.OneMegOhms;
                rfparameters.Termination.Value =  newterm;
            }
        }


        void OnMemoryCapacityChanged(object sender, EventArgs e)
        {
            if (acqparameters != null)
            {
                // Puts the capacity in seconds on the first line and the capacity in samples on an
                // indented second line, as the label is 31 pixels tall.
                labelCapacity.Text = "Capacity: " + acqparameters.MemoryCapacitySeconds + ",\n     " + acqparameters.MemoryCapacitySamples;
            }

        }



        void OnMemoryUsedChanged(object sender, EventArgs e)
        {
            if (acqparameters != null)
            {
                labelUsing.Text = "Using: " + acqparameters.MemoryUsedSeconds + ", " + acqparameters.MemoryUsedSamples + ", " + acqparameters.MemoryUsedPercent + " of capacity";
            }
        }

        /// <summary>
        /// Auto disables all three entries. BWLength enables bandwidth and length, and BWSamples
        /// enables bandwidth and samples. Any other value leaves the current enabled states
        /// unchanged.
        /// </summary>
        void OnAcquisitionControlChanged(object sender, EventArgs e)
        {
            if (acqparameters != null)
            {
                switch (acqparameters.AcquisitionControl.Value)
                {
                    case AcqControl.Auto:
                        labelAcqBW.Enabled = false;
                        necAcqBW.Enabled = false;
                        labelAcqLen.Enabled = false;
                        necAcqLen.Enabled = false;
                        labelAcqSamples.Enabled = false;
                        necAcqSamples.Enabled = false;
                        break;

                    case AcqControl.BWLength:
                        labelAcqBW.Enabled = true;
                        necAcqBW.Enabled = true;
                        labelAcqLen.Enabled = true;
                        necAcqLen.Enabled = true;
                        labelAcqSamples.Enabled = false;
                        necAcqSamples.Enabled = false;
                        break;

                    case AcqControl.BWSamples:
                        labelAcqBW.Enabled = true;
                        necAcqBW.Enabled = true;
                        labelAcqLen.Enabled = false;
                        necAcqLen.Enabled = false;
                        labelAcqSamples.Enabled = true;
                        necAcqSamples.Enabled = true;
                        break;
                }
            }
        }
    }
}
