/*
 * Trace settings panel for a spectrum analyzer with five traces: three normal traces, a math trace
 * (Trace4) and a spectrogram trace (Trace5). The combo box and the traces' Active flags are kept
 * in step: picking an entry sets that trace's Active to true. DoActiveValueChangedActions and the
 * spectrogram-disable handler both run SetupDisplayDetails. It finds the first active trace,
 * records it as selectedTrace, selects its entry and shows only the controls for its kind.
 * SetupDisplayDetails reads the traces field, so Traces must be set before either of those paths
 * runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class SpectrumTraceParametersControl : SpectrumSharedTraceParametersControl
	{
        /// <summary>
        /// Indices of each trace used in the selection drop down.
        /// </summary>
        private const int IndexTrace1 = 0;
        /// <summary>
        /// Math maps to Trace4 and Spectrogram to Trace5, both in the selection handler and in
        /// SetupDisplayDetails; the index order must match the items added in InitializeComponent.
        /// </summary>
        private const int IndexTrace2 = 1;
        private const int IndexTrace3 = 2;
        private const int IndexMathTrace = 3;
        private const int IndexSpectrogramTrace = 4;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
        private TraceSelectionControl traceSelectionControlLeftOperand;
        private System.Windows.Forms.Label labelMathMinus;
        private TraceSelectionControl traceSelectionControlRightOperand;
        private StringParameterLabel labelSpectrogramTrace;
		private System.Windows.Forms.Label label2;

        private System.ComponentModel.Container components = null;

        private ISpectrumAnalyzerParameters saParams;
        private ISpectrumAnalyzerTraces traces;
        private ITraceParameters selectedTrace;
        /// <summary>
        /// Mirrors saParams.DisableSpectrogramTrace; when true the spectrogram label pair stays
        /// hidden even with Trace5 selected.
        /// </summary>
        private bool m_spectrogramTraceDisabled;
        /// <summary>
        /// collectionHelper receives the five Active subscriptions from Traces, and
        /// isdbNotifyHelper the spectrogram-disable subscription from Parameters.
        /// </summary>
        private IsdbNotifyHelper collectionHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper traceHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper isdbNotifyHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Selects which group of detail controls SetupDisplayDetails shows.
        /// </summary>
        enum DetailDisplay
		{
			Normal,
			Math,
			Spectrogram
		};
		
        public SpectrumTraceParametersControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Disposes the notify helpers together with the designer container, only when disposing is
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.traceHelper.Dispose();
                this.collectionHelper.Dispose();
                this.isdbNotifyHelper.Dispose();
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout; each SetChildIndex(…, 0) call moves a control to index 0, so
        /// label2, called last, ends frontmost in the z-order.
        /// </summary>
        private void InitializeComponent()
		{
			this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.traceSelectionControlLeftOperand = new Zalrotor.RF.Lancer.PluginsShared.TraceSelectionControl();
			this.labelMathMinus = new System.Windows.Forms.Label();
			this.traceSelectionControlRightOperand = new Zalrotor.RF.Lancer.PluginsShared.TraceSelectionControl();
			this.labelSpectrogramTrace = new Zalrotor.RF.RSA.HI.StringParameterLabel();
			this.label2 = new System.Windows.Forms.Label();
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
			// comboBoxSelectedTrace
			// 
			this.comboBoxSelectedTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSelectedTrace.Items.AddRange(new object[] {
																	"Trace 1",
																	"Trace 2",
																	"Trace 3",
																	"Math",
																	"Spectrogram"});
			this.comboBoxSelectedTrace.Location = new System.Drawing.Point(88, 16);
			this.comboBoxSelectedTrace.Name = "comboBoxSelectedTrace";
			this.comboBoxSelectedTrace.Size = new System.Drawing.Size(96, 22);
			this.comboBoxSelectedTrace.TabIndex = 56;
			this.comboBoxSelectedTrace.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 23);
			this.label1.TabIndex = 57;
			this.label1.Text = "Trace:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// traceSelectionControlLeftOperand
			// 
			this.traceSelectionControlLeftOperand.AbbreviatedNames = false;
			this.traceSelectionControlLeftOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.traceSelectionControlLeftOperand.Location = new System.Drawing.Point(88, 104);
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
			this.labelMathMinus.TabIndex = 63;
			this.labelMathMinus.Text = "minus";
			this.labelMathMinus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// traceSelectionControlRightOperand
			// 
			this.traceSelectionControlRightOperand.AbbreviatedNames = false;
			this.traceSelectionControlRightOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.traceSelectionControlRightOperand.Location = new System.Drawing.Point(248, 104);
			this.traceSelectionControlRightOperand.Name = "traceSelectionControlRightOperand";
			this.traceSelectionControlRightOperand.Size = new System.Drawing.Size(96, 22);
			this.traceSelectionControlRightOperand.TabIndex = 64;
			// 
			// labelSpectrogramTrace
			// 
			this.labelSpectrogramTrace.Location = new System.Drawing.Point(241, 60);
			this.labelSpectrogramTrace.Name = "labelSpectrogramTrace";
			this.labelSpectrogramTrace.Size = new System.Drawing.Size(167, 23);
			this.labelSpectrogramTrace.TabIndex = 65;
			this.labelSpectrogramTrace.Text = "label2";
			this.labelSpectrogramTrace.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(75, 60);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(160, 23);
			this.label2.TabIndex = 66;
			this.label2.Text = "Trace from Spectrogram:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// SpectrumTraceParametersControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label2,
																		  this.labelSpectrogramTrace,
																		  this.traceSelectionControlRightOperand,
																		  this.labelMathMinus,
																		  this.traceSelectionControlLeftOperand,
																		  this.label1,
																		  this.comboBoxSelectedTrace});
			this.Name = "SpectrumTraceParametersControl";
			this.Controls.SetChildIndex(this.checkBoxCount, 0);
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
			this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
			this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.traceSelectionControlLeftOperand, 0);
			this.Controls.SetChildIndex(this.labelMathMinus, 0);
			this.Controls.SetChildIndex(this.traceSelectionControlRightOperand, 0);
			this.Controls.SetChildIndex(this.labelSpectrogramTrace, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Needs a non-null value: it binds the spectrogram trace label, copies CISPRMode, then
		/// subscribes to DisableSpectrogramTrace before calling Initialize.
		/// </summary>
		public ISpectrumAnalyzerParameters Parameters
		{
            set
            {
                this.saParams = value;
				this.labelSpectrogramTrace.Parameter = this.saParams.SelectedSpectrogramTraceInformation;
				this.CISPRMode = value.CISPRMode;
				isdbNotifyHelper.Add(
					this.saParams.DisableSpectrogramTrace,
					new System.EventHandler(OnDisableSpectrogramTraceChanged),
					true);

				isdbNotifyHelper.Initialize();
            }
		}

        /// <summary>
        /// Binds the math operand selectors to Trace4's operands and subscribes to the Active flag
        /// of all five traces, passing each flag's current value along.
        /// </summary>
        public ISpectrumAnalyzerTraces Traces
        {
            set
            {
                this.traces = value;
				this.traceSelectionControlLeftOperand.Parameter = this.traces.Trace4.LeftOperand;
				this.traceSelectionControlRightOperand.Parameter = this.traces.Trace4.RightOperand;

                this.collectionHelper.Add(
                    this.traces.Trace1.Active, new EventHandler(this.Active_ValueChanged), this.traces.Trace1.Active.Value);

                this.collectionHelper.Add(
                    this.traces.Trace2.Active, new EventHandler(this.Active_ValueChanged), this.traces.Trace2.Active.Value);

                this.collectionHelper.Add(
                    this.traces.Trace3.Active, new EventHandler(this.Active_ValueChanged), this.traces.Trace3.Active.Value);

                this.collectionHelper.Add(
                    this.traces.Trace4.Active, new EventHandler(this.Active_ValueChanged), this.traces.Trace4.Active.Value);

                this.collectionHelper.Add(
                    this.traces.Trace5.Active, new EventHandler(this.Active_ValueChanged), this.traces.Trace5.Active.Value);

                this.collectionHelper.Initialize();
            }
        }

        /// <summary>
        /// SetupDisplayDetails runs first so selectedTrace matches the currently active trace;
        /// spectrum analyzer traces also pass their processing and detection settings, and other
        /// traces use the single-argument overload.
        /// </summary>
        protected override void DoActiveValueChangedActions()
        {
            // Which trace do we setup, which one was selected
            this.SetupDisplayDetails();

            ISpectrumAnalyzerTraceParameters sah = this.selectedTrace as ISpectrumAnalyzerTraceParameters;

            if (sah != null)
            {
                base.SetTraceParameters(this.selectedTrace, sah.MultiTraceProcessing, sah.Detection);
            }
            else
            {
                base.SetTraceParameters(this.selectedTrace);
            }
        }

        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While the base's IgnoreSelectedTraceIndexChanged is set, the selection is not
            // written back to any trace.
            if (this.IgnoreSelectedTraceIndexChanged)
                return;

			// Only sets the chosen trace's Active to true and clears no other trace; an index of
			// -1 falls to default and changes nothing.
			switch (this.comboBoxSelectedTrace.SelectedIndex)
			{
				case IndexTrace1:
					this.traces.Trace1.Active.Value = true;
					break;
				case IndexTrace2:
					this.traces.Trace2.Active.Value = true;
					break;
				case IndexTrace3:
					this.traces.Trace3.Active.Value = true;
					break;
				case IndexMathTrace:
					this.traces.Trace4.Active.Value = true;
					break;
				case IndexSpectrogramTrace:
					this.traces.Trace5.Active.Value = true;
					break;
				default:
					break;
			}
        }

		private void OnDisableSpectrogramTraceChanged(object sender,
														EventArgs e)
		{
			// Caches the flag, then refreshes visibility.
			m_spectrogramTraceDisabled = saParams.DisableSpectrogramTrace.Value;
			this.SetupDisplayDetails();
		}

		/// <summary>
		/// Checks Trace1 to Trace5 in order and the first active one wins; for example, with Trace2
		/// and Trace4 both active, Trace2 is chosen in Normal mode. If none is active,
		/// selectedTrace keeps its previous value, the mode stays Normal and the CISPR warning is
		/// cleared.
		/// </summary>
		private void SetupDisplayDetails()
        {
            DetailDisplay displayDetails = DetailDisplay.Normal;
            bool isCISPROffendingTrace = false;

            if (this.traces.Trace1.Active.Value)
            {
                this.selectedTrace = this.traces.Trace1;
                // When the index actually changes, this raises SelectedIndexChanged, whose handler
                // sets this same trace's Active to true unless IgnoreSelectedTraceIndexChanged is
                // set.
                this.comboBoxSelectedTrace.SelectedIndex = IndexTrace1;
                isCISPROffendingTrace = true;
            }
            else if (this.traces.Trace2.Active.Value)
            {
                this.selectedTrace = this.traces.Trace2;
                this.comboBoxSelectedTrace.SelectedIndex = IndexTrace2;
                isCISPROffendingTrace = true;
            }
            else if (this.traces.Trace3.Active.Value)
            {
                this.selectedTrace = this.traces.Trace3;
                this.comboBoxSelectedTrace.SelectedIndex = IndexTrace3;
                isCISPROffendingTrace = true;
            }
            else if (this.traces.Trace4.Active.Value) 
			{
                this.selectedTrace = this.traces.Trace4;
                this.comboBoxSelectedTrace.SelectedIndex = IndexMathTrace;
                displayDetails = DetailDisplay.Math;
            }
            else if (this.traces.Trace5.Active.Value)
            {
                this.selectedTrace = this.traces.Trace5;
                this.comboBoxSelectedTrace.SelectedIndex = IndexSpectrogramTrace;
                displayDetails = DetailDisplay.Spectrogram;
            }

            // Detection and processing controls show only for Trace1 to Trace3, or when no trace
            // is active.
            this.labelDetection.Visible = (displayDetails == DetailDisplay.Normal);
            this.eecDetection.Visible = (displayDetails == DetailDisplay.Normal);

            this.labelFunction.Visible = (displayDetails == DetailDisplay.Normal);
            this.eecProcessing.Visible = (displayDetails == DetailDisplay.Normal);

            this.traceSelectionControlLeftOperand.Visible = (displayDetails == DetailDisplay.Math);
            this.labelMathMinus.Visible = (displayDetails == DetailDisplay.Math);
            this.traceSelectionControlRightOperand.Visible = (displayDetails == DetailDisplay.Math);

            // The spectrogram label pair needs Trace5 selected and the spectrogram trace not
            // disabled.
            bool displaySpectroOptions = (displayDetails == DetailDisplay.Spectrogram)
                                            && (false == this.m_spectrogramTraceDisabled);
            this.labelSpectrogramTrace.Visible = displaySpectroOptions;
            this.label2.Visible = displaySpectroOptions;

			// Only the three normal traces turn the CISPR warning on.
			this.EnableCISPRWarning = isCISPROffendingTrace;
        }
    }
}
