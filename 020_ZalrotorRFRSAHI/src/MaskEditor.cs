/*
 * Runs a single-instance form for editing a frequency violation mask, with the points shown both
 * in a table and on a plot. Callers hand in the analysis window, trigger settings (which supply
 * the mask), acquisition span, reference level and power units through setter-only properties. The
 * setters that subscribe to events drop the old subscriptions through a helper object before
 * adding new ones. Point edits, undo, import, export and default creation are delegated to the
 * mask. The axis labels are recomputed when the plot's world coordinates, the acquisition span or
 * the redactor's security level change. File New, Delete and Undo dereference the mask, span and
 * reference level, so TriggerSettings, AcquisitionSpan and ReferenceLevel must be set before the
 * user can press those buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI {
	/// <summary>
	/// Summary description for MaskEditor.
	/// </summary>
	public class MaskEditor : System.Windows.Forms.Form {
        /// <summary>
        /// Shared by the open and save dialogs, so only .msk files are offered.
        /// </summary>
        const string filter = "Mask files (*.msk)|*.msk";
        /// <summary>
        /// FileSave compares Filename with this value to decide that no path has been chosen yet
        /// and falls through to Save As.
        /// </summary>
        const string defaultFilename = "Mask1";

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonAddPoints;
        private System.Windows.Forms.RadioButton radioButtonEditPoints;
        private System.Windows.Forms.Button buttonDeletePoint;
        private System.Windows.Forms.Button buttonUndo;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label label2;
        private Zalrotor.RF.RSA.Shared.XPButton buttonDecreaseX;
        private Zalrotor.RF.RSA.Shared.XPButton buttonIncreaseX;
        private Zalrotor.RF.RSA.Shared.XPButton buttonDecreaseY;
        private Zalrotor.RF.RSA.Shared.XPButton buttonIncreaseY;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MainMenu menu;

        // extra controls
        private FrequencyMaskPlot plot;
        private MaskTable maskTable;
        /// <summary>
        /// Formats the X axis labels; its prefix and digits are fixed in the constructor.
        /// </summary>
        private FormattedDoubleNumber formatX = new FormattedDoubleNumber();
        /// <summary>
        /// Formats the Y axis labels; its prefix and digit count are replaced on each power-units
        /// change.
        /// </summary>
        private FormattedDoubleNumber formatY = new FormattedDoubleNumber();
        private string unitsX = "Hz";
        /// <summary>
        /// Suffix for the Y labels; PowerUnits_ValueChanged overwrites it with the selected units'
        /// name.
        /// </summary>
        private string unitsY = "dBm";
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonNew;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.MenuItem menuItemFileSave;
        private System.Windows.Forms.MenuItem menuItemFileSaveAs;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemFileNew;
        private System.Windows.Forms.MenuItem menuItemFileOpen;
        private System.Windows.Forms.MenuItem menuItemFileClose;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Label labelYMax;
        private System.Windows.Forms.Label labelYMin;
        private System.Windows.Forms.Label labelXCenter;
        private System.Windows.Forms.Label labelXCenterLabel;
        private System.Windows.Forms.Label labelXSpanLabel;
        private System.Windows.Forms.Label labelXSpan;
        private System.Windows.Forms.Button buttonSaveAs;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.Button buttonGenerateMask;
        /// <summary>
        /// Each helper holds the event subscriptions for one source, so replacing that source can
        /// drop exactly its old handlers with RemoveAll.
        /// </summary>
        private IsdbNotifyHelper maskHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper unitsHelper = new IsdbNotifyHelper();
        private IsdbNotifyHelper acqSpanHelper = new IsdbNotifyHelper();

        // Automasking
		private System.Windows.Forms.ComboBox comboBoxReference;
		private UnstackedTEC tecXMargin;
		private UnstackedTEC tecYMargin;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.IContainer components;

		// data members
		private INumericParameter acqSpan;
        private INumericParameter refLevel;
        private IEnumParameter<AnalysisPowerUnits> powerUnits;
        private AnalysisWindow aw;
        private IMask mask;
        private string filename;
        /// <summary>
        /// Stays null until AnalysisWindow is given a non-null window; Auto draw and the reference
        /// selection handler read margins and frequency from it.
        /// </summary>
        private ILancerAnalysisParameters analysisParameters = null; 
		/// <summary>
		/// Last list of reference waveforms bound to the combo box, kept only so AvailableChanged
		/// can detect a different list.
		/// </summary>
		private WaveformIdentifier[] wfmIdentifiers = null;

        /// <summary>
        /// Every axis label passes through RedactString, and its SecurityLevelChanged event (wired
        /// in TriggerSettings) redraws them.
        /// </summary>
        private Redactor redactor = new Redactor();

		/// <summary>
		/// Builds the form on first use and returns the same one afterwards; Dispose clears the
		/// instance, so a call after disposal builds a fresh form.
		/// </summary>
		public static MaskEditor CreateMaskEditor() {
			if(instance == null) {
				instance = new MaskEditor();
			}
			return instance;
		}
	
		private static MaskEditor instance;

		private List<ReferenceItem> references = new List<ReferenceItem>();

		/// <summary>
		/// Private so forms are created only through CreateMaskEditor.
		/// </summary>
		private MaskEditor() {
			InitializeComponent();

			Filename = defaultFilename;
            // Edit mode starts checked; only the Add radio button has a CheckedChanged handler, so
            // the plot's insert mode is also set explicitly on the next line.
            radioButtonEditPoints.Checked = true;
            plot.InsertMode = !radioButtonEditPoints.Checked;

            maskTable.AddPeer(buttonIncreaseX);
            maskTable.AddPeer(buttonDecreaseX);
            maskTable.AddPeer(buttonIncreaseY);
            maskTable.AddPeer(buttonDecreaseY);

            // Undone in Dispose with a matching delegate, which removes this subscription.
            plot.WorldCoordinatesChanged += new WorldCoordinatesChangedHandler(plot_WorldCoordinatesChanged);

            // X Axis Formatting (Frequency)
			formatX.UnitsPrefix  = MetricPrefix.M;
			formatX.RoundingMode = RoundMode.Significant;
			formatX.NumberDigits = 3;

			// Y Axis Formatting (Amplitude)
			formatY.UnitsPrefix  = MetricPrefix.None;
			formatY.RoundingMode = RoundMode.Significant;
			formatY.NumberDigits = 1;

			// Fills the reference list at construction so a trace can be chosen before the first
			// drop-down.
			UpdateReferenceComboBox();
        }
		
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                // Detaches from the plot and disposes the helpers and redactor, so no handler
                // fires into a disposed form.
                plot.WorldCoordinatesChanged -= new WorldCoordinatesChangedHandler(plot_WorldCoordinatesChanged);
                maskHelper.Dispose();
                unitsHelper.Dispose();
                acqSpanHelper.Dispose();
                redactor.Dispose();

                if( components != null ) {
                    components.Dispose();
                }
				// Lets CreateMaskEditor build a new form next time instead of returning a disposed
				// one.
				instance = null;
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaskEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonAddPoints = new System.Windows.Forms.RadioButton();
            this.radioButtonEditPoints = new System.Windows.Forms.RadioButton();
            this.buttonDeletePoint = new System.Windows.Forms.Button();
            this.buttonUndo = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
			this.maskTable = new MaskTable();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.menu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemFileNew = new System.Windows.Forms.MenuItem();
			this.menuItemFileOpen = new System.Windows.Forms.MenuItem();
			this.menuItemFileSave = new System.Windows.Forms.MenuItem();
			this.menuItemFileSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemFileClose = new System.Windows.Forms.MenuItem();
            this.plot = new Zalrotor.RF.RSA.HI.FrequencyMaskPlot();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonDone = new System.Windows.Forms.Button();
            this.buttonNew = new System.Windows.Forms.Button();
            this.comboBoxReference = new System.Windows.Forms.ComboBox();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.labelYMax = new System.Windows.Forms.Label();
            this.labelYMin = new System.Windows.Forms.Label();
            this.labelXCenter = new System.Windows.Forms.Label();
            this.labelXCenterLabel = new System.Windows.Forms.Label();
            this.labelXSpanLabel = new System.Windows.Forms.Label();
            this.labelXSpan = new System.Windows.Forms.Label();
            this.buttonGenerateMask = new System.Windows.Forms.Button();
			this.tecXMargin = new UnstackedTEC();
			this.tecYMargin = new UnstackedTEC();
			this.buttonIncreaseY = new Zalrotor.RF.RSA.Shared.XPButton();
			this.buttonDecreaseX = new Zalrotor.RF.RSA.Shared.XPButton();
			this.buttonIncreaseX = new Zalrotor.RF.RSA.Shared.XPButton();
			this.buttonDecreaseY = new Zalrotor.RF.RSA.Shared.XPButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 56);
            this.label1.TabIndex = 8;
            this.label1.Text = "Click in graph to:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // radioButtonAddPoints
            // 
            this.radioButtonAddPoints.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonAddPoints.Location = new System.Drawing.Point(88, 64);
            this.radioButtonAddPoints.Name = "radioButtonAddPoints";
            this.radioButtonAddPoints.Size = new System.Drawing.Size(88, 24);
            this.radioButtonAddPoints.TabIndex = 9;
            this.radioButtonAddPoints.TabStop = true;
            this.radioButtonAddPoints.Text = "Add points";
            this.radioButtonAddPoints.CheckedChanged += new System.EventHandler(this.radioButtonAddPoints_CheckedChanged);
            // 
            // radioButtonEditPoints
            // 
            this.radioButtonEditPoints.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioButtonEditPoints.Location = new System.Drawing.Point(88, 96);
            this.radioButtonEditPoints.Name = "radioButtonEditPoints";
            this.radioButtonEditPoints.Size = new System.Drawing.Size(88, 24);
            this.radioButtonEditPoints.TabIndex = 10;
            this.radioButtonEditPoints.TabStop = true;
            this.radioButtonEditPoints.Text = "Edit Points";
            // 
            // buttonDeletePoint
            // 
            this.buttonDeletePoint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDeletePoint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDeletePoint.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.buttonDeletePoint.Location = new System.Drawing.Point(301, 72);
            this.buttonDeletePoint.Name = "buttonDeletePoint";
            this.buttonDeletePoint.Size = new System.Drawing.Size(48, 40);
            this.buttonDeletePoint.TabIndex = 12;
            this.buttonDeletePoint.Text = "X";
            this.buttonDeletePoint.Click += new System.EventHandler(this.buttonDeletePoint_Click);
            // 
            // buttonUndo
            // 
            this.buttonUndo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonUndo.Enabled = false;
            this.buttonUndo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonUndo.Location = new System.Drawing.Point(365, 72);
            this.buttonUndo.Name = "buttonUndo";
            this.buttonUndo.Size = new System.Drawing.Size(48, 40);
            this.buttonUndo.TabIndex = 13;
            this.buttonUndo.Text = "Undo";
            this.buttonUndo.Click += new System.EventHandler(this.buttonUndo_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNext.Location = new System.Drawing.Point(237, 72);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(48, 40);
            this.buttonNext.TabIndex = 11;
            this.buttonNext.Text = "Next";
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // maskTable
            // 
            this.maskTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.maskTable.AllowColumnReorder = true;
            this.maskTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.columnHeader1,
                                                                                         this.columnHeader2});
            this.maskTable.DoubleClickActivation = true;
            this.maskTable.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.maskTable.FullRowSelect = true;
            this.maskTable.GridLines = true;
            this.maskTable.HideSelection = false;
            this.maskTable.Location = new System.Drawing.Point(437, 232);
            this.maskTable.MultiSelect = false;
            this.maskTable.Name = "maskTable";
            this.maskTable.Size = new System.Drawing.Size(264, 144);
            this.maskTable.TabIndex = 25;
            this.maskTable.UseCompatibleStateImageBehavior = false;
            this.maskTable.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Offset Freq";
            this.columnHeader1.Width = 120;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Amplitude";
            this.columnHeader2.Width = 120;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(434, 10);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(67, 14);
            this.label2.TabIndex = 6;
            this.label2.Text = "Reference:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // menu
            // 
            this.menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                 this.menuItemFile});
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.menuItemFileNew,
                                                                                         this.menuItemFileOpen,
                                                                                         this.menuItemFileSave,
                                                                                         this.menuItemFileSaveAs,
                                                                                         this.menuItem4,
                                                                                         this.menuItemFileClose});
            this.menuItemFile.Text = "&File";
            // 
            // menuItemFileNew
            // 
            this.menuItemFileNew.Index = 0;
            this.menuItemFileNew.Text = "&New";
            this.menuItemFileNew.Click += new System.EventHandler(this.menuItemFileNew_Click);
            // 
            // menuItemFileOpen
            // 
            this.menuItemFileOpen.Index = 1;
            this.menuItemFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuItemFileOpen.Text = "&Open";
            this.menuItemFileOpen.Click += new System.EventHandler(this.menuItemFileOpen_Click);
            // 
            // menuItemFileSave
            // 
            this.menuItemFileSave.Index = 2;
            this.menuItemFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.menuItemFileSave.Text = "&Save";
            this.menuItemFileSave.Click += new System.EventHandler(this.menuItemFileSave_Click);
            // 
            // menuItemFileSaveAs
            // 
            this.menuItemFileSaveAs.Index = 3;
            this.menuItemFileSaveAs.Text = "Save &As...";
            this.menuItemFileSaveAs.Click += new System.EventHandler(this.menuItemFileSaveAs_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 4;
            this.menuItem4.Text = "-";
            // 
            // menuItemFileClose
            // 
            this.menuItemFileClose.Index = 5;
            this.menuItemFileClose.Text = "&Close";
            this.menuItemFileClose.Click += new System.EventHandler(this.menuItemFileClose_Click);
            // 
            // plot
            // 
            this.plot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right));
            this.plot.Location = new System.Drawing.Point(88, 128);
            this.plot.Name = "plot";
            this.plot.Size = new System.Drawing.Size(325, 224);
            this.plot.TabIndex = 20;
            this.plot.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.buttonDone);
            this.panel1.Controls.Add(this.buttonNew);
            this.panel1.Controls.Add(this.comboBoxReference);
            this.panel1.Controls.Add(this.buttonOpen);
            this.panel1.Controls.Add(this.buttonSave);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.buttonSaveAs);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(717, 56);
            this.panel1.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(426, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(284, 14);
            this.label3.TabIndex = 46;
            this.label3.Text = "(to be in list, a trace must be showing in a display)";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonDone
            // 
            this.buttonDone.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonDone.Location = new System.Drawing.Point(328, 8);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(72, 40);
            this.buttonDone.TabIndex = 5;
            this.buttonDone.Text = "Done";
            this.buttonDone.Click += new System.EventHandler(this.buttonDone_Click);
            // 
            // buttonNew
            // 
            this.buttonNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNew.Location = new System.Drawing.Point(8, 8);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(72, 40);
            this.buttonNew.TabIndex = 1;
            this.buttonNew.Text = "New";
            this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
            // 
            // comboBoxReference
            // 
            this.comboBoxReference.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxReference.FormattingEnabled = true;
            this.comboBoxReference.Location = new System.Drawing.Point(504, 8);
            this.comboBoxReference.Name = "comboBoxReference";
            this.comboBoxReference.Size = new System.Drawing.Size(196, 22);
            this.comboBoxReference.TabIndex = 45;
            this.comboBoxReference.SelectedValueChanged += new System.EventHandler(this.comboBoxReference_SelectedValueChanged);
            this.comboBoxReference.DropDown += new System.EventHandler(this.comboBoxReference_DropDown);
            // 
            // buttonOpen
            // 
            this.buttonOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOpen.Location = new System.Drawing.Point(88, 8);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(72, 40);
            this.buttonOpen.TabIndex = 2;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSave.Location = new System.Drawing.Point(168, 8);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(72, 40);
            this.buttonSave.TabIndex = 3;
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSaveAs.Location = new System.Drawing.Point(248, 8);
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Size = new System.Drawing.Size(72, 40);
            this.buttonSaveAs.TabIndex = 4;
            this.buttonSaveAs.Text = "Save As...";
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // labelYMax
            // 
            this.labelYMax.Location = new System.Drawing.Point(8, 128);
            this.labelYMax.Name = "labelYMax";
            this.labelYMax.Size = new System.Drawing.Size(72, 16);
            this.labelYMax.TabIndex = 18;
            this.labelYMax.Text = "-30.00";
            this.labelYMax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelYMin
            // 
            this.labelYMin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelYMin.Location = new System.Drawing.Point(8, 336);
            this.labelYMin.Name = "labelYMin";
            this.labelYMin.Size = new System.Drawing.Size(80, 16);
            this.labelYMin.TabIndex = 19;
            this.labelYMin.Text = "-130.00";
            this.labelYMin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelXCenter
            // 
            this.labelXCenter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelXCenter.Location = new System.Drawing.Point(128, 360);
            this.labelXCenter.Name = "labelXCenter";
            this.labelXCenter.Size = new System.Drawing.Size(104, 16);
            this.labelXCenter.TabIndex = 22;
            this.labelXCenter.Text = "-12.75 MHz";
            this.labelXCenter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelXCenterLabel
            // 
            this.labelXCenterLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelXCenterLabel.Location = new System.Drawing.Point(88, 360);
            this.labelXCenterLabel.Name = "labelXCenterLabel";
            this.labelXCenterLabel.Size = new System.Drawing.Size(40, 16);
            this.labelXCenterLabel.TabIndex = 21;
            this.labelXCenterLabel.Text = "CF:";
            this.labelXCenterLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelXSpanLabel
            // 
            this.labelXSpanLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelXSpanLabel.Location = new System.Drawing.Point(269, 360);
            this.labelXSpanLabel.Name = "labelXSpanLabel";
            this.labelXSpanLabel.Size = new System.Drawing.Size(40, 16);
            this.labelXSpanLabel.TabIndex = 23;
            this.labelXSpanLabel.Text = "Span:";
            // 
            // labelXSpan
            // 
            this.labelXSpan.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelXSpan.Location = new System.Drawing.Point(309, 360);
            this.labelXSpan.Name = "labelXSpan";
            this.labelXSpan.Size = new System.Drawing.Size(104, 16);
            this.labelXSpan.TabIndex = 24;
            this.labelXSpan.Text = "-12.75 MHz";
            this.labelXSpan.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonGenerateMask
            // 
            this.buttonGenerateMask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGenerateMask.Location = new System.Drawing.Point(611, 140);
            this.buttonGenerateMask.Name = "buttonGenerateMask";
            this.buttonGenerateMask.Size = new System.Drawing.Size(86, 40);
            this.buttonGenerateMask.TabIndex = 30;
            this.buttonGenerateMask.Text = "Auto draw";
            this.buttonGenerateMask.UseVisualStyleBackColor = true;
            this.buttonGenerateMask.Click += new System.EventHandler(this.buttonGenerateMask_Click);
            // 
            // tecXMargin
            // 
            this.tecXMargin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tecXMargin.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecXMargin.KnobIcon = false;
            this.tecXMargin.LabelText = "X Margin:";
            this.tecXMargin.Location = new System.Drawing.Point(545, 69);
            this.tecXMargin.Name = "tecXMargin";
            this.tecXMargin.Size = new System.Drawing.Size(152, 22);
            this.tecXMargin.TabIndex = 46;
            this.tecXMargin.TextBoxVisible = true;
            // 
            // tecYMargin
            // 
            this.tecYMargin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tecYMargin.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tecYMargin.KnobIcon = false;
            this.tecYMargin.LabelText = "Y Margin:";
            this.tecYMargin.Location = new System.Drawing.Point(545, 102);
            this.tecYMargin.Name = "tecYMargin";
            this.tecYMargin.Size = new System.Drawing.Size(152, 22);
            this.tecYMargin.TabIndex = 47;
            this.tecYMargin.TextBoxVisible = true;
            // 
            // buttonIncreaseY
            // 
            this.buttonIncreaseY.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonIncreaseY.Location = new System.Drawing.Point(465, 72);
            this.buttonIncreaseY.Name = "buttonIncreaseY";
            this.buttonIncreaseY.Size = new System.Drawing.Size(40, 40);
            this.buttonIncreaseY.TabIndex = 15;
            this.buttonIncreaseY.XPImage = ((System.Drawing.Image)(resources.GetObject("buttonIncreaseY.XPImage")));
            this.buttonIncreaseY.Click += new System.EventHandler(this.buttonIncreaseY_Click);
            // 
            // buttonDecreaseX
            // 
            this.buttonDecreaseX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDecreaseX.Location = new System.Drawing.Point(431, 120);
            this.buttonDecreaseX.Name = "buttonDecreaseX";
            this.buttonDecreaseX.Size = new System.Drawing.Size(40, 40);
            this.buttonDecreaseX.TabIndex = 14;
            this.buttonDecreaseX.XPImage = ((System.Drawing.Image)(resources.GetObject("buttonDecreaseX.XPImage")));
            this.buttonDecreaseX.Click += new System.EventHandler(this.buttonDecreaseX_Click);
            // 
            // buttonIncreaseX
            // 
            this.buttonIncreaseX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonIncreaseX.Location = new System.Drawing.Point(497, 120);
            this.buttonIncreaseX.Name = "buttonIncreaseX";
            this.buttonIncreaseX.Size = new System.Drawing.Size(40, 40);
            this.buttonIncreaseX.TabIndex = 16;
            this.buttonIncreaseX.XPImage = ((System.Drawing.Image)(resources.GetObject("buttonIncreaseX.XPImage")));
            this.buttonIncreaseX.Click += new System.EventHandler(this.buttonIncreaseX_Click);
            // 
            // buttonDecreaseY
            // 
            this.buttonDecreaseY.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDecreaseY.Location = new System.Drawing.Point(465, 168);
            this.buttonDecreaseY.Name = "buttonDecreaseY";
            this.buttonDecreaseY.Size = new System.Drawing.Size(40, 40);
            this.buttonDecreaseY.TabIndex = 17;
            this.buttonDecreaseY.XPImage = ((System.Drawing.Image)(resources.GetObject("buttonDecreaseY.XPImage")));
            this.buttonDecreaseY.Click += new System.EventHandler(this.buttonDecreaseY_Click);
            // 
            // MaskEditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(717, 393);
            this.Controls.Add(this.tecYMargin);
            this.Controls.Add(this.tecXMargin);
            this.Controls.Add(this.buttonGenerateMask);
            this.Controls.Add(this.labelXSpan);
            this.Controls.Add(this.labelXCenter);
            this.Controls.Add(this.labelXCenterLabel);
            this.Controls.Add(this.labelYMax);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.plot);
            this.Controls.Add(this.maskTable);
            this.Controls.Add(this.buttonIncreaseY);
            this.Controls.Add(this.buttonDeletePoint);
            this.Controls.Add(this.radioButtonEditPoints);
            this.Controls.Add(this.radioButtonAddPoints);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonUndo);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonDecreaseX);
            this.Controls.Add(this.buttonIncreaseX);
            this.Controls.Add(this.buttonDecreaseY);
            this.Controls.Add(this.labelYMin);
            this.Controls.Add(this.labelXSpanLabel);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Menu = this.menu;
            this.Name = "MaskEditor";
            this.Text = "Mask Editor";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

		/// <summary>
		/// Ignores a repeated assignment of the same window. A non-null window pushes measurement
		/// frequency, reference level, power units and both margin parameters into the form;
		/// assigning null only clears aw and leaves analysisParameters as it was.
		/// </summary>
		public AnalysisWindow AnalysisWindow {
			set {
				if ( aw == value ) {
					return;
				}

				aw = value;
				if ( aw != null ) {
					analysisParameters = aw.GetAnalysisParameters();

					plot.MeasurementFrequency = analysisParameters.MeasurementFrequency;
					ReferenceLevel = analysisParameters.RFReferenceLevel;
					this.PowerUnits = analysisParameters.PowerUnits;
					tecXMargin.Parameter = analysisParameters.AnalysisHIParameters.MaskEditorXMargin;
					tecYMargin.Parameter = analysisParameters.AnalysisHIParameters.MaskEditorYMargin;
					// Re-runs the reference selection by hand, because a selection made while no
					// window was set found no views to search.
					comboBoxReference_SelectedValueChanged(null, System.EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// A trigger whose mask input is null is ignored, keeping the current mask. Otherwise the
		/// table, plot and subscriptions all switch to the new mask, and the redactor subscription
		/// is re-added along with the mask's handlers.
		/// </summary>
		public ITriggerSettings TriggerSettings {
			set {
				if ( value.FrequencyViolationMaskInput != null ) {
					mask = value.FrequencyViolationMaskInput;
					maskTable.Mask = mask;

					// remove event handlers
					maskHelper.RemoveAll();

					if ( mask != null ) {
						plot.TriggerSettings = value;

						// Add event handlers
						maskHelper.Add(mask.UndoAvailable, "ValueChanged", new System.EventHandler(this.UndoAvailable_ValueChanged), true);
						maskHelper.Add(mask, "SelectedIndexChanged", new System.EventHandler(this.mask_SelectedIndexChanged), true);
						maskHelper.Add(redactor, "SecurityLevelChanged", new System.EventHandler(this.redactor_SecurityLevelChanged), true);
						maskHelper.Initialize();
					}
				}
			}
		}

		/// <summary>
		/// Accepts null: the old span's handler is removed and none is added, and UpdateAxesLabels
		/// then leaves the span label unchanged.
		/// </summary>
		public INumericParameter AcquisitionSpan {
			set {
                acqSpan = value;
				
				// remove event handlers
                acqSpanHelper.RemoveAll();

				if ( acqSpan != null ) {
					// Add event handlers
					acqSpanHelper.Add(acqSpan, "ValueChanged", new System.EventHandler(this.acqSpan_ValueChanged), true);
					acqSpanHelper.Initialize();
				}
			}
		}

		protected override void OnLoad(EventArgs e) {
			base.OnLoad (e);

			// set size of form
			if ( !this.DesignMode ) {
				// The minimum size adds fixed pixel amounts to the system border and caption
				// sizes. For example, with a border of 1 and a caption of 18 the width is
				// 17+2+572+14+83 = 688 and the height is 30+1+18+316+20+56 = 441.
				int borderHeight = SystemInformation.BorderSize.Height;
				int borderWidth = SystemInformation.BorderSize.Width;
				int captionHeight = SystemInformation.CaptionButtonSize.Height;

				int minWidth = 17 + 2 * borderWidth + 572 + 14 + 83;
				int minHeight = 30 + borderHeight + captionHeight + 316 + 20 + 56;

				this.MinimumSize = new Size( minWidth, minHeight );
			}
		}

		protected override void OnClosed(EventArgs e) {
			base.OnClosed (e);
			// Clearing aw makes the next AnalysisWindow assignment, even of the same window, pass
			// the equality check and reload its parameters.
			aw = null;
		}

		private void menuItemFileNew_Click(object sender, System.EventArgs e) {
			FileNew();
		}

		private void menuItemFileOpen_Click(object sender, System.EventArgs e) {
			FileOpen();
		}

		private void menuItemFileSave_Click(object sender, System.EventArgs e) {
			FileSave();
		}

		private void menuItemFileSaveAs_Click(object sender, System.EventArgs e) {
			FileSaveAs();
		}

		private void menuItemFileClose_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void buttonNew_Click(object sender, System.EventArgs e) {
			FileNew();
		}

		private void buttonOpen_Click(object sender, System.EventArgs e) {
			FileOpen();
		}

		private void buttonSave_Click(object sender, System.EventArgs e) {
			FileSave();
		}

		private void buttonSaveAs_Click(object sender, System.EventArgs e) {
			FileSaveAs();
		}

		private void buttonDone_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void buttonIncreaseX_Click(object sender, System.EventArgs e) {
            maskTable.IncrementX();
		}

		private void buttonDecreaseX_Click(object sender, System.EventArgs e) {
            maskTable.DecrementX();
		}

		private void buttonIncreaseY_Click(object sender, System.EventArgs e) {
            maskTable.IncrementY();
		}

		private void buttonDecreaseY_Click(object sender, System.EventArgs e) {
            maskTable.DecrementY();
		}

		private void buttonNext_Click(object sender, System.EventArgs e) {
			// Steps the selection forward and wraps. With 3 items and index 2 selected, 2+1 equals
			// the count and becomes 0. With no selection, item 0 is selected first and the step
			// then moves on to item 1; with a single item it wraps back to 0.
			if ( maskTable.Items.Count == 0 ) return;

			if ( maskTable.SelectedIndices.Count == 0 ) {
				maskTable.Items[0].Selected = true;
			}

			int selectedIndex = maskTable.SelectedIndices[0] + 1;
			if ( selectedIndex == maskTable.Items.Count ) {
				selectedIndex = 0;
			}

			maskTable.Items[selectedIndex].Selected = true;
		}

		private void buttonDeletePoint_Click(object sender, System.EventArgs e) {
			mask.DeletePoint(mask.SelectedPoint);
		}

		private void buttonUndo_Click(object sender, System.EventArgs e) {
			mask.Undo();
		}

		private void buttonGenerateMask_Click(object sender, System.EventArgs e) {
		    // Auto draw needs a mask and a selected reference trace, the latter reported as error
		    // 130 if absent.
		    if ( mask == null ) {
		        return;
		    }

		    WaveformIdentifier waveform = comboBoxReference.SelectedValue as WaveformIdentifier;
		    if ( waveform == null ) {
		        new Error("No reference trace", 130).Fire(null);
		        return;
		    }

		    MaskPoint[] points = null;
		    Cursor oldCursor = this.Cursor;
		    this.Cursor = Cursors.WaitCursor;

		    try {
		        try {
		            // Generates absolute-frequency points from the reference trace, using the
		            // margins held in the analysis parameters.
		            MaskReferenceWaveformHelper.AutoGenerateMask(waveform.MeasurementIdentifier, waveform.TraceId,
		                    analysisParameters.AnalysisHIParameters.MaskEditorXMargin.Value,
		                    analysisParameters.AnalysisHIParameters.MaskEditorYMargin.Value,
		                    out points);
		        }
		        catch (Exception ex) {
		            // An exception is reported here and leaves points null, so the empty-mask
		            // error below is also fired.
		            new Error(ex, 130, ex.Message).Fire(null);
		        }

		        if ( points != null && points.Length > 0) {
		            int n = points.Length;
		            double[] x = new double[n];
		            double[] y = new double[n];
		            double cf = 0;
		            cf = analysisParameters.MeasurementFrequency.Value;

		            for ( int i = 0; i < n; ++i ) {
		                // Turns absolute frequencies into offsets from the measurement frequency,
		                // e.g. 1.0025e9 Hz with a centre of 1e9 Hz becomes 2.5e6.
		                x[i] = points[i].x - cf;
		                y[i] = points[i].y;
		            }

		            mask.CreateFromPoints(x, y);
		        }
		        else {
		            new Error("Generated mask is empty", 130).Fire(null);
		        }
		    }
		    finally {
		        // Restored in finally so the wait cursor never sticks after an error.
		        this.Cursor = oldCursor;
		    }
		}

		private void radioButtonAddPoints_CheckedChanged(object sender, System.EventArgs e) {
			// The Edit radio button is this one's complement in the group, so one handler covers
			// both modes.
			plot.InsertMode = radioButtonAddPoints.Checked;
		}

		private void plot_WorldCoordinatesChanged(object sender, WorldCoordinatesChangedArgs args) {
			UpdateAxesLabels();
		}

		private void UndoAvailable_ValueChanged(object sender, System.EventArgs e) {
			// Keeps the Undo button in step with the mask's undo flag.
			buttonUndo.Enabled = mask.UndoAvailable.Value;
		}

		private void mask_SelectedIndexChanged(object sender, System.EventArgs e) {
		    // The arrow buttons act on the selected point, so they are disabled while no point is
		    // selected (index -1).
		    bool enable =
		    		mask != null &&
                    mask.SelectedIndex != -1;

			buttonIncreaseX.Enabled = enable;
			buttonDecreaseX.Enabled = enable;
			buttonIncreaseY.Enabled = enable;
			buttonDecreaseY.Enabled = enable;
		}

		private void acqSpan_ValueChanged(object sender, EventArgs e) {
			// Passes the new span to the mask before refreshing the labels.
			mask.AcquisitionSpan = acqSpan.Value;
			UpdateAxesLabels();
		}

		private void redactor_SecurityLevelChanged(object sender, EventArgs e) {
			UpdateAxesLabels();
		}

		/// <summary>
		/// The list is rebuilt on every drop-down because available traces change as displays open
		/// and close.
		/// </summary>
		private void comboBoxReference_DropDown(object sender, EventArgs e) {
			UpdateReferenceComboBox();
		}

		private void comboBoxReference_SelectedValueChanged(object sender, EventArgs e) {
			WaveformIdentifier item = comboBoxReference.SelectedValue as WaveformIdentifier;

			// Searches the window's MDI children for the view whose measurement matches the chosen
			// item. It stops at the first match that can supply a reference plot and keeps
			// scanning otherwise.
			if (item != null && aw != null) {
				// Find the measurement whose described trace we need
				foreach (System.Windows.Forms.Form child in aw.MdiChildren) {
					RSAView measurement = (RSAView)child;
					if ( measurement.MeasurementInformation.MeasurementIdentifier == item.MeasurementIdentifier ) {
						// found, assuming the measurement is still in the window
						// Use a reference between the plot and the view, not because we need references such as
						// this in the mask editor, but because this let's us keep the two much less coupled.
						IProvideReferencePlot provider = measurement as IProvideReferencePlot;
						if ( provider != null ) {
							plot.SetReferenceWaveform(provider.ReferencePlot, item.TraceId);

							// adjust margin if neccesary
							UnitsType units =
								UnitsTypeHelper.IsLogaramithic(item.YUnits) ? UnitsType.dB : item.YUnits;

							analysisParameters.AnalysisHIParameters.SetMaskEditorMarginUnits(
									item.XUnits, item.XRange, units, item.YRange);

							break;
						}
					}
				}
			}
		}

		private void FileNew() {
            double span = acqSpan.Value;
            // Builds a default mask from the current span and the reference level in dB, then
            // resets the name so the next Save asks for a path.
            mask.CreateDefault( span, refLevel.GetValue(UnitsType.dB) );

            Filename = defaultFilename;
		}

		private void FileOpen() {
			System.Windows.Forms.OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = filter;

			// A cancelled dialog leaves both the mask and the file name unchanged.
			if ( dlg.ShowDialog() == DialogResult.OK ) {
				mask.Import(dlg.FileName);
				Filename = dlg.FileName;
			}
		}

		private void FileSave() {
			// Without a chosen path, Save behaves as Save As.
			if ( Filename == defaultFilename ) {
				FileSaveAs();
				return;
			}

			mask.Export(Filename);
		}

		private void FileSaveAs() {
			System.Windows.Forms.SaveFileDialog dlg = new SaveFileDialog();
			// The dialog opens with the current name, so Save As proposes the existing file.
			dlg.FileName = Filename;
			dlg.Filter = filter;
			if ( dlg.ShowDialog() == DialogResult.OK ) {
				// The name is changed before exporting, so the title updates even if the export
				// fails.
				Filename = dlg.FileName;
				mask.Export(Filename);
			}
		}

		private string FormatNumber(double number, FormattedDoubleNumber format, string units) {
			// The first two strings from the formatter are joined with a space and followed
			// directly by the units, then the whole label is redacted.
			string[] tmp = format.GetNumberString(number);
			return redactor.RedactString(tmp[0] + " " + tmp[1] + units);
		}

		private void UpdateAxesLabels() {
			// center (defined as the average of the max and the min)
			double center = (plot.XMin + plot.XMax) / 2.0;
			// The centre is the midpoint of the X range, e.g. -5e6 and 5e6 give 0, which hides
			// both CF labels; 0 to 10e6 gives 5e6, which is shown.
			labelXCenter.Visible = center != 0;
			labelXCenterLabel.Visible = labelXCenter.Visible;
			if (labelXCenter.Visible) {
				labelXCenter.Text = FormatNumber(center, formatX, unitsX);
			}

			labelYMin.Text = FormatNumber(plot.YMin, formatY, unitsY);
			labelYMax.Text = FormatNumber(plot.YMax, formatY, unitsY);

			// span (this is the measurement)
			if (acqSpan != null) {
				// The span label shows the acquisition span parameter, not the plot's X range.
				labelXSpan.Text = redactor.RedactString(acqSpan.ToString());
			}
		}

		private void UpdateReferenceComboBox() {
			WaveformIdentifier[] available = MaskReferenceWaveformHelper.AvailableReferenceWaveforms;
			// A null list leaves the combo box as it was; an empty list still rebuilds it.
			if (available == null) {
				return;
			}

			if (AvailableChanged(available)) {

				wfmIdentifiers = available;
                references = new List<ReferenceItem>();

                // Read before rebinding, because replacing the data source changes the text and
                // selected index.
                string oldSelectedItem = comboBoxReference.Text;
                int oldSelectedIndex = comboBoxReference.SelectedIndex;
				int newSelectedIndex = 0;

				int index = 0;
                foreach (WaveformIdentifier id in available) {
                    ReferenceItem item = new ReferenceItem(id);
                    references.Add(item);

                    // With an earlier selection, the new index follows an item with the same
                    // display name. Without one, it follows the active waveform of the selected
                    // measurement, and a later match overrides an earlier one. Otherwise it falls
                    // back to 0.
                    if (oldSelectedIndex >= 0) {
                        if (item.Name == oldSelectedItem) {
                            newSelectedIndex = index;
                        }
                    }
                    else {
                        if (id.ActiveWaveform && id.SelectedMeasurement) {
                            newSelectedIndex = index;
                        }
                    }
                    index++;
				}

                if (references.Count == 0) {
                    // The placeholder's Item is null, so SelectedValue is null and Auto draw
                    // reports that there is no reference trace.
                    references.Add(new ReferenceItem(null));
                }

				comboBoxReference.DataSource = references;
				comboBoxReference.DisplayMember = "Name";
				comboBoxReference.ValueMember = "Item";

				// Setting the index raises the selection events, so it is assigned only when the
				// binding left a different index.
				if (newSelectedIndex != comboBoxReference.SelectedIndex) {
					comboBoxReference.SelectedIndex = newSelectedIndex;
				}
			}
		}

        /// <summary>
        /// A null previous list or a different length counts as changed. Otherwise the two lists
        /// are compared in order by their ToString text, so a reordered list also counts as
        /// changed.
        /// </summary>
        private bool AvailableChanged( WaveformIdentifier[] available ) {
			if ( wfmIdentifiers == null ) {
				return true;
			}

			if ( available.Length != wfmIdentifiers.Length ) {
				return true;
			}

			bool changedAvailable = false;

			for ( int i = 0; i < available.Length; ++i ) {
				if ( available[i].ToString() != wfmIdentifiers[i].ToString() ) {
					changedAvailable = true;
					break;
				}
			}

			return changedAvailable;
		}

		/// <summary>
		/// Wraps a waveform identifier for data binding: Name is the displayed text and Item the
		/// selected value.
		/// </summary>
		class ReferenceItem {
			private WaveformIdentifier id;

			public ReferenceItem( WaveformIdentifier id ) {
				this.id = id;
			}

			public WaveformIdentifier Item {
				get {
					return id;
				}
			}

			public string Name {
				get {
					return ( id != null ) ? id.MeasurementDescription + " " + id.TraceDescription : "None available";
				}
			}
		}

        private string Filename {
            get {
                return filename;
            }
            set {
                filename = value;
                // Keeps the window title in step with the current file name.
                this.Text = "Mask Editor - " + value;
            }
        }

        /// <summary>
        /// Only stored; FileNew reads it in dB when building a default mask.
        /// </summary>
        public INumericParameter ReferenceLevel {
            set {
                refLevel = value;
            }
        }

        /// <summary>
        /// Rewires the value-changed subscription to the new parameter.
        /// </summary>
        public IEnumParameter<AnalysisPowerUnits> PowerUnits {
            set {
                powerUnits = value;

                // remove event handlers
                unitsHelper.RemoveAll();

                // Add event handlers
                unitsHelper.Add(
                    powerUnits, 
                    "ValueChanged", 
                    new EventHandler(PowerUnits_ValueChanged), 
                    true);
                
                unitsHelper.Initialize();
            }
        }

        private void PowerUnits_ValueChanged(object sender, EventArgs e) {
            UnitsType units = UnitsType.dBm; 
            MetricPrefix units_prefix = MetricPrefix.None;
            RoundMode round_mode;
            int num_digits = 0;
         
            // The rounding mode returned here is not applied; only the units name, prefix and
            // digit count are copied into the Y format.
            PowerUnitsFormatHelper.GetFormatParameters(
                powerUnits.Value,
                out units,
                out units_prefix,
                out round_mode,
                out num_digits);

            // The new format reaches the labels at the next UpdateAxesLabels call, not in this
            // handler.
            unitsY = units.ToString();
            formatY.UnitsPrefix = units_prefix;
            formatY.NumberDigits = num_digits;
        }
    }
}
