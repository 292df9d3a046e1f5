/*
 * Lets the user edit the spurious-measurement ranges and, when the power reference is the carrier,
 * the carrier frequency and channel width, writing every edit straight into the shared parameter
 * objects. The constructor snapshots the current range and carrier values. OnLoad pauses the
 * analysis run, binds the grid to the ranges and shows any conflicts. OnClosing restores the saved
 * run state. OK closes only when the conflict check finds nothing, while Cancel writes the
 * snapshot back before closing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

#pragma warning disable 1591

// Warning stating missing documentations about class and connected methods have been suppressed
namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public partial class FrequencyEditForm : Form
    {
        /// <summary>
        /// Only read in OnClosing, and only after OnLoad has overwritten it, both guarded by a
        /// non-null analysisParameters.
        /// </summary>
        private bool cachedRunState = true;

        public FrequencyEditForm()
        {
            this.InitializeComponent();
        }
        public FrequencyEditForm(IAnalysisParameters analysisParameters, ISpuriousParameters parameters)
        {
            this.InitializeComponent();

            this.parameters = parameters;
            this.analysisParameters = analysisParameters;

            // Carrier inputs are bound only in carrier mode and hidden otherwise, though
            // CacheCurrentValues and RevertValues still snapshot and restore the carrier values in
            // both modes.
            if (this.parameters.PowerReference.Value == PowerReferenceSelection.Carrier)
            {
                this.necCarrierFreq.Parameter = parameters.CarrierFrequency;
                this.necChannelWidth.Parameter = parameters.CarrierChannelWidth;
            }
            else
            {
                this.labelCarrier.Visible = false;
                this.labelFrequency.Visible = false;
                this.necCarrierFreq.Visible = false;
                this.labelChannelWidth.Visible = false;
                this.necChannelWidth.Visible = false;
                this.labelCarrierWarning.Visible = false;
            }

            // The snapshot is taken at construction, so Cancel returns the parameters to their
            // state before the dialog was shown, not to their state when it loaded.
            this.CacheCurrentValues();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Disable analysis during the grid editing
            if (this.analysisParameters != null)
            {
                // The run flag is saved before being forced off, so an analysis that was running
                // resumes once the dialog closes and a stopped one stays stopped.
                this.cachedRunState = this.analysisParameters.Run.Value;
                this.analysisParameters.Run.Value = false;
            }

            // Binding before the check lets conflicts that already exist be highlighted as soon as
            // the dialog opens.
            this.spuriousFrequencyGrid1.RangeCollection = this.parameters.Ranges;
            this.CheckFrequencyConflicts();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close path, OK, Cancel or the window's close box, so the run state is
            // restored however the dialog ends.
            base.OnClosing(e);

            if (this.analysisParameters != null)
            {
                this.analysisParameters.Run.Value = this.cachedRunState;
            }
        }

        /// <summary>
        /// CheckFrequencyConflicts returns true when a conflict exists, so OK leaves the dialog
        /// open with the conflicts marked.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Protect against invalid editing: frequency conflicts
            if (this.CheckFrequencyConflicts() == false)
                this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Restore original values
            this.RevertValues();

            // Close
            this.Close();
        }

        #region Private Methods

        // Store range and carrier original values
        private void CacheCurrentValues()
        {
            // The array is sized to the current range count, and null entries stay null here;
            // RevertValues skips the same nulls, so indices stay aligned as long as the collection
            // size does not change.
            this.cachedRanges = new Range[this.parameters.Ranges.Count];
            for (int i = 0; i < this.parameters.Ranges.Count; i++)
            {
                ISpuriousMeasurementRange range = this.parameters.Ranges[i];
                if (range != null)
                {
                    this.cachedRanges[i] = new Range(range.StartFrequency.ValueDecimal, range.StopFrequency.ValueDecimal, range.Enabled.Value);
                }
            }

            // The carrier reuses Range, with Freq1 holding the frequency and Freq2 the channel
            // width; its Enabled flag is never restored.
            this.cachedCarrier = new Range(this.parameters.CarrierFrequency.ValueDecimal, this.parameters.CarrierChannelWidth.ValueDecimal, true);
        }

        // Restore range and carrier original values
        private void RevertValues()
        {
            // Ranges
            for (int i = 0; i < this.parameters.Ranges.Count; i++)
            {
                ISpuriousMeasurementRange range = this.parameters.Ranges[i];
                if (range != null)
                {
                    Range cachedRange = this.cachedRanges[i];
                    range.StartFrequency.ValueDecimal = cachedRange.Freq1;
                    range.StopFrequency.ValueDecimal = cachedRange.Freq2;
                    range.Enabled.Value = cachedRange.Enabled;
                }
            }

            this.parameters.CarrierFrequency.ValueDecimal = this.cachedCarrier.Freq1;
            this.parameters.CarrierChannelWidth.ValueDecimal = this.cachedCarrier.Freq2;
        }

        // Check frequency conflicts for ranges and carrier
        private bool CheckFrequencyConflicts()
        {
            bool carrier;

            // Returns the indices of conflicting ranges, and sets carrier to whether the carrier
            // band overlaps a range.
            Int32[] ranges = this.parameters.Ranges.CheckForFrequencyConflicts(out carrier);

            this.DisplayFrequencyConflicts(ranges, carrier);

            // Any conflicting range, or a carrier conflict, makes the result true.
            if (ranges.Length > 0)
                return true;

            return carrier;
        }

        // Display conflicts
        private void DisplayFrequencyConflicts(Int32[] ranges, bool carrier)
        {
            // Display conflicts among ranges
            this.spuriousFrequencyGrid1.DisplayFrequencyConflicts(ranges);

            // Display conflicts with carrier
            Color colorCarrier = carrier ? Color.Red : Color.White;
            // Red marks both carrier inputs on a conflict, and White clears marking left by an
            // earlier check.
            this.necCarrierFreq.BackColor = colorCarrier;
            this.necChannelWidth.BackColor = colorCarrier;

            // Display common error message
            this.labelErrorMessage.Visible = ranges.Length > 0 || carrier;
        }

        #endregion

        #region private variables
        private ISpuriousParameters parameters;
        private IAnalysisParameters analysisParameters;
        private Range[] cachedRanges;
        private Range cachedCarrier;
        #endregion

        #region private classes
        /// <summary>
        /// Plain value holder for the snapshot, kept separate from the live parameter objects that
        /// the grid edits.
        /// </summary>
        private class Range
        {
            public Decimal Freq1;
            public Decimal Freq2;
            public bool Enabled;

            public Range(Decimal f1, Decimal f2, bool enabled)
            {
                this.Freq1 = f1;
                this.Freq2 = f2;
                this.Enabled = enabled;
            }
        }
        #endregion
    }
}
