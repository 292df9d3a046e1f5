/*
 * Shows settings for one of two phase noise traces, chosen in a combo box. Picking an entry sets
 * that trace's Active cell true, and both Active cells are registered with Active_ValueChanged
 * through the helper. DoActiveValueChangedActions then picks the active trace, syncs the combo box
 * and binds the detection, processing and smoothing controls to that trace. Traces must be set
 * before the combo box is used, because its handler reads traces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise {
    public class PhaseNoiseTraceControl : TraceParametersControl {

        /// <summary>
        /// Combo box positions, matching the order of the items "Trace 1" and "Trace 2".
        /// </summary>
        private const int IndexTrace1 = 0;
        private const int IndexTrace2 = 1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
        private ParameterCheckBox pcbSmoothingEnable;
        private NumericEntryControl necSmoothingCount;

        private IPhaseNoiseTraces traces;
        private ITraceParameters selectedTrace;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public PhaseNoiseTraceControl() {
            InitializeComponent();
        }

        #region Disposal
        protected override void Dispose(bool disposing) {
            if (disposing) {
                helper.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
            this.pcbSmoothingEnable = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necSmoothingCount = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.SuspendLayout();
            // 
            // eecDetection
            // 
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            // 
            // eecProcessing
            // 
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            this.eecProcessing.Visible = false;
            // 
            // necFunctionParameter
            // 
            this.necFunctionParameter.Location = new System.Drawing.Point(216, 304);
            this.necFunctionParameter.Visible = false;
            // 
            // labelFunction
            // 
            this.labelFunction.Visible = false;
            // 
            // checkBoxCount
            // 
            this.checkBoxCount.Location = new System.Drawing.Point(216, 281);
            this.checkBoxCount.Visible = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 59;
            this.label1.Text = "Trace:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxSelectedTrace
            // 
            this.comboBoxSelectedTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectedTrace.Items.AddRange(new object[] {
            "Trace 1",
            "Trace 2"});
            this.comboBoxSelectedTrace.Location = new System.Drawing.Point(88, 16);
            this.comboBoxSelectedTrace.Name = "comboBoxSelectedTrace";
            this.comboBoxSelectedTrace.Size = new System.Drawing.Size(96, 22);
            this.comboBoxSelectedTrace.TabIndex = 58;
            this.comboBoxSelectedTrace.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);
            // 
            // pcbSmoothingEnable
            // 
            this.pcbSmoothingEnable.AutoSize = true;
            this.pcbSmoothingEnable.Location = new System.Drawing.Point(88, 108);
            this.pcbSmoothingEnable.Name = "pcbSmoothingEnable";
            this.pcbSmoothingEnable.Size = new System.Drawing.Size(89, 18);
            this.pcbSmoothingEnable.TabIndex = 60;
            this.pcbSmoothingEnable.Text = "Smoothing:";
            this.pcbSmoothingEnable.UseVisualStyleBackColor = true;
            // 
            // necSmoothingCount
            // 
            this.necSmoothingCount.Location = new System.Drawing.Point(192, 106);
            this.necSmoothingCount.Name = "necSmoothingCount";
            this.necSmoothingCount.Size = new System.Drawing.Size(49, 22);
            this.necSmoothingCount.TabIndex = 61;
            // 
            // PhaseNoiseTraceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.necSmoothingCount);
            this.Controls.Add(this.pcbSmoothingEnable);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxSelectedTrace);
            this.Name = "PhaseNoiseTraceControl";
            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.checkBoxCount, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.pcbSmoothingEnable, 0);
            this.Controls.SetChildIndex(this.necSmoothingCount, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Parameter Setup

        /// <summary>
        /// Registers each trace's Active cell together with its current value, then calls
        /// Initialize on the helper.
        /// </summary>
        public IPhaseNoiseTraces Traces {
            set {
                traces = value;
                helper.Add(traces.Trace1.Active, Active_ValueChanged, traces.Trace1.Active.Value);
                helper.Add(traces.Trace2.Active, Active_ValueChanged, traces.Trace2.Active.Value);
                helper.Initialize();
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Returns early while the base's IgnoreSelectedTraceIndexChanged flag is set. Otherwise it
        /// only marks the chosen trace active and leaves the other trace's cell as it is.
        /// </summary>
        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, EventArgs e) {
            if (IgnoreSelectedTraceIndexChanged) {
                return;
            }

            switch (comboBoxSelectedTrace.SelectedIndex) {
                case IndexTrace1:
                    traces.Trace1.Active.Value = true;
                    break;
                case IndexTrace2:
                    traces.Trace2.Active.Value = true;
                    break;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Rebinds the controls to whichever trace SetupDisplayDetails chose; if selectedTrace is
        /// not a phase noise trace, the controls keep their earlier bindings.
        /// </summary>
        protected override void DoActiveValueChangedActions() {
            SetupDisplayDetails();
            IPhaseNoiseTraceParameters trace = selectedTrace as IPhaseNoiseTraceParameters;
            if (trace != null) {
                base.SetTraceParameters(trace, trace.MultiTraceProcessing, trace.Detection);
                pcbSmoothingEnable.Parameter = trace.SmoothingEnable;
                necSmoothingCount.Parameter = trace.SmoothingCount;
            }
        }

        /// <summary>
        /// Trace 1 wins when both traces are active; with neither active, selectedTrace and the
        /// combo box keep their previous state. Setting SelectedIndex here can raise
        /// SelectedIndexChanged again.
        /// </summary>
        private void SetupDisplayDetails() {
            if (traces.Trace1.Active.Value) {
                selectedTrace = traces.Trace1;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace1;
            } else if (traces.Trace2.Active.Value) {
                selectedTrace = traces.Trace2;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace2;
            }
        }
        #endregion
    }
}
