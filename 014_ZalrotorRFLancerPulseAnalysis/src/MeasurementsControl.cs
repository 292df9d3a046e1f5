/*
 * Lets the user choose which pulse measurements appear in the pulse table, with one
 * ParameterCheckBox per PulseResultType. The constructor names each box from its result type, and
 * SetParameters later binds the same boxes to the enable parameters held by the results table
 * parameters, so the constructor must run first. The boxes sit 24 pixels apart inside a 128-pixel
 * scrolling panel, so only about five show at once.
 */
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;   // for results plugin access

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class MeasurementsControl : UserControl
    {
        /// <summary>
        /// Pulse parameters handed in by SetParameters; stays null until that call.
        /// </summary>
        private IPulseParameters m_pulseParams = null;
        /// <summary>
        /// Box labels come from AttributedEnum.ToString of each PulseResultType, because the
        /// designer leaves every box's Text unset.
        /// </summary>
        public MeasurementsControl()
        {
            // Must come first: the checkbox fields are only created here, so setting Text before
            // it would throw a NullReferenceException.
            InitializeComponent();
            // set the measurement parameter labels from the result type names
            this.pcbEnableAverageOnPower.Text = AttributedEnum.ToString(PulseResultType.AvgON);
            this.pcbEnablePeakPower.Text = AttributedEnum.ToString(PulseResultType.PkPower);
            this.pcbEnableAverageTransmittedPower.Text = AttributedEnum.ToString(PulseResultType.AvgTx);
            this.pcbEnablePulseWidth.Text = AttributedEnum.ToString(PulseResultType.Width);
            this.pcbEnableRiseTime.Text = AttributedEnum.ToString(PulseResultType.Rise);
            this.pcbEnableFallTime.Text = AttributedEnum.ToString(PulseResultType.Fall);
            this.pcbEnableRepetitionInterval.Text = AttributedEnum.ToString(PulseResultType.RepInt);
            this.pcbEnableRepetitionRate.Text = AttributedEnum.ToString(PulseResultType.RepRate);
            this.pcbEnableDutyFactorPercent.Text = AttributedEnum.ToString(PulseResultType.DutyPct);
            this.pcbEnableDutyFactorRatio.Text = AttributedEnum.ToString(PulseResultType.DutyRatio);
            this.pcbEnableRipple.Text = AttributedEnum.ToString(PulseResultType.Ripple);
            this.pcbEnableDroop.Text = AttributedEnum.ToString(PulseResultType.Droop);
            this.pcbEnablePulseToPulseCarrierPhase.Text = AttributedEnum.ToString(PulseResultType.PpPhase);
            this.pcbEnablePulseToPulseCarrierFreq.Text = AttributedEnum.ToString(PulseResultType.PpFreq);
            this.pcbEnableRMSFreqErr.Text = AttributedEnum.ToString(PulseResultType.RMSFreqErr);
            this.pcbEnablePkFreqErr.Text = AttributedEnum.ToString(PulseResultType.PkFreqErr);
            this.pcbEnableRMSPhaseErr.Text = AttributedEnum.ToString(PulseResultType.RMSPhaseErr);
            this.pcbEnablePkPhaseErr.Text = AttributedEnum.ToString(PulseResultType.PkPhaseErr);
            this.pcbEnableFreqDev.Text = AttributedEnum.ToString(PulseResultType.FreqDev);
            this.pcbEnablePhaseDev.Text = AttributedEnum.ToString(PulseResultType.PhaseDev);
            // Time is the last box, at y 488 in the panel, so it is reached only by scrolling.
            this.pcbEnableTime.Text = AttributedEnum.ToString(PulseResultType.Time);

        }

        /// <summary>
        /// Binds each checkbox to the enable parameter that resultsTableParams returns for its
        /// result type, pairing boxes and types exactly as the constructor does, so a box's label
        /// and the setting it toggles agree. Calling it again rebinds every box to the newly
        /// supplied parameters. A null resultsTableParams throws on the first lookup, after
        /// m_pulseParams has already been replaced.
        /// </summary>
        public void SetParameters(IPulseParameters pulseParameters, IResultsTableParameters resultsTableParams, ILancerAnalysisParameters systemParameters)
        {
            m_pulseParams = pulseParameters;
            // assign the measurement parameters
            this.pcbEnableAverageOnPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.AvgON);
            // Adding a result type means adding a designer box, a label line in the constructor
            // and a binding here, all with the same PulseResultType.
            this.pcbEnablePeakPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkPower);
            this.pcbEnableAverageTransmittedPower.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.AvgTx);
            this.pcbEnablePulseWidth.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Width);
            this.pcbEnableRiseTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Rise);
            this.pcbEnableFallTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Fall);
            this.pcbEnableRepetitionInterval.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RepInt);
            this.pcbEnableRepetitionRate.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RepRate);
            this.pcbEnableDutyFactorPercent.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.DutyPct);
            this.pcbEnableDutyFactorRatio.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.DutyRatio);
            this.pcbEnableRipple.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Ripple);
            this.pcbEnableDroop.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Droop);
            this.pcbEnablePulseToPulseCarrierPhase.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PpPhase);
            this.pcbEnablePulseToPulseCarrierFreq.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PpFreq);
            this.pcbEnableRMSFreqErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RMSFreqErr);
            this.pcbEnablePkFreqErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkFreqErr);
            this.pcbEnableRMSPhaseErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.RMSPhaseErr);
            this.pcbEnablePkPhaseErr.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PkPhaseErr);
            this.pcbEnableFreqDev.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.FreqDev);
            this.pcbEnablePhaseDev.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.PhaseDev);
            this.pcbEnableTime.Parameter = resultsTableParams.GetEnableParameter(PulseResultType.Time);

        }


    }

}
