/*
 * Trace readout panel that adds an overlap label reflecting the spectrogram parameters. Assigning
 * Parameters binds the panel's traces and attaches handlers that rewrite the label text when the
 * overlap amount changes, and show or hide the label when overlap is enabled or disabled.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    public partial class SpectrogramTraceReadoutControl : TraceReadoutControl {
        private ISpectrogramParameters parameters;
        /// <summary>
        /// Holds the parameter subscriptions; the designer's Dispose disposes it.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public SpectrogramTraceReadoutControl() {
            InitializeComponent();
        }

        public ISpectrogramParameters Parameters {
            set {
                this.parameters = value;
                // Clearing first keeps a second assignment, or null, from leaving handlers
                // attached to the previous parameter set.
                this.helper.RemoveAll();
                if (this.parameters != null) {
                    this.TraceCollection = this.parameters.GenericTraces;
                    helper.Add(this.parameters.OverlapAmount, "ValueChanged", this.OverlapAmount_ValueChanged, true);
                    helper.Add(this.parameters.OverlapEnable, "ValueChanged", this.OverlapEnable_ValueChanged, true);
                    this.helper.Initialize();
                }
            }
        }

        private void OverlapAmount_ValueChanged(object sender, EventArgs e) {
            INumericParameter overlapAmount = this.parameters.OverlapAmount;
            // Amounts above 99 read ">99%"; otherwise the parameter's own ToString text is shown.
            this.labelOverlap.Text = "Overlap: " + (overlapAmount.Value > 99 ? ">99%" : overlapAmount.ToString());
        }

        private void OverlapEnable_ValueChanged(object sender, EventArgs e) {
            // The label is shown only while overlap is enabled.
            this.labelOverlap.Visible = parameters.OverlapEnable.Value;
        }
    }
}
