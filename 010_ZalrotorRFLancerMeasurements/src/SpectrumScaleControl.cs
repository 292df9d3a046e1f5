/*
 * Extends the power vertical scale control with a "Log" check box for the frequency display.
 * Setting Parameters binds the check box, the vertical scaling controls and both reset parameters,
 * and subscribes to changes of the frequency axis control selection. When that selection changes,
 * the horizontal labels and bound parameters switch between start/stop and center/span. The
 * notification helper holds the subscription and is released in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    public class SpectrumScaleControl : Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl {
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbLog;
        private ISpectrumAnalyzerParameters parameters;
        /// <summary>
        /// Holds the event subscription on the frequency axis selection. It is cleared on every
        /// Parameters assignment and disposed with the control.
        /// </summary>
        private Zalrotor.RF.RSA.Shared.IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private System.ComponentModel.Container components = null;

        public SpectrumScaleControl()
            : base() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                helper.Dispose();
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public ISpectrumAnalyzerParameters Parameters {
            set {
                parameters = value;
                // Connect the panels form component helper controls
                // to the corresponding parameter choices
                this.pcbLog.Parameter = parameters.LogFrequencyDisplay;

                // Clearing first means that assigning Parameters again does not leave a handler
                // attached to the previous parameter set.
                helper.RemoveAll();
                helper.Add(parameters.FrequencyAxisControlsSelection, "ValueChanged",
                           new EventHandler(FrequencyAxisControlsSelection_ValueChanged), true);
                // Initialize is called after all subscriptions are added.
                helper.Initialize();

                VerticalResetScaleParameter = parameters.VerticalResetScale;
                this.SetPowerVerticalScaling(parameters.TopOfGraph, parameters.BottomOfGraph,
                                             parameters.VertScale, parameters.VerticalAutoScale,
                                             parameters.PowerUnits);
                HorizontalResetScaleParameter = parameters.FrequencyResetScale;
            }
        }

        private void FrequencyAxisControlsSelection_ValueChanged(Object sender, EventArgs e) {
            // If the sender is not an IEnumParameter<FrequencyControlsType>, the event is ignored.
            var enumP = sender as IEnumParameter<FrequencyControlsType>;
            if (enumP != null) {
                switch (enumP.Value) {
                   case FrequencyControlsType.StartStop:
                        this.labelHorizScale.Text = "Zoom Start:";
                        this.labelHorizOffset.Text = "Zoom Stop:";
                        // Stop is passed in the position where CenterSpan passes the offset, and
                        // Start where it passes the scale, which matches the labels set just
                        // above.
                        SetHorizParameters(parameters.FrequencyDisplayStop, parameters.FrequencyDisplayStart,
                                           parameters.FrequencyAutoScale);
                        break;
                    case FrequencyControlsType.CenterSpan:
                        this.labelHorizScale.Text = "Scale:";
                        this.labelHorizOffset.Text = "Position:";
                        SetHorizParameters(parameters.FrequencyOffset, parameters.FrequencyScale,
                                           parameters.FrequencyAutoScale);
                        break;
                    // Any other selection leaves the labels and horizontal bindings unchanged.
                    default:
                        break;
                }
            }
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.pcbLog = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            //
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pcbLog);
            this.groupBox1.Controls.SetChildIndex(this.labelHorizOffset, 0);
            this.groupBox1.Controls.SetChildIndex(this.labelHorizScale, 0);
            this.groupBox1.Controls.SetChildIndex(this.necHorizScale, 0);
            this.groupBox1.Controls.SetChildIndex(this.necHorizOffset, 0);
            this.groupBox1.Controls.SetChildIndex(this.buttonResetHorizScale, 0);
            this.groupBox1.Controls.SetChildIndex(this.pcbLog, 0);
            //
            // pcbLog
            // 
            this.pcbLog.AutoSize = true;
            this.pcbLog.Location = new System.Drawing.Point(27, 99);
            this.pcbLog.Name = "pcbLog";
            this.pcbLog.Size = new System.Drawing.Size(46, 18);
            this.pcbLog.TabIndex = 13;
            this.pcbLog.Text = "Log";
            this.pcbLog.UseVisualStyleBackColor = true;
            // 
            // SpectrumScaleControl
            // 

            this.Name = "SpectrumScaleControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
