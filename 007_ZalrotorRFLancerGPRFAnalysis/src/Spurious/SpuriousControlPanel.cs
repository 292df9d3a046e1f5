/*
 * Binds a set of spurious-measurement parameters to the tabbed controls of this panel and keeps
 * the two in step in both directions. Assigning Parameters hands each parameter to its control,
 * registers change handlers with the notify helper, and then calls the helper's Initialize so the
 * controls show the current values. Parameter changes update the radio buttons and the visibility
 * of the reference controls. Radio-button changes write back to the parameters. When this client
 * switches the power reference to carrier outside a restore, any overlap between the ranges and
 * the carrier opens the frequency edit dialog.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    using System;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.HI;

    /// <summary>
    /// Control panel for the spurious measurement settings.
    /// </summary>
    public partial class SpuriousControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel, Zalrotor.RF.RSA.Shared.IControlPanelWithTracesTab
    {
        #region Private Data

        /// <summary>
        /// Stays null until Parameters is assigned; the handlers and Defaultable read it without a
        /// null check.
        /// </summary>
        private ISpuriousParameters parameters;
        private Zalrotor.RF.Lancer.ILancerAnalysisParameters analysisParameters;
        /// <summary>
        /// Holds the change-handler registrations made in the Parameters setter and is disposed
        /// with the panel.
        /// </summary>
        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper helper = new Zalrotor.RF.RSA.Shared.IsdbNotifyHelper();

        #endregion

        /// <summary>
        ///  We need this default constructor to enable the designer.
        /// </summary>
        public SpuriousControlPanel()
        {
            // Leaves both parameter fields null, so the panel is only usable here for layout.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="systemParameters">
        /// The analysis parameters.
        /// </param>
        /// <param name="parameters">
        /// The spurious parameters.
        /// </param>
        public SpuriousControlPanel(Zalrotor.RF.Lancer.ILancerAnalysisParameters systemParameters, ISpuriousParameters parameters)
        {
            this.InitializeComponent();

            // Must come before the Parameters assignment, because the setter passes
            // analysisParameters to the ranges, limits and scale controls, and the edit dialog
            // uses it later.
            this.analysisParameters = systemParameters;
            this.Parameters = parameters;
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The helper is disposed only on the managed path, together with the designer
            // components.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Dispose of the Hardware Interaction stuff
                this.helper.Dispose();
            }

            base.Dispose(disposing);
        }

        public ISpuriousParameters Parameters
        {
            set
            {
                this.parameters = value;

                // Each registration ties a parameter's change notification to a handler, so the
                // radio buttons and reference controls follow the parameter whoever changes it.
                helper.Add(parameters.WhichRanges, OnWhichRangesChanged, true);
                helper.Add(parameters.IncludeSpurs, OnIncludeSpursChanged, true);

                signalPathControl1.Parameter = parameters.SignalPath;
                helper.Add(parameters.PowerReference, OnPowerReferenceChanged, true);
                enumControlPowerReference.Parameter = parameters.PowerReference;
                necReferencePowerLevel.Parameter = parameters.ReferencePowerLevel;

                this.parameterLabelCF.Parameter = parameters.CarrierFrequency;
                this.parameterLabelChanWidth.Parameter = parameters.CarrierChannelWidth;
                necRBW.Parameter = parameters.CarrierResolutionBandwidth;
                // The RBW entry and its Auto check box share one parameter, so the check box acts
                // on the same value the entry shows.
                checkBoxAuto.Parameter = parameters.CarrierResolutionBandwidth;
                enumControlDetection.Parameter = parameters.CarrierDetector;
                necThreshold.Parameter = parameters.CarrierThreshold;
                necIntegrationBW.Parameter = parameters.CarrierIntegrationBandwidth;

                rangesControl1.SetParameters(analysisParameters, parameters);
                limitsControl1.SetParameters(analysisParameters, parameters);
                spuriousTraceParametersControl1.Parameters = parameters;
                spuriousScaleControl1.SetParameters(analysisParameters, parameters);
                spuriousPrefsControl1.Parameters = parameters;

                // Initialize all the controls to reflect parameter values.  This is
                // done explicitly rather than in response to the parameters being
                // send up because we do not want to update the 
                // parameters (just the HI controls).
                helper.Initialize();
            }
        }

        #region ControlPanel Overrides

        protected override IDefaultable Defaultable
        {
            get
            {
                return this.parameters;
            }
        }
        #endregion

        #region IControlPanelWithTracesTab Members

        /// <summary>
        /// Called when the spectrum limit lines dialog is being displayed 
        /// to show the traces tab in the control panel.
        /// </summary>
        public void ShowTraceTab()
        {
            this.tabControl1.SelectedTab = this.tabPageTrace;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Setting Checked on the Multi button raises radioButtonMulti_CheckedChanged, which writes
        /// the same selection back. For example, Multi gives usingMulti true, Multi checked and
        /// Single cleared.
        /// </summary>
        private void OnWhichRangesChanged(object sender, EventArgs e)
        {
            bool usingMulti = this.parameters.WhichRanges.Value == FrequencyRangeSelection.Multi;
            this.radioButtonMulti.Checked = usingMulti;
            this.radioButtonSingle.Checked = !usingMulti;
        }

        private void OnIncludeSpursChanged(object sender, EventArgs e)
        {
            bool listAll = this.parameters.IncludeSpurs.Value == SpursSelection.All;
            this.radioButtonAllSpurs.Checked = listAll;
            this.radioButtonOverLimit.Checked = !listAll;
        }

        /// <summary>
        /// HideControls runs on every change. The overlap check runs only for a ClientNotifyArgs
        /// that came from this client and is not part of a restore, so other clients' changes and
        /// restored settings never open the dialog.
        /// </summary>
        private void OnPowerReferenceChanged(object sender, EventArgs e)
        {
            PowerReferenceSelection hmm =  this.parameters.PowerReference.Value;
            HideControls(hmm);

            if (e is ClientNotifyArgs)
            {
                ClientNotifyArgs args = e as ClientNotifyArgs;
                if (args.OriginatingClientID == ClientContext.ClientID)
                {
                    if ((args != null) && !args.Restoring)
                    {
                        CheckCarrierOverlap(hmm);
                    }
                }
            }
        }


        /// <summary>
        /// Only the Multi button has a handler. Because both buttons share a group box, choosing
        /// Single clears Multi, and this runs with Checked false to store Single.
        /// </summary>
        private void radioButtonMulti_CheckedChanged(object sender, EventArgs e)
        {
            this.parameters.WhichRanges.Value = (this.radioButtonMulti.Checked)
                ? FrequencyRangeSelection.Multi 
                : FrequencyRangeSelection.Single;
        }

        /// <summary>
        /// Works like the Multi handler. Choosing Over Limit clears All spurs, which stores
        /// OverLimitOnly.
        /// </summary>
        private void radioButtonAllSpurs_CheckedChanged(object sender, EventArgs e)
        {
            this.parameters.IncludeSpurs.Value = (this.radioButtonAllSpurs.Checked)
                ? SpursSelection.All 
                : SpursSelection.OverLimitOnly;
        }
        /// <summary>
        /// Opens the dialog modally on the same parameters, so the panel waits until it is closed.
        /// </summary>
        private void buttonEditRangeFrequencies_Click(object sender, EventArgs e)
        {
            FrequencyEditForm form = new FrequencyEditForm(analysisParameters, this.parameters);
            form.ShowDialog(this);   
        }
        #endregion

        // Displays or hides controls depending on whether the power reference
        // is set to carrier, manual or none.
        private void HideControls(PowerReferenceSelection powerReference)
        {
            // Both flags start false, so a value outside the three cases hides both the manual and
            // the carrier groups.
            bool b1 = false;
            bool b2 = false;

            switch (powerReference)
            {
                case PowerReferenceSelection.Carrier: b1 = false; b2 = true; break;
                case PowerReferenceSelection.Manual: b1 = true; b2 = false; break;
                case PowerReferenceSelection.None: b1 = false; b2 = false; break;
            }

            // b1 controls the manual reference level and b2 the carrier settings. For example,
            // Carrier hides the level entry and shows the carrier frequency, width, RBW, Auto,
            // detection, threshold and integration bandwidth.
            this.necReferencePowerLevel.Visible = b1;
            this.labelReferencePowerLevel.Visible = b1;

            this.groupBoxReference.Visible = b2;
            this.labelCarrierFreq.Visible = b2;
            this.parameterLabelCF  .Visible = b2;
            this.labelChannelWidth.Visible = b2;
            this.parameterLabelChanWidth  .Visible = b2;
            this.buttonEditRangeFrequencies.Visible = b2;

            this.necRBW  .Visible = b2;
            this.labelResBW.Visible = b2;
            this.checkBoxAuto.Visible = b2;

            this.enumControlDetection.Visible = b2;
            this.labelCarrierDetection  .Visible = b2;

            this.necThreshold  .Visible = b2;
            this.labelThreshold  .Visible = b2;

            this.necIntegrationBW .Visible = b2;
            this.labelIntegrationBW .Visible = b2;
        }

        // Checks that no range frequency overlaps the carrier frequency
        private void CheckCarrierOverlap(PowerReferenceSelection powerRef)
        {
            // Only a carrier reference can clash with the range frequencies. When
            // CheckForFrequencyConflicts sets its out flag, the edit dialog opens so the user can
            // adjust the ranges or the carrier.
            if (powerRef == PowerReferenceSelection.Carrier)
            {
                bool overlapDetected = false;
                this.parameters.Ranges.CheckForFrequencyConflicts(out overlapDetected);
                if (overlapDetected)
                {
                    FrequencyEditForm form = new FrequencyEditForm(analysisParameters, this.parameters);
                    form.ShowDialog(this);   
                }
            }
        }
    }
}
