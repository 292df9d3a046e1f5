/*
 * Lays out the bandwidth controls of the spectrum measurements in a user control whose entries
 * have no parameters behind them until SetParameters binds them. SetParameters hands each entry,
 * check box and selector its parameter object. SelectBWControl moves keyboard focus to the RBW
 * entry and selects its text, so a typed value replaces the old one.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Bandwidth settings of the spectrum measurements: RBW (auto or set, or from the span:RBW
    /// ratio), the RBW filter shape, the signal path, CISPR mode and the video bandwidth.
    /// </summary>
    public class SpectrumBWControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelRBW;
        private NumericEntryControl entryRBW;
        private ParameterCheckBox checkRBWAuto;
        private Label labelRatio;
        private NumericEntryControl entryRatio;
        private Label labelWindow;
        private EnumControl<RBW_WindowType> windowControl;
        private Label labelSignalPath;
        private SignalPathSelectionControl signalPathControl;
        private ParameterCheckBox checkCISPR;
        private ParameterCheckBox checkVBW;
        private NumericEntryControl entryVBW;

        public SpectrumBWControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Binds every entry to its parameter.
        /// </summary>
        public void SetParameters(INumericParameter resolutionBandwidth, IBooleanParameter resolutionBandwidthMode,
            INumericParameter spanToRBWRatio, IEnumParameter<RBW_WindowType> windowType,
            IEnumParameter<SignalPathSelection> signalPath, IBooleanParameter cisprMode,
            IBooleanParameter videoBandwidthEnable, INumericParameter videoBandwidth)
        {
            // Each control edits only the parameter passed here, and the pairing is one to one in
            // argument order. Calling this again assigns the new objects in place of the old ones.
            entryRBW.Parameter = resolutionBandwidth;
            checkRBWAuto.Parameter = resolutionBandwidthMode;
            entryRatio.Parameter = spanToRBWRatio;
            windowControl.Parameter = windowType;
            signalPathControl.Parameter = signalPath;
            checkCISPR.Parameter = cisprMode;
            checkVBW.Parameter = videoBandwidthEnable;
            entryVBW.Parameter = videoBandwidth;
        }

        /// <summary>
        /// Puts the focus on the RBW entry (front panel BW key).
        /// </summary>
        public void SelectBWControl()
        {
            // Focus is set before SelectAll, so the whole current value is highlighted in the
            // focused entry.
            entryRBW.Focus();
            entryRBW.SelectAll();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal releases the component container; a finalizer call goes
            // straight to the base class.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelRBW = new Label();
            this.entryRBW = new NumericEntryControl();
            this.checkRBWAuto = new ParameterCheckBox();
            this.labelRatio = new Label();
            this.entryRatio = new NumericEntryControl();
            this.labelWindow = new Label();
            this.windowControl = new EnumControl<RBW_WindowType>();
            this.labelSignalPath = new Label();
            this.signalPathControl = new SignalPathSelectionControl();
            this.checkCISPR = new ParameterCheckBox();
            this.checkVBW = new ParameterCheckBox();
            this.entryVBW = new NumericEntryControl();
            this.SuspendLayout();
            // 
            // labelRBW
            // 
            this.labelRBW.AutoSize = true;
            this.labelRBW.Location = new System.Drawing.Point(8, 12);
            this.labelRBW.Name = "labelRBW";
            this.labelRBW.Text = "RBW:";
            // 
            // entryRBW
            // 
            this.entryRBW.Location = new System.Drawing.Point(110, 8);
            this.entryRBW.Name = "entryRBW";
            this.entryRBW.Size = new System.Drawing.Size(110, 22);
            this.entryRBW.TabIndex = 0;
            // 
            // checkRBWAuto
            // 
            this.checkRBWAuto.Location = new System.Drawing.Point(230, 8);
            this.checkRBWAuto.Name = "checkRBWAuto";
            this.checkRBWAuto.Size = new System.Drawing.Size(60, 22);
            this.checkRBWAuto.TabIndex = 1;
            this.checkRBWAuto.Text = "Auto";
            // 
            // labelRatio
            // 
            this.labelRatio.AutoSize = true;
            this.labelRatio.Location = new System.Drawing.Point(8, 42);
            this.labelRatio.Name = "labelRatio";
            this.labelRatio.Text = "Span:RBW ratio:";
            // 
            // entryRatio
            // 
            this.entryRatio.Location = new System.Drawing.Point(110, 38);
            this.entryRatio.Name = "entryRatio";
            this.entryRatio.Size = new System.Drawing.Size(110, 22);
            this.entryRatio.TabIndex = 2;
            // 
            // labelWindow
            // 
            this.labelWindow.AutoSize = true;
            this.labelWindow.Location = new System.Drawing.Point(8, 72);
            this.labelWindow.Name = "labelWindow";
            this.labelWindow.Text = "Filter shape:";
            // 
            // windowControl
            // 
            this.windowControl.AbbreviatedNames = false;
            this.windowControl.Location = new System.Drawing.Point(110, 68);
            this.windowControl.Name = "windowControl";
            this.windowControl.Size = new System.Drawing.Size(180, 22);
            this.windowControl.TabIndex = 3;
            // 
            // labelSignalPath
            // 
            this.labelSignalPath.AutoSize = true;
            this.labelSignalPath.Location = new System.Drawing.Point(8, 102);
            this.labelSignalPath.Name = "labelSignalPath";
            this.labelSignalPath.Text = "Signal path:";
            // 
            // signalPathControl
            // 
            this.signalPathControl.AbbreviatedNames = false;
            this.signalPathControl.Location = new System.Drawing.Point(110, 98);
            this.signalPathControl.Name = "signalPathControl";
            this.signalPathControl.Size = new System.Drawing.Size(180, 22);
            this.signalPathControl.TabIndex = 4;
            // 
            // checkCISPR
            // 
            this.checkCISPR.Location = new System.Drawing.Point(310, 8);
            this.checkCISPR.Name = "checkCISPR";
            this.checkCISPR.Size = new System.Drawing.Size(200, 22);
            this.checkCISPR.TabIndex = 5;
            this.checkCISPR.Text = "CISPR";
            // 
            // checkVBW
            // 
            this.checkVBW.Location = new System.Drawing.Point(310, 38);
            this.checkVBW.Name = "checkVBW";
            this.checkVBW.Size = new System.Drawing.Size(96, 22);
            this.checkVBW.TabIndex = 6;
            this.checkVBW.Text = "VBW";
            // 
            // entryVBW
            // 
            this.entryVBW.Location = new System.Drawing.Point(412, 38);
            this.entryVBW.Name = "entryVBW";
            this.entryVBW.Size = new System.Drawing.Size(110, 22);
            this.entryVBW.TabIndex = 7;
            // 
            // SpectrumBWControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelRBW);
            this.Controls.Add(this.entryRBW);
            this.Controls.Add(this.checkRBWAuto);
            this.Controls.Add(this.labelRatio);
            this.Controls.Add(this.entryRatio);
            this.Controls.Add(this.labelWindow);
            this.Controls.Add(this.windowControl);
            this.Controls.Add(this.labelSignalPath);
            this.Controls.Add(this.signalPathControl);
            this.Controls.Add(this.checkCISPR);
            this.Controls.Add(this.checkVBW);
            this.Controls.Add(this.entryVBW);
            this.Name = "SpectrumBWControl";
            this.Size = new System.Drawing.Size(608, 140);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
