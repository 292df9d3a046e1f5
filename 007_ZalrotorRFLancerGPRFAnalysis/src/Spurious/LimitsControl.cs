/*
 * Adds the limit entries of the range being edited to the base's range selector row: a mask type
 * drop-down, absolute and relative start and stop levels, and a "Same" box for each pair. Whenever
 * the base switches range, the override rebinds every entry to that range's own parameter objects,
 * so edits go straight into the range.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Limits tab of the spurious control panel: the mask type and the absolute and relative
    /// limit lines (start and stop level, or one level when "Same") of the range being edited.
    /// </summary>
    public class LimitsControl : RangesControlBase
    {
        private System.Windows.Forms.Label labelMask;
        private System.Windows.Forms.Label labelAbsStart;
        private System.Windows.Forms.Label labelAbsStop;
        private System.Windows.Forms.Label labelRelStart;
        private System.Windows.Forms.Label labelRelStop;
        private EnumControl<LimitType> enumControlMask;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necAbsStart;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necAbsStop;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbAbsEqual;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necRelStart;
        private Zalrotor.RF.RSA.HI.NumericEntryControl necRelStop;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbRelEqual;

        public LimitsControl()
        {
            // The base constructor runs before this one, so the base's selector row is already in
            // place at the top; these controls sit below it at y 65 and 117, and their tab indices
            // start at 10, after the base's 0 to 3.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelMask = new System.Windows.Forms.Label();
            this.labelAbsStart = new System.Windows.Forms.Label();
            this.labelAbsStop = new System.Windows.Forms.Label();
            this.labelRelStart = new System.Windows.Forms.Label();
            this.labelRelStop = new System.Windows.Forms.Label();
            this.enumControlMask = new EnumControl<LimitType>();
            this.necAbsStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necAbsStop = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbAbsEqual = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.necRelStart = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.necRelStop = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbRelEqual = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SuspendLayout();
            // 
            // labelMask
            // 
            this.labelMask.AutoSize = true;
            this.labelMask.Location = new System.Drawing.Point(21, 65);
            this.labelMask.Name = "labelMask";
            this.labelMask.Text = "Mask:";
            // 
            // labelAbsStart
            // 
            this.labelAbsStart.AutoSize = true;
            this.labelAbsStart.Location = new System.Drawing.Point(189, 65);
            this.labelAbsStart.Name = "labelAbsStart";
            this.labelAbsStart.Text = "Abs Start:";
            // 
            // labelAbsStop
            // 
            this.labelAbsStop.AutoSize = true;
            this.labelAbsStop.Location = new System.Drawing.Point(302, 65);
            this.labelAbsStop.Name = "labelAbsStop";
            this.labelAbsStop.Text = "Abs Stop:";
            // 
            // labelRelStart
            // 
            this.labelRelStart.AutoSize = true;
            this.labelRelStart.Location = new System.Drawing.Point(189, 117);
            this.labelRelStart.Name = "labelRelStart";
            this.labelRelStart.Text = "Rel Start:";
            // 
            // labelRelStop
            // 
            this.labelRelStop.AutoSize = true;
            this.labelRelStop.Location = new System.Drawing.Point(302, 117);
            this.labelRelStop.Name = "labelRelStop";
            this.labelRelStop.Text = "Rel Stop:";
            // 
            // enumControlMask
            // 
            this.enumControlMask.Location = new System.Drawing.Point(21, 83);
            this.enumControlMask.Name = "enumControlMask";
            this.enumControlMask.Size = new System.Drawing.Size(100, 22);
            this.enumControlMask.TabIndex = 10;
            this.enumControlMask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // necAbsStart
            // 
            this.necAbsStart.Location = new System.Drawing.Point(189, 83);
            this.necAbsStart.Name = "necAbsStart";
            this.necAbsStart.Size = new System.Drawing.Size(100, 22);
            this.necAbsStart.TabIndex = 11;
            // 
            // necAbsStop
            // 
            this.necAbsStop.Location = new System.Drawing.Point(302, 83);
            this.necAbsStop.Name = "necAbsStop";
            this.necAbsStop.Size = new System.Drawing.Size(100, 22);
            this.necAbsStop.TabIndex = 12;
            // 
            // pcbAbsEqual
            // 
            this.pcbAbsEqual.Location = new System.Drawing.Point(419, 83);
            this.pcbAbsEqual.Name = "pcbAbsEqual";
            this.pcbAbsEqual.Size = new System.Drawing.Size(120, 22);
            this.pcbAbsEqual.TabIndex = 13;
            this.pcbAbsEqual.Text = "Same";
            // 
            // necRelStart
            // 
            this.necRelStart.Location = new System.Drawing.Point(189, 135);
            this.necRelStart.Name = "necRelStart";
            this.necRelStart.Size = new System.Drawing.Size(100, 22);
            this.necRelStart.TabIndex = 14;
            // 
            // necRelStop
            // 
            this.necRelStop.Location = new System.Drawing.Point(302, 135);
            this.necRelStop.Name = "necRelStop";
            this.necRelStop.Size = new System.Drawing.Size(100, 22);
            this.necRelStop.TabIndex = 15;
            // 
            // pcbRelEqual
            // 
            this.pcbRelEqual.Location = new System.Drawing.Point(419, 135);
            this.pcbRelEqual.Name = "pcbRelEqual";
            this.pcbRelEqual.Size = new System.Drawing.Size(120, 22);
            this.pcbRelEqual.TabIndex = 16;
            this.pcbRelEqual.Text = "Same";
            // 
            // LimitsControl
            // 
            this.Controls.Add(this.labelMask);
            this.Controls.Add(this.labelAbsStart);
            this.Controls.Add(this.labelAbsStop);
            this.Controls.Add(this.labelRelStart);
            this.Controls.Add(this.labelRelStop);
            this.Controls.Add(this.enumControlMask);
            this.Controls.Add(this.necAbsStart);
            this.Controls.Add(this.necAbsStop);
            this.Controls.Add(this.pcbAbsEqual);
            this.Controls.Add(this.necRelStart);
            this.Controls.Add(this.necRelStop);
            this.Controls.Add(this.pcbRelEqual);
            this.Name = "LimitsControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Binds the limit entries to the newly selected range.
        /// </summary>
        protected override void SelectedRangeChanged()
        {
            // The base binds enable, start and stop first. SelectedRange is not null here, because
            // the base calls this only right after it has set the range.
            base.SelectedRangeChanged();

            enumControlMask.Parameter = SelectedRange.LimitTypeSelection;
            necAbsStart.Parameter = SelectedRange.AbsoluteLimitStart;
            necAbsStop.Parameter = SelectedRange.AbsoluteLimitStop;
            pcbAbsEqual.Parameter = SelectedRange.AbsoluteLimitsEqual;
            necRelStart.Parameter = SelectedRange.RelativeLimitStart;
            necRelStop.Parameter = SelectedRange.RelativeLimitStop;
            pcbRelEqual.Parameter = SelectedRange.RelativeLimitsEqual;
        }
    }
}
