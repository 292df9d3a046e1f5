using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public partial class RangesForm : Form
    {
        /// <summary>
        /// construct without mapping range data
        /// </summary>
        public RangesForm()
        {
            // The grid gets no ranges, and the carrier labels stay visible as designed.
            InitializeComponent();
        }

        /// <summary>
        /// Construct and populate table with ranges passed in
        /// </summary>
        /// <param name="parameters"></param>
        public RangesForm(ISpuriousParameters parameters)
        {
            // parameters and its PowerReference must not be null.
            InitializeComponent();

            // map this
            spuriousRangesGrid1.RangeCollection = parameters.Ranges;
            labelCarrierFreq.Parameter = parameters.CarrierFrequency;
            labelCarrierBW.Parameter = parameters.CarrierIntegrationBandwidth;

            // CarrierPowerColumn
            bool bCarrier = parameters.PowerReference.Value == PowerReferenceSelection.Carrier;
            // Carrier labels are shown only for carrier-relative power; their values are mapped
            // above regardless.
            labelCarrier1.Visible = bCarrier;
            labelCarrier2.Visible = bCarrier;
            labelCarrier3.Visible = bCarrier;
            labelCarrierFreq.Visible = bCarrier;
            labelCarrierBW.Visible = bCarrier;
        }


        /// <summary>
        /// when Dialog Form is loaded, so is the data
        /// use this to rebind back to the user as needed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base.OnLoad, so Load event handlers have already run when the grid is
            // told.
            spuriousRangesGrid1.FormLoaded();
        }

    }
}
