/*
 * Shows a combo box of range names with enabled, start and stop entries bound to the range being
 * edited. The range being edited is held by name in parameters.RangeSelectedForEditing. Picking a
 * name in the combo only writes that name into the parameter. The parameter's change notification
 * then finds the range, syncs the combo and rebinds the entries through SelectedRangeChanged.
 * SetParameters must run before anything is bound. The ignoreSelection flag keeps the code's own
 * changes to the combo from being written back into the parameter.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Base of the control panel tabs that edit one spurious range at a time: a range selector
    /// with the range's enable, start and stop. The range being edited is the parameters'
    /// RangeSelectedForEditing, so all such tabs edit the same range. Derived controls bind their
    /// own entries in SelectedRangeChanged.
    /// </summary>
    public class RangesControlBase : UserControl
    {
        /// <summary>
        /// Watches RangeSelectedForEditing once SetParameters registers it, and is disposed along
        /// with the control.
        /// </summary>
        private IsdbNotifyHelper baseHelper = new IsdbNotifyHelper();
        private ISpuriousMeasurementRange selectedRange;
        /// <summary>
        /// True while the code itself changes comboBoxRange, so comboBoxRange_SelectedIndexChanged
        /// does not write the selection back into RangeSelectedForEditing.
        /// </summary>
        private bool ignoreSelection;

        /// <summary>
        /// Set by SetParameters and null before that; derived tabs may read both fields.
        /// </summary>
        protected ILancerAnalysisParameters analysisParameters;
        protected ISpuriousParameters parameters;

        private System.Windows.Forms.Label labelRange;
        private System.Windows.Forms.ComboBox comboBoxRange;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox checkBoxEnabled;
        private System.Windows.Forms.Label labelStart;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necStart;
        private System.Windows.Forms.Label labelStop;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necStop;

        public RangesControlBase()
        {
            // Lays out the top row: range, enabled, start and stop, with tab indices 0 to 3.
            InitializeBaseComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                baseHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeBaseComponent()
        {
            this.labelRange = new System.Windows.Forms.Label();
            this.comboBoxRange = new System.Windows.Forms.ComboBox();
            this.checkBoxEnabled = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.labelStart = new System.Windows.Forms.Label();
            this.necStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.labelStop = new System.Windows.Forms.Label();
            this.necStop = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.SuspendLayout();
            // 
            // labelRange
            // 
            this.labelRange.AutoSize = true;
            this.labelRange.Location = new System.Drawing.Point(21, 12);
            this.labelRange.Name = "labelRange";
            this.labelRange.Text = "Range:";
            // 
            // comboBoxRange
            // 
            this.comboBoxRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRange.Location = new System.Drawing.Point(21, 30);
            this.comboBoxRange.Name = "comboBoxRange";
            this.comboBoxRange.Size = new System.Drawing.Size(60, 22);
            this.comboBoxRange.TabIndex = 0;
            this.comboBoxRange.SelectedIndexChanged += new System.EventHandler(this.comboBoxRange_SelectedIndexChanged);
            // 
            // checkBoxEnabled
            // 
            this.checkBoxEnabled.Location = new System.Drawing.Point(92, 30);
            this.checkBoxEnabled.Name = "checkBoxEnabled";
            this.checkBoxEnabled.Size = new System.Drawing.Size(80, 22);
            this.checkBoxEnabled.TabIndex = 1;
            this.checkBoxEnabled.Text = "Enabled";
            // 
            // labelStart
            // 
            this.labelStart.AutoSize = true;
            this.labelStart.Location = new System.Drawing.Point(189, 12);
            this.labelStart.Name = "labelStart";
            this.labelStart.Text = "Start:";
            // 
            // necStart
            // 
            this.necStart.Location = new System.Drawing.Point(189, 30);
            this.necStart.Name = "necStart";
            this.necStart.Size = new System.Drawing.Size(100, 22);
            this.necStart.TabIndex = 2;
            // 
            // labelStop
            // 
            this.labelStop.AutoSize = true;
            this.labelStop.Location = new System.Drawing.Point(302, 12);
            this.labelStop.Name = "labelStop";
            this.labelStop.Text = "Stop:";
            // 
            // necStop
            // 
            this.necStop.Location = new System.Drawing.Point(302, 30);
            this.necStop.Name = "necStop";
            this.necStop.Size = new System.Drawing.Size(100, 22);
            this.necStop.TabIndex = 3;
            // 
            // RangesControlBase
            // 
            this.Controls.Add(this.labelRange);
            this.Controls.Add(this.comboBoxRange);
            this.Controls.Add(this.checkBoxEnabled);
            this.Controls.Add(this.labelStart);
            this.Controls.Add(this.necStart);
            this.Controls.Add(this.labelStop);
            this.Controls.Add(this.necStop);
            this.Name = "RangesControlBase";
            this.Size = new System.Drawing.Size(608, 144);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The range being edited; null until SetParameters has been called.
        /// </summary>
        protected ISpuriousMeasurementRange SelectedRange
        {
            get { return selectedRange; }
        }

        /// <summary>
        /// Must be called once the parameters exist. Until the selection handler has run,
        /// SelectedRange stays null and no entry is bound.
        /// </summary>
        public void SetParameters(ILancerAnalysisParameters analysisParameters, ISpuriousParameters parameters)
        {
            this.analysisParameters = analysisParameters;
            this.parameters = parameters;

            // Clearing and refilling the items can change the selected index. The flag keeps that
            // change from setting RangeSelectedForEditing. The items are added in Ranges order, so
            // each combo entry is the name of Ranges[i].
            ignoreSelection = true;
            comboBoxRange.Items.Clear();
            for (int i = 0; i < parameters.Ranges.Count; i++)
            {
                comboBoxRange.Items.Add(parameters.Ranges[i].RangeName);
            }
            ignoreSelection = false;

            // The selection handler does the first binding. After that, every later change of the
            // edited range, from this tab or any other, goes through it.
            baseHelper.Add(parameters.RangeSelectedForEditing, OnRangeSelectedForEditingChanged, true);
            baseHelper.Initialize();
        }

        /// <summary>
        /// Binds the base entries to the newly selected range. Overrides bind their own entries
        /// after calling this.
        /// </summary>
        protected virtual void SelectedRangeChanged()
        {
            // There is no null check on selectedRange: in this code the method is only reached
            // from OnRangeSelectedForEditingChanged, after that has set the field.
            checkBoxEnabled.Parameter = selectedRange.Enabled;
            necStart.Parameter = selectedRange.StartFrequency;
            necStop.Parameter = selectedRange.StopFrequency;
        }

        private void OnRangeSelectedForEditingChanged(object sender, EventArgs e)
        {
            // The range is looked up by the name held in the parameter. When GetRange returns
            // null, the first range is used instead, which assumes Ranges holds at least one
            // range.
            ISpuriousMeasurementRange range = parameters.Ranges.GetRange(parameters.RangeSelectedForEditing.Value);
            if (range == null)
            {
                range = parameters.Ranges[0];
            }

            // Syncs the combo even when the change came from elsewhere. The flag stops the
            // SelectedIndexChanged this causes from writing the same name back.
            ignoreSelection = true;
            comboBoxRange.SelectedItem = range.RangeName;
            ignoreSelection = false;

            // Rebinds only when the range object really changes, so a repeated notification for
            // the same name leaves the current bindings as they are.
            if (range != selectedRange)
            {
                selectedRange = range;
                SelectedRangeChanged();
            }
        }

        private void comboBoxRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips changes made by the code itself and the empty selection left after the items
            // are cleared. A user's pick is only stored here; the rebinding follows from the
            // parameter's own notification.
            if (ignoreSelection || comboBoxRange.SelectedItem == null)
                return;
            parameters.RangeSelectedForEditing.Value = (string)comboBoxRange.SelectedItem;
        }
    }
}
