/*
 * Windows Forms panel for editing the trace parameters of a magnitude-vs-time measurement, which
 * has three ordinary traces and a fourth shown as "Math". Assigning Traces binds the math operand
 * pickers and subscribes to each trace's Active flag. SetupDisplayDetails then shows the first
 * active trace in the combo box and switches between the normal and math layouts.
 * DoActiveValueChangedActions loads that trace's parameters into the inherited editors. Picking an
 * entry in the combo box works the other way, setting the chosen trace's Active flag to true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class MagnitudeVsTimeTraceParametersControl : TraceParametersControl
    {
        /// <summary>
        /// These are the positions of the combo box items added in InitializeComponent, so the item
        /// order "Trace 1", "Trace 2", "Trace 3", "Math" must match these values.
        /// </summary>
        private const int IndexTrace1 = 0;
        private const int IndexTrace2 = 1;
        private const int IndexTrace3 = 2;
        private const int IndexMathTrace = 3;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
        private TraceSelectionControl traceSelectionControlLeftOperand;
        private Label labelMathMinus;
        private TraceSelectionControl traceSelectionControlRightOperand;
        private System.ComponentModel.Container components = null;

        private IMagnitudeVsTimeTraces m_traces;
        private ITraceParameters m_selectedTrace;
        /// <summary>
        /// Holds the subscriptions to the traces' Active cells and is disposed together with the
        /// control.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public MagnitudeVsTimeTraceParametersControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_notifyHelper.Dispose();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        // This method is required for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.traceSelectionControlLeftOperand = new Zalrotor.RF.Lancer.PluginsShared.TraceSelectionControl();
            this.labelMathMinus = new System.Windows.Forms.Label();
            this.traceSelectionControlRightOperand = new Zalrotor.RF.Lancer.PluginsShared.TraceSelectionControl();
            this.SuspendLayout();
            // 
            // eecDetection
            // 
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            // 
            // eecProcessing
            // 
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            // 
            // pcbFreezeTrace
            // 
            this.pcbFreezeTrace.Location = new System.Drawing.Point(320, 16);
            // 
            // pcbEnableTrace
            // 
            this.pcbEnableTrace.Location = new System.Drawing.Point(224, 16);
            // 
            // comboBoxSelectedTrace
            // 
            this.comboBoxSelectedTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectedTrace.Items.AddRange(new object[] {
            "Trace 1",
            "Trace 2",
            "Trace 3",
            "Math"});
            this.comboBoxSelectedTrace.Location = new System.Drawing.Point(88, 16);
            this.comboBoxSelectedTrace.Name = "comboBoxSelectedTrace";
            this.comboBoxSelectedTrace.Size = new System.Drawing.Size(96, 22);
            this.comboBoxSelectedTrace.TabIndex = 1;
            this.comboBoxSelectedTrace.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Trace:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // traceSelectionControlLeftOperand
            // 
            this.traceSelectionControlLeftOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.traceSelectionControlLeftOperand.Location = new System.Drawing.Point(88, 103);
            this.traceSelectionControlLeftOperand.Name = "traceSelectionControlLeftOperand";
            this.traceSelectionControlLeftOperand.Size = new System.Drawing.Size(96, 22);
            this.traceSelectionControlLeftOperand.TabIndex = 62;
            // 
            // labelMathMinus
            // 
            this.labelMathMinus.AutoSize = true;
            this.labelMathMinus.Location = new System.Drawing.Point(196, 106);
            this.labelMathMinus.Name = "labelMathMinus";
            this.labelMathMinus.Size = new System.Drawing.Size(38, 14);
            this.labelMathMinus.TabIndex = 14;
            this.labelMathMinus.Text = "minus";
            // 
            // traceSelectionControlRightOperand
            // 
            this.traceSelectionControlRightOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.traceSelectionControlRightOperand.Location = new System.Drawing.Point(248, 104);
            this.traceSelectionControlRightOperand.Name = "traceSelectionControlRightOperand";
            this.traceSelectionControlRightOperand.Size = new System.Drawing.Size(96, 22);
            this.traceSelectionControlRightOperand.TabIndex = 15;
            // 
            // MagnitudeVsTimeTraceParametersControl
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.traceSelectionControlRightOperand,
            this.labelMathMinus,
            this.label1,
            this.comboBoxSelectedTrace,
            this.traceSelectionControlLeftOperand});
            this.Name = "MagnitudeVsTimeTraceParametersControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.Controls.SetChildIndex(this.traceSelectionControlLeftOperand, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelMathMinus, 0);
            this.Controls.SetChildIndex(this.traceSelectionControlRightOperand, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Normal shows the inherited function, processing and saved-trace controls, while Math
        /// shows the two operand pickers instead.
        /// </summary>
        private enum DetailDisplay { Normal, Math }

        public IMagnitudeVsTimeTraces Traces
        {
            set
            {
                m_traces = value;
                // The operand pickers always edit Trace4's operands, whichever trace is currently
                // selected.
                traceSelectionControlLeftOperand.Parameter = m_traces.Trace4.LeftOperand;
                traceSelectionControlRightOperand.Parameter = m_traces.Trace4.RightOperand;

                m_notifyHelper.Add(m_traces.Trace1.Active,
                    new EventHandler(this.Active_ValueChanged), false);
                m_notifyHelper.Add(m_traces.Trace2.Active,
                    new EventHandler(this.Active_ValueChanged), false);
                m_notifyHelper.Add(m_traces.Trace3.Active,
                    new EventHandler(this.Active_ValueChanged), false);
                m_notifyHelper.Add(m_traces.Trace4.Active,
                    new EventHandler(this.Active_ValueChanged), true);

                m_notifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Checks the Active flags in the order Trace1, Trace2, Trace3, Trace4 and selects the
        /// first one that is true. For example, with Trace2 and Trace4 both active, Trace2 is
        /// chosen with the normal layout. If none is active, m_selectedTrace and the combo box keep
        /// their previous state and the normal layout is applied.
        /// </summary>
        private void SetupDisplayDetails()
        {
            DetailDisplay detail = DetailDisplay.Normal;
            if (m_traces.Trace1.Active.Value)
            {
                m_selectedTrace = m_traces.Trace1;
                // Setting SelectedIndex raises SelectedIndexChanged. Unless
                // IgnoreSelectedTraceIndexChanged is set, that handler writes true back to the
                // Active flag of this same trace.
                comboBoxSelectedTrace.SelectedIndex = IndexTrace1;
            }
            else if (m_traces.Trace2.Active.Value)
            {
                m_selectedTrace = m_traces.Trace2;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace2;
            }
            else if (m_traces.Trace3.Active.Value)
            {
                m_selectedTrace = m_traces.Trace3;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace3;
            }
            else if (m_traces.Trace4.Active.Value)
            {
                m_selectedTrace = m_traces.Trace4;
                comboBoxSelectedTrace.SelectedIndex = IndexMathTrace;
                detail = DetailDisplay.Math;
            }

            labelFunction.Visible = detail == DetailDisplay.Normal;
            eecProcessing.Visible = detail == DetailDisplay.Normal;

            traceSelectionControlLeftOperand.Visible = detail == DetailDisplay.Math;
            labelMathMinus.Visible = detail == DetailDisplay.Math;
            traceSelectionControlRightOperand.Visible = detail == DetailDisplay.Math;

            // In math mode the enable, freeze and save buttons stay usable, but the saved-trace
            // checkbox, text box and browse button are disabled.
            bool bNormalVisible = detail == DetailDisplay.Normal;
            pcbEnableTrace.Enabled = true;
            pcbFreezeTrace.Enabled = true;
            buttonSaveTrace.Enabled = true;
            checkBoxSavedTrace.Enabled = bNormalVisible;
            textBoxSavedTrace.Enabled = bNormalVisible;
            buttonBrowse.Enabled = bNormalVisible;
        }

        protected override void DoActiveValueChangedActions()
        {
            SetupDisplayDetails();

            // The first interface that matches, in this order, decides which SetTraceParameters
            // overload runs. While m_selectedTrace is still null, none runs.
            ISignalVsTimeTraceParameters sigParams = m_selectedTrace as ISignalVsTimeTraceParameters;
            ISavableTraceParameters saveParams = m_selectedTrace as ISavableTraceParameters;
            ITraceParameters parameters = m_selectedTrace;
            if (sigParams != null)
            {
                this.SetTraceParameters(sigParams, sigParams.MultiTraceProcessing, sigParams.Detection);
            }
            else if (saveParams != null)
            {
                this.SetTraceParameters(saveParams);
            }
            else if (parameters != null)
            {
                this.SetTraceParameters(parameters);
            }
        }

        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (IgnoreSelectedTraceIndexChanged)
                return;

            // Indices outside the four cases, such as -1 for no selection, change nothing.
            switch (comboBoxSelectedTrace.SelectedIndex)
            {
                case IndexTrace1:
                    m_traces.Trace1.Active.Value = true;
                    break;
                case IndexTrace2:
                    m_traces.Trace2.Active.Value = true;
                    break;
                case IndexTrace3:
                    m_traces.Trace3.Active.Value = true;
                    break;
                case IndexMathTrace:
                    m_traces.Trace4.Active.Value = true;
                    break;
            }
        }
    }
}
