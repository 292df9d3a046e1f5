/*
 * A WinForms panel that binds one trace's controls to the parameter objects given to
 * SetTraceParameters: the show and freeze toggles, the detection and processing pickers, the trace
 * count entry, and the save and recall controls. A single notify helper holds every change
 * subscription the panel makes. SetTraceParameters clears those subscriptions, then wires the
 * processed, savable and base trace parameters in that order, and finally refreshes the save
 * controls. Handlers push user edits back into the parameters and turn parameter changes into
 * control visibility and enabled state. Derived classes add behaviour through
 * DoActiveValueChangedActions and can read IgnoreSelectedTraceIndexChanged while it runs.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	public class TraceParametersControl : UserControl
    {
        /// <summary>
        /// Holds every subscription registered in the Add* methods below; it is emptied at the
        /// start of each SetTraceParameters call and disposed along with the control.
        /// </summary>
        private IsdbNotifyHelper isdbNotifyHelper = new IsdbNotifyHelper();
        private IEnumParameter<TraceProcessing> traceProcessing;
        private IEnumParameter<TraceDetection> traceDetection;
        private IProcessedTraceParameters processedTraceParameters;
        private ISavableTraceParameters savableParameters;
        /// <summary>
        /// Null when no savable parameters are set; UpdateSaveControls treats null or empty as no
        /// save support and hides the Save button.
        /// </summary>
        private string SaveTraceFileExtension
        {
            get { return this.savableParameters != null ? this.savableParameters.SaveFileExtension : null; }
        }
        private string RecallTraceFileExtension
        {
            get { return this.savableParameters != null ? this.savableParameters.RecallFileExtension : null; }
        }
        protected ITraceParameters traceParameters;
        protected Button buttonBrowse;
        protected TextBox textBoxSavedTrace;
        protected TraceDetectionControl eecDetection;
        protected Button buttonSaveTrace;
        protected TraceProcessingControl eecProcessing;
        protected CheckBox checkBoxSavedTrace;
        protected NumericEntryControl necFunctionParameter;
        protected ParameterCheckBox pcbFreezeTrace;
        protected ParameterCheckBox pcbEnableTrace;
        protected Label labelFunction;
        protected Label labelDetection;
        protected ParameterCheckBox checkBoxCount;
        protected Label labelFunctionParameter;
        private Container components;
        /// <summary>
        /// True only while Active_ValueChanged is running DoActiveValueChangedActions;
        /// IgnoreSelectedTraceIndexChanged exposes it to derived classes.
        /// </summary>
        protected bool inActiveValueChanged;

        public TraceParametersControl()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Passing a non-null traceProcessing requires traceParameters to implement
        /// IProcessedTraceParameters, because AddProcessedParameters reads its count members
        /// without a null check.
        /// </summary>
        public void SetTraceParameters(
            ITraceParameters traceParameters,
            IEnumParameter<TraceProcessing> traceProcessing,
            IEnumParameter<TraceDetection> traceDetection)
        {
            // Drops the handlers for any previously bound parameter set, so calling this again
            // does not leave old parameters driving the controls.
            this.isdbNotifyHelper.RemoveAll();
            this.AddProcessedParameters(traceParameters as IProcessedTraceParameters, traceProcessing, traceDetection);
            this.AddSavableParameters(traceParameters as ISavableTraceParameters);
            this.AddTraceParameters(traceParameters);
            this.isdbNotifyHelper.Initialize();
            // Runs last because it reads the extensions and filename from savableParameters, which
            // AddSavableParameters has just set.
            this.UpdateSaveControls();
        }

        /// <summary>
        /// With both pickers null, the detection and processing pickers are hidden, and so are the
        /// count checkbox and count entry.
        /// </summary>
        public void SetTraceParameters(ITraceParameters traceParameters)
        {
            SetTraceParameters(traceParameters, null, null);
 
        }

        public bool EnableTraceVisible
        {
            set { this.pcbEnableTrace.Visible = value; }
        }

        /// <summary>
        /// Remembers the caller's choice so ShowFunctionParameterControls does not show the count
        /// checkbox again when the processing mode changes.
        /// </summary>
        private bool enableCheckBox = true;
        public bool EnableCountCheckboxVisible
        {
            set
            {
                this.enableCheckBox = value;
                this.checkBoxCount.Visible = value;
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
                this.isdbNotifyHelper.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.checkBoxSavedTrace = new System.Windows.Forms.CheckBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.textBoxSavedTrace = new System.Windows.Forms.TextBox();
            this.labelFunction = new System.Windows.Forms.Label();
            this.labelDetection = new System.Windows.Forms.Label();
            this.pcbFreezeTrace = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.eecDetection = new TraceDetectionControl();
            this.buttonSaveTrace = new System.Windows.Forms.Button();
            this.eecProcessing = new TraceProcessingControl();
            this.necFunctionParameter = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.pcbEnableTrace = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.checkBoxCount = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.labelFunctionParameter = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // checkBoxSavedTrace
            // 
            this.checkBoxSavedTrace.Location = new System.Drawing.Point(416, 72);
            this.checkBoxSavedTrace.Name = "checkBoxSavedTrace";
            this.checkBoxSavedTrace.Size = new System.Drawing.Size(152, 16);
            this.checkBoxSavedTrace.TabIndex = 11;
            this.checkBoxSavedTrace.Text = "Show recalled trace";
            this.checkBoxSavedTrace.CheckedChanged += new System.EventHandler(this.checkBoxSavedTrace_CheckedChanged);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBrowse.Location = new System.Drawing.Point(568, 104);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(24, 23);
            this.buttonBrowse.TabIndex = 13;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // textBoxSavedTrace
            // 
            this.textBoxSavedTrace.Location = new System.Drawing.Point(416, 104);
            this.textBoxSavedTrace.Name = "textBoxSavedTrace";
            this.textBoxSavedTrace.Size = new System.Drawing.Size(152, 22);
            this.textBoxSavedTrace.TabIndex = 12;
            this.textBoxSavedTrace.Leave += new System.EventHandler(this.textBoxSavedTrace_Leave);
            this.textBoxSavedTrace.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxSavedTrace_KeyUp);
            // 
            // labelFunction
            // 
            this.labelFunction.Location = new System.Drawing.Point(16, 104);
            this.labelFunction.Name = "labelFunction";
            this.labelFunction.Size = new System.Drawing.Size(64, 24);
            this.labelFunction.TabIndex = 5;
            this.labelFunction.Text = "Function:";
            this.labelFunction.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelDetection
            // 
            this.labelDetection.Location = new System.Drawing.Point(16, 60);
            this.labelDetection.Name = "labelDetection";
            this.labelDetection.Size = new System.Drawing.Size(64, 23);
            this.labelDetection.TabIndex = 3;
            this.labelDetection.Text = "Detection:";
            this.labelDetection.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pcbFreezeTrace
            // 
            this.pcbFreezeTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbFreezeTrace.Location = new System.Drawing.Point(320, 15);
            this.pcbFreezeTrace.Name = "pcbFreezeTrace";
            this.pcbFreezeTrace.Size = new System.Drawing.Size(64, 24);
            this.pcbFreezeTrace.TabIndex = 9;
            this.pcbFreezeTrace.Text = "Freeze";
            // 
            // eecDetection
            // 
            this.eecDetection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecDetection.Location = new System.Drawing.Point(88, 60);
            this.eecDetection.Name = "eecDetection";
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            this.eecDetection.TabIndex = 4;
            // 
            // buttonSaveTrace
            // 
            this.buttonSaveTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSaveTrace.Location = new System.Drawing.Point(416, 16);
            this.buttonSaveTrace.Name = "buttonSaveTrace";
            this.buttonSaveTrace.Size = new System.Drawing.Size(136, 23);
            this.buttonSaveTrace.TabIndex = 10;
            this.buttonSaveTrace.Text = "Save Trace As...";
            this.buttonSaveTrace.Click += new System.EventHandler(this.buttonSaveTrace_Click);
            // 
            // eecProcessing
            // 
            this.eecProcessing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecProcessing.Location = new System.Drawing.Point(88, 104);
            this.eecProcessing.Name = "eecProcessing";
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            this.eecProcessing.TabIndex = 6;
            // 
            // necFunctionParameter
            // 
            this.necFunctionParameter.Location = new System.Drawing.Point(216, 104);
            this.necFunctionParameter.Name = "necFunctionParameter";
            this.necFunctionParameter.Size = new System.Drawing.Size(88, 22);
            this.necFunctionParameter.TabIndex = 8;
            this.necFunctionParameter.TabStop = false;
            // 
            // pcbEnableTrace
            // 
            this.pcbEnableTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbEnableTrace.Location = new System.Drawing.Point(216, 15);
            this.pcbEnableTrace.Name = "pcbEnableTrace";
            this.pcbEnableTrace.Size = new System.Drawing.Size(64, 24);
            this.pcbEnableTrace.TabIndex = 2;
            this.pcbEnableTrace.Text = "Show";
            // 
            // checkBoxCount
            // 
            this.checkBoxCount.AutoSize = true;
            this.checkBoxCount.Location = new System.Drawing.Point(216, 81);
            this.checkBoxCount.Name = "checkBoxCount";
            this.checkBoxCount.Size = new System.Drawing.Size(59, 18);
            this.checkBoxCount.TabIndex = 14;
            this.checkBoxCount.Text = "Count";
            this.checkBoxCount.UseVisualStyleBackColor = true;
            // 
            // labelFunctionParameter
            // 
            this.labelFunctionParameter.AutoSize = true;
            this.labelFunctionParameter.Location = new System.Drawing.Point(216, 82);
            this.labelFunctionParameter.Name = "labelFunctionParameter";
            this.labelFunctionParameter.Size = new System.Drawing.Size(0, 14);
            this.labelFunctionParameter.TabIndex = 15;
            this.labelFunctionParameter.Visible = false;
            // 
            // TraceParametersControl
            // 
            this.Controls.Add(this.labelFunctionParameter);
            this.Controls.Add(this.checkBoxCount);
            this.Controls.Add(this.necFunctionParameter);
            this.Controls.Add(this.eecProcessing);
            this.Controls.Add(this.buttonSaveTrace);
            this.Controls.Add(this.eecDetection);
            this.Controls.Add(this.labelFunction);
            this.Controls.Add(this.labelDetection);
            this.Controls.Add(this.pcbFreezeTrace);
            this.Controls.Add(this.textBoxSavedTrace);
            this.Controls.Add(this.checkBoxSavedTrace);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.pcbEnableTrace);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TraceParametersControl";
            this.Size = new System.Drawing.Size(608, 141);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        # endregion

        /// <summary>
        /// The flag is raised before and cleared after the virtual actions, so code in a derived
        /// class can tell it was reached from this handler.
        /// </summary>
        protected void Active_ValueChanged(object sender, EventArgs e)
        {
            this.inActiveValueChanged = true;
            this.DoActiveValueChangedActions();
            this.inActiveValueChanged = false;
        }

        protected virtual void DoActiveValueChangedActions()
        {
        }

        protected bool IgnoreSelectedTraceIndexChanged
        {
            get
            {
                return this.inActiveValueChanged;
            }
        }

        /// <summary>
        /// Setting Checked raises checkBoxSavedTrace_CheckedChanged only when the state actually
        /// changes, and that handler writes TraceContent back.
        /// </summary>
        private void SourceChanged(object sender, EventArgs e)
		{
            if (this.savableParameters == null)
            {
                return;
            }
			// RestoreFromFile and CurrentAcquisition both show as unchecked; only File checks the box.
			switch (this.savableParameters.TraceContent.Value)
			{
				case TraceDataSource.RestoreFromFile:
				case TraceDataSource.CurrentAcquisition:
					checkBoxSavedTrace.Checked = false;
					break;
				case TraceDataSource.File:
					checkBoxSavedTrace.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Reruns UpdateSaveControls so that the recall checkbox is enabled only while a non-empty
		/// filename is set.
		/// </summary>
		private void SourceFilenameChanged(object sender, EventArgs e)
		{
            if (this.savableParameters == null)
            {
                return;
            }
			textBoxSavedTrace.Text = this.savableParameters.SourceFilename.Value;
			UpdateSaveControls();
		}

		private void radioButtonCurrentAcq_CheckedChanged(object sender, EventArgs e)
		{
            if (this.savableParameters == null)
            {
                return;
            }
			if (checkBoxSavedTrace.Checked)
				this.savableParameters.TraceContent.Value = TraceDataSource.File;
			else
				this.savableParameters.TraceContent.Value = TraceDataSource.CurrentAcquisition;
		}

		private void textBoxSavedTrace_Leave(object sender, EventArgs e)
		{
            if (this.savableParameters == null)
            {
                return;
            }
			// If the parameter rejects the typed name by throwing, the box reverts to the value
			// the parameter still holds.
			try
			{
				this.savableParameters.SourceFilename.Value = textBoxSavedTrace.Text;
			}
			catch (Exception)
			{
				textBoxSavedTrace.Text = this.savableParameters.SourceFilename.Value;
			}
		}

		/// <summary>
		/// Only the Return key commits the text; other keys just edit the box until Return is
		/// pressed or focus leaves it.
		/// </summary>
		private void textBoxSavedTrace_KeyUp(object sender, KeyEventArgs e)
		{
			if ((this.savableParameters != null) && (e.KeyCode == Keys.Return))
			{
				e.Handled = true;
				try
				{
					this.savableParameters.SourceFilename.Value = textBoxSavedTrace.Text;
				}
				catch (Exception)
				{
					textBoxSavedTrace.Text = this.savableParameters.SourceFilename.Value;
				}
			}
		}

		/// <summary>
		/// Only sets SourceFilename; the SourceFilename subscription made in AddSavableParameters
		/// then refreshes the text box and the save controls.
		/// </summary>
		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			if (this.savableParameters == null)
			{
				return;
			}
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;

			string fileType = FileExtensions.GetSaveTraceFilter(RSASystem.System, Identifier.Empty);
			// Keeps everything after the first '|'. For "X|Y|Z", IndexOf gives 1 and Substring(2)
			// yields "Y|Z"; with no '|', IndexOf gives -1 and the whole string is kept.
			dlg.Filter = fileType.Substring(fileType.IndexOf('|') + 1);	// knock off redundant portion of filter

			DialogResult result = dlg.ShowDialog();
			if (result == DialogResult.OK)
			{
				this.savableParameters.SourceFilename.Value = dlg.FileName;
			}
		}

		/// <summary>
		/// Unlike the other save and recall handlers, this one does not need savableParameters; it
		/// saves the selected trace of the active analysis through RSASystem.
		/// </summary>
		private void buttonSaveTrace_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();

			if (FileNames.GeneratedSaveFilenameEnable)
			{
				FileNames.DefaultSaveAction = SaveAction.SaveTrace;
				string filename = FileNames.GenerateSaveFilename();
				// FileInfo.Name strips the folder, so the dialog gets only the generated name
				// while InitialDirectory supplies the folder.
				FileInfo fi = new FileInfo(filename);
				dlg.FileName = fi.Name;
			}
			dlg.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;

			string fileType = FileExtensions.GetSaveTraceFilter(RSASystem.System, Identifier.Empty);
			dlg.Filter = fileType.Substring(fileType.IndexOf('|') + 1);	// knock off redundant portion of filter

			DialogResult result = dlg.ShowDialog();
			if (result == DialogResult.OK)
			{
                RSASystem.System.Save(dlg.FileName, SaveSubset.SelectedTrace, RSASystem.System.Analyses.ActiveAnalysis);
			}
		}

		/// <summary>
		/// Checking the box keeps File if it is already set and otherwise requests RestoreFromFile;
		/// unchecking always switches to CurrentAcquisition.
		/// </summary>
		private void checkBoxSavedTrace_CheckedChanged(object sender, EventArgs e)
		{
            if (this.savableParameters == null)
            {
                return;
            }
			if (checkBoxSavedTrace.Checked)
			{
				// Changing to saved trace
				if (this.savableParameters.TraceContent.Value != TraceDataSource.File)
					this.savableParameters.TraceContent.Value = TraceDataSource.RestoreFromFile;
			}
			else
			{
				// Changing to current trace
				this.savableParameters.TraceContent.Value = TraceDataSource.CurrentAcquisition;
			}
		}
        #region Initialization functions

        /// <summary>
        /// A null detection parameter hides the detection picker. A null processing parameter hides
        /// the processing picker and the count controls and registers no handlers for them.
        /// </summary>
        private void AddProcessedParameters(
            IProcessedTraceParameters traceParameters,
            IEnumParameter<TraceProcessing> traceProcessing,
            IEnumParameter<TraceDetection> traceDetection)
        {
            this.traceProcessing = traceProcessing;
            this.traceDetection = traceDetection;
            this.processedTraceParameters = traceParameters;
            if (traceDetection != null)
            {
                this.eecDetection.Parameter = traceDetection;
            }
            else
            {
                this.eecDetection.Visible = false;
            }
            if (traceProcessing != null)
            {
                this.eecProcessing.Parameter = traceProcessing;
                this.necFunctionParameter.Parameter = traceParameters.NumberOfProcessedTraces;
                this.checkBoxCount.Parameter = traceParameters.EnableCountedTraceProcessing;
                this.isdbNotifyHelper.Add(traceProcessing, "ValueChanged", traceProcessing_ValueChanged, true);
                this.isdbNotifyHelper.Add(traceParameters.EnableCountedTraceProcessing, "ValueChanged", this.traceProcessing_EnableCountChanged, true);
            }
            else
            {
                this.eecProcessing.Visible = false;
                ShowFunctionParameterControls(false);
            }
            this.isdbNotifyHelper.Initialize();
        }
        private void traceProcessing_ValueChanged(object sender, EventArgs e)
        {
            // Starts false, so a missing processing parameter hides the count controls.
            bool showFunctionParameter = false;
            if (this.traceProcessing != null)
            {
                TraceProcessing processing = this.traceProcessing.Value;
                // Only these modes take a trace count, so the count entry shows for them
                // alone.
                showFunctionParameter = processing == TraceProcessing.Average
                                             || processing == TraceProcessing.fcAverageRepetitive
                                             || processing == TraceProcessing.MaxHold
                                             || processing == TraceProcessing.MinHold;
            }
            ShowFunctionParameterControls(showFunctionParameter);
        }
        /// <summary>
        /// The count entry is enabled only while counted processing is switched on.
        /// </summary>
        private void traceProcessing_EnableCountChanged(object sender, EventArgs e)
        {
            if (this.processedTraceParameters != null)
            {
                this.necFunctionParameter.Enabled = this.processedTraceParameters.EnableCountedTraceProcessing.Value;
            }
            
        }
        private void ShowFunctionParameterControls(bool show)
        {
            // The count checkbox needs both a mode that takes a count and the caller's
            // EnableCountCheckboxVisible setting; the entry needs only the first.
            this.checkBoxCount.Visible = show && this.enableCheckBox;
            this.necFunctionParameter.Visible = show;
        }

        /// <summary>
        /// When null, no source handlers are registered, and every savable handler above returns
        /// early.
        /// </summary>
        private void AddSavableParameters(ISavableTraceParameters traceParameters)
        {
            this.savableParameters = traceParameters;
            if (savableParameters != null)
            {
                this.isdbNotifyHelper.Add(traceParameters.TraceContent, this.SourceChanged, true);
                this.isdbNotifyHelper.Add(traceParameters.SourceFilename, this.SourceFilenameChanged, true);
            }
        }

        private void AddTraceParameters(ITraceParameters traceParameters)
        {
            this.traceParameters = traceParameters;
            if (traceParameters != null)
            {
                this.pcbEnableTrace.Parameter = traceParameters.Enable;
                this.pcbFreezeTrace.Parameter = traceParameters.FreezeInView;
                this.isdbNotifyHelper.Add(traceParameters.Valid, "ValueChanged", this.Valid_ValueChanged, true);
                this.isdbNotifyHelper.Initialize();
            }
        }
        /// <summary>
        /// Enabling follows the Valid parameter. UpdateSaveControls also sets
        /// checkBoxSavedTrace.Enabled, so whichever of the two runs last decides its state.
        /// </summary>
        private void Valid_ValueChanged(object sender, EventArgs e)
        {
            bool valid = this.traceParameters != null && this.traceParameters.Valid.Value;
            this.pcbEnableTrace.Enabled = valid;
            this.pcbFreezeTrace.Enabled = valid;
            this.buttonSaveTrace.Enabled = valid;
            this.checkBoxSavedTrace.Enabled = valid;
            this.textBoxSavedTrace.Enabled = valid;
            this.buttonBrowse.Enabled = valid;
        }

        #endregion

        /// <summary>
        /// Visibility depends on the extensions: with no recall extension, the recall checkbox,
        /// text box and browse button are all hidden. The recall checkbox is enabled only when a
        /// source filename is set.
        /// </summary>
        private void UpdateSaveControls()
        {
            string saveTraceFileExtension = this.SaveTraceFileExtension;
            string recallTraceFileExtension = this.RecallTraceFileExtension;
            bool sourceFileSpecified = false;
            if (this.savableParameters != null)
            {
                string sourceFileName = this.savableParameters.SourceFilename.Value;
                // Both null and "" count as no file.
                sourceFileSpecified = sourceFileName != null && sourceFileName != string.Empty; 
            }
            // we need an extension to be able to save or recall properly
            bool hasSaveTraceFileExtension = (saveTraceFileExtension != null) && (saveTraceFileExtension != string.Empty);
            bool hasRecallTraceFileExtension = (recallTraceFileExtension != null) && (recallTraceFileExtension != string.Empty);
            this.buttonSaveTrace.Visible = hasSaveTraceFileExtension; 
            this.checkBoxSavedTrace.Visible = hasRecallTraceFileExtension;
            this.checkBoxSavedTrace.Enabled = sourceFileSpecified;
            this.textBoxSavedTrace.Visible = hasRecallTraceFileExtension;
            this.buttonBrowse.Visible = hasRecallTraceFileExtension;
        }
	}
}
