/*
 * Windows Forms user control with a burst-detection group (mode and threshold) and a sync word
 * section (enable checkbox, symbol table, clear button and hidden warning label). SetParameters
 * must be called after construction: it binds the controls to the demodulation parameters,
 * initializes the table and registers change handlers with the notify helper, which is disposed
 * with the control. Changing the sync word entry flag shows or hides the table and clear button.
 * Changes to that flag, the sync word or the modulation type re-validate the symbols and show the
 * warning when any symbol exceeds the largest value the current bits per symbol can hold.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis {
	public class FindControl: UserControl {
		
    private Label labelWarning;
		private SynchWordTable synchWordTable;
		private System.Windows.Forms.Button buttonClear;
		private ParameterCheckBox checkBoxSynchWord;
    private GroupBox groupBox1;
    private GPBurstModeControl burstDetectControl;
    private Label label1;
    private Label label2;
    private NumericEntryControl necBurstDetect;
		private IGPDigitalDemodParameters demodParams;
		
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
		
    /// <summary>
    /// Holds every subscription added in SetParameters, and Dispose releases them along with the
    /// designer components.
    /// </summary>
    IsdbNotifyHelper helper = new IsdbNotifyHelper();

    //==========================================================
    // Constructor
    //
    public FindControl() {
			
      InitializeComponent();
    }
		
    //==========================================================
    // Protected Methods
    //
		
    protected override void Dispose( bool disposing ) {

      if( disposing ) {
        helper.Dispose();
				
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
		
    //===========================================================
    // Public Methods
    //
		
    /// <summary>
    /// Sets the 'visible' parameters to display.
    /// </summary>
    /// <param name="demodParameters">The demodulation parameters shown by the burst detection
    /// and sync word sections of the control.</param>
    public void SetParameters(IGPDigitalDemodParameters demodParameters) {
			
      demodParams = demodParameters;

			//Burst Detect Parameters
			necBurstDetect.Parameter = demodParams.BurstThreshold;
      burstDetectControl.Parameter = demodParams.BurstMode;

			//Synch Word Parameters
      synchWordTable.DemodParameters = demodParams;
      checkBoxSynchWord.Parameter = demodParameters.SyncWordEntry;
      synchWordTable.Initialize();

      // SyncWordEntry is hooked by its ValueChanged event name, while SyncWord and ModulationType
      // use the helper's default notification and go straight to validation.
      helper.Add(demodParameters.SyncWordEntry, "ValueChanged", new EventHandler(SyncWordEntry_ValueChanged), true);

      helper.Add(demodParams.SyncWord, new EventHandler(ValidateSyncWord), true);
      helper.Add(demodParams.ModulationType, new EventHandler(ValidateSyncWord), true);
			
      helper.Initialize();
    }
		
    #region Windows Form Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.labelWarning = new System.Windows.Forms.Label();
      this.synchWordTable = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.SynchWordTable();
      this.buttonClear = new System.Windows.Forms.Button();
      this.checkBoxSynchWord = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.necBurstDetect = new Zalrotor.RF.RSA.HI.NumericEntryControl();
      this.burstDetectControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPBurstModeControl();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelWarning
      // 
      this.labelWarning.ForeColor = System.Drawing.Color.Maroon;
      this.labelWarning.Location = new System.Drawing.Point(296, 120);
      this.labelWarning.Name = "labelWarning";
      this.labelWarning.Size = new System.Drawing.Size(288, 24);
      this.labelWarning.TabIndex = 8;
      this.labelWarning.Text = "Warning:  too many bits in synch word symbols";
      this.labelWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.labelWarning.Visible = false;
      // 
      // synchWordTable
      // 
      this.synchWordTable.GridLines = true;
      this.synchWordTable.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.synchWordTable.Location = new System.Drawing.Point(296, 40);
      this.synchWordTable.MultiSelect = false;
      this.synchWordTable.Name = "synchWordTable";
      this.synchWordTable.Size = new System.Drawing.Size(288, 80);
      this.synchWordTable.TabIndex = 7;
      this.synchWordTable.View = System.Windows.Forms.View.Details;
      // 
      // buttonClear
      // 
      this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.buttonClear.Location = new System.Drawing.Point(496, 8);
      this.buttonClear.Name = "buttonClear";
      this.buttonClear.Size = new System.Drawing.Size(88, 23);
      this.buttonClear.TabIndex = 6;
      this.buttonClear.Text = "Clear";
      this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
      // 
      // checkBoxSynchWord
      // 
      this.checkBoxSynchWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.checkBoxSynchWord.Location = new System.Drawing.Point(296, 8);
      this.checkBoxSynchWord.Name = "checkBoxSynchWord";
      this.checkBoxSynchWord.Size = new System.Drawing.Size(120, 24);
      this.checkBoxSynchWord.TabIndex = 5;
      this.checkBoxSynchWord.Text = "Use Synch Word:";
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.necBurstDetect);
      this.groupBox1.Controls.Add(this.burstDetectControl);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.groupBox1.Location = new System.Drawing.Point(24, 8);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(216, 128);
      this.groupBox1.TabIndex = 0;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Burst Detection";
      // 
      // necBurstDetect
      // 
      this.necBurstDetect.Location = new System.Drawing.Point(92, 88);
      this.necBurstDetect.Name = "necBurstDetect";
      this.necBurstDetect.TabIndex = 4;
      this.necBurstDetect.TabStop = false;
      this.necBurstDetect.Text = "";
      // 
      // burstDetectControl
      // 
      this.burstDetectControl.Location = new System.Drawing.Point(92, 32);
      this.burstDetectControl.Name = "burstDetectControl";
      this.burstDetectControl.Size = new System.Drawing.Size(100, 22);
      this.burstDetectControl.TabIndex = 2;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(20, 88);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(64, 23);
      this.label2.TabIndex = 3;
      this.label2.Text = "Threshold:";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(20, 32);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 23);
      this.label1.TabIndex = 1;
      this.label1.Text = "Mode:";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // FindControl
      // 
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.labelWarning);
      this.Controls.Add(this.synchWordTable);
      this.Controls.Add(this.buttonClear);
      this.Controls.Add(this.checkBoxSynchWord);
      this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.Name = "FindControl";
      this.Size = new System.Drawing.Size(608, 152);
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
		
    //===========================================================
    // Private Methods
    //
		
    private void buttonClear_Click(object sender, System.EventArgs e) {

      synchWordTable.ClearTable();
    }
		
    private void SyncWordEntry_ValueChanged(object sender, EventArgs e) {

      // Both follow the checkbox, which is bound to SyncWordEntry, so the table and clear button
      // are hidden while sync word entry is off.
      synchWordTable.Visible = checkBoxSynchWord.Checked;
      buttonClear.Visible = checkBoxSynchWord.Checked;
      ValidateSyncWord(sender, e);
    }
		
    /// <summary>
    /// Checks the sync word to make sure that all the symbols are valid for the 
    /// selected modulation type.
    /// </summary>
    private void ValidateSyncWord(object sender, EventArgs e) {
			
      // Hiding the warning first keeps it hidden when entry is off or the word is empty, since
      // those paths return early.
      labelWarning.Visible = false;
			
      if( !demodParams.SyncWordEntry.Value )
        return;

      // Largest symbol that fits in the bits per symbol, e.g. 2 bits gives (1 << 2) - 1 = 3, so a
      // symbol of 4 shows the warning.
      short maxSymbolValue = (short)((1 << demodParams.BitsPerSymbol) - 1);

      RSAArray<short> array = demodParams.SyncWord.GetValue();
			
      if( array.Count == 0 )
        return;
			
      // One out-of-range symbol is enough, so the loop stops at the first one.
      for( int i = 0; i < array.Count; ++i )
        if( array[i] > maxSymbolValue ) {
          labelWarning.Visible = true;
          break;
        }
    }
	}
}
