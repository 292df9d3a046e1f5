using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;   // for results plugin access

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class MeasurementsControl : UserControl
    {
        private IPulseParameters m_pulseParams = null;
        /// <summary>
        /// Labels are set at construction so the checkboxes show their names before any parameters
        /// are bound. The bindings come later through SetParameters.
        /// </summary>
        public MeasurementsControl()
        {
            // This must run first because it creates the checkboxes. Setting Text on them before
            // this call would throw a NullReferenceException.
            InitializeComponent();
            // set the measurement parameter labels from the result type names
            this.pcbEnableAverageOnPower.Text = AttributedEnum.ToString(PulseResultType.PulseAverageOnPower);
            // Each label is taken from the same PulseResultType that SetParameters uses to bind
            // that checkbox. A new measurement needs three things: a checkbox in the designer, a
            // line here, and a matching line in SetParameters.
            this.pcbEnablePeakPower.Text = AttributedEnum.ToString(PulseResultType.PulsePeakPower);
            this.pcbEnableAverageTransmittedPower.Text = AttributedEnum.ToString(PulseResultType.PulseAverageTransmittedPower);
            this.pcbEnablePulseWidth.Text = AttributedEnum.ToString(PulseResultType.PulseWidth);
            this.pcbEnableRiseTime.Text = AttributedEnum.ToString(PulseResultType.Rise);
            this.pcbEnableFallTime.Text = AttributedEnum.ToString(PulseResultType.Fall);
            this.pcbEnableRepetitionInterval.Text = AttributedEnum.ToString(PulseResultType.RepetitionInterval);
            this.pcbEnableRepetitionRate.Text = AttributedEnum.ToString(PulseResultType.RepetitionRate);
            this.pcbEnableDutyFactorPercent.Text = AttributedEnum.ToString(PulseResultType.DutyFactor_Percent);
            this.pcbEnableDutyFactorRatio.Text = AttributedEnum.ToString(PulseResultType.DutyFactor_Ratio);
            this.pcbEnableRipple.Text = AttributedEnum.ToString(PulseResultType.Ripple);
            this.pcbEnableDroop.Text = AttributedEnum.ToString(PulseResultType.Droop);
            this.pcbEnablePulseToPulseCarrierPhase.Text = AttributedEnum.ToString(PulseResultType.PulseToPulseCarrierPhase);
            this.pcbEnablePulseToPulseCarrierFreq.Text = AttributedEnum.ToString(PulseResultType.PulseToPulseCarrierFrequency);
            this.pcbEnableRMSFreqErr.Text = AttributedEnum.ToString(PulseResultType.RMSFrequencyError);
            this.pcbEnablePkFreqErr.Text = AttributedEnum.ToString(PulseResultType.PkFrequencyError);
            this.pcbEnableRMSPhaseErr.Text = AttributedEnum.ToString(PulseResultType.RMSPhaseError);
            this.pcbEnablePkPhaseErr.Text = AttributedEnum.ToString(PulseResultType.PkPhaseError);
            this.pcbEnableFreqDev.Text = AttributedEnum.ToString(PulseResultType.FrequencyDeviation);
            this.pcbEnablePhaseDev.Text = AttributedEnum.ToString(PulseResultType.PhaseDeviation);
            this.pcbEnableTime.Text = AttributedEnum.ToString(PulseResultType.Time);

        }

        /// <summary>
        /// Binds each checkbox to the results table's enable setting for its result type, so
        /// checking a box decides whether that measurement is shown in the pulse table.
        /// resultsTableParams is dereferenced for every checkbox, so it must not be null. Calling
        /// this again rebinds all checkboxes to the new parameters.
        /// </summary>
        public void SetParameters(IPulseParameters pulseParameters, IResultsTableParameters resultsTableParams, ILancerAnalysisParameters systemParameters)
        {
            m_pulseParams = pulseParameters;
            // assign the measurement parameters
            this.pcbEnableAverageOnPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PulseAverageOnPower);
            // The result type on each line must match the one used for that checkbox's label in
            // the constructor. A mismatch would show one measurement's name while toggling
            // another's setting.
            this.pcbEnablePeakPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PulsePeakPower);
            this.pcbEnableAverageTransmittedPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PulseAverageTransmittedPower);
            this.pcbEnablePulseWidth.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PulseWidth);
            this.pcbEnableRiseTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Rise);
            this.pcbEnableFallTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Fall);
            this.pcbEnableRepetitionInterval.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RepetitionInterval);
            this.pcbEnableRepetitionRate.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RepetitionRate);
            this.pcbEnableDutyFactorPercent.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.DutyFactor_Percent);
            this.pcbEnableDutyFactorRatio.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.DutyFactor_Ratio);
            this.pcbEnableRipple.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Ripple);
            this.pcbEnableDroop.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Droop);
            this.pcbEnablePulseToPulseCarrierPhase.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PulseToPulseCarrierPhase);
            this.pcbEnablePulseToPulseCarrierFreq.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PulseToPulseCarrierFrequency);
            this.pcbEnableRMSFreqErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RMSFrequencyError);
            this.pcbEnablePkFreqErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkFrequencyError);
            this.pcbEnableRMSPhaseErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RMSPhaseError);
            this.pcbEnablePkPhaseErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkPhaseError);
            this.pcbEnableFreqDev.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.FrequencyDeviation);
            this.pcbEnablePhaseDev.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PhaseDeviation);
            this.pcbEnableTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Time);

        }


    }

}
